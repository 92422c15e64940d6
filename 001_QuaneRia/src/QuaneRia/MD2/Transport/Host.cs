using System;
using System.Collections.Generic;
using System.Threading;

using QuaneRia.MD2;

using QuaneRia.OTS;

using QuaneRia.Utils;

namespace QuaneRia.MD2.Transport
{
    /// <summary>
    /// Server end. Pairs each client with a host instrument and a client instrument, and passes
    /// events to the listener on its own dispatcher thread.
    /// </summary>
    class Host : Base
    {
        private readonly MHMonitor syncEx = new MHMonitor();

        /// <summary>
        /// Both maps point to the same ClientId for each pair, so removal must drop the entry from
        /// both maps together.
        /// </summary>
        private Dictionary<string, ClientId> clientSecurities = new Dictionary<string, ClientId>();
        private Dictionary<string, ClientId> hostSecurities = new Dictionary<string, ClientId>();
        private IHListener listener;

        private BlockingQueue tasks = new BlockingQueue();
        
        internal AtomicBoolean stopDispatcher = new AtomicBoolean(false);

        private HostDispatcher hostDispatcher;

        private ThreadStart threadJob;
        private Thread dispatcher;

        public Host(string uri, string serviceName, IHListener listener)
        {
            this.uri = uri;
            this.serviceName = serviceName;
            this.listener = listener;

            hostDispatcher = new HostDispatcher(this, tasks, listener);
            threadJob = new ThreadStart(hostDispatcher.run);
            // The dispatcher thread starts in the constructor, before any feed exists, and blocks
            // on the task queue until stop() sends a wake-up task.
            dispatcher = new Thread(threadJob);
            dispatcher.Start();
        }

        public Host(string uri, long uniqueId, string serviceName, IHListener listener)
        {
            this.uri = uri;
            this.serviceName = serviceName;
            this.listener = listener;

            hostDispatcher = new HostDispatcher(this, tasks, listener);
            threadJob = new ThreadStart(hostDispatcher.run);
            dispatcher = new Thread(threadJob);
            dispatcher.Start();
        }

        protected override void initialize(string uri, string serviceName, IBaseListener listener, bool autoReconnect)
        {
            base.initialize(uri, serviceName, listener, autoReconnect);
            // Subscribes to the service-named instrument, which carries the clients' handshake
            // requests (see Update).
            subService.CreateSecurity(serviceName, this, false, null, true);
        }

        public bool IsRunningOnDispatcherThread()
        {
            return dispatcher == Thread.CurrentThread;
        }

        public override bool OpenSecurity(PublisherSecurity security)
        {
            logger.Info("Open : " + security.Name);
            // The service-named request instrument needs no reply.
            if (security.Name.CompareTo(serviceName) == 0)
                return true;

            // check for test sec, if so, respond immediately
            if (checkForTest(security))
                return true;

            ClientId client = null;
            syncEx.Enter();
            try
            {
                // A host instrument that no handshake announced gets dropped instead of answered.
                if (!hostSecurities.ContainsKey(security.Name))
                {
                    // Not expected so drop it
                    logger.Info("Drop Sent : " + security.Name);
                    security.Drop(DropType.Regular, "TransportLost");
                    return true;
                }
                client = hostSecurities[security.Name];
                // Received host security
                client.setHostSecurity(security);
                // A pair counts as established only once both halves are known. That can happen
                // here or in Update, whichever side arrives second.
                if (client.getClientSecurity() != null)
                    tasks.Enqueue(new HostTask(TaskType.transportEstablished, client));
                // return a snapshot.
                security.Update(pongMsg, true);
                security.Status = Status.Create(State.Live, "The instrument is live");
                return true;
            }
            finally
            {
                syncEx.Exit();
            }
        }

        public override void CloseSecurity(PublisherSecurity security)
        {
            // called when host security closed by remote client

            ClientId client = null;
            syncEx.Enter();
            try
            {
                if (hostSecurities.ContainsKey(security.Name))
                {
                    client = hostSecurities[security.Name];
                    clientSecurities.Remove(client.getClientSecurityName());
                    hostSecurities.Remove(client.getHostSecurityName());

                    // transportLost is queued only if the pair had been fully established.
                    if (client.getHostSecurity() != null && client.getClientSecurity() != null)
                        tasks.Enqueue(new HostTask(TaskType.transportLost, client));
                }
            }
            finally
            {
                syncEx.Exit();
            }
        }

