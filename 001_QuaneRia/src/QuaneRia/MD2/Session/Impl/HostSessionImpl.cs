using System;
using System.Collections.Generic;
using QuaneRia.MD2.Session;
using QuaneRia.MD2.Transport;
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl {

    /// <summary>
    /// Host side of a session. Each request id says which kind of message it is: even ids are async
    /// requests, negative ids are sync requests, and odd ids are replies.
    /// </summary>
    internal class HostSessionImpl : SessionBaseImpl, HostSession, Session, IHListener {
        private readonly HostSessionListener listener;

        public HostSessionImpl(string uri, string serviceName, HostSessionListener listener) {
            this.listener = listener;
            transport = new Transport.Host(uri, serviceName, this);
        }

        public HostSessionImpl(string uri, long uniqueId, string serviceName, HostSessionListener listener, long syncTimeout, long cleanupTimeout) {
            this.listener = listener;
            transport = new Transport.Host(uri, uniqueId, serviceName, this);
            this.syncTimeout = syncTimeout;
            this.cleanupTimeout = cleanupTimeout;
        }

        public void SendAsyncMessage(Message msg, SessionId sessionId) {
            Message hmsg = addUUIDToMessage(msg, SessionBaseImpl.uuidAsyncMessage);
            ((Transport.Host) transport).sendRequest(hmsg, ((SessionIdImpl)sessionId).GetClientId());
        }

        public void SendAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse) {
            // Steps by 2 so async ids stay even and positive. Odd ids are left free for replies.
            long uuid = this.uuid.AddAndGet(2);
            SendAsyncRequest(msg, clientSessionId, sessionResponse, uuid);
        }

        private void SendAsyncRequest(Message msg, SessionId clientSessionId, SessionResponse sessionResponse, long uuid) {
            Message hmsg = addUUIDToMessage(msg, uuid);
            // The holder's task sends the error if no reply arrives within cleanupTimeout.
            SessionResponseHolderImpl srh = new SessionResponseHolderImpl(cleanupTimeout, uuid, sessionResponse, clientSessionId);
            srh.SetTask(new ErrorRunnable(srh));

            callbackMonitor.Enter();
            try {
                // The holder is registered before sending, so a fast reply always finds it.
                callbacks.Add(uuid, srh);
            } finally {
                callbackMonitor.Exit();
            }
            delayQueue.Enqueue(srh);
            ((Transport.Host) transport).sendRequest(hmsg, ((SessionIdImpl)clientSessionId).GetClientId());
        }

        public ResponseMessage SendSyncRequest(Message msg, SessionId clientSessionId) {

            // Replies are delivered on the dispatcher thread, so waiting on that thread would
            // block until the timeout every time.
            if (((Transport.Host) transport).IsRunningOnDispatcherThread()) {
                try {
                    logger.Error(Environment.StackTrace);
                } catch (Exception e) {
                    logger.Error(e);
                }
                ErrorMessage emsg = new ErrorMessageImpl(SessionError.SyncRequestOnDispatcherThread,"Try to send a sync request on dispatcher thread.");
                return new ResponseMessageImpl(emsg);
            }

            AtomicBoolean send = new AtomicBoolean(false);
            MessageWraperImpl msgwrapper = new MessageWraperImpl();

            // The monitor is entered before sending so the response's signal cannot come before
            // Wait starts.
            MHMonitor ex = new MHMonitor();
            ex.Enter();
            try {
                // Sync ids are negated even numbers, for example -4. Their reply is -5, which is
                // odd, and -5 + 1 maps back to -4.
                SendAsyncRequest(msg, clientSessionId, new SyncSessionResponse(ex, send, msgwrapper), uuid.AddAndGet(2)*-1);
                try {
                    ex.Wait((int)syncTimeout);
                } catch (Exception) {
                }
                // Wait also returns on timeout, so only the flag set by the response tells a reply
                // from a timeout.
                if (!send.Value) {
                    ErrorMessage error = new ErrorMessageImpl(SessionError.TimeoutWaitingForResponse,"Timeout hit.");
                    return new ResponseMessageImpl(error);
                }
            } finally {
                ex.Exit();
            }
            return msgwrapper.GetResponseMessage();
        }
        
        public void TransportEstablished(ClientId client) {
            client.setUserTag(new SessionIdImpl(client));
            listener.SessionEstablished((SessionId)client.getUserTag());
        }

        public void TransportLost(ClientId client) {
            Dictionary<long, SessionResponseHolderImpl> callbacksLost = null;
            callbackMonitor.Enter();
            try {
                callbacksLost = new Dictionary<long, SessionResponseHolderImpl>(callbacks);
                foreach(KeyValuePair<long, SessionResponseHolderImpl> pair in callbacksLost){
                    if(pair.Value.GetSessionId().GetUserTag().Equals(client.getUserTag())) callbacks.Remove(pair.Key);
                }
            } finally {
                callbackMonitor.Exit();
            }

            foreach(SessionResponseHolderImpl rspHolder in callbacksLost.Values){
                // Only holders for the lost client get the error. They leave the map under the
                // lock, and the callbacks run on a copy without it; other clients' stay pending.
                bool fromSameHost = rspHolder.GetSessionId().GetUserTag().Equals(client.getUserTag());
                if(fromSameHost){
                    delayQueue.Remove(rspHolder);
                    ErrorMessage error = new ErrorMessageImpl(SessionError.HostWentAway,"Host/Connection not available.");
                    rspHolder.SendResponse(new ResponseMessageImpl(error));
                }
            }

            listener.SessionLost((SessionId)client.getUserTag());
        }

        public void MessageArrived(ClientId client, OTS.Message message) {
            long uuid = message[uuidRecord].Value.I64;
            SessionId sessionId = (SessionId)client.getUserTag();
            // In two's complement, negative odd ids also pass this test, so replies to both sync
            // and async requests land here.
            if((uuid & 1)==1){
                SessionResponseHolderImpl srh = null;
                callbackMonitor.Enter();
                try {
                    // The pending entry is stored under the request id, which is the reply id plus
                    // one.
                    callbacks.TryGetValue(uuid+1, out srh);
                    callbacks.Remove(uuid+1);
                } finally {
                    callbackMonitor.Exit();
                }
                if(srh!=null){
                    // Removing the holder from the delay queue stops its timeout error from firing
                    // after the reply.
                    delayQueue.Remove(srh);
                    srh.SendResponse(new ResponseMessageImpl(message));
                }
            } else if(uuid==SessionBaseImpl.uuidAsyncMessage){
                listener.AsyncMessageArrived(message, sessionId);
            } else if(uuid>0){
                HostSessionRequest msgFunc = new HostSessionRequest(uuid-1, transport, client, this);
                listener.AsyncRequestArrived(message, sessionId, msgFunc);
            } else {
                Message msg = listener.SyncRequestArrived(message, sessionId);
                // Sync replies are answered right away on the dispatcher thread with id minus one.
                Message hmsg = addUUIDToMessage(msg, uuid-1);
                ((Transport.Host)transport).sendRequest(hmsg, client);
            }
        }
        
    }
}
