using System;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// interface to authenticate
	/// </summary>
	internal interface HostSecureSessionAuthenticationProvider
	{
		/// <summary>
		/// this method checks credentials for a client
		/// </summary>
		/// <param name="clientIdentifierHash">the client identification hash string.</param>
		/// <param name="clientPasswordHash">the client password hash string</param>
		/// <param name="sessionId">the client session identifier</param>
		/// <returns>return a boolean indicating success/failure of the authentication.</returns>
        bool CheckCredential(String clientIdentifierHash, String clientPasswordHash, SessionId sessionId);

		/// <summary>
		/// this method returns meta data for a client
		/// </summary>
		/// <param name="clientIdentifierHash">the client identification hash string</param>
		/// <param name="sessionId">the client session identifier</param>
		/// <returns>returns meta information for the client</returns>
        String GetClientMetaData(String clientIdentifierHash, SessionId sessionId);

        /// <summary>
        /// gets the client public key
        /// </summary>
        /// <param name="clientIdentifierHash">the client identification hash string</param>
        /// <param name="sessionId">the client session identifier</param>
        /// <returns></returns>
        String GetClientAsymKey(String clientIdentifierHash, SessionId sessionId);
	}
}
