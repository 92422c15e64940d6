/*
 * Fans one incoming message out to every registered consumer storage: Update converts the message
 * into property and value byte arrays once, snapshots the storage map under the shared monitor,
 * then calls SendEvent on each storage whose wrapped reference is non-null. AddConsumer and
 * RemoveConsumer maintain that map, and RemoveConsumer returns the remaining count so the caller
 * can tell when it has emptied. Dispose closes and releases the held Security object and sets it
 * to null, after which HasConnection reports false.
 */
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.MH.Common;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.SOA;
using log4net;
using QuaneRia.MD2;
using QuaneRia.OTS;
using System;
using System.Collections.Generic;

namespace ELRARIO.Internal.MH.Subscriber
{
    //Security is not cloned because the Security.Connect uses the username/password supplied to the SecuritySession object, so no matter in which thread we do the connect,
    //it will use the correct username and password
    internal class MHConsumerSecurity : IDisposable
    {
        private Security security;
        private MessageConverter msgConverter;
        /// <summary>
        /// Maps each consumer storage to the wrapper holding the object whose events it raises;
        /// Dictionary.Add throws if an equal storage is added twice.
        /// </summary>
        private Dictionary<ConsumerValidationStorage, RefererenceWrapper> storages = new Dictionary<ConsumerValidationStorage, RefererenceWrapper>();
        private IMonitor monitor;
        private Logger logger;

        internal MHConsumerSecurity(Security consumerSecurity, Database db, string url, string service, string topic, IMonitor mon, Logger log)
        {
            security = consumerSecurity;
            msgConverter = new MessageConverter(log, url, service, topic);
            msgConverter.SetDatabase(db);
            monitor = mon;
            logger = log;
        }

        internal bool HasConnection
        {
            get 
            {
                return security != null;
            }
        }

        internal void AddConsumer(ConsumerValidationStorage storage, RefererenceWrapper objectRef)
        {
            storages.Add(storage, objectRef);
            logger.Get().Debug("Added provider for URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
        }

        /// <summary>
        /// Removing a storage that is not present leaves the map unchanged and still returns the
        /// current count, e.g. two entries stay two.
        /// </summary>
        internal int RemoveConsumer(ConsumerValidationStorage storage)
        {
            RefererenceWrapper value = null;
            if (storages.TryGetValue(storage, out value))
            {
                storages.Remove(storage);
                logger.Get().Debug("Removed provider with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
            }
            return storages.Count;
        }

        internal void Update(Message message)
        {
            //get the arrays
            byte[] properties = null;
            byte[] values = null;
            msgConverter.GetArrays(message, out properties, out values);

            //get a copy of the storages, because we need to release the lock as soon as possible
            Dictionary<ConsumerValidationStorage, RefererenceWrapper> storageCopy = null;
            // Only the copy is made while the monitor is held; events are raised after it is
            // released, so handlers run without the lock.
            monitor.Enter();
            try
            {
                storageCopy = new Dictionary<ConsumerValidationStorage, RefererenceWrapper>(storages);
            }
            finally
            {
                monitor.Exit();
            }


            foreach (KeyValuePair<ConsumerValidationStorage, RefererenceWrapper> pair in storageCopy)
            {
                object reference = pair.Value.Reference;
                // Entries whose wrapped reference is null are skipped, not removed.
                if (reference != null)
                {
                    pair.Key.SendEvent(reference, properties, values);
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            security.Close();
            security.Dispose();
            security = null;
        }

        #endregion
    }
}
