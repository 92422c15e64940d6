/*
 * Groups, for one reflected server type, the attribute instance and the
 * System.Reflection.EventInfo found for each of eight server events. EventValidator.ReflectEvents
 * fills it as an out value, and ValidationManager.ValidateServer passes it on to delegate
 * validation and to event initialization.
 */
using ELRARIO.Attributes.CSSA;
using System.Reflection;

namespace ELRARIO.Internal.Validation.CSSA
{
    class ServerEventInfo
    {
        /// <summary>
        /// Attribute properties pair by name with the EventInfo properties below, for example
        /// ELRARIOMessage with ELRARIOMessageInfo.
        /// </summary>
        internal ELRARIOServerClientConnectedEvent ELRARIOConnected { get; set; }
        internal ELRARIOServerClientDisconnectedEvent ELRARIODisconnected { get; set; }
        internal ELRARIOServerMessageEvent ELRARIOMessage { get; set; }
        internal ELRARIOServerRequestEvent ELRARIORequest { get; set; }
        internal ELRARIOServerSendMessageEvent ELRARIOSendMessage { get; set; }
        internal ELRARIOServerSendRequestEvent ELRARIOSendRequest { get; set; }
        internal ELRARIOServerAuthenticateEvent ELRARIOAuthentication { get; set; }
        internal ELRARIOServerMetaDataEvent ELRARIOMetaData { get; set; }

        /// <summary>
        /// These reflection handles are passed as one object to ValidateDelegates and
        /// serverValidator.InitializeEvents, so a property that is still null here reaches those
        /// calls as null.
        /// </summary>
        internal EventInfo ELRARIOConnectedInfo { get; set; }
        internal EventInfo ELRARIODisconnectedInfo { get; set; }
        internal EventInfo ELRARIOMessageInfo { get; set; }
        internal EventInfo ELRARIORequestInfo { get; set; }
        internal EventInfo ELRARIOSendMessageInfo { get; set; }
        internal EventInfo ELRARIOSendRequestInfo { get; set; }
        internal EventInfo ELRARIOAuthenticationInfo { get; set; }
        internal EventInfo ELRARIOMetaDataInfo { get; set; }


    }
}
