/*
 * Manages one publishing feed on a reconnecting MD2 instance and the provider services published
 * through it, keyed by service name. AddService creates a service the first time a name is used,
 * registers that name with the feed and then hands the security to it; RemoveService undoes this
 * and reports how many services remain. Start must run before the feed is connected, Stop is
 * reached only when the last service is removed, and Dispose releases the feed and adapter.
 */
using System;
using System.Collections.Generic;
using QuaneRia.OTS;
using QuaneRia.MD2;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.SOA;
using log4net;

namespace ELRARIO.Internal.MH.Publisher
{
    internal class MHProviderFeed : IDisposable
    {
        private PublishingFeedAdapter feedAdapter;
        private PublishingFeed feed;
        private MDWithReconnection mdWithReconnect;
        private ConnectionToken connection;
        private FeedAdapterFactory factory;
        private Logger logger;

        private readonly string feedUrl;
        private readonly long reconnectInterval;
        private readonly string feedAdapterPath;

        /// <summary>
        /// Keyed by ProviderValidationStorage.ServiceName; an entry is dropped once its
        /// RemoveSecurity result reaches 0.
        /// </summary>
        internal Dictionary<string, MHProviderService> services = new Dictionary<string, MHProviderService>();

        internal MHProviderFeed(string url, long reconInterval, string path, Logger log)
        {
            this.feedUrl = url;
            this.reconnectInterval = reconInterval;
            this.feedAdapterPath = path;
            this.logger = log;

            // Construction creates the adapter and attaches it to MD2 as a feed but does not
            // connect; Start does that.
            this.mdWithReconnect = new MDWithReconnection(reconnectInterval);
            this.factory = new FeedAdapterFactory(feedAdapterPath);
            this.feedAdapter = factory.CreatePublishingAdapter("");
            this.feed = this.mdWithReconnect.MD2.AddFeed(feedAdapter);
        }

        internal void AddService(ProviderValidationStorage storage, RefererenceWrapper objectRef, IMonitor monitor)
        {
            MHProviderService mhService = null;
            if (!this.services.TryGetValue(storage.ServiceName, out mhService))
            {
                mhService = new MHProviderService(storage.ServiceURL, storage.ServiceName, this.mdWithReconnect, monitor, this.logger);
                this.feed.Services.AddService(storage.ServiceName);
                this.services.Add(storage.ServiceName, mhService);
                ILog log = this.logger.Get();
                if (log.IsInfoEnabled)
                    log.Info("Created service with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName);
            }
            // Reached for both new and existing names, so a second storage with the same
            // ServiceName reuses the existing service, ignores its own ServiceURL and only adds a
            // security.
            this.services[storage.ServiceName].AddSecurity(storage, objectRef);
        }

        /// <summary>
        /// An unknown ServiceName changes nothing and just returns the current count.
        /// </summary>
        internal int RemoveService(ProviderValidationStorage storage)
        {
            MHProviderService mhService = null;
            this.services.TryGetValue(storage.ServiceName, out mhService);
            if (mhService != null)
            {
                int retValue = mhService.RemoveSecurity(storage);
                if (retValue == 0)
                {
                    this.services.Remove(storage.ServiceName);
                    mhService.Dispose();
                    ILog log = this.logger.Get();
                    if (log.IsInfoEnabled)
                        log.Info("Removed service with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName);
                    // Removing the last service disconnects and stops the adapter and MD2, and the
                    // returned 0 tells the caller that none remain.
                    if (this.services.Count == 0)
                        this.Stop();
                }
            }
            return this.services.Count;
        }

        internal void Start()
        {
            this.feedAdapter.Start();
            this.connection = this.feedAdapter.Connect(this.feedUrl);
        }

        private void Stop()
        {
            if (this.connection != null && this.feedAdapter != null)
                this.feedAdapter.Disconnect(this.connection);
            this.feedAdapter.Stop();
            this.mdWithReconnect.Stop();
        }

        #region IDisposable Members

        /// <summary>
        /// Does not call Stop or dispose the services in the map; it only closes and releases the
        /// feed and adapter.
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
    }
}
