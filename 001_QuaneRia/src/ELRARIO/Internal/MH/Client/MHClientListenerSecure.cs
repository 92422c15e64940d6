/*
 * Connects a ClientValidationStorage to a QuaneRia client session that may be secure,
 * authenticated, both or neither. Start builds the message converter and the session from the
 * storage's URL, service name, credentials and keys. It then hands SendMessage and SendRequest
 * back to the storage as its send delegates. Incoming messages and sync requests become property
 * and value byte arrays and go to the storage together with the object held by the reference
 * wrapper; nothing is forwarded once that object is gone. Outgoing traffic is allowed only while
 * readyToSend is true, which the handshake callback sets and SessionLost clears.
 */
using ELRARIO.Exceptions;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.MH.Common;
using ELRARIO.Internal.Validation.CSSA;
using QuaneRia.MD2.Session;
using QuaneRia.MD2.Session.Impl;
using QuaneRia.OTS;
using QuaneRia.Utils;
using System;
using Logger = ELRARIO.Internal.Logging.Logger;

namespace ELRARIO.Internal.MH.Client
{
    internal class MHClientListenerSecure : MHClient, IDisposable, ClientSecureSessionListener, ClientSessionListener
    {
        #region -Variables-

        private ClientSecureSession clientSession;
        private MessageConverter msgConverter;
        private RefererenceWrapper refWrapper;
        private ClientValidationStorage clientStorage;
        private Logger logger;
        /// <summary>
        /// Starts false. It is set only by a successful SecureSessionHandshakeDone, cleared by
        /// SessionLost, and read by both send methods.
        /// </summary>
        private AtomicBoolean readyToSend = new AtomicBoolean(false);
        /// <summary>
        /// useSecure picks the secure or the plain send calls. Together with useAuthentication it
        /// decides which callback reports Connected and whether Authenticated is reported at all.
        /// </summary>
        private bool useSecure;
        private bool useAuthentication;

        #endregion

        #region -Constructors-

        /// <summary>
        /// Only stores its arguments. The converter and session exist only after Start, so Stop and
        /// the send methods need Start to have run first.
        /// </summary>
        internal MHClientListenerSecure(RefererenceWrapper reference, ClientValidationStorage storage, Logger log, bool secure, bool authentication)
        {
            this.refWrapper = reference;
            this.clientStorage = storage;
            this.logger = log;
            this.useSecure = secure;
            this.useAuthentication = authentication;
        }

        #endregion

        #region --Publics--

        #region --Start--

        public void Start()
        {
            this.msgConverter = new MessageConverter(this.logger, this.clientStorage.ServiceURL, this.clientStorage.ServiceName);
            // The converter and session are built from the same URL and service name. The session
            // gets this object as its listener, so all the callbacks below arrive here.
            this.clientSession = new ClientSecureSessionImpl(this.clientStorage.ServiceURL, this.clientStorage.ServiceName, this, this.clientStorage.Username, this.clientStorage.Password, this.clientStorage.ClientEncryptedPrivateKey, this.clientStorage.ServerPublicKey);
            this.clientSession.SetFeedAdaptersPath(DefaultsAndConstants.DefaultFeedAdapterPath);
            // From here on, the storage's outgoing calls land in SendMessage and SendRequest.
            this.clientStorage.SetDelegates(this.SendMessage, this.SendRequest);
            // A fresh session database is passed through the session, and the result is given to
            // the converter, so message building and parsing use the session's version of it.
            Database database = MH.Common.DatabaseManager.CreateSessionDatabase();
            database = this.clientSession.UpdateDatabase(database);
            this.msgConverter.SetDatabase(database);

            try
            {
                // Any failure to start is replaced by a communication exception with a fixed text;
                // the original exception is not kept.
                this.clientSession.Start();
            }
            catch
            {
                throw new ELRARIO.Exceptions.ELRARIOCommunicationException("Client can not start. Could not find the ELRARIO Distributor at the specified URL.");
            }
        }

