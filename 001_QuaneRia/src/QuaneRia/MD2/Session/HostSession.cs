using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// This interface provides methods for the host so that it could interact with its clients.
	/// </summary>
	internal interface HostSession : Session
	{
		/// <summary>
		/// Sends an asynchronous message to one client.
		/// </summary>
		void SendAsyncMessage(Message msg, SessionId clientSessionId);

		/// <summary>
		/// Sends an asynchronous request to one client; the response arrives through sessionResponse.
		/// </summary>
		void SendAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse);

		/// <summary>
		/// Sends a request to one client and waits for its response.
		/// </summary>
		ResponseMessage SendSyncRequest(Message msg, SessionId clientSessionId);
	}
}
