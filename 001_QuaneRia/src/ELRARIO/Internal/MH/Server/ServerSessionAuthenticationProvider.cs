/*
 * Answers the session layer's authentication callbacks for the secure server listener. With
 * authentication on, credential checks and client metadata are forwarded to the listener. With it
 * off, only the default username and password hashes are accepted and the metadata is empty. The
 * asymmetric key returned is always the public key given at construction.
 */
using QuaneRia.MD2.Session;

namespace ELRARIO.Internal.MH.Server
{
    class ServerSessionAuthenticationProvider : HostSecureSessionAuthenticationProvider
    {
        private MHServerListenerSecure serverListener;
        private bool useAuthentication;
        private string clientPublicKey = string.Empty;

        internal ServerSessionAuthenticationProvider(MHServerListenerSecure listener, string publicKey, bool authentication)
        {
            serverListener = listener;
            clientPublicKey = publicKey;
            useAuthentication = authentication;
        }

        #region HostSecureSessionAuthenticationProvider Members

        public bool CheckCredential(string clientIdentifierHash, string clientPasswordHash, SessionId sessionId)
        {
            if (useAuthentication)
            {
                // The listener's answer is returned as is; the session ID is passed along so the
                // listener can link the result to the session.
                return serverListener.SendAuthentication(clientIdentifierHash, clientPasswordHash, sessionId);
            }
            else
            {
                // Both strings must equal the defaults exactly, by ordinary string equality.
                return (clientIdentifierHash == DefaultsAndConstants.defaultUsername) && (clientPasswordHash == DefaultsAndConstants.defaultPassword);
            }
        }

        public string GetClientAsymKey(string clientIdentifierHash, SessionId sessionID)
        {
            // The same key is returned for every client identifier and session.
            return clientPublicKey;
        }

        public string GetClientMetaData(string clientIdentifierHash, SessionId sessionID)
        {
            if (useAuthentication)
            {
                return serverListener.SendMetadata(clientIdentifierHash);
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
