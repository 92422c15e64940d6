/*
 * Links one publisher topic to the provider storages registered on it and sends property and value
 * byte arrays to the connected consumer as OTS messages. AddConsumer and RemoveConsumer set and
 * clear the PublisherSecurity handle, and SendMessage reads that handle under the monitor. A
 * MessageConverter built from the topic's database does the byte-to-message conversion.
 * CallNewConsumer passes each storage its own wrapped reference when a consumer arrives. Dispose
 * closes the handle.
 */
using System;
using System.Collections.Generic;

using QuaneRia;
using ELRARIO.Internal.MH.Common;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.SOA;

namespace ELRARIO.Internal.MH.Publisher
{
    internal class MHProviderSecurity : IDisposable
    {
        private QuaneRia.MD2.PublisherSecurity security;
        private MessageConverter msgConverter;
        private IMonitor monitor;
        private Logger logger;

        /// <summary>
        /// Maps each provider storage to the reference wrapper that CallNewConsumer hands back to
        /// that storage.
        /// </summary>
        private Dictionary<ProviderValidationStorage, RefererenceWrapper> storages = new Dictionary<ProviderValidationStorage, RefererenceWrapper>();

        internal MHProviderSecurity(QuaneRia.MD2.PublisherSecurity pubSecurity, QuaneRia.OTS.Database db, string url, string service, string topic, IMonitor mon, Logger log)
        {
            this.security = pubSecurity;
            this.msgConverter = new MessageConverter(log, url, service, topic);
            this.msgConverter.SetDatabase(db);
            this.monitor = mon;
            this.logger = log;
        }

        internal bool HasConnection
        {
            get
            {
                return security != null;
            }
        }

        /// <summary>
        /// The storage is pointed at this object before it is added; Dictionary.Add throws on a
        /// storage that is already registered.
        /// </summary>
        internal void AddProvider(ProviderValidationStorage storage, RefererenceWrapper objectRef)
        {
            storage.SetReceiver(this);
            storages.Add(storage, objectRef);
            logger.Get().Debug("Added provider for URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
        }

        /// <summary>
        /// Returns how many storages are still registered, so the caller can tell when the topic
        /// has no providers left. An unknown storage changes nothing and returns the current count.
        /// </summary>
        internal int RemoveProvider(ProviderValidationStorage storage)
        {
            RefererenceWrapper objectRef = null;
            if (storages.TryGetValue(storage, out objectRef))
            {
                storage.SetReceiver(null);
                storages.Remove(storage);
                logger.Get().Debug("Removed provider with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
            }

            return storages.Count;
        }

        internal void AddConsumer(QuaneRia.MD2.PublisherSecurity security)
        {
            this.security = security;
        }

        /// <summary>
        /// Only drops the reference, so that SendMessage skips sending; the handle is not closed
        /// here.
        /// </summary>
        internal void RemoveConsumer()
        {
            security = null;
        }

        internal void SendMessage(byte[] properties, byte[] values)
        {
            QuaneRia.OTS.Message msg = null;
            QuaneRia.MD2.PublisherSecurity target = null;

            // Only the null check and the conversion run under the monitor; the update is sent
            // after the monitor is released, through the handle read under it.
            monitor.Enter();
            try
            {
                target = security;
                if (target != null)
                {
                    msg = msgConverter.GetMessage(properties, values);
                }
            }
            finally
            {
                monitor.Exit();
            }
            // msg is null when there was no consumer, when the converter has no valid database, or
            // when either array was null; in each case nothing is sent.
            if (msg != null)
            {
                target.Update(msg, false);
            }
        }

        /// <summary>
        /// Each storage gets its own wrapped reference together with the consumer name.
        /// </summary>
        internal void CallNewConsumer(string name)
        {
            foreach (KeyValuePair<ProviderValidationStorage, RefererenceWrapper> keyValue in storages)
            {
                keyValue.Key.CallNewConsumer(keyValue.Value.Reference, name);
            }
        }

        /// <summary>
        /// A topic that never had a consumer has no security handle to release.
        /// </summary>
        public void Dispose()
        {
            if (security == null)
                return;
            security.Close();
            security.Dispose();
            security = null;
        }
    }
}