        #endregion

        #region --Stop--

        public void Stop()
        {
            this.clientSession.Stop();
        }

        #endregion

        #region --Dispose--

        /// <summary>
        /// Releases only the storage; the session is ended through Stop, which Dispose does not
        /// call.
        /// </summary>
        public void Dispose()
        {
            this.clientStorage.Dispose();
            this.clientStorage = null;
        }

        #endregion
        #endregion

        #region -ClientSecureSessionListener-

        /// <summary>
        /// Reports Connected here unless the session is secure without authentication, in which
        /// case the handshake callback reports it. Example: useSecure true and useAuthentication
        /// false returns early; both false, or authentication on, sends Connected now.
        /// </summary>
        public void SessionEstablished()
        {
            // Each callback acts only while the wrapped object is still present; a null reference
            // means the event is dropped.
            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                if (!this.useAuthentication && this.useSecure)//if secure but not authn then the SecureSessionHandshakeDone method is not called so do it here
                    return;

                this.clientStorage.SendConnected(reference);
            }
        }

        public void SessionLost()
        {
            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                // Cleared before the Disconnected notice, so any send attempted from this point
                // throws instead of using the lost session.
                this.readyToSend.Value = false;

                this.clientStorage.SendDisconnected(reference);
            }
        }

        /// <summary>
        /// With an error, authentication mode reports Authenticated false; otherwise nothing is
        /// reported and readyToSend keeps its value. Without an error, sending is enabled. Then
        /// authentication reports Authenticated true, secure-only reports Connected, and the plain
        /// mode adds nothing because SessionEstablished already sent Connected.
        /// </summary>
        public void SecureSessionHandshakeDone(string meta, ErrorMessage error)
        {
            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                if (error != null)
                {
                    if (this.useAuthentication)//false here means no secure and no authentication but secure session was established.
                        this.clientStorage.SendAuthenticated(reference, meta, false);
                }
                else//if you have error and authn thats bad but if you dont then you are ready to send messages securely
                {
                    this.readyToSend.Value = true;

                    if (this.useAuthentication)
                    {
                        this.clientStorage.SendAuthenticated(reference, meta, true);//this is ok either secure or not
                    }
                    else if (this.useSecure) //succeeded but no authn then do the connected here
                    {
                        this.clientStorage.SendConnected(reference);
                    }
                }
            }
        }

        /// <summary>
        /// The message is converted before the reference check, so it is parsed even when no object
        /// is left to receive it.
        /// </summary>
        public void AsyncSecureMessageArrived(Message message)
        {
            byte[] properties = null;
            byte[] values = null;
            this.msgConverter.GetArrays(message, out properties, out values);

            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                this.clientStorage.SendMessage(reference, properties, values);
            }
        }

        /// <summary>
        /// If the wrapped object is gone, the return arrays stay null and are still handed to the
        /// converter to build the reply.
        /// </summary>
        public Message SyncSecureRequestArrived(Message message)
        {
            byte[] msgProperties = null;
            byte[] msgValues = null;
            byte[] propertiesReturn = null;
            byte[] valuesReturn = null;

            this.msgConverter.GetArrays(message, out msgProperties, out msgValues);

            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                this.clientStorage.SendSyncRequest(reference, msgProperties, msgValues, out propertiesReturn, out valuesReturn);
            }

            return this.msgConverter.GetMessage(propertiesReturn, valuesReturn);
        }

        #endregion

        #region -Overriden MHClient Methods-
        /// <summary>
        /// Plain-session counterparts of the two secure handlers above, with the same conversion
        /// and forwarding.
        /// </summary>
        public void AsyncMessageArrived(Message message)
        {
            byte[] properties = null;
            byte[] values = null;
            this.msgConverter.GetArrays(message, out properties, out values);

            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                this.clientStorage.SendMessage(reference, properties, values);
            }
        }
        public Message SyncRequestArrived(Message message)
        {
            byte[] msgProperties = null;
            byte[] msgValues = null;
            byte[] propertiesReturn = null;
            byte[] valuesReturn = null;

            this.msgConverter.GetArrays(message, out msgProperties, out msgValues);

            object reference = this.refWrapper.Reference;
            if (reference != null)
            {
                this.clientStorage.SendSyncRequest(reference, msgProperties, msgValues, out propertiesReturn, out valuesReturn);
            }

            return this.msgConverter.GetMessage(propertiesReturn, valuesReturn);
        }
        #endregion

        #region -Internals-

        #region --SendMessage---

        /// <summary>
        /// Builds a message from the arrays and sends it the secure or the plain way according to
        /// useSecure. Before the handshake succeeds, or after the session is lost, it logs an error
        /// and throws ELRARIOCommunicationException instead of sending.
        /// </summary>
        internal void SendMessage(byte[] properties, byte[] values)
        {
            Message msg;

            if (readyToSend.Value)
            {
                msg = this.msgConverter.GetMessage(properties, values, String.Empty);
                if (useSecure)
                {
                    this.clientSession.SendSecureAsyncMessage(msg);
                }
                else
                {
                    this.clientSession.SendAsyncMessage(msg);
                }
            }
            else
            {
                string msgError = "The connection to the server is not fully ready to send messages.";
                this.logger.Get().Error(msgError);
                throw new ELRARIOCommunicationException(msgError);
            }
        }

        #endregion

        #region --SendRequest---

        /// <summary>
        /// Synchronous form of SendMessage: the same readiness check and the same secure or plain
        /// choice, then it waits for the response. The out arrays are filled only on success; every
        /// other path throws.
        /// </summary>
        internal void SendRequest(byte[] properties, byte[] values, out byte[] propertiesReturn, out byte[] valuesReturn)
        {
            Message msg;
            ResponseMessage responseMsg;
            String msgError;

            if (readyToSend.Value)
            {
                msg = this.msgConverter.GetMessage(properties, values, String.Empty);
                responseMsg = null;
                if (this.useSecure)
                {
                    responseMsg = this.clientSession.SendSecureSyncRequest(msg);
                }
                else
                {
                    responseMsg = this.clientSession.SendSyncRequest(msg);
                }

                // An error in the response is turned into a ELRARIOCommunicationException carrying the
                // hub's error text.
                if (responseMsg.GetErrorMessage() != null)
                {
                    msgError = "An error occurred while sending request. Error: \"" + responseMsg.GetErrorMessage().GetErrorMessageString() + "\"";
                    this.logger.Get().Error(msgError);
                    throw new ELRARIOCommunicationException(msgError);
                }

                // The reply's inner message is unpacked into the two out arrays that the caller
                // receives.
                Message responseMsgReturn = responseMsg.GetMsg();
                this.msgConverter.GetArrays(responseMsgReturn, out propertiesReturn, out valuesReturn, String.Empty);
            }
            else
            {
                msgError = "The connection to the server is not fully ready to send requests.";
                this.logger.Get().Error(msgError);
                throw new ELRARIOCommunicationException(msgError);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// The session callbacks from here on are not handled by this listener; each one throws
        /// NotSupportedException back into the session if it is called.
        /// </summary>
        public void AsyncSecureRequestArrived(Message message, SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }

        public void AsyncSignedMessageArrived(Message message)
        {
            throw new NotSupportedException();
        }

        public void AsyncSignedRequestArrived(Message message, SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }

        public void AsyncSignedSecureMessageArrived(Message message)
        {
            throw new NotSupportedException();
        }

        public void AsyncSignedSecureRequestArrived(Message message, SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }

        public void AsyncRequestArrived(Message message, SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }

        public Message SyncSignedRequestArrived(Message message)
        {
            throw new NotSupportedException();
        }

        public Message SyncSignedSecureRequestArrived(Message message)
        {
            throw new NotSupportedException();
        }
    }
}
