/*
 * Attribute carrying an optional GUID key, exposed as a string publicly and as a Guid internally.
 */
using System;
using System.Linq;

namespace ELRARIO.Attributes.Common
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ELRARIOLicense : Attribute
    {
        internal Guid GuidKey { get { return this.key; } }
        public string Key
        {
            get
            {
                if (key == Guid.Empty)
                    return string.Empty;
                else
                    return key.ToString();
            }
            // A null or unparsable value leaves the key at Guid.Empty through the finally block,
            // and the parse exception still reaches the caller.
            set
            {
                Guid newKey = Guid.Empty;
                try
                {
                    newKey = new Guid(value);
                }
                finally
                {
                    this.key = newKey;
                }
            }
        }

        private Guid key = Guid.Empty;
    }
}
