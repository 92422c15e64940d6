using System;
using System.Reflection;
using System.IO;
using System.Threading;

using QuaneRia.Utils;
using QuaneRia.OTS;

namespace QuaneRia.MD2.Transport
{
	/// <summary>
	/// Shared plumbing for Host and Client: one publishing side and one subscribing side opened on
	/// the same service name, so each end answers its own requests and can check the link with a
	/// self-test.
	/// </summary>
	internal abstract class Base : IBaseListener, IPublisherServiceListener, IServiceListener, ISecurityListener, ISubscriptionListener
	{
        protected log4net.ILog logger = Utils.Logger.GetLog();

		public static string defaultServiceName = "TRANSPORT_SERVICE";

		protected string uri;
        public Database transportDb;

		protected PublishingFeedAdapter pubFeedAdapter;
		protected MDWithReconnection pubMdWithReconnect;
        protected PublisherService pubService;
        protected PublishingFeed pubFeed;

		protected FeedAdapterFactory factory;
        
        protected SubscriptionFeedAdapter subFeedAdapter;
        protected MDWithReconnection subMdWithReconnect;

        protected Service subService;
        protected SubscriptionFeed subFeed;

        protected long uniqueId;
        protected string serviceName;

		public Record commandRecord;
		public Record nameRecord;
		public Record metaRecord;
		public Record dataRecord;
        protected Record hostInstrumentRecord;
        protected Record clientInstrumentRecord;
		public Record requestId;

        /// <summary>
        /// Shared by the self-test wait, the test callback and stop(); stop() pulses it so a thread
        /// waiting in checkPublishServiceAttached wakes up before teardown.
        /// </summary>
        protected MHMonitor testMonitor = new MHMonitor();
        /// <summary>
        /// Milliseconds. Also sets the reconnect wait when autoReconnect is off: 20000 * 3 = 60000
        /// ms.
        /// </summary>
        protected int testEventTimeout = 20000;

        protected ConnectionToken pubConnection;
        protected ConnectionToken subConnection;
        
        protected Message pongMsg;

		private bool autoReconnect = false;

        private string feedAdaptersPath;

        /// <summary>
        /// Static, so only the callback from the most recent self-test in the process stays
        /// referenced here.
        /// </summary>
        private static CallBackReceiver callback;

        protected string testInstrumentName;

        internal void SetFeedAdaptersPath(string feedAdaptersPath)
        {
            this.feedAdaptersPath = feedAdaptersPath;
        }

