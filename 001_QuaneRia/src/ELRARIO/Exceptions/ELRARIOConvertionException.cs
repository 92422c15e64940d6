/*
 * Carries a conversion failure: the message goes to the ELRARIOException base, and the exception
 * that caused it is stored and returned unchanged through the read-only Exception property.
 */
using System;

namespace ELRARIO.Exceptions
{
    internal class ELRARIOConvertionException : ELRARIOException
    {
        #region -Variables-

        private Exception exception;

        #endregion

        #region -Constructors-

        internal ELRARIOConvertionException(string message, Exception e)
            : base(message)
        {
            this.exception = e;
        }

        #endregion

        #region -Properties-

        public Exception Exception
        {
            get
            {
                return this.exception;
            }
        }

        #endregion
    }
}
