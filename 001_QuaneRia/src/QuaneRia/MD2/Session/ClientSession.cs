using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// This interface provides methods for client so that it could interact with
	/// the host.
	/// </summary>
    internal interface ClientSession : Session
    {
		/// <summary>
		/// This method provides client ability to send asynchronous message to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send on asynchronous mode</param>
        void SendAsyncMessage(Message msg);

		/// <summary>
		/// This method provides client ability to send asynchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send on asynchronous mode</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the host</param>
        void SendAsyncRequest(Message msg, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides client ability to send synchronous message to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send on synchronous mode</param>
		/// <returns>ResponseMessage object from the host for the synchronus request sent by client</returns>
        ResponseMessage SendSyncRequest(Message msg);
    }
}
