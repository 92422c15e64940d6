using ELRARIO.Exceptions;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Internal.Validation.Common;

namespace ELRARIO.Internal.Validation.CSSA
{
  /// <summary>
  /// Metadata for each server event and outbound call. ServerValidationStorage reads these, and an
  /// unset entry causes a null dereference when it is used.
  /// </summary>
  internal class ServerDelegatesInfo
  {
    internal DelegateStorage Message { get; set; }
    internal DelegateStorage Request { get; set; }
    internal DelegateStorage Connected { get; set; }
    internal DelegateStorage Disconnected { get; set; }
    internal DelegateStorage MetaData { get; set; }
    internal DelegateStorage Authenticated { get; set; }
    internal DelegateStorage SendMessage { get; set; }
    internal DelegateStorage SendRequest { get; set; }
  }
}
