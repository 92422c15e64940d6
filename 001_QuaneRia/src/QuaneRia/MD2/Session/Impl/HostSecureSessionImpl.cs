/*
 * Wraps a plain host session with signing, symmetric encryption and a credential handshake. The
 * inner HostSessionImpl is built with this object as its listener, so every host event enters here
 * first. Handshake requests are answered directly, and all other traffic is unwrapped by Process
 * and passed to the secure listener. Outgoing calls go through Prepare with the host private key
 * and the symmetric key stored on the client's SessionIdImpl, then down to the inner session.
 * Those per-client keys are set only by a successful handshake, so secure sends to a client must
 * come after it.
 */
namespace QuaneRia.MD2.Session.Impl
{
    using System;

    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Parameters;

    using QuaneRia.OTS;
    using QuaneRia.Utils;

    internal class HostSecureSessionImpl : SecureSessionBaseImpl, HostSessionListener, HostSecureSession, HostSession, Session
    {
        /// <summary>
        /// The inner session that does the transport work; every send, Start, Stop and database
        /// update is delegated to it.
        /// </summary>
        private readonly HostSession hostSession;
        private readonly HostSecureSessionAuthenticationProvider provider;
        /// <summary>
        /// Host private key, parsed once from the key string. It reads handshakes, signs outgoing
        /// messages and serves as the private key for replies to incoming requests.
        /// </summary>
        private readonly AsymmetricKeyParameter hostKey;
        private readonly HostSecureSessionListener listener;

        public HostSecureSessionImpl(string uri, long uniqueId, string serviceName, HostSecureSessionListener listener, long syncTimeout, long cleanupTimeout, HostSecureSessionAuthenticationProvider provider, string hostKey)
        {
            this.listener = listener;
            this.provider = provider;
            this.hostKey = SecurityManager.GetPrivateKey(hostKey);

            // Passing this as the listener routes the inner session's events into the methods
            // below rather than straight to the secure listener.
            this.hostSession = new HostSessionImpl(uri, uniqueId, serviceName, this, syncTimeout, cleanupTimeout);
        }

        public HostSecureSessionImpl(string uri, string serviceName, HostSecureSessionListener listener, HostSecureSessionAuthenticationProvider provider, string hostKey)
        {
            this.listener = listener;
            this.provider = provider;
            this.hostKey = SecurityManager.GetPrivateKey(hostKey);

            this.hostSession = new HostSessionImpl(uri, serviceName, this);
        }

        //***********************
        //     Host Decoration
        //***********************

        public void SendSecureAsyncMessage(OTS.Message msg, SessionId clientSessionId)
        {
            // Encrypted but not signed: the encrypt flag is true and the sign flag is false. The
            // session id must be a SessionIdImpl, or the cast throws InvalidCastException.
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, false);
            this.SendAsyncMessage(msg, clientSessionId);
        }

