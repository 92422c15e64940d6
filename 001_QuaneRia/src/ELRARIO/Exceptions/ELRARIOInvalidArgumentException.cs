/*
 * Internal exception that keeps, next to its message, the name of the argument found invalid, read
 * back through ArgumentName.
 */
namespace ELRARIO.Exceptions
{
  internal class ELRARIOInvalidArgumentException : ELRARIOException
  {
    string argumentName;
    #region Constructors

    internal ELRARIOInvalidArgumentException(string message, string argName)
      : base(message)
    {
      this.argumentName = argName;
    }

    #endregion

    #region Properties

    public string ArgumentName { get { return this.argumentName; } }

    #endregion
  }
}
