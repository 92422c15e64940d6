/*
 * Shares one started provider feed per service URL among the provider storages that use that URL.
 * AddStorage creates and starts a feed the first time a URL appears, then registers the service on
 * it. RemoveStorage unregisters the service. Once RemoveService reports that no providers are
 * left, it disposes the feed and removes it from the map.
 */
using System.Collections.Generic;
using log4net;

namespace ELRARIO.Internal.MH.Publisher
{
    internal static class MHProviderManager
    {
        private static Dictionary<string, MHProviderFeed> feeds = new Dictionary<string, MHProviderFeed>();

        /// <summary>
        /// reconnectionInterval, feedAdapterPath and logger take effect only when this call creates
        /// the feed. Later storages for the same URL reuse the first feed.
        /// </summary>
        internal static void AddStorage(SOA.ProviderValidationStorage storage, RefererenceWrapper objectRef, Monitor.IMonitor monitor, Logging.Logger logger, long reconnectionInterval, string feedAdapterPath)
        {
            MHProviderFeed feed = null;
            if (!feeds.TryGetValue(storage.ServiceURL, out feed))
            {
                feed = new MHProviderFeed(storage.ServiceURL, reconnectionInterval, feedAdapterPath, logger);
                // The feed is started before it is stored. If Start throws, nothing is added and
                // the next call tries again with a new feed.
                feed.Start();
                feeds.Add(storage.ServiceURL, feed);

                if (logger.Get().IsInfoEnabled)
                {
                    logger.Get().Info("Added feed with URL: " + storage.ServiceURL);
                }
            }

            feed.AddService(storage, objectRef, monitor);
        }

        /// <summary>
        /// A storage whose URL has no feed is ignored.
        /// </summary>
        internal static void RemoveStorage(SOA.ProviderValidationStorage storage, Logging.Logger logger)
        {
            MHProviderFeed feed = null;
            if (feeds.TryGetValue(storage.ServiceURL, out feed))
            {
                // RemoveService returns the number of providers still on the feed. At 0 the feed
                // leaves the map before it is disposed.
                int nbProviders = feed.RemoveService(storage);
                if (nbProviders == 0)
                {
                    feeds.Remove(storage.ServiceURL);
                    feed.Dispose();

                    if (logger.Get().IsInfoEnabled)
                    {
                        logger.Get().Info("Removed feed with URL: " + storage.ServiceURL);
                    }
                }
            }
        }
    }
}