        public override void NewStatus(Service service, QuaneRia.OTS.Status oldState, QuaneRia.OTS.Status newState)
        {
        }

        public override void ServiceAttached(Service service, Database database, bool isAttached)
        {
        }

        public override void Update(Security security, Message message, bool isImage)
        {
            // sec should be reqService.
            if (security.Name.CompareTo(serviceName) == 0)
            {
                // Handshake: field 0 is the host instrument name and field 1 is the client
                // instrument name. Dictionary.Add throws if the same name arrives twice.
                string hostInstrumentName = message[0].ToString();
                string clientInstrumentName = message[1].ToString();

                syncEx.Enter();
                try
                {
                    ClientId info = new ClientId(hostInstrumentName, clientInstrumentName);
                    clientSecurities.Add(clientInstrumentName, info);
                    hostSecurities.Add(hostInstrumentName, info);
                }
                finally
                {
                    syncEx.Exit();
                }
                // Called outside the lock, in case the subscription calls back into this class and
                // takes the lock again.
                subService.CreateSecurity(clientInstrumentName, this, false, null, true);
                return;
            }

            Table t = message.Table;
            // handshake transportation already established. ignore.
            if (t != null && t.DatabaseIndex == 5)
            {
                // check if it’s test sec
                if (security.Name.CompareTo(testInstrumentName) == 0)
                    return;

                ClientId client = null;
                syncEx.Enter();
                try
                {
                    if (!clientSecurities.ContainsKey(security.Name))
                    {
                        logger.Info("Not expected update for: " + security.Name);
                        return;
                    }
                    client = clientSecurities[security.Name];

                    client.setClientSecurity(security);
                    if (client.getHostSecurity() != null)
                        tasks.Enqueue(new HostTask(TaskType.transportEstablished, client));
                }
                finally
                {
                    syncEx.Exit();
                }
                return;
            }

            // otherwise, a request for data is received.
            ClientId requestingClient = null;
            syncEx.Enter();
            try
            {
                if (!clientSecurities.ContainsKey(security.Name))
                {
                    logger.Info("Not expected update for: " + security.Name);
                    return;
                }
                requestingClient = clientSecurities[security.Name];
            }
            finally
            {
                syncEx.Exit();
            }

            // queueing the task to the task queue.
            tasks.Enqueue(new HostTask(TaskType.messageArrived, requestingClient, message));
        }

        public override void NewStatus(Security security, Status oldStatus, Status newStatus)
        {
        }

        public override void SecurityDropped(Security security, DropType dropType, string dropReason)
        {
            logger.Info("Dropped: " + security.Name);
            ClientId client = null;
            syncEx.Enter();
            try
            {
                if (clientSecurities.ContainsKey(security.Name))
                {
                    client = clientSecurities[security.Name];
                    clientSecurities.Remove(client.getClientSecurityName());
                    hostSecurities.Remove(client.getHostSecurityName());

                    if (client.getHostSecurity() != null && client.getClientSecurity() != null)
                    {
                        client.getHostSecurity().Drop(DropType.Regular, "Client closed");
                        client.getClientSecurity().Close();
                        tasks.Enqueue(new HostTask(TaskType.transportLost, client));
                    }
                }
            }
            finally
            {
                syncEx.Exit();
            }
        }

        public override IServiceListener NewService(Service service)
        {
            return this;
        }

        public override void stop()
        {
            // The flag is set before the wake-up task is queued, so the dispatcher checks the flag
            // after it dequeues that task and then exits.
            stopDispatcher.Value = true;
            tasks.Enqueue(new HostTask(TaskType.none, null));
            base.stop();
        }

        public void finalize ()
        {
            stop();
        }

        public void sendRequest(Message msg, ClientId client)
        {
            client.getHostSecurity().Update(msg, true);
        }
    }
}
