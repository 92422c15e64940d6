using System;
using System.IO;

using QuaneRia.MD2.Transport;

using QuaneRia.OTS;

using QuaneRia.Utils;

namespace QuaneRia.MD2.Files
{
	class ReceiverClient: Base, ICListener
	{
        /// <summary>
        /// Milliseconds the constructors wait for the transport to come up.
        /// </summary>
        private static long connectTimeout = 30000;

        private Client client;
        
        private IMetaClientReceivingProgressListener listener;

        private IFileReceivingProgressListener clientListener;
        private FileProgress currentFile;

        private readonly MHMonitor thisMonitor = new MHMonitor();
        private readonly MHMonitor syncEx = new MHMonitor();

        private AtomicBoolean started = new AtomicBoolean(false);
        private bool closed;

        private log4net.ILog logger = Utils.Logger.GetLog();
        
        private System.Collections.Generic.Dictionary<long, IMetaSendingProgressListener> metaSendingProgressListeners
            = new System.Collections.Generic.Dictionary<long, IMetaSendingProgressListener>();

        private AtomicLong currentRequestId = new AtomicLong(0);

        public ReceiverClient(
            string endpointURI,
            IMetaClientReceivingProgressListener listener,
            IFileReceivingProgressListener clientListener)
		{
            this.clientListener = clientListener;
            this.listener = listener;

            client = new Client(endpointURI, Transport.Base.defaultServiceName, this);

            // The database has to exist before start(), because initialize builds the services
            // from it.
            init();

            thisMonitor.Enter();
            try
            {
                client.start();

                // Wakes on TransportEstablished or after 30000 ms. The started flag tells which of
                // the two happened.
                thisMonitor.Wait((int)connectTimeout);
            }
            catch (Exception e)
            {
                client.stop();
                throw new Exception("ReceiverClient constructor error!", e);
            }
            finally
            {
                thisMonitor.Exit();
            }

            if (!started.Value)
            {
                client.stop();
                throw new Exception("Can't connect");
            }
        }

        public ReceiverClient(string endpointURI, IMetaClientReceivingProgressListener listener,
            IFileReceivingProgressListener clientListener, string servicePrefix)
		{
			this.clientListener = clientListener;
            this.listener = listener;

            client = new Client(endpointURI, servicePrefix + Transport.Base.defaultServiceName, this);

            // The database has to exist before start(), because initialize builds the services
            // from it.
            init();

            // now, the client has to wait until the socket is connected before returning.
            thisMonitor.Enter();
            try
            {
                client.start();

                thisMonitor.Wait((int)connectTimeout);
            }
            finally
            {
                thisMonitor.Exit();
            }

            if (!started.Value)
            {
                client.stop();
                throw new Exception("Can't connect");
            }
        }

        private void init()
        {
            transportDb = Database.CreateDatabase(FilesConstants.FilesPrefix + "TRANSPORT");
            transportDb = client.updateDatabase(transportDb);
        }

        public void close()
        {
            syncEx.Enter();
            try
            {
                // A second call does nothing; after the first call the client stays stopped.
                if (closed) return;
                if (client != null)
                {
                    try
                    {
                        client.stop();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }
                }
                closed = true;
            }
            finally
            {
                syncEx.Exit();
            }
        }

        public void finalize()
        {
            close();
        }

        public void sendMeta(byte[] meta, IMetaSendingProgressListener listener)
        {
            // Ids start at 1 and are unique per instance. The host's echo of the request is
            // matched to its listener by this id (case 3).
            long requestId = currentRequestId.IncrementAndGet();

            syncEx.Enter();
            try
            {
                metaSendingProgressListeners.Add(requestId, listener);
            }
            finally
            {
                syncEx.Exit();
            }

            Message quest = client.createMessage(3); // metaTable
            quest.AddValue(RecordValue.Create(client.metaRecord, Value.Create(ArrayDelta.CreateImage(meta.Length, Value.CreateI8ArrFromU8(meta))), true));
            quest.AddValue(RecordValue.Create(client.requestId, Value.Create(requestId), false));
            client.SendRequest(quest);
        }


        #region ICListener Members

        public void TransportEstablished()
        {
            thisMonitor.Enter();
            try
            {
                started.Value = true;
                thisMonitor.Pulse();
            }
            finally
            {
                thisMonitor.Exit();
            }
        }

        public void TransportLost()
        {
        }

