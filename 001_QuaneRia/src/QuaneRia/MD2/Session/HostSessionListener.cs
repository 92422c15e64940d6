using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// This interface acts as a call back for the host: client sessions and what they send.
	/// </summary>
	internal interface HostSessionListener
	{
		/// <summary>
		/// called when a client's session is established.
		/// </summary>
		void SessionEstablished(SessionId sessionId);

		/// <summary>
		/// called when a client's session is lost.
		/// </summary>
		void SessionLost(SessionId sessionId);

		/// <summary>
		/// called when an asynchronous message arrived from a client.
		/// </summary>
		void AsyncMessageArrived(Message message, SessionId sessionId);

		/// <summary>
		/// called when an asynchronous request arrived from a client; the response goes back through
		/// sessionRequest.
		/// </summary>
		void AsyncRequestArrived(Message message, SessionId sessionId, SessionRequest sessionRequest);

		/// <summary>
		/// called when a synchronous request arrived from a client; returns the response.
		/// </summary>
		Message SyncRequestArrived(Message message, SessionId sessionId);
	}
}
