using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// This interface provides methods for server so that it could
	/// securely interacts with a particular client where
	/// communication happens on transaction basis
	/// </summary>
	internal interface HostSecureSession : HostSession, Session
	{
		/// <summary>
		/// This method provides a host ability to send an asynchronous message
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
        void SendSecureAsyncMessage(Message msg, SessionId clientSessionId);

		/// <summary>
		/// This method provides a host ability to send an asynchronous request
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the client</param>
        void SendSecureAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides a host ability to send a synchronous request
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSecureSyncRequest(Message msg, SessionId clientSessionId);

		/// <summary>
		/// This method provides a host ability to send a signed asynchronous message
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
        void SendSignedSecureAsyncMessage(Message msg, SessionId clientSessionId);

		/// <summary>
		/// This method provides a host ability to send a signed asynchronous request
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the client</param>
        void SendSignedSecureAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides a host ability to send a signed synchronous request
		/// to a client securely.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSignedSecureSyncRequest(Message msg, SessionId clientSessionId);

		/// <summary> 
		/// This method provides a host ability to send a securely asynchronous message
		/// but asymmetrically encrypted to a client. 
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
        void SendSignedAsyncMessage(Message msg, SessionId clientSessionId);

		/// <summary>
		/// This method provides a host ability to send a securely asynchronous request
		/// but asymmetrically encrypted to a client. 
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <param name="sessionResponse">SessionResponse contains the response from the client</param>
        void SendSignedAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse);

		/// <summary>
		/// This method provides a host ability to send a securely synchronous request
		/// but asymmetrically encrypted to a client.
		/// </summary>
		/// <param name="msg">QuaneRia Message object that the host wants to send</param>
		/// <param name="clientSessionId">Reference to the client session identifier to whom this packet has to be sent</param>
		/// <returns>a ResponseMessage object that client will get as a response from the host</returns>
        ResponseMessage SendSignedSyncRequest(Message msg, SessionId clientSessionId);
    }
}
