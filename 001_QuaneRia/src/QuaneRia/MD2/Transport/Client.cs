using log4net;
using QuaneRia.Utils;
using QuaneRia.OTS;
using System.Threading;

namespace QuaneRia.MD2.Transport {

    /// <summary>
    /// Client end of the transport. It sends a handshake naming its host and client instruments,
    /// publishes on the client instrument and receives on the host instrument.
    /// </summary>
    internal class Client : Base {

	    private string hostInstrumentName;
	    private string clientInstrumentName;
	    private readonly MHMonitor syncEx;
        private PublisherSecurity clientSecurity;

        public bool transportEstablished;
	    private bool handshakeAlreadySent;
	    private readonly ICListener listener;
	    private BlockingQueue tasks;
	    internal AtomicBoolean stopDispatcher;
	    private readonly ClientDispatcher clientDispatcher;
	    private readonly ThreadStart threadJob;
	    private readonly Thread dispatcher;

        public Client(string uri, string serviceName, ICListener listener) {
            syncEx = new MHMonitor();
            tasks = new BlockingQueue();
            stopDispatcher = new AtomicBoolean(false);

            this.listener = listener;
            this.uri = uri;

            // Both instrument names come from the same unique name, so the host can pair them.
            hostInstrumentName = "HOST_" + getUniqueName();
            clientInstrumentName = "CLIENT_" + getUniqueName();

            this.serviceName = serviceName;

            clientDispatcher = new ClientDispatcher(this, tasks, listener);

            // Listener callbacks run on this one thread, and IsRunningOnDispatcherThread checks
            // against it.
            threadJob = new ThreadStart(clientDispatcher.run);
            dispatcher = new Thread(threadJob);
            dispatcher.Start();

        }
        
        public Client(string uri, long uniqueId, string serviceName, ICListener listener) {
            syncEx = new MHMonitor();
            tasks = new BlockingQueue();
            stopDispatcher = new AtomicBoolean(false);

            this.listener = listener;
            this.uri = uri;

            // Both instrument names come from the supplied unique id.
            this.uniqueId = uniqueId;
            hostInstrumentName = "HOST_" + uniqueId;
            clientInstrumentName = "CLIENT_" + uniqueId;
            this.serviceName = serviceName;
            clientDispatcher = new ClientDispatcher(this, tasks, listener);

            threadJob = new ThreadStart(clientDispatcher.run);
            dispatcher = new Thread(threadJob);
            dispatcher.Start();

        }
        
        public bool IsRunningOnDispatcherThread() {
            return dispatcher==Thread.CurrentThread;
        }
        
        public override void start() {
            base.start();
        }

        public override bool OpenSecurity(PublisherSecurity security) {
            logger.Info("Open : " + security.Name);
            if (checkForTest(security))
                return true;
            if (security.Name.CompareTo(serviceName) == 0) {
                syncEx.Enter();
                try {
                    // The handshake is sent once per connection and reset when the connection
                    // drops.
                    if (handshakeAlreadySent)
                        return true;
                    OTS.Message msg = createMessage(4);

                    msg.AddValue(RecordValue.Create(hostInstrumentRecord, Value.Create(hostInstrumentName), false));
                    msg.AddValue(RecordValue.Create(clientInstrumentRecord, Value.Create(clientInstrumentName), false));
                    security.Update(msg, true);
                    security.Status = Status.Create(State.Live, "Handshke");
                    handshakeAlreadySent = true;
                } finally {
                    syncEx.Exit();
                }
            } else
                if (security.Name.CompareTo(clientInstrumentName) == 0) {
                    syncEx.Enter();
                    try {
                        clientSecurity = security;
                    } finally {
                        syncEx.Exit();
                    }
                    // When the client instrument opens, the host is reachable, so the client
                    // answers with a pong and subscribes to the host instrument.
                    security.Update(pongMsg, true);
                    security.Status = Status.Create(State.Live, "The instrument is live");
                    Security hostSecurity = subService.CreateSecurity(hostInstrumentName, this, false, null, true);
                    clientDispatcher.setSecurity(hostSecurity);
                    return true;
                } else {
                    logger.Info("Drop Sent : " + security.Name);
                    security.Drop(DropType.Regular, "Not mine");
                    return false;
                }
	        return true;
        }

        public override void CloseSecurity(PublisherSecurity security) {
            if (security.Name.CompareTo(clientInstrumentName) == 0) {
                syncEx.Enter();
                try {
                    handshakeAlreadySent = false;
                    // Lost is reported only after an established connection, and only once.
                    if (!transportEstablished)
                        return;
                    transportEstablished = false;
                } finally {
                    syncEx.Exit();
                }
                tasks.Enqueue(new ClientTask(TaskType.transportLost));
            }
        }

        public override void NewStatus(Service service, Status oldState, Status newState) {
        }
        
        public override void ServiceAttached(Service service, QuaneRia.OTS.Database database, bool isAttached) {
        }

        public override void Update(Security security, QuaneRia.OTS.Message message, bool isImage) {
            if (security.Name.CompareTo(hostInstrumentName) == 0) {
                Table tbl = message.Table;
                // A table 5 message on the host instrument confirms the connection. Repeats are
                // ignored, and other tables are data.
                if (tbl!=null && (tbl.DatabaseIndex == 5)) {
                    syncEx.Enter();
                    try {
                        if (transportEstablished)
                            return;
                        transportEstablished = true;
                    } finally {
                        syncEx.Exit();
                    }
                    tasks.Enqueue(new ClientTask(TaskType.transportEstablished));
                    return;
                }
                tasks.Enqueue(new ClientTask(TaskType.messageArrived, message));
            }
        }

        public override void NewStatus(Security security, Status oldStatus, Status newStatus) {
        }

        public override void SecurityDropped(Security security, DropType dropType, string dropReason) {
            logger.Info("Dropped: " + security.Name);
            if (security.Name.CompareTo(hostInstrumentName) == 0) {
                syncEx.Enter();
                try {
                    handshakeAlreadySent = false;
                    if (!transportEstablished)
                        return;
                    transportEstablished = false;
                    // This is enqueued while the lock is held, unlike CloseSecurity. Either path
                    // queues lost only once per connection.
                    tasks.Enqueue(new ClientTask(TaskType.transportLost));
                } finally {
                    syncEx.Exit();
                }
            }
        }

        public override IServiceListener NewService(Service service) {
            return this;
        }

        public override void stop() {
            stopDispatcher.Value = true;
            // The none task wakes a dispatcher that is blocked on an empty queue.
            tasks.Enqueue(new ClientTask(TaskType.none,null));
            base.stop();
        }

        ~Client() { stop(); }

        public void SendRequest(OTS.Message msg) {
            syncEx.Enter();
            try {
                // Requests sent before the connection is established, or after it is lost, are
                // silently dropped.
                if (!transportEstablished)
                    return;
            } finally {
                syncEx.Exit();
            }
            clientSecurity.Update(msg, true);
        }
    }
}