        public void MessageArrived(Message message)
        {
            int tableIndex = (int)message.Table.DatabaseIndex;
            switch (tableIndex)
            {
                // begin-file
                case 0:
                    // A new file replaces one still in progress; the old one is dropped without
                    // any callback.
                    if (currentFile != null)
                    {
                        logger.Error("File " + currentFile.getToken() + " alredy in progress.");
                        currentFile = null;
                    }

                    string name = message[client.nameRecord].Value.String;
                    if (name == null)
                    {
                        logger.Error("Can't find the file name in the message.");
                        return;
                    }

                    byte[] meta = getByteArr(message, client.metaRecord);
                    IFileReceivingToken token = null;
                    if (clientListener != null)
                        token = clientListener.fileAvailable(name, meta);

                    // Field 2 of the header table is requestId. The reply command is 1 to accept
                    // the file and 0 to reject it.
                    long requestId = message[2].Value.I64;
                    if (token == null)
                    {
                        logger.Warn("File rejected : " + name);
                        Message response = client.createMessage(2); // responseTable
                        response.AddValue(RecordValue.Create(client.commandRecord, Value.Create(0), false));
                        response.AddValue(RecordValue.Create(client.requestId, Value.Create(requestId), false));
                        client.SendRequest(response);
                        return;
                    }
                    else
                    {
                        currentFile = new FileProgress(token);
                        Message response = client.createMessage(2); // responseTable
                        response.AddValue(RecordValue.Create(client.commandRecord, Value.Create(1), false));
                        response.AddValue(RecordValue.Create(client.requestId, Value.Create(requestId), false));
                        client.SendRequest(response);
                        return;
                    }

                // chunk-data
                case 1:
                    RecordValue command = message[client.commandRecord];
                    if (command == null)
                    {
                        logger.Error("Missing command.");
                        return;
                    }

                    bool isLast = false;
                    // last one is negative
                    int recvIndex = command.Value.I32;
                    if (recvIndex < 0)
                    {
                        isLast = true;
                        recvIndex = recvIndex * -1 - 1;
                    }

                    if (currentFile == null)
                    {
                        logger.Error("Chunk received but no open file exists.");
                        return;
                    }

                    byte[] bytes = getByteArr(message, client.dataRecord);

                    requestId = message[2].Value.I64;

                    try
                    {
                        int ret = currentFile.newChunk(recvIndex, bytes);
                        // not consumed -> repetition
                        if (ret > 0)
                        {
                            if (clientListener != null)
                                clientListener.chunkReceived(currentFile.getToken(), recvIndex, bytes == null ? 0 : bytes.Length);
                        }
                        else
                        {
                            logger.Warn("Chunk not expected : " + recvIndex);
                        }

                        Message response = client.createMessage(2); // responseTable
                        if (isLast)
                        {
                            response.AddValue(RecordValue.Create(client.commandRecord, Value.Create(0), false));
                        }
                        else
                        {
                            // The ack carries newChunk's result. The last chunk is always acked
                            // with 0.
                            response.AddValue(RecordValue.Create(client.commandRecord, Value.Create(ret), false));
                        }

                        response.AddValue(RecordValue.Create(client.requestId, Value.Create(requestId), false));
                        client.SendRequest(response);

                        if (isLast)
                        {
                            if (clientListener != null)
                                clientListener.fileReceived(currentFile.getToken());
                            currentFile = null;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                    break;

                // real-meta-request
                case 3:
                    meta = getByteArr(message, client.metaRecord);

                    // Field 1 of the meta table is requestId.
                    requestId = message[1].Value.I64;

                    bool recordFound = false;
                    IMetaSendingProgressListener recordFoundMetaSendingProgressListener = null;

                    syncEx.Enter();
                    try
                    {
                        if (metaSendingProgressListeners.ContainsKey(requestId))
                        {
                            recordFound = metaSendingProgressListeners.TryGetValue(requestId, out recordFoundMetaSendingProgressListener);
                            metaSendingProgressListeners.Remove(requestId);
                        }
                    }
                    finally
                    {
                        syncEx.Exit();
                    }

                    // A reply to our own sendMeta goes only to that request's listener and is not
                    // forwarded to the general listener.
                    if (recordFound)
                    {
                        recordFoundMetaSendingProgressListener.metaSent(meta);
                        return;
                    }

                    if (listener != null)
                        meta = listener.metaAvailable(meta);
                    // the receiver can't receive a 0 len meta. 
                    // so to save an extra bit in the client, will just translate
                    // the null into a zero-len array.
                    if (meta == null)
                        meta = new byte[0];

                    Message quest = client.createMessage(3); // metaTable
                    quest.AddValue(RecordValue.Create(client.metaRecord, Value.Create(ArrayDelta.CreateImage(meta.Length, Value.CreateI8ArrFromU8(meta))), true));
                    quest.AddValue(RecordValue.Create(client.requestId, Value.Create(requestId), false));
                    client.SendRequest(quest);
                    break;
                default:
                    logger.Error("Unexpected message. Table index : " + message.Table.DatabaseIndex);
                    break;
            }
        }

        #endregion
    }
}
