/*
 * Internal exception subtype, thrown by the conversion code on uninstantiable or malformed data.
 */
namespace ELRARIO.Exceptions
{
    internal class ELRARIOEventHandlingException : ELRARIOException
    {
        internal ELRARIOEventHandlingException(string message) : base(message)
        {
        }
    }
}