        /// <summary>
        /// Derived classes should call this method at the time of
        /// initialization so that any necessary association between
        /// the security name and its db can be stored off in the case
        /// that either the db is obtained at a later time or a new db
        /// is created again at a later time.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="serviceName"></param>
        /// <param name="listener"></param>
        /// <param name="autoReconnect"></param>
        protected virtual void initialize(string uri, string serviceName, IBaseListener listener, bool autoReconnect)
        {
            // save off the information for the db to be provided on the
            // fly to the feed adapter if needed.  This allows use of
            // the generic feed adapter being able to open an arbitrary
            // number of databases.

            this.uri = uri;
            this.serviceName = serviceName;
            this.autoReconnect = autoReconnect;

            // Built before any feed opens, because checkForTest and the self-test both compare
            // against this name.
            testInstrumentName = generateTestInstrumentName();

            // A path set through SetFeedAdaptersPath beforehand takes precedence over the default
            // next to the executing assembly; an empty one means none was found.
            if (string.IsNullOrEmpty(feedAdaptersPath))
            {
                // set the default path for Production if nothing was set
                feedAdaptersPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                    + "\\QuaneRiaFeedAdapters.dll";
            }

            factory = new FeedAdapterFactory(feedAdaptersPath);

            // these are the adapters to deal with the multicast and UDP protocols
            pubFeedAdapter = factory.CreatePublishingAdapter("");
            subFeedAdapter = factory.CreateSubscriptionAdapter("");

            // With autoReconnect on, the reconnect wait is 10000 ms; otherwise it is three
            // self-test timeouts, 60000 ms.
            int maxWaiting = 10000;
            if (!autoReconnect)
            {
                maxWaiting = testEventTimeout * 3;
            }

            // this is an MD2 that will automatically attempt reconnect with underlying
            // multicast network issues
            pubMdWithReconnect = new MDWithReconnection(maxWaiting);
            subMdWithReconnect = new MDWithReconnection(maxWaiting);

            // now, add the feeds for the underlying network protocols that contiribute
            // to the MD2's health.
            pubFeed = pubMdWithReconnect.MD2.AddFeed(pubFeedAdapter);
            // transportDb must already be set, because the service and the cached pong message are
            // both built from it; updateDatabase sets it before calling initialize.
            pubService = pubMdWithReconnect.MD2.CreatePublisherService(serviceName, transportDb, listener, ServiceType.MultiSource, false, -1, false);

            // If the publishing service can't be created, this is an error in the environment.
            if (pubService == null)
            {
                throw new Exception("Error creating the publishing service.");
            }

            // The service name has to be registered on the feed before it is marked Live, or there
            // is nothing for the status to apply to.
            pubFeed.Services.AddService(serviceName);
            pubService.Status = Status.Create(State.Live, "The service is Live");

            // now add the fdr
            subFeed = subMdWithReconnect.MD2.AddFeed(subFeedAdapter, listener, 500, false);

            // This opens the same service name that was just published, so the subscriber side
            // reaches this process's own publisher during the self-test.
            subService = subFeed.Services.OpenService(serviceName, ServiceStatusPropagation.Stale, 500);

            // cache pong
            pongMsg = transportDb.GetTable(5).CreateMessage(false);
        }

        public virtual void start()
        {
            // Start up a pub endpoint.
            pubFeedAdapter.Start();
            // An unparsable URI or a failed connect is only logged and start() returns early
            // without the self-test, so the caller sees no exception in that case.
            Uri ep = null;
            try
            {
                ep = new Uri(uri);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                return;
            }
            pubConnection = pubFeedAdapter.Connect(ep);
            if (pubConnection == null)
            {
                logger.Info("Publisher unable to connect.");
                return;
            }

            subFeedAdapter.Start();
            try
            {
                ep = new Uri(uri);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return;
            }
            subConnection = subFeedAdapter.Connect(ep);
            if (subConnection == null)
            {
                logger.Error("Subscriber unable to connect.");
                return;
            }

            // Runs only after both connections exist; it requests the test instrument through the
            // subscriber and waits for our own publisher to answer.
            if (!checkPublishServiceAttached())
            {
                throw new Exception("Can't connect publishing service.");
            }
            else
            {
                logger.Info("Self check passed.");
            }
        }

        public virtual void stop()
        {
            // Wakes any thread blocked in the self-test wait so that it does not sit out the full
            // timeout while the feeds shut down.
            testMonitor.Enter();
            try
            {
                testMonitor.Pulse();
            }
            finally
            {
                testMonitor.Exit();
            }

			// Disconnect is skipped for a side that never connected, but the Stop calls below
			// still run, so initialize must have created the adapters.
			if (pubConnection != null && pubFeedAdapter != null)
                pubFeedAdapter.Disconnect(pubConnection);
			if (subConnection != null && subFeedAdapter != null)
                subFeedAdapter.Disconnect(subConnection);

            pubFeedAdapter.Stop();
			pubMdWithReconnect.Stop();

            subFeedAdapter.Stop();
            subMdWithReconnect.Stop();
        }

		public Message createMessage (int tableIndex)
		{
            Message newMessage = transportDb.GetTable(tableIndex).CreateMessage(false);
            return newMessage;
            
		}

