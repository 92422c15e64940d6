/*
 * Connects one client to a distributor service and bridges its session to the client validation
 * storage. Start wires up the converter, the session, the send delegates and the database, then
 * starts the session. Session callbacks turn each incoming message into property and value byte
 * arrays. They pass these to the storage together with the object held by refWrapper. Outgoing
 * sends take the reverse path and are allowed only while readyToSend is set, which
 * SessionEstablished sets and SessionLost clears.
 */
using System;
using QuaneRia.OTS;
using QuaneRia.MD2.Session;
using QuaneRia.MD2.Session.Impl;
using QuaneRia.Utils;
using log4net;

namespace ELRARIO.Internal.MH.Client
{
    internal class MHClientListener : MHClient, IDisposable, ClientSessionListener
    {
        private ClientSession clientSession;
        private Common.MessageConverter msgConverter;
        private RefererenceWrapper refWrapper;
        private Validation.CSSA.ClientValidationStorage clientStorage;
        private Logging.Logger logger;
        /// <summary>
        /// Written by the session callbacks and read by the send methods.
        /// </summary>
        private AtomicBoolean readyToSend = new AtomicBoolean(false);

        internal MHClientListener(RefererenceWrapper reference, Validation.CSSA.ClientValidationStorage storage, Logging.Logger log)
        {
            this.refWrapper = reference;
            this.clientStorage = storage;
            this.logger = log;
        }

        #region Interface Impl - CSSA
        /// <summary>
        /// Must run before Stop or any send, because it creates clientSession and msgConverter. The
        /// delegates are registered before the session starts, so handlers of the connected event
        /// can already send.
        /// </summary>
        public void Start()
        {
            msgConverter = new Common.MessageConverter(logger, clientStorage.ServiceURL, clientStorage.ServiceName);

            clientSession = new ClientSessionImpl(clientStorage.ServiceURL, clientStorage.ServiceName, this);
            clientSession.SetFeedAdaptersPath(DefaultsAndConstants.DefaultFeedAdapterPath);

            clientStorage.SetDelegates(SendMessage, SendRequest);

            // The session updates the new database, and the converter uses the returned database,
            // not the original.
            Database db = Common.DatabaseManager.CreateSessionDatabase();
            db = clientSession.UpdateDatabase(db);
            msgConverter.SetDatabase(db);

            // Any start failure is replaced by an ELRARIOCommunicationException, and the original
            // exception is not kept.
            try
            {
                clientSession.Start();
            }
            catch
            {
                throw new Exceptions.ELRARIOCommunicationException("Client can not start. Could not find the ELRARIO Distributor at the specified URL.");
            }
        }

        public void Stop()
        {
            clientSession.Stop();
        }

        /// <summary>
        /// Disposes only the storage and clears the field. Call Stop first, because the session
        /// callbacks use clientStorage.
        /// </summary>
        public void Dispose()
        {
            clientStorage.Dispose();
            clientStorage = null;
        }
        #endregion Interface Impl - CSSA

        #region "ClientSessionListener Implementation"
        public void SessionEstablished()
        {
            object reference = refWrapper.Reference;
            if (reference != null)
            {
                // Ready before the event, so that its handlers can send.
                readyToSend.Value = true;
                clientStorage.SendConnected(reference);
            }
        }

        /// <summary>
        /// The disconnected event is raised while readyToSend is still true, and the flag is
        /// cleared only afterwards.
        /// </summary>
        public void SessionLost()
        {
            object reference = refWrapper.Reference;
            if (reference != null)
            {
                clientStorage.SendDisconnected(reference);
                readyToSend.Value = false;
            }
        }

        /// <summary>
        /// The message is converted even when the reference is gone, and is then dropped.
        /// </summary>
        public void AsyncMessageArrived(Message message)
        {
            byte[] properties = null;
            byte[] values = null;

            msgConverter.GetArrays(message, out properties, out values);

            object reference = refWrapper.Reference;
            if (reference != null)
            {
                clientStorage.SendMessage(reference, properties, values);
            }
        }

        /// <summary>
        /// When the reference is gone, the return arrays stay null and GetMessage builds the reply
        /// from them.
        /// </summary>
        public Message SyncRequestArrived(Message message)
        {
            byte[] properties = null;
            byte[] values = null;

            byte[] propertiesReturn = null;
            byte[] valuesReturn = null;

            msgConverter.GetArrays(message, out properties, out values);

            object reference = refWrapper.Reference;
            if (reference != null)
            {
                clientStorage.SendSyncRequest(reference, properties, values, out propertiesReturn, out valuesReturn);
            }

            return msgConverter.GetMessage(propertiesReturn, valuesReturn);
        }
        #endregion "ClientSessionListener Implementation"

        #region Internal methods
        /// <summary>
        /// Called by the storage through the delegate registered in Start. If the session is not
        /// ready, it logs and throws instead of sending.
        /// </summary>
        internal void SendMessage(byte[] properties, byte[] values)
        {
            if (readyToSend.Value)
            {
                Message m = msgConverter.GetMessage(properties, values, String.Empty);
                clientSession.SendAsyncMessage(m);
            }
            else
            {
                string message = "The connection to the server is not fully ready to send messages.";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }
        }

        /// <summary>
        /// Waits on SendSyncRequest for the reply. An error message in the response is logged and
        /// thrown; otherwise the reply is split into the two out arrays.
        /// </summary>
        internal void SendRequest(byte[] properties, byte[] values, out byte[] propertiesReturn, out byte[] valuesReturn)
        {
            if (readyToSend.Value)
            {
                Message m = msgConverter.GetMessage(properties, values, String.Empty);
                ResponseMessage r = clientSession.SendSyncRequest(m);
                if (r.GetErrorMessage() != null)
                {
                    string message = "An error occurred while sending request. Error: \"" + r.GetErrorMessage().GetErrorMessageString() + "\"";
                    this.logger.Get().Error(message);
                    throw new Exceptions.ELRARIOCommunicationException(message);
                }
                Message mr = r.GetMsg();

                msgConverter.GetArrays(mr, out propertiesReturn, out valuesReturn, String.Empty);
            }
            else
            {
                string message = "The connection to the server is not fully ready to send requests.";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }
        }
        #endregion Internal methods

        #region Interface Impl - SOA
        /// <summary>
        /// Part of the listener interface for the SOA mode; this listener rejects it with
        /// NotSupportedException.
        /// </summary>
        public void AsyncRequestArrived(global::QuaneRia.OTS.Message message, global::QuaneRia.MD2.Session.SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }
        #endregion Interface Impl - SOA
    }
}
