using System;
using System.Text;

using QuaneRia.OTS;
using QuaneRia.Utils;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;


namespace QuaneRia.MD2.Session.Impl
{
    /// <summary>
    /// Layers handshake, encryption and signing over a plain ClientSession. This object is that
    /// session's listener and forwards its events after processing them.
    /// </summary>
    internal class ClientSecureSessionImpl : SecureSessionBaseImpl, ClientSessionListener, ClientSecureSession
    {
        private ClientSession clientSession;
        private string clientIdentifierHash;
        private string clientPasswordHash;
        private string clientAsymKeyEncrypted;
        /// <summary>
        /// This stays null until setAsymmetricKey is called, and Prepare and Process receive
        /// whatever value it holds at that time.
        /// </summary>
        private AsymmetricKeyParameter clientAsymKey;
        private AsymmetricKeyParameter hostKey;
        private ClientSecureSessionListener listener;
        private byte[] symKeyBin;
        private KeyParameter symKey;

        /**
         * Creates a new <CODE>Session</CODE> base implementation class.
         * @param uri <CODE>URI</CODE> of the connection. Valid ones based on TCP and HTTP are:<p>
         * <B>mhtcp://host:port</B> - for TCP connection or<p>
         * <B>mhhttp://host:port/path</B> - for HTTP connection
         * @param serviceName Name of the service to connect to.
         * @param listener An object implementing a callback interface for asynchronous message,
         * <CODE>Session</CODE> established and lost.
         * @param syncTimeout Timeout for waiting sync responses.
         * @param cleanupTimeout Cleaning limit time for storing messages waiting for an asynchronous
         * response. If this timeout hits, <CODE>ErrorTimeout</CODE> response will be deliverd
         * to the listener and the transited message removed form the callback table.
         */
        public ClientSecureSessionImpl(string uri, long uniqueId, string serviceName, ClientSecureSessionListener listener, long syncTimeout, long cleanupTimeout,
                             string clientIdentifierHash, string clientPasswordHash, string clientAsymKeyEncrypted, string hostKey)
        {
            this.clientIdentifierHash = clientIdentifierHash;
            this.clientPasswordHash = clientPasswordHash;
            this.clientAsymKeyEncrypted = clientAsymKeyEncrypted;
            this.hostKey = SecurityManager.GetPublicKey(hostKey);
            this.listener = listener;

            // A fresh symmetric key is made for each session object and sent to the host during
            // the handshake.
            symKeyBin = SecurityManager.GenerateRandomSymmetricKey();
            symKey = SecurityManager.GetSKey(symKeyBin);

            clientSession = new ClientSessionImpl(uri, uniqueId, serviceName, this, syncTimeout, cleanupTimeout);
        }

        /**
            * Creates a new <CODE>Session</CODE> base implementation class.
            * @param uri <CODE>URI</CODE> of the connection. Valid ones based on TCP and HTTP are:<p>
            * <B>mhtcp://host:port</B> - for TCP connection or<p>
            * <B>mhhttp://host:port/path</B> - for HTTP connection
            * @param serviceName Name of the service to connect to.
            * @param listener An object implementing a callback interface for asynchronous message,
            * <CODE>Session</CODE> established and lost.
            */
        public ClientSecureSessionImpl(string uri, string serviceName, ClientSecureSessionListener listener,
            string clientIdentifierHash, string clientPasswordHash, string clientAsymKeyEncrypted, string hostKey)
        {
            this.clientIdentifierHash = clientIdentifierHash;
            this.clientPasswordHash = clientPasswordHash;
            this.clientAsymKeyEncrypted = clientAsymKeyEncrypted;
            this.hostKey = SecurityManager.GetPublicKey(hostKey);
            this.listener = listener;

            symKeyBin = SecurityManager.GenerateRandomSymmetricKey();
            symKey  = SecurityManager.GetSKey(symKeyBin);

            clientSession = new ClientSessionImpl(uri, serviceName, this);
        }

        public void SessionEstablished()
        {
            // The outer listener is told the session is up before the handshake request has even
            // been sent.
            listener.SessionEstablished();
            // The handshake payload is newline-separated fields ending in the hex-encoded
            // symmetric key. The field order has to match what the host parses.
            string data = clientIdentifierHash + "\n" + clientPasswordHash + "\n" + clientAsymKeyEncrypted + "\n" + SecurityManager.HexEncode(symKeyBin);
            byte[] dataToBytes = null;
            try
            {
                dataToBytes = System.Text.Encoding.UTF8.GetBytes(data);
            }
            catch (Exception)
            {
            }

            // The payload is encrypted with the host's public key, so only the host can read the
            // symmetric key.
            byte[] dataEncrypted = SecurityManager.EncryptASK(dataToBytes, this.hostKey);
            Message message = database.CreateMessage();
            message.AddValue(RecordValue.Create(recordHandshake, Value.Create(ArrayDelta.CreateImage(dataEncrypted.Length, Value.CreateI8ArrFromU8(dataEncrypted))), true));
            // The handshake reply is handled by ClientSecureSessionResponse, which is given the
            // symmetric key and this session.
            clientSession.SendAsyncRequest(message, new ClientSecureSessionResponse(recordHandshake, symKey, listener, this));
        }

