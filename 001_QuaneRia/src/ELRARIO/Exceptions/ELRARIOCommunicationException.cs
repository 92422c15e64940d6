/*
 * Signals failures to start, send or receive through the distributor session.
 */
namespace ELRARIO.Exceptions
{
    internal class ELRARIOCommunicationException : ELRARIOException
    {
        internal ELRARIOCommunicationException(string message) : base(message) { }
    }
}
