/*
 * Shares one consumer feed among all storages that use the same service URL. The first storage for
 * a URL creates and starts the feed, and later storages are added to it as services. The feed is
 * dropped and disposed when removing a service leaves it with zero services. The static dictionary
 * is the only state.
 */
using System.Collections.Generic;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.SOA;
using ELRARIO.Internal.Monitor;

namespace ELRARIO.Internal.MH.Subscriber
{
    static class MHConsumerManager
    {
        /// <summary>
        /// Keyed by service URL, with one feed per URL.
        /// </summary>
        static Dictionary<string, MHConsumerFeed> feeds = new Dictionary<string, MHConsumerFeed>();

        internal static void AddStorage(ConsumerValidationStorage storage, RefererenceWrapper objectRef, IMonitor monitor, Logger logger, long reconnectionInterval, long resubscriptionInterval, string feedAdapterPath)
        {
            MHConsumerFeed feed = null;
            if (!feeds.TryGetValue(storage.ServiceURL, out feed))
            {
                // The intervals and the adapter path only take effect when the feed is created;
                // later storages for the same URL reuse the existing feed with its original
                // settings.
                feed = new MHConsumerFeed(storage.ServiceURL, reconnectionInterval, resubscriptionInterval, feedAdapterPath, logger);
                feed.Start();
                feeds.Add(storage.ServiceURL, feed);
                if (logger.Get().IsInfoEnabled) logger.Get().Info("Added feed with URL: " + storage.ServiceURL);
            }
            feed.AddService(storage, objectRef, monitor);
        }

        internal static void RemoveStorage(ConsumerValidationStorage storage, Logger logger)
        {
            MHConsumerFeed feed = null;
            if (feeds.TryGetValue(storage.ServiceURL, out feed))
            {
                int count = feed.RemoveService(storage);
                // RemoveService returns the number of services left. The entry is removed from the
                // map before the feed is disposed, so a later AddStorage for that URL builds a new
                // feed.
                if (count == 0)
                {
                    feeds.Remove(storage.ServiceURL);
                    feed.Dispose();
                    if (logger.Get().IsInfoEnabled) logger.Get().Info("Removed feed with URL: " + storage.ServiceURL);
                }
            }
        }
    }
}
