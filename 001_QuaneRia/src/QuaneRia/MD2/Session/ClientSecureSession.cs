using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// This interface provides methods for client so that it could
	/// securely interact with the host
	/// </summary>
	internal interface ClientSecureSession : ClientSession, Session
	{
		/// <summary>
		/// This method provides client ability to send securely asynchronous message to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		void SendSecureAsyncMessage(Message msg);

		/// <summary>
		/// This method provides client ability to send securely asynchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the host</param>
        void SendSecureAsyncRequest(Message msg, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides client ability to send securely synchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSecureSyncRequest(Message msg);

		/// <summary> 
		/// This method provides client ability to send signed securely asynchronous message to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		void SendSignedSecureAsyncMessage(Message msg);

		/// <summary>
		/// This method provides client ability to send signed securely asynchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the host</param>
        void SendSignedSecureAsyncRequest(Message msg, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides client ability to send signed securely synchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSignedSecureSyncRequest(Message msg);

		/// <summary> 
		/// This method provides client ability to send securely but asymmetrically encrypted asynchronous message to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
        void SendSignedAsyncMessage(Message msg);

		/// <summary>
		/// This method provides client ability to send securely but asymmetrically encrypted asynchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the host</param>
        void SendSignedAsyncRequest(Message msg, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides client ability to send securely but asymmetrically encrypted synchronous request to host.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the client wants to send</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSignedSyncRequest(Message msg);
    }
}