        private string getMachineKey()
        {
            return System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The 1 ms sleep keeps consecutive calls from landing on the same millisecond value. The
        /// value is only 0–999, so the GUID is what makes the name unique.
        /// </summary>
        private string getTimeKey()
        {
            System.Threading.Thread.Sleep(1);

            return System.DateTime.Now.Millisecond.ToString();
        }

        /// <summary>
        /// This method returns a unique name that can be
        /// used to name an instrument, a service, etc.
        /// </summary>
        /// <returns></returns>
        protected string getUniqueName()
        {
            return getMachineKey() + "_" + getTimeKey();
        }

        private string generateTestInstrumentName()
        {
            // The prefix shows which end produced a test instrument when both ends share one
            // service.
            if (this is Client)
                return "CLIENT_TEST_" + getUniqueName();
            else if (this is Host)
                return "HOST_TEST_" + getUniqueName();

            return getUniqueName();

        }

        /// <summary>
        /// Answers a request for this instance's own test instrument with the pong snapshot and
        /// Live status. Any other name returns false so normal handling continues.
        /// </summary>
        protected bool checkForTest(PublisherSecurity security)
        {
            if (security.Name.CompareTo(testInstrumentName) == 0)
            {
                security.Update(pongMsg, true);
                security.Status = Status.Create(State.Live, "The instrument is live");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The self-test: subscribes to the test instrument and waits up to testEventTimeout for an
        /// update to come back through our own publisher. Returns false on timeout.
        /// </summary>
        protected bool checkPublishServiceAttached()
        {
            AtomicBoolean success = new AtomicBoolean(false);
            callback = new CallBackReceiver(this, success);

            // The monitor is entered before CreateSecurity so that a callback arriving at once
            // blocks on Enter until Wait releases the monitor, and its Pulse cannot be lost.
            testMonitor.Enter();
            try
            {
                subService.CreateSecurity(testInstrumentName, callback, false, null, true);

                // wait for the security to come alive
                testMonitor.Wait(testEventTimeout);

                return success.Value;
            }
            finally
            {
                testMonitor.Exit();
            }
        }

        // Update the database to include the records needed by the specific
        // instance of the transport.
        public Database updateDatabase(Database database)
        {
            try
            {
                // Record ids 1–7 and the tables below are added in a fixed order. Table indexes
                // follow the order tables are added: header 0, data 1, response 2, meta 3,
                // handshake 4, pong 5. The hard-coded indexes elsewhere depend on this order.
                Database db = DatabaseUtilities.RemapWithoutTables(database);

                long id = DatabaseUtilities.GenRecordId(1, db);
                string name = DatabaseUtilities.GenRecordName("command", db);
                commandRecord = db.CreateRecord(id, name, name, RecordType.I32);
                db.AddRecord(commandRecord);

                id = DatabaseUtilities.GenRecordId(2, db);
                name = DatabaseUtilities.GenRecordName("name", db);
                nameRecord = db.CreateRecord(id, name, name, RecordType.String);
                db.AddRecord(nameRecord);

                id = DatabaseUtilities.GenRecordId(3, db);
                name = DatabaseUtilities.GenRecordName("meta", db);
                metaRecord = db.CreateRecord(id, name, name, RecordType.I8);
                db.AddRecord(metaRecord);

                id = DatabaseUtilities.GenRecordId(4, db);
                name = DatabaseUtilities.GenRecordName("data", db);
                dataRecord = db.CreateRecord(id, name, name, RecordType.I8);
                db.AddRecord(dataRecord);

                id = DatabaseUtilities.GenRecordId(5, db);
                name = DatabaseUtilities.GenRecordName("hostInstrument", db);
                hostInstrumentRecord = db.CreateRecord(id, name, name, RecordType.String);
                db.AddRecord(hostInstrumentRecord);

                id = DatabaseUtilities.GenRecordId(6, db);
                name = DatabaseUtilities.GenRecordName("clientInstrument", db);
                clientInstrumentRecord = db.CreateRecord(id, name, name, RecordType.String);
                db.AddRecord(clientInstrumentRecord);

                id = DatabaseUtilities.GenRecordId(7, db);
                name = DatabaseUtilities.GenRecordName("requestId", db);
                requestId = db.CreateRecord(id, name, name, RecordType.I64);
                db.AddRecord(requestId);

                Table headerTable = db.CreateTable("header");
                headerTable.AddRecord(nameRecord, false);
                // The flag set on meta and data marks the array-valued records, which are read
                // back as array deltas.
                headerTable.AddRecord(metaRecord, true);
                headerTable.AddRecord(requestId, false);
                db.AddTable(headerTable);

                Table dataTable = db.CreateTable("data");
                dataTable.AddRecord(commandRecord, false);
                dataTable.AddRecord(dataRecord, true);
                dataTable.AddRecord(requestId, false);
                db.AddTable(dataTable);

                Table responseTable = db.CreateTable("response");
                responseTable.AddRecord(commandRecord, false);
                responseTable.AddRecord(requestId, false);
                db.AddTable(responseTable);

                Table metaTable = db.CreateTable("meta");
                metaTable.AddRecord(metaRecord, true);
                metaTable.AddRecord(requestId, false);
                db.AddTable(metaTable);

                Table handshakeTable = db.CreateTable("handshake");
                handshakeTable.AddRecord(hostInstrumentRecord, false);
                handshakeTable.AddRecord(clientInstrumentRecord, false);
                db.AddTable(handshakeTable);

                Table pongTable = db.CreateTable("pong");
                db.AddTable(pongTable);

                // The guid/digest must be modified also in order for the table to be recognized as an update.
                db.Guid = db.Guid + "_" + db.Digest;
                db.DisplayName = db.DisplayName + "_" + db.Digest;

                this.transportDb = db;

                // Any exception from remapping or initialize is logged and passed on to the
                // caller.
                initialize(uri, serviceName, this, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
                throw;
            }

            return transportDb;
        }

        /// <summary>
        /// Listener for the self-test instrument only. It sets the shared flag and wakes the
        /// waiting thread.
        /// </summary>
        private class CallBackReceiver : ISecurityListener
        {
            private Base parent;
            private AtomicBoolean success;
            private log4net.ILog logger = Logger.GetLog();
            public CallBackReceiver(Base parent, AtomicBoolean success)
            {
                this.parent = parent;
                this.success = success;
            }
            
            public void Update(QuaneRia.MD2.Security security, QuaneRia.OTS.Message message, bool isImage)
            {
                // The test instrument is closed on its first update; only one reply is needed.
                security.Close();

                success.Value = true;
                parent.testMonitor.Enter();
                try
                {
                    parent.testMonitor.Pulse();
                }
                finally
                {
                    parent.testMonitor.Exit();
                }
            }
            public void NewStatus(QuaneRia.MD2.Security security, QuaneRia.OTS.Status oldStatus, QuaneRia.OTS.Status newStatus)
            {
            }
            public void SecurityDropped(QuaneRia.MD2.Security security, DropType dropType, string dropReason)
            {
                logger.Info(parent.testInstrumentName + " dropped - rerequesting again.");
                // A short pause before re-subscribing, so a dropped test instrument is not
                // re-requested in a tight loop. The new receiver shares the same success flag, so
                // the waiting self-test still sees the result.
                System.Threading.Thread.Sleep(10);

                // test instrument dropped - resubscribe
                parent.testMonitor.Enter();
                try
                {
                    parent.subService.CreateSecurity(parent.testInstrumentName, new CallBackReceiver(parent, success), false, null, true);
                }
                finally
                {
                    parent.testMonitor.Exit();
                }
            }
        }

		public abstract bool OpenSecurity(PublisherSecurity security);
        public abstract void CloseSecurity(PublisherSecurity security);
        public abstract void NewStatus(Service service, QuaneRia.OTS.Status oldState, QuaneRia.OTS.Status newState);
        public abstract void ServiceAttached(Service service, QuaneRia.OTS.Database database, bool isAttached);
        public abstract void Update(Security security, Message message, bool isImage);
        public abstract void NewStatus(Security security, Status oldStatus, Status newStatus);
        public abstract void SecurityDropped(Security security, DropType dropType, string dropReason);
        public abstract IServiceListener NewService(Service service);
	}
}