        public void SessionLost()
        {
            listener.SessionLost();
        }

        public void AsyncMessageArrived(Message message)
        {
            SecureSessionRequestHolder messageContext = new SecureSessionRequestHolder();
            this.Process(message, this.hostKey, this.clientAsymKey, this.symKey, this.listener, null, null,
                    messageContext, CallBackType.ClientAsyncMessage);
        }

        public void AsyncRequestArrived(Message message, SessionRequest sessionRequest)
        {
            this.Process(message, this.hostKey, this.clientAsymKey, this.symKey, this.listener, null, null,
                    new SecureSessionRequestHolder(sessionRequest, this), CallBackType.ClientAsyncRequest);
        }

        public Message SyncRequestArrived(Message message)
        {
            SecureSessionRequestHolder messageContext = new SecureSessionRequestHolder();
            Message resultMessage = this.Process(message, this.hostKey, this.clientAsymKey, this.symKey, this.listener, null, null,
                    messageContext, CallBackType.ClientSyncRequest);
            // The reply is prepared with the same keys and the same encryption and signing flags
            // that Process recorded for the incoming request.
            return this.Prepare(resultMessage, messageContext.getPrivateKey(), messageContext.getSecretKey(), messageContext.isEncryptedMessage(), messageContext.isSignedMessage());
        }

        public void SendSecureAsyncMessage(Message msg)
        {
            // The four boolean pairs select the variant: encrypt only, encrypt and sign, or sign
            // only.
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, false);
            SendAsyncMessage(msg);
        }

        public void SendSecureAsyncRequest(Message msg, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, false);
            SendAsyncRequest(msg, new SecureSessionResponseHolder(sessionResponse, this.hostKey, symKey, this));
        }

        public ResponseMessage SendSecureSyncRequest(Message msg)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, false);
            // A sync reply is decoded here. Async replies are decoded by
            // SecureSessionResponseHolder.
            return this.Decode(SendSyncRequest(msg), this.hostKey, this.symKey);
        }

        public void SendSignedSecureAsyncMessage(Message msg)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, true);
            SendAsyncMessage(msg);
        }

        public void SendSignedSecureAsyncRequest(Message msg, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, true);
            SendAsyncRequest(msg, new SecureSessionResponseHolder(sessionResponse, this.hostKey, symKey, this));
        }

        public ResponseMessage SendSignedSecureSyncRequest(Message msg)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, true, true);
            return this.Decode(SendSyncRequest(msg), this.hostKey, this.symKey);
        }

        public void SendSignedAsyncMessage(Message msg)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, false, true);
            SendAsyncMessage(msg);
        }

        public void SendSignedAsyncRequest(Message msg, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, false, true);
            SendAsyncRequest(msg, new SecureSessionResponseHolder(sessionResponse, this.hostKey, symKey, this));
        }

        public ResponseMessage SendSignedSyncRequest(Message msg)
        {
            msg = this.Prepare(msg, this.clientAsymKey, this.symKey, false, true);
            return this.Decode(SendSyncRequest(msg), this.hostKey, this.symKey);
        }

        public void SendAsyncMessage(Message msg)
        {
            clientSession.SendAsyncMessage(msg);
        }

        public void SendAsyncRequest(Message msg, SessionResponse sessionResponse)
        {
            clientSession.SendAsyncRequest(msg, sessionResponse);
        }

        public ResponseMessage SendSyncRequest(Message msg)
        {
            return clientSession.SendSyncRequest(msg);
        }

        public void Start()
        {
            this.clientSession.Start();
        }

        public void Stop()
        {
            this.clientSession.Stop();
        }

        public void SetFeedAdaptersPath(String feedAdaptersPath)
        {
            clientSession.SetFeedAdaptersPath(feedAdaptersPath);
        }

        protected override QuaneRia.OTS.Database SuperUpdateDatabase(QuaneRia.OTS.Database source)
        {
            return clientSession.UpdateDatabase(source);
        }

        public void setAsymmetricKey(AsymmetricKeyParameter clientAsymKey)
        {
            this.clientAsymKey = clientAsymKey;
        }
    }
}