        public void SendSecureAsyncRequest(OTS.Message msg, SessionId clientSessionId, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, false);
            // The caller's response handler is wrapped together with this client's public and
            // symmetric keys and this session.
            this.SendAsyncRequest(msg, clientSessionId, new SecureSessionResponseHolder(sessionResponse, ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey(), this));
        }

        public ResponseMessage SendSecureSyncRequest(OTS.Message msg, SessionId clientSessionId)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, false);
            // The reply is unwrapped with the client's public key for the signature check and its
            // symmetric key for decryption. A reply that fails the signature check is returned as
            // a response built from a null message.
            return this.Decode(this.SendSyncRequest(msg, clientSessionId), ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey());
        }

        public void SendSignedSecureAsyncMessage(OTS.Message msg, SessionId clientSessionId)
        {
            // Signed and encrypted: Prepare signs the serialized message first, then encrypts the
            // signed holder.
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, true);
            this.SendAsyncMessage(msg, clientSessionId);
        }

        public void SendSignedSecureAsyncRequest(OTS.Message msg, SessionId clientSessionId, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, true);
            this.SendAsyncRequest(msg, clientSessionId, new SecureSessionResponseHolder(sessionResponse, ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey(), this));
        }

        public ResponseMessage SendSignedSecureSyncRequest(OTS.Message msg, SessionId clientSessionId)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), true, true);
            return this.Decode(this.SendSyncRequest(msg, clientSessionId), ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey());
        }

        public void SendSignedAsyncMessage(OTS.Message msg, SessionId clientSessionId)
        {
            // Signed only: the symmetric key is passed but not used, because the encrypt flag is
            // false.
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), false, true);
            this.SendAsyncMessage(msg, clientSessionId);
        }

        public void SendSignedAsyncRequest(OTS.Message msg, SessionId clientSessionId, SessionResponse sessionResponse)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), false, true);
            this.SendAsyncRequest(msg, clientSessionId, new SecureSessionResponseHolder(sessionResponse, ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey(), this));
        }

        public ResponseMessage SendSignedSyncRequest(OTS.Message msg, SessionId clientSessionId)
        {
            msg = this.Prepare(msg, this.hostKey, ((SessionIdImpl)clientSessionId).GetClientSymKey(), false, true);
            return this.Decode(this.SendSyncRequest(msg, clientSessionId), ((SessionIdImpl)clientSessionId).GetClientAsymKey(), ((SessionIdImpl)clientSessionId).GetClientSymKey());
        }

        //**************************
        //     HostSession Event
        //**************************

        public void SessionEstablished(SessionId sessionId)
        {
            // Connection events are forwarded unchanged; no key setup happens here.
            this.listener.SessionEstablished(sessionId);
        }

        public void SessionLost(SessionId sessionId)
        {
            this.listener.SessionLost(sessionId);
        }

        public void AsyncMessageArrived(OTS.Message message, SessionId sessionId)
        {
            // This holder has no inner request. It only collects the flags Process finds, since an
            // async message takes no reply.
            SecureSessionRequestHolder secureSessionRequestHolder = new SecureSessionRequestHolder();
            this.Process(message, ((SessionIdImpl)sessionId).GetClientAsymKey(), this.hostKey, ((SessionIdImpl)sessionId).GetClientSymKey(), null, this.listener, sessionId, secureSessionRequestHolder, CallBackType.HostAsyncMessage);
        }

        public void AsyncRequestArrived(OTS.Message message, SessionId sessionId, SessionRequest sessionRequest)
        {
            // A request carrying the handshake record is a login attempt and is answered here; any
            // other request is ordinary traffic for Process.
            OTS.RecordValue recordValue = (OTS.RecordValue)SecureSessionBaseImpl.GetValueByRecord(message, this.recordHandshake);
            if (recordValue != null)
            {
                byte[] encryptedPayload = recordValue.Value.ArrayDelta.Value.ArrI8AsU8;
                byte[] payload;
                try
                {
                    // Only the host private key can decrypt the handshake payload. Any failure
                    // here is answered with an authentication failure reply.
                    payload = SecurityManager.DecryptASK(encryptedPayload, this.hostKey);
                }
                catch (Exception)
                {
                    // A client key of another pair can't be read with this host's key.
                    this.handleAuthenticationFailed(sessionRequest, sessionId);
                    return;
                }
                string payloadStr = null;
                try
                {
                    payloadStr = System.Text.Encoding.UTF8.GetString(payload);
                }
                catch (System.Exception)
                {
                }
                // The decrypted text is split on newlines into four parts: user name, password,
                // hex of the client secret key encrypted for the host, and the client symmetric
                // key string.
                String[] payloadStrSplitted = payloadStr.Split("\n".ToCharArray());
                string clientUsername = payloadStrSplitted[0];
                string clientPassword = payloadStrSplitted[1];
                string clientEncryptedSecKey = payloadStrSplitted[2];
                string clientEncryptedSymKey = payloadStrSplitted[3];

                string response = SecureSessionBaseImpl.successfulAuthentication;
                // The checks run in order: credentials, then the registered client public key,
                // then the key pair test. The first failure sends FAILED and stops the handshake.
                bool checkResult = this.provider.CheckCredential(clientUsername, clientPassword, sessionId);

                if (!checkResult)
                {
                    this.handleAuthenticationFailed(sessionRequest, sessionId);
                    return;
                }

                string clientPubKey = this.provider.GetClientAsymKey(clientUsername, sessionId);
                if (clientPubKey == null)
                {
                    this.handleAuthenticationFailed(sessionRequest, sessionId);
                    return;
                }
                AsymmetricKeyParameter clnPubKey = SecurityManager.GetPublicKey(clientPubKey);

                // The client secret key is decrypted with the host key, and its hex form is echoed
                // back in the success response.
                byte[] encryptedClientSecKey = SecurityManager.HexDecode(clientEncryptedSecKey);
                byte[] clientSecKey = SecurityManager.DecryptASK(encryptedClientSecKey, this.hostKey);
                string str_clientSecKey = SecurityManager.HexEncode(clientSecKey);

                // Proves that the decrypted secret key pairs with the registered public key. A
                // fixed string is encrypted with the public key, decrypted with the secret key and
                // compared byte for byte. A length or byte mismatch, or any parsing error, lands
                // in the catch and is reported as an authentication failure.
                try
                {
                    byte[] clientEncryptionValidationStr = null;
                    clientEncryptionValidationStr = System.Text.Encoding.UTF8.GetBytes("b@NeT.NeT");
                    byte[] hostEncryptionValidationStr = SecurityManager.EncryptASK(clientEncryptionValidationStr, clnPubKey);
                    AsymmetricKeyParameter decryptedClientSecKey = SecurityManager.GetPrivateKey(clientSecKey);
                    byte[] decryptedClientEncryptionValidationStr = SecurityManager.DecryptASK(hostEncryptionValidationStr, decryptedClientSecKey);

                    if (clientEncryptionValidationStr.Length != decryptedClientEncryptionValidationStr.Length)
                    {
                        throw new Exception();
                    }
                    for (int i = 0; i < clientEncryptionValidationStr.Length; i++)
                    {
                        if (clientEncryptionValidationStr[i] != decryptedClientEncryptionValidationStr[i])
                        {
                            throw new Exception();
                        }
                    }
                }
                catch (Exception)
                {
                    this.handleAuthenticationFailed(sessionRequest, sessionId);
                    return;
                }

                // Metadata defaults to N/A when the provider has none. It is sent, and reported to
                // the listener, as hex of its UTF-8 bytes.
                string clientMetaData = this.provider.GetClientMetaData(clientUsername, sessionId);
                if (clientMetaData == null)
                {
                    clientMetaData = "N/A";
                }
                byte[] clientMetaDataInBytes = null;
                try
                {
                    clientMetaDataInBytes = System.Text.Encoding.UTF8.GetBytes(clientMetaData);
                }
                catch (System.Exception)
                {
                }
                string str_clientMetaDataInBytes = SecurityManager.HexEncode(clientMetaDataInBytes);
                // Success response layout, one item per line: SUCCESS, the hex secret key and the
                // hex metadata. It is encrypted with the client's symmetric key, not the host key,
                // and carried in the handshake record.
                response += "\n" + str_clientSecKey + "\n" + str_clientMetaDataInBytes;
                byte[] responseBytes = null;
                try
                {
                    responseBytes = System.Text.Encoding.UTF8.GetBytes(response);
                }
                catch (System.Exception)
                {
                }
                KeyParameter clientSymKey = SecurityManager.GetSKey(clientEncryptedSymKey);
                byte[] encryptedResponseBytes = SecurityManager.EncryptSK(responseBytes, clientSymKey);
                OTS.Message responseOTSMessage = this.database.CreateMessage();
                responseOTSMessage.AddValue(OTS.RecordValue.Create(this.recordHandshake, OTS.Value.Create(OTS.ArrayDelta.CreateImage(encryptedResponseBytes.Length, OTS.Value.CreateI8ArrFromU8(encryptedResponseBytes))), true));

                SessionIdImpl sessionIdImpl = (SessionIdImpl)sessionId;
                // Storing both client keys on the session id lets later sends and Process calls
                // for this client sign, verify, encrypt and decrypt. This happens before the
                // response is sent.
                sessionIdImpl.SetClientAsymKey(clnPubKey);
                sessionIdImpl.SetClientSymKey(clientSymKey);

                sessionRequest.SendAsyncResponse(responseOTSMessage);
                // The listener gets the hex metadata and no error.
                this.listener.SecureSessionHandshakeDone(sessionId, str_clientMetaDataInBytes, null);
            }
            else
            {
                // The holder wraps the raw request and this session. A listener reply therefore
                // goes through Prepare with the same encryption and signing flags the request
                // arrived with.
                this.Process(message, ((SessionIdImpl)sessionId).GetClientAsymKey(), this.hostKey, ((SessionIdImpl)sessionId).GetClientSymKey(), null, this.listener, sessionId, new SecureSessionRequestHolder(sessionRequest, this), CallBackType.HostAsyncRequest);
            }
        }

        public OTS.Message SyncRequestArrived(OTS.Message message, SessionId sessionId)
        {
            SecureSessionRequestHolder secureSessionRequestHolder = new SecureSessionRequestHolder();
            // Process records the request's flags and keys in the holder. The listener's reply is
            // then protected the same way: signed with the host key and encrypted with this
            // client's symmetric key.
            OTS.Message msg = this.Process(message, ((SessionIdImpl)sessionId).GetClientAsymKey(), this.hostKey, ((SessionIdImpl)sessionId).GetClientSymKey(), null, this.listener, sessionId, secureSessionRequestHolder, CallBackType.HostSyncRequest);
            return this.Prepare(msg, secureSessionRequestHolder.getPrivateKey(), secureSessionRequestHolder.getSecretKey(), secureSessionRequestHolder.isEncryptedMessage(), secureSessionRequestHolder.isSignedMessage());
        }

        //**************************
        //     HostSession Request
        //**************************

        public void SendAsyncMessage(OTS.Message msg, SessionId clientSessionId)
        {
            // Plain sends, used by the secure variants after Prepare; calling them directly sends
            // the message without any protection.
            this.hostSession.SendAsyncMessage(msg, clientSessionId);
        }

        public void SendAsyncRequest(OTS.Message msg, SessionId clientSessionId, SessionResponse sessionResponse)
        {
            this.hostSession.SendAsyncRequest(msg, clientSessionId, sessionResponse);
        }

        public ResponseMessage SendSyncRequest(OTS.Message msg, SessionId clientSessionId)
        {
            return this.hostSession.SendSyncRequest(msg, clientSessionId);
        }

        public void Start()
        {
            this.hostSession.Start();
        }

        public void Stop()
        {
            this.hostSession.Stop();
        }

        public void SetFeedAdaptersPath(string feedAdaptersPath)
        {
            hostSession.SetFeedAdaptersPath(feedAdaptersPath);
        }

        protected override OTS.Database SuperUpdateDatabase(OTS.Database source)
        {
            // The base UpdateDatabase calls this after adding the security records; the inner
            // session's result becomes the database used to build messages.
            return this.hostSession.UpdateDatabase(source);
        }

        private void handleAuthenticationFailed(SessionRequest sessionRequest, SessionId sessionId)
        {
            // The failure reply is the plain FAILED text in the handshake record, unencrypted. No
            // client keys are stored on the session id.
            string response = unsuccessfulAuthentication;
            byte[] responseBytes = null;
            try
            {
                responseBytes = System.Text.Encoding.UTF8.GetBytes(response);
            }
            catch (System.Exception)
            {
            }
            OTS.Message responseOTSMessage = this.database.CreateMessage();
            responseOTSMessage.AddValue(OTS.RecordValue.Create(this.recordHandshake, OTS.Value.Create(OTS.ArrayDelta.CreateImage(responseBytes.Length, OTS.Value.CreateI8ArrFromU8(responseBytes))), true));

            sessionRequest.SendAsyncResponse(responseOTSMessage);
            // The listener receives null metadata and an AuthenticationFailed error.
            this.listener.SecureSessionHandshakeDone(sessionId, null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
        }
    }
}
