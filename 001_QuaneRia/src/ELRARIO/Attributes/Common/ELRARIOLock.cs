/*
 * Attribute recording a lock kind for any target, starting from the library's default lock type
 * until set.
 */
using System;
using System.Linq;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.Common
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ELRARIOLock : Attribute
    {
        private ELRARIOLockType lockKind = DefaultsAndConstants.defaultLockType;

        public ELRARIOLockType ELRARIOLockKind
        {
            get { return this.lockKind; }
            set { this.lockKind = value; }
        }
    }
}
