/*
 * Groups seven client event attribute instances with a reflection EventInfo for each event kind.
 * Each member is a plain auto-property with no logic of its own, so any slot left unset reads as
 * null.
 */
namespace ELRARIO.Internal.Validation.CSSA
{
	using System.Reflection;
	using QuaneRia.Utils;
	using ELRARIO.Attributes.CSSA;

	class ClientEventInfo
	{
		/// <summary>
		/// Attribute slots and EventInfo slots are set separately, and nothing here keeps a pair
		/// consistent.
		/// </summary>
		internal ELRARIOClientConnectionEstablishedEvent ELRARIOConnected { get; set; }
		internal ELRARIOClientConnectionLostEvent ELRARIODisconnected { get; set; }
		internal ELRARIOClientMessageEvent ELRARIOMessage { get; set; }
		internal ELRARIOClientRequestEvent ELRARIORequest { get; set; }
		internal ELRARIOClientSendMessageEvent ELRARIOSendMessage { get; set; }
		internal ELRARIOClientSendRequestEvent ELRARIOSendRequest { get; set; }
		internal ELRARIOClientAuthenticatedEvent ELRARIOAuthentication { get; set; }
		/// <summary>
		/// Reflection handle for the event carrying ELRARIOConnected; the same pairing holds for the
		/// Info properties below.
		/// </summary>
		internal EventInfo ELRARIOConnectedInfo { get; set; }
		/// <summary>
		/// These start null, like the attribute slots above.
		/// </summary>
		internal EventInfo ELRARIODisconnectedInfo { get; set; }
		internal EventInfo ELRARIOMessageInfo { get; set; }
		internal EventInfo ELRARIORequestInfo { get; set; }
		internal EventInfo ELRARIOSendMessageInfo { get; set; }
		internal EventInfo ELRARIOSendRequestInfo { get; set; }
		internal EventInfo ELRARIOAuthenticationInfo { get; set; }
	}
}
