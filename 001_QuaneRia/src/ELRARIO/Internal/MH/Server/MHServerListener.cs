/*
 * Hosts a distributor service for many clients and bridges each client session to the server
 * validation storage. Start wires up the converter, the host session, the send delegates and the
 * database, then starts the session. Each established session gets a ServerConnection, and its
 * ClientID is the name the application uses for that client. The two maps translate between that
 * ID and the session's SessionId. Incoming messages are converted to property and value byte
 * arrays tagged with the client ID. The application's sends find the connection by client ID and
 * go out only while it is ReadyToSend.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using QuaneRia.OTS;
using QuaneRia.MD2.Session;
using QuaneRia.MD2.Session.Impl;
using log4net;

namespace ELRARIO.Internal.MH.Server
{
    internal class MHServerListener : MHServer, IDisposable, HostSessionListener
    {
        private HostSession hostSession;
        private Common.MessageConverter msgConverter;
        private RefererenceWrapper refWrapper;
        private Validation.CSSA.ServerValidationStorage serverStorage;
        private Logging.Logger logger;

        /// <summary>
        /// The two maps are kept as inverses: session to connection, and client ID to session. Both
        /// are added and removed together. The session thread and the application's sends use them
        /// at once, so each is a concurrent map.
        /// </summary>
        private IDictionary<SessionId, ServerConnection> clientIDs = new ConcurrentDictionary<SessionId, ServerConnection>();
        private IDictionary<string, SessionId> sessionIDs = new ConcurrentDictionary<string, SessionId>();

        internal MHServerListener(RefererenceWrapper reference, Validation.CSSA.ServerValidationStorage storage, Logging.Logger log)
        {
            this.refWrapper = reference;
            this.serverStorage = storage;
            this.logger = log;
        }

        #region Interface Impl - CSSA
        /// <summary>
        /// Must run before Stop or any send. The delegates are registered before the session
        /// starts, so handlers of the connected event can reply to the new client.
        /// </summary>
        public void Start()
        {
            msgConverter = new Common.MessageConverter(logger, serverStorage.ServiceURL, serverStorage.ServiceName);

            hostSession = new HostSessionImpl(serverStorage.ServiceURL, serverStorage.ServiceName, this);
            hostSession.SetFeedAdaptersPath(DefaultsAndConstants.DefaultFeedAdapterPath);

            serverStorage.SetDelegates(SendMessage, SendRequest);

            Database db = Common.DatabaseManager.CreateSessionDatabase();
            db = hostSession.UpdateDatabase(db);
            msgConverter.SetDatabase(db);

            // Any start failure is replaced by an ELRARIOCommunicationException, and the original
            // exception is not kept.
            try
            {
                hostSession.Start();
            }
            catch
            {
                throw new Exceptions.ELRARIOCommunicationException("Server can not start. Could not find the ELRARIO Distributor at the specified URL.");
            }
        }

        public void Stop()
        {
            hostSession.Stop();
        }

        /// <summary>
        /// Disposes only the storage and clears the field. Stop should come first, because the
        /// session callbacks use serverStorage.
        /// </summary>
        public void Dispose()
        {
            serverStorage.Dispose();
            serverStorage = null;
        }
        #endregion Interface Impl - CSSA

        #region "HostSessionListener Implementation"
        /// <summary>
        /// If the sessionId is repeated, IDictionary.Add throws ArgumentException before the second
        /// map or the event is touched. ReadyToSend is set here only when a reference exists, and
        /// it is set before the connected event so its handlers can send to the new client.
        /// </summary>
        public void SessionEstablished(SessionId sessionId)
        {
            ServerConnection connection = new ServerConnection();
            clientIDs.Add(sessionId, connection);
            sessionIDs.Add(connection.ClientID, sessionId);

            object reference = refWrapper.Reference;
            if (reference != null)
            {
                connection.ReadyToSend = true;
                serverStorage.SendConnected(reference, connection.ClientID);
            }
        }

        /// <summary>
        /// Both map entries are removed before the disconnected event. Sends to this client from
        /// its handlers therefore fail with the no-connection error. An unknown sessionId is
        /// ignored.
        /// </summary>
        public void SessionLost(SessionId sessionId)
        {
            ServerConnection connection = null;
            if (clientIDs.TryGetValue(sessionId, out connection))
            {
                clientIDs.Remove(sessionId);
                sessionIDs.Remove(connection.ClientID);

                object reference = refWrapper.Reference;
                if (reference != null)
                {
                    connection.ReadyToSend = false;
                    serverStorage.SendDisconnected(reference, connection.ClientID);
                }
            }
        }

        /// <summary>
        /// Messages from sessions not in clientIDs are dropped. A message from a known session is
        /// converted with its client ID and then dropped if the reference is gone.
        /// </summary>
        public void AsyncMessageArrived(Message message, SessionId sessionId)
        {
            ServerConnection connection = null;
            if (clientIDs.TryGetValue(sessionId, out connection))
            {
                byte[] properties = null;
                byte[] values = null;

                msgConverter.GetArrays(message, out properties, out values, connection.ClientID);

                object reference = refWrapper.Reference;
                if (reference != null)
                {
                    serverStorage.SendMessage(reference, connection.ClientID, properties, values);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown session. For a known session with no reference, GetMessage
        /// is called with null return arrays.
        /// </summary>
        public Message SyncRequestArrived(Message message, SessionId sessionId)
        {
            ServerConnection connection = null;
            if (clientIDs.TryGetValue(sessionId, out connection))
            {
                byte[] properties = null;
                byte[] values = null;

                byte[] propertiesReturn = null;
                byte[] valuesReturn = null;

                msgConverter.GetArrays(message, out properties, out values, connection.ClientID);

                object reference = refWrapper.Reference;
                if (reference != null)
                {
                    serverStorage.SendSyncRequest(reference, connection.ClientID, properties, values, out propertiesReturn, out valuesReturn);
                }

                return msgConverter.GetMessage(propertiesReturn, valuesReturn, connection.ClientID);
            }

            return null;
        }
        #endregion "HostSessionListener Implementation"

        #region Internal methods
        /// <summary>
        /// Resolves clientID to its session, then the session to its connection, and both failures
        /// throw the same error. The second lookup can still fail if SessionLost removes the
        /// entries between the two checks. For example, after a client disconnects its ID is gone
        /// from sessionIDs, so the first check throws.
        /// </summary>
        internal void SendMessage(string clientID, byte[] properties, byte[] values)
        {
            SessionId sessionId = null;
            if (!sessionIDs.TryGetValue(clientID, out sessionId))
            {
                string message = "There is no connection with the clientID \"" + clientID + "\"";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }

            ServerConnection connection = null;
            if (!clientIDs.TryGetValue(sessionId, out connection))
            {
                string message = "There is no connection with the clientID \"" + clientID + "\"";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }

            // Only a connection marked ready by SessionEstablished may send; otherwise the call
            // logs and throws.
            if (connection.ReadyToSend)
            {
                Message m = msgConverter.GetMessage(properties, values, clientID);
                hostSession.SendAsyncMessage(m, sessionId);
            }
            else
            {
                string message = "The connection with clientID \"" + clientID + "\" is not fully ready to send messages.";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }
        }

        /// <summary>
        /// Uses the same two lookups and readiness check as SendMessage, then waits on
        /// SendSyncRequest. A response with an error message is logged and thrown; otherwise its
        /// message becomes the two out arrays.
        /// </summary>
        internal void SendRequest(string clientID, byte[] properties, byte[] values, out byte[] propertiesReturn, out byte[] valuesReturn)
        {
            SessionId sessionId = null;
            if (!sessionIDs.TryGetValue(clientID, out sessionId))
            {
                string message = "There is no connection with the clientID \"" + clientID + "\"";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }

            ServerConnection connection = null;
            if (!clientIDs.TryGetValue(sessionId, out connection))
            {
                string message = "There is no connection with the clientID \"" + clientID + "\"";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }

            if (connection.ReadyToSend)
            {
                Message m = msgConverter.GetMessage(properties, values, clientID);
                ResponseMessage r = hostSession.SendSyncRequest(m, sessionId);
                if (r.GetErrorMessage() != null)
                {
                    string message = "An error occurred while sending request. Error: \"" + r.GetErrorMessage().GetErrorMessageString() + "\"";
                    this.logger.Get().Error(message);
                    throw new Exceptions.ELRARIOCommunicationException(message);
                }
                Message mr = r.GetMsg();

                msgConverter.GetArrays(mr, out propertiesReturn, out valuesReturn, clientID);
            }
            else
            {
                string message = "The connection with clientID \"" + clientID + "\" is not fully ready to send requests.";
                this.logger.Get().Error(message);
                throw new Exceptions.ELRARIOCommunicationException(message);
            }
        }
        #endregion Internal methods

        #region Interface Impl - SOA
        /// <summary>
        /// The SOA asynchronous request path is not supported by this listener and throws
        /// NotSupportedException.
        /// </summary>
        public void AsyncRequestArrived(global::QuaneRia.OTS.Message message, SessionId sessionId, global::QuaneRia.MD2.Session.SessionRequest sessionRequest)
        {
            throw new NotSupportedException();
        }
        #endregion Interface Impl - SOA
    }
}
