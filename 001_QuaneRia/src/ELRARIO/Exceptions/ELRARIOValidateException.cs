namespace ELRARIO.Exceptions
{
    /// <summary>
    /// Raised for validation failures of ELRARIO configuration.
    /// </summary>
    internal class ELRARIOValidateException : ELRARIOException
    {
        internal ELRARIOValidateException(string message) : base(message) { }
    }
}
