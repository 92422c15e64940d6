/*
 * Two holders of event descriptions, one for each role. Each property is the DelegateStorage for
 * one event of a server or client object, giving its event name and parameter types. Only the
 * server holder has MetaData, which ServerValidationStorage treats as optional when it is null.
 */
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Validation.Common;

namespace ELRARIO.Internal.Validation.CSSA
{
    class ServerDelegatesInfo
    {
        internal DelegateStorage Connected { get; set; }

        internal DelegateStorage Disconnected { get; set; }

        internal DelegateStorage Message { get; set; }

        internal DelegateStorage Request { get; set; }

        internal DelegateStorage SendMessage { get; set; }

        internal DelegateStorage SendRequest { get; set; }

        internal DelegateStorage Authenticated { get; set; }

        internal DelegateStorage MetaData { get; set; }
    }

    class ClientDelegatesInfo
    {
        internal DelegateStorage Connected { get; set; }

        internal DelegateStorage Disconnected { get; set; }

        internal DelegateStorage Message { get; set; }

        internal DelegateStorage Request { get; set; }

        internal DelegateStorage SendMessage { get; set; }

        internal DelegateStorage SendRequest { get; set; }

        internal DelegateStorage Authenticated { get; set; }
    }
}
