/*
 * Internal base exception for the library, carrying only a message.
 */
using System;

namespace ELRARIO.Exceptions
{
    internal class ELRARIOException : Exception
    {
        internal ELRARIOException(string message) : base(message)
        {
        }
    }
}
