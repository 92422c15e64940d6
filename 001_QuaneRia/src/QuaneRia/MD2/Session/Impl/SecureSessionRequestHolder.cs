/*
 * Carries the protection state of one incoming secure message. Process fills in the encryption and
 * signing flags and the keys. A reply sent through SendAsyncResponse is prepared with those same
 * settings before it reaches the wrapped request.
 */
using QuaneRia.OTS;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace QuaneRia.MD2.Session.Impl
{
    class SecureSessionRequestHolder : SessionRequest
    {
        private readonly SessionRequest sessionRequest;
        private readonly SecureSessionBaseImpl session;
        private bool encryptedMessage = false;
        private bool signedMessage = false;
        private KeyParameter secretKey = null;
        private AsymmetricKeyParameter privateKey = null;

        public SecureSessionRequestHolder(SessionRequest sessionRequest, SecureSessionBaseImpl session)
        {
            this.sessionRequest = sessionRequest;
            this.session = session;
        }

        /// <summary>
        /// SendAsyncResponse needs both a wrapped request and a session, so holders from this
        /// constructor are used only through their getters and setters.
        /// </summary>
        public SecureSessionRequestHolder()
        {
            this.sessionRequest = null;
        }

        public void SendAsyncResponse(Message msg)
        {
            // The flags and keys default to unprotected and null, so a holder that Process never
            // filled passes the reply through Prepare unchanged.
            msg = session.Prepare(msg, privateKey, secretKey, encryptedMessage, signedMessage);
            sessionRequest.SendAsyncResponse(msg);
        }

        public bool isEncryptedMessage()
        {
            return encryptedMessage;
        }

        public void setEncryptedMessage(bool encryptedMessage)
        {
            this.encryptedMessage = encryptedMessage;
        }

        public bool isSignedMessage()
        {
            return signedMessage;
        }

        public void setSignedMessage(bool signedMessage)
        {
            this.signedMessage = signedMessage;
        }

        public KeyParameter getSecretKey()
        {
            return secretKey;
        }

        public void setSecretKey(KeyParameter secretKey)
        {
            this.secretKey = secretKey;
        }

        public AsymmetricKeyParameter getPrivateKey()
        {
            return privateKey;
        }

        public void setPrivateKey(AsymmetricKeyParameter privateKey)
        {
            this.privateKey = privateKey;
        }
    }
}
