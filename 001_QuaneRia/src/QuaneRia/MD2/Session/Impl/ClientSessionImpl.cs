using System;
using System.Collections.Generic;
using QuaneRia.MD2.Transport;
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl
{
    /// <summary>
    /// Client end of a session. Request ids carry the kind of traffic: outgoing async requests use
    /// positive even ids and sync requests use negative even ids, and a reply comes back with its
    /// id minus one, so odd ids are replies.
    /// </summary>
    internal class ClientSessionImpl : SessionBaseImpl, ClientSession, QuaneRia.MD2.Transport.ICListener
    {
        private readonly ClientSessionListener listener;

        public ClientSessionImpl(String uri, long uniqueId, String serviceName, ClientSessionListener listener, long syncTimeout, long cleanupTimeout)
            : base()
        {
            this.listener = listener;
            transport = new QuaneRia.MD2.Transport.Client(uri, uniqueId, serviceName, this);
            this.syncTimeout = syncTimeout;
            this.cleanupTimeout = cleanupTimeout;
        }

        public ClientSessionImpl(String uri, String serviceName, ClientSessionListener listener)
            : base()
        {
            this.listener = listener;
            transport = new QuaneRia.MD2.Transport.Client(uri, serviceName, this);
        }
        
        public void SendAsyncMessage(QuaneRia.OTS.Message msg)
        {
            QuaneRia.OTS.Message messageToSend = addUUIDToMessage(msg, uuidAsyncMessage);
            ((Client)transport).SendRequest(messageToSend);
        }
       
        public void SendAsyncRequest(QuaneRia.OTS.Message msg, SessionResponse sessionResponse)
        {
            // Adding 2 keeps every id the same parity, so the reply id (id - 1) never collides
            // with another request's id.
            long uuid = base.uuid.AddAndGet(2);
            SendAsyncRequest(msg, sessionResponse, uuid);
        }

        private void SendAsyncRequest(QuaneRia.OTS.Message msg, SessionResponse sessionResponse, long uuid) {
            Message messageToSend = addUUIDToMessage(msg, uuid);
            // The holder is registered both in the callback table and in the delay queue.
            // Whichever path removes it first, a reply, a lost connection or the cleanup timeout,
            // delivers the single response.
            SessionResponseHolderImpl responseHolder = new SessionResponseHolderImpl(this.cleanupTimeout, uuid, sessionResponse);
            responseHolder.SetTask(new ErrorRunnable(responseHolder));
            callbackMonitor.Enter();
            try
            {
                // This is registered before the message is sent, so a reply that arrives quickly
                // still finds its holder.
                callbacks.Add(uuid, responseHolder);
            }
            finally
            {
                callbackMonitor.Exit();
            }
            delayQueue.Enqueue(responseHolder);
            ((Client)transport).SendRequest(messageToSend); 
        }

        public ResponseMessage SendSyncRequest(Message msg) {
            // A sync request on the dispatcher thread would block the thread that delivers its own
            // reply, so it is refused with an error response instead.
            if (((Client)transport).IsRunningOnDispatcherThread())
            {
                try
                {
                    logger.Error(Environment.StackTrace);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
                return new ResponseMessageImpl(new ErrorMessageImpl(SessionError.SyncRequestOnDispatcherThread,
                        "Try to send a sync request on dispatcher thread."));
            }
            AtomicBoolean gotResponse = new AtomicBoolean(false);
            MessageWraperImpl messageWrapper = new MessageWraperImpl();
            MHMonitor syncMonitor = new MHMonitor();
            syncMonitor.Enter();
            try {
                // The id is negated so the host can tell a sync request from an async one. For
                // example, a counter value of 6 gives the id -6 and the reply id -7.
                SendAsyncRequest(msg, new SyncSessionResponse(syncMonitor, gotResponse, messageWrapper), uuid.AddAndGet(2) * -1);
                try{
                    // The timeout is cast to int, so values above int.MaxValue milliseconds
                    // overflow. An interrupted or failed wait falls through to the gotResponse
                    // check.
                    syncMonitor.Wait((int)syncTimeout);
                } catch (Exception) {
                }
                // The holder stays in the callback table until the cleanup timeout or a lost
                // connection removes it.
                if(!gotResponse.Value) {
                    return new ResponseMessageImpl(new ErrorMessageImpl(SessionError.TimeoutWaitingForResponse, "Timeout hit."));
                }   
            } finally {
                syncMonitor.Exit();
                syncMonitor.Dispose();
            }
            return messageWrapper.GetResponseMessage();
        }

        public void TransportEstablished()
        {
            listener.SessionEstablished();
        }

        public void TransportLost()
        {
            Dictionary<long, SessionResponseHolderImpl> lostCallbacks;
            callbackMonitor.Enter();
            try {
                // The table is swapped under the lock and the holders are failed outside it, so
                // callbacks never run while the lock is held.
                lostCallbacks = callbacks;
                callbacks = new Dictionary<long, SessionResponseHolderImpl>();
            } finally {
                callbackMonitor.Exit();
            }
            foreach (SessionResponseHolderImpl responseHolder in lostCallbacks.Values) {
                delayQueue.Remove(responseHolder);
                responseHolder.SendResponse(new ResponseMessageImpl(new ErrorMessageImpl(SessionError.HostWentAway, "Host/Connection not available.")));
            }                
            listener.SessionLost();
        }

        public void MessageArrived(Message message)
        {
            // Odd ids are replies. uuidAsyncMessage marks one-way messages. Positive even ids are
            // async requests and non-positive even ids are sync requests.
            long uuid = message[base.uuidRecord].Value.I64;
            if ((uuid & 1L) == 1) {
                // incoming response to an async/sync request we sent before
                SessionResponseHolderImpl responseHolder = null;
                callbackMonitor.Enter();
                try {
                    // The reply id is the request id minus one, so adding 1 recovers the key. For
                    // example, a reply with -7 maps to request -6.
                    callbacks.TryGetValue(uuid + 1, out responseHolder);
                    callbacks.Remove(uuid + 1);
                } finally {
                    callbackMonitor.Exit();
                }
                // A missing holder means the request already timed out or the connection was lost,
                // so a late reply is dropped.
                if(responseHolder != null) {
                    delayQueue.Remove(responseHolder);
                    responseHolder.SendResponse(new ResponseMessageImpl(message));
                }
            } else if(uuid == uuidAsyncMessage) {
                // incoming async message
                listener.AsyncMessageArrived(message);
            } else if (uuid > 0) {
                // incoming async request
                listener.AsyncRequestArrived(message, new ClientSessionRequest(uuid - 1, transport, this));
            } else {
                // incoming sync request
                Message resultMessage = listener.SyncRequestArrived(message);
                // Subtracting 1 turns the incoming request id into its odd reply id.
                Message messageToSend = addUUIDToMessage(resultMessage, uuid - 1);
                ((Client)transport).SendRequest(messageToSend);
            }
        }
    }
}
