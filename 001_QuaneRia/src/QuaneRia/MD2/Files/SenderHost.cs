using log4net;
using System.Collections.Generic;
using QuaneRia.MD2.Transport;
using QuaneRia.Utils;
using QuaneRia.OTS;

namespace QuaneRia.MD2.Files {

    /// <summary> Transfers some binary information accompanied with some meta information
    /// from one location to another. The actual delivery is established by means of
    /// QuaneRia transport layer.
    /// 
    /// </summary>
    internal class SenderHost : Base, IHListener {

        /// <summary>
        /// Table 3 carries metadata exchanges and table 2 carries file-transfer traffic. Both are
        /// matched by request id.
        /// </summary>
        private readonly ILog logger = Logger.GetLog();
        private IMetaHostReceivingProgressListener listener;
        private IHostTransportProgress transportListener;
        private bool closed;
        internal Host host;
        internal MHMonitor syncEx = new MHMonitor();
        private readonly Dictionary<long, IMetaSendingProgressListener> metaSendingProgressListeners =
            new Dictionary<long, IMetaSendingProgressListener>();
        internal Dictionary<long, HostFileProgress> fileProgresses =
            new Dictionary<long, HostFileProgress>();
        internal AtomicLong currentRequestId = new AtomicLong(0);

        /// <summary> Construction of this object results in starting the host
        /// on the endpoints specified as an argument.
        /// 
        /// </summary>
        /// <param name="endpointsURI">The endpoints of the host
        /// @throws Exception If the host could not be started.
        /// </param>
        public SenderHost(string endpointsURI, IMetaHostReceivingProgressListener listener, IHostTransportProgress transportListener) {
            this.listener = listener;
            this.transportListener = transportListener;
            // The host starts at once. If start fails, the host is stopped before the wrapped
            // exception is thrown.
            host = new Host(endpointsURI, Transport.Base.defaultServiceName, this);
            try {
                host.start();
            } catch (System.Exception e) {
                host.stop();
                throw new System.Exception("Error in constructor SenderHost.", e);
            }
        }

        public SenderHost(string endpointsURI, IMetaHostReceivingProgressListener listener, IHostTransportProgress transportListener, string servicePrefix) {
            this.listener = listener;
            this.transportListener = transportListener;
            host = new Host(endpointsURI, servicePrefix + Transport.Base.defaultServiceName, this);
            try {
                host.start();
            } catch (System.Exception e) {
                host.stop();
                throw new System.Exception("Error in constructor SenderHost.", e);
            }
        }

        /// <summary>
        /// Can be called more than once; only the first call stops the host.
        /// </summary>
        public void close() {
            syncEx.Enter();
            try {
                if (!closed) {
                    if (host != null)
                        host.stop();
                    closed = true;
                }
            } finally {
                syncEx.Exit();
            }
        }

        public void finalize() {
            close();
        }

        public void sendMeta(ClientId client, byte[] meta, IMetaSendingProgressListener listener) {
            // The id is taken before the listener is registered, and the listener is registered
            // before sending, so the echoed reply finds it.
            long reqId = currentRequestId.IncrementAndGet();
            syncEx.Enter();
            try {
                metaSendingProgressListeners.Add(reqId, listener);
            } finally {
                syncEx.Exit();
            }
            QuaneRia.OTS.Message rMsg = host.createMessage(3);
            rMsg.AddValue(RecordValue.Create(host.metaRecord, Value.Create(ArrayDelta.CreateImage(meta.Length, Value.CreateI8ArrFromU8(meta))), true));
            rMsg.AddValue(RecordValue.Create(host.requestId, Value.Create(reqId), false));
            host.sendRequest(rMsg, client);
        }

        public int sendFile(QuaneRia.MD2.Transport.ClientId client, string path, string namePrefix, byte[] meta, int chunkSize, IFileSendingProgressListener listener) {
            HostFileProgress fileProgress = new HostFileProgress(client, path, namePrefix, meta, chunkSize, listener, this);
            int totalChunks = fileProgress.LastChunk() + 1;
            fileProgress.SendHeader();
            return totalChunks;
        }

        public void MessageArrived(QuaneRia.MD2.Transport.ClientId client, QuaneRia.OTS.Message message) {
            int tableNo = (int)(message.Table.DatabaseIndex);
            switch (tableNo) {
                case 3: {
                        byte[] recMeta = getByteArr(message, host.metaRecord);
                        // Field index 1 is read as the request id, the second value added when
                        // sending.
                        long requestNo = message[1].Value.I64;
                        IMetaSendingProgressListener l = null;
                        syncEx.Enter();
                        try {
                            metaSendingProgressListeners.TryGetValue(requestNo, out l);
                            metaSendingProgressListeners.Remove(requestNo);
                            // The request is finished, so the client no longer needs to track this
                            // id for a lost connection.
                            client.removeRequestId(requestNo);
                        } finally {
                            syncEx.Exit();
                        }

                        // A registered listener means this is the peer's answer to our own
                        // sendMeta. Otherwise the peer started the exchange and gets a reply with
                        // the same request id.
                        if (l != null) {
                            l.metaSent(recMeta);
                        } else {
                            byte[] metaToSend = listener.metaAvailable(client, recMeta);
                            // A null answer is sent as an empty metadata array rather than
                            // failing.
                            if (metaToSend == null)
                                metaToSend = new byte[0];
                            OTS.Message rMsg = host.createMessage(3);
                            rMsg.AddValue(RecordValue.Create(host.metaRecord,Value.Create(ArrayDelta.CreateImage(metaToSend.Length, Value.CreateI8ArrFromU8(metaToSend))),true));
                            rMsg.AddValue(RecordValue.Create(host.requestId, Value.Create(requestNo), false));
                            host.sendRequest(rMsg, client);
                        }
                        break;
                    }
                case 2: {
                        bool found = false;
                        long requestNo = message[1].Value.I64;
                        HostFileProgress f = null;
                        syncEx.Enter();
                        try {
                            found = fileProgresses.TryGetValue(requestNo, out f);
                        } finally {
                            syncEx.Exit();
                        }

                        // The lookup is done under the lock, but the progress object handles the
                        // message outside it.
                        if (found) {
                            f.messageArrived(message);
                        } else {
                            logger.Error("Response for unknown request.");
                        }
                    }
                    break;

                default:
                    logger.Error("Unexpected message. Table name : " + message.Table.Name);
                    break;
            }

        }

        public void TransportEstablished(ClientId client) {
            if (transportListener != null)
                transportListener.transportEstablished(client);
        }

        public void TransportLost(ClientId client) {
            // Every request still tracked for this client is abandoned, so its listeners are
            // dropped before the transport listener is told.
            syncEx.Enter();
            try {
                List<long> requestIds = client.getRequestIds();
                foreach (long i in requestIds) {
                    metaSendingProgressListeners.Remove(i);
                    fileProgresses.Remove(i);
                }
            } finally {
                syncEx.Exit();
            }
            if (transportListener != null)
                transportListener.transportLost(client);
        }
    }
}
