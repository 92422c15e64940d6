using System;
using System.Collections.Generic;
using System.IO;

using QuaneRia.Utils;
using QuaneRia.OTS;
using QuaneRia.MD2.Transport;

using log4net;
using System.Threading;

namespace QuaneRia.MD2.Files
{
    /// <summary>
    /// Host side of one outgoing file. It sends the header, then sends whichever chunk the receiver
    /// asks for, and a watchdog thread is restarted for every send.
    /// </summary>
    class HostFileProgress
    {
        private QuaneRia.MD2.Transport.ClientId recepientClient;
        private byte[] meta;
        private int chunkSize;
        private IFileSendingProgressListener listener;
        private int lastChunk;
        private FileInfo file;
        private string namePrefix;
        private long requestId;
        private QuaneRia.MD2.Transport.Host host;
        private Dictionary<long, HostFileProgress> fileProgresses;
        private MHMonitor syncEx;

        private void startMonitor() {
            monitorEx.Enter();
            try {
                // Setting the flag to true arms a timeout. messageArrived clears it if a reply
                // comes first.
                timeoutHit.Value = true;
            } finally {
                monitorEx.Exit();
            }
            // start monitor
            HostFileMonitor monitor = new HostFileMonitor(monitorEx,
                    timeoutHit, monitorRunning, chunkSize, listener);
            ThreadStart ts = new ThreadStart(monitor.run);
            Thread t = new Thread(ts);
            t.Start();
        }
        private ILog logger = Logger.GetLog();

        private MHMonitor monitorEx = new MHMonitor();
        private AtomicBoolean timeoutHit = new AtomicBoolean(true);
        private AtomicBoolean monitorRunning = new AtomicBoolean(false);

        public HostFileProgress(ClientId client, String path, String namePrefix,
            byte[] meta, int chunkSize, IFileSendingProgressListener listener, SenderHost senderHost) {
            if (namePrefix == null) {
                namePrefix = "";
            }
            if (chunkSize <= 0) {
                chunkSize = defaultChunkSize;
            }
            this.recepientClient = client;
            if (meta == null) {
                meta = new byte[0];
            }
            this.namePrefix = namePrefix;
            this.meta = meta;
            this.chunkSize = chunkSize;
            this.listener = listener;
            this.file = new FileInfo(path);
            long length = this.file.Length;
            // lastChunk is the index of the final chunk. For example, 16384 bytes at 8192 per
            // chunk gives 1, 16385 bytes gives 2, and an empty file gives 0.
            lastChunk = (int)(length / chunkSize);
            if (length != 0 && (length % chunkSize) == 0) {
                lastChunk--;
            }
            this.host = senderHost.host;
            this.fileProgresses = senderHost.fileProgresses;
            this.requestId = senderHost.currentRequestId.IncrementAndGet();
            this.syncEx = senderHost.syncEx;
        }

        public int LastChunk() {
            return lastChunk;
        }

        public void SendHeader() {
            Message message = host.createMessage(0);
            message.AddValue(RecordValue.Create(host.nameRecord, Value.Create(namePrefix + file.Name)));
            message.AddValue(RecordValue.Create(host.metaRecord, Value.Create(ArrayDelta
                    .CreateImage(meta.Length, Value.CreateI8ArrFromU8(meta))), true));
            message.AddValue(RecordValue.Create(host.requestId, Value.Create(requestId)));
            syncEx.Enter();
            try {
                // The transfer is registered before the header is sent, so the receiver's first
                // reply finds it.
                fileProgresses.Add(requestId, this);
                recepientClient.addRequestId(requestId);
            } finally {
                syncEx.Exit();
            }
            startMonitor();
            host.sendRequest(message, recepientClient);
        }
        private static int defaultChunkSize = 8192;
        // send chunk with nr chunk

        private void sendChunk(int chunkToSend) 	{
            if (chunkToSend > lastChunk) {
                    logger.Error("Client request chunk which doesn't exists : " + chunkToSend);
                return;
            }
            byte[] buffer = new byte[chunkSize];
            FileStream fin = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
            // The offset is computed in long, so large files do not overflow int.
            fin.Seek((long)chunkToSend * chunkSize,SeekOrigin.Begin);
            int readBytes = fin.Read(buffer, 0, chunkSize);
            fin.Close();
            if (readBytes < chunkSize) {
                    byte[] newBuffer = new byte[readBytes];
                    Array.Copy(buffer, newBuffer, readBytes);
                    buffer = newBuffer;
            }
            // The final chunk is sent as -(n + 1), which marks the end. For example, last chunk 2
            // is sent as -3.
            if (chunkToSend == lastChunk) {
                // Last Chunk
                chunkToSend = (chunkToSend + 1) * -1;
            }
            Message message = host.createMessage(1);
            message.AddValue(RecordValue.Create(host.commandRecord, Value.Create(chunkToSend)));
            message.AddValue(RecordValue.Create(host.dataRecord, Value.Create(ArrayDelta.CreateImage(buffer.Length,
                    Value.CreateI8ArrFromU8(buffer))), true));
            message.AddValue(RecordValue.Create(host.requestId, Value.Create(requestId)));
            if(chunkToSend >= 0) {
                listener.chunkSent(chunkToSend, buffer.Length);
            } else {
                listener.chunkSent(chunkToSend * -1 - 1, buffer.Length);
            }
            startMonitor();
            host.sendRequest(message, recepientClient);
        }

        public void messageArrived(Message message) 
        {
            monitorEx.Enter();
            try {
		// This wakes the running monitor with timeoutHit false and waits until the monitor signals
		// back before going on.
		if (monitorRunning.Value) {
                    timeoutHit.Value = false;
                    monitorEx.Pulse();
                    monitorEx.Wait(int.MaxValue);
                }
            } finally {
                monitorEx.Exit();
            }
            RecordValue commandValue = message[host.commandRecord];
            if (commandValue == null) {
                logger.Error("Missing command in the response from receiver : " + recepientClient);
                return;
            }
            int command = commandValue.Value.I32;
            // Command 0 means the receiver has the whole file, so the transfer is deregistered.
            if (command == 0) {
		listener.fileSent();
                deregister();
                return;
            }
            // Negative commands use FileProgress's -(n + 1) resend code. Positive commands are the
            // next chunk plus one.
            if (command < 0) {
                command = command * -1 - 1;
                logger.Warn("Restart sending from chunk :" + command);
            } else {
                command--;
            }
            try {
                sendChunk(command);
            } catch (IOException e) {
                logger.Error("Error while processing arriving message", e);
                listener.error(e.Message);
                deregister();
            }
        }

        // The transfer leaves the shared maps under syncEx, as SendHeader entered them.
        private void deregister() {
            syncEx.Enter();
            try {
                fileProgresses.Remove(requestId);
                recepientClient.removeRequestId(requestId);
            } finally {
                syncEx.Exit();
            }
        }
    }
}
