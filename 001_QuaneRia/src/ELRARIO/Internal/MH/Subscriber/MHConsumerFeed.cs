/*
 * Runs one subscription feed for a single distributor URL and shares it among consumer services
 * keyed by service name. The constructor builds the reconnecting MD2 wrapper, a subscription
 * adapter from the feed adapter path, and the feed, with this object listening for new services
 * and status changes. AddService and RemoveService count registrations per service through
 * MHConsumerService security entries. A service is opened on first use and disposed when its last
 * entry goes, and removing the last service stops the feed. Start must be called to connect; Stop
 * and Dispose undo that and the construction.
 */
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.SOA;
using QuaneRia.MD2;
using QuaneRia.OTS;
using System;
using System.Collections.Generic;

namespace ELRARIO.Internal.MH.Subscriber
{
    internal class MHConsumerFeed : ISubscriptionListener, IServiceListener, IDisposable
    {
        #region -Variables-

        private SubscriptionFeedAdapter feedAdapter;
        private SubscriptionFeed feed;
        private MDWithReconnection mdWithReconnect;

        private ConnectionToken connection;
        private FeedAdapterFactory factory;
        private readonly string url;
        private readonly long reconnectInterval;
        /// <summary>
        /// Both intervals are kept as long, but the resubscription interval is cast to int wherever
        /// it is handed to MD2, so it must fit in an int.
        /// </summary>
        private readonly long resubscriptionInterval;
        private readonly string feedAdapterPath;

        internal Dictionary<string, MHConsumerService> services = new Dictionary<string, MHConsumerService>();
        private Logger logger;

        #endregion

        #region -Publics-

        #region --MHConsumerFeed--

        internal MHConsumerFeed(string url, long reconInterval, long resubInterval, string path, Logger log)
        {
            this.url = url;
            this.reconnectInterval = reconInterval;
            this.resubscriptionInterval = resubInterval;
            this.feedAdapterPath = path;
            this.logger = log;

            this.mdWithReconnect = new MDWithReconnection(reconnectInterval);
            this.factory = new FeedAdapterFactory(this.feedAdapterPath);
            this.feedAdapter = factory.CreateSubscriptionAdapter("");
            // The feed is created on the wrapper's MD2 instance, with this object as its
            // subscription listener.
            this.feed = mdWithReconnect.MD2.AddFeed(this.feedAdapter, this, (int)this.resubscriptionInterval, true);
        }
        #endregion

        #region --AddService---

        /// <summary>
        /// Keeps one MHConsumerService per service name. The first storage for a name opens the
        /// service on the feed, and every call, first or not, adds the storage's security to it.
        /// Example: two consumers of "prices" share one service that holds two security entries.
        /// </summary>
        internal void AddService(ConsumerValidationStorage storage, RefererenceWrapper objectRef, IMonitor monitor)
        {
           MHConsumerService mhService = null;
           if (!this.services.TryGetValue(storage.ServiceName, out mhService))
           {
               Service service = this.feed.Services.OpenService(storage.ServiceName, ServiceStatusPropagation.None, (int)this.resubscriptionInterval);
               mhService = new MHConsumerService(service, storage.ServiceURL, storage.ServiceName, this.mdWithReconnect,monitor,logger);
               this.services.Add(storage.ServiceName, mhService);

               if (this.logger.Get().IsInfoEnabled) { this.logger.Get().Info("Created service with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName); }
           }

           this.services[storage.ServiceName].AddSecurity(storage, objectRef);
        }

        #endregion

        #region --RemoveService---

        /// <summary>
        /// Returns how many services remain. Example: with that service holding two entries, the
        /// first removal leaves one and returns 1. The second leaves none, so the service is
        /// removed and disposed, and as the last service it also stops the feed, returning 0. An
        /// unknown name changes nothing.
        /// </summary>
        internal int RemoveService(ConsumerValidationStorage storage)
        {
            MHConsumerService mhService = null;
            if (this.services.TryGetValue(storage.ServiceName, out mhService))
            {
                int securityLeft = mhService.RemoveSecurity(storage);
                if (securityLeft == 0)
                {
                    // The service is taken out of the map before disposal, so no lookup can return
                    // a disposed service.
                    this.services.Remove(storage.ServiceName);
                    mhService.Dispose();

                    if (this.logger.Get().IsInfoEnabled) { this.logger.Get().Info("Removed service with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName); }
                   
                    // Only Stop is called here; the feed and adapter stay allocated until Dispose.
                    if (this.services.Count == 0)
                        this.Stop();
                }
            }
            
            return this.services.Count;
        }
        #endregion

        #region --Start---

        /// <summary>
        /// The adapter is started before connecting, and the token is kept so that Stop can
        /// disconnect it.
        /// </summary>
        internal void Start()
        {
            this.feedAdapter.Start();
            this.connection = this.feedAdapter.Connect(this.url);
        }
        #endregion

        #region --Stop---

        internal void Stop()
        {
            // Before Start the token is null, so disconnecting is skipped and only the adapter and
            // the reconnection wrapper are stopped.
            if (this.connection != null && this.feedAdapter != null)
            {
                feedAdapter.Disconnect(this.connection);
            }

            this.feedAdapter.Stop();
            this.mdWithReconnect.Stop();
        }

        #endregion

        #region --Dispose---

        /// <summary>
        /// Closes and disposes the feed before its adapter and drops both references; the services
        /// map and the reconnection wrapper are not touched here.
        /// </summary>
        public void Dispose()
        {
            this.feed.Close();
            this.feed.Dispose();
            this.feed = null;

            this.feedAdapter.Close();
            this.feedAdapter.Dispose();
            this.feedAdapter = null;
        }

        #endregion
        #endregion

        #region -ISubscriptionListener-

        /// <summary>
        /// Returns itself, so the same object receives status and attach events for every service.
        /// </summary>
        public IServiceListener NewService(Service service)
        {
            this.logger.Get().Info("New Service available : " + service.Name);
            return this;
        }
        #endregion

        #region -IServiceListener-

        public void NewStatus(Service service, Status oldStatus, Status newStatus)
        {
            // Any state other than live is logged as Stale.
            this.logger.Get().Info("Service " + service.Name + " status changed to : " +
                (newStatus.State == Status.State_LIVE ? "Live" : "Stale"));
        }

        public void ServiceAttached(Service service, Database database, bool isAttached)
        {
            if (isAttached == true)
            {
                this.logger.Get().Info("Service " + service.Name + " attached.");
            }
            else
            {
                this.logger.Get().Info("Service " + service.Name + " detached.");
            }
        }

        #endregion
    }
}
