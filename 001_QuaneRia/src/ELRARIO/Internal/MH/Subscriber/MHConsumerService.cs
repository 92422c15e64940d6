/*
 * Holds one consumer Service and the topics subscribed on it, each wrapped in an
 * MHConsumerSecurity keyed by topic. The class is also the listener for its own securities: Update
 * routes each incoming message by security name to the matching wrapper, while status changes and
 * drops are ignored. One database schema from DatabaseManager.CreateDatabase is built per service
 * and shared by all its securities. AddSecurity and RemoveSecurity add and remove consumers per
 * topic and report the remaining topic count.
 */
using System;
using System.Collections.Generic;
using QuaneRia.MD2;
using QuaneRia.OTS;
using ELRARIO.Internal.Monitor;
using ELRARIO.Internal.MH.Common;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.SOA;
using log4net;

namespace ELRARIO.Internal.MH.Subscriber
{
    internal class MHConsumerService : ISecurityListener, IDisposable
    {
        private Database database;
        private Service service;
        private ELRARIO.Internal.Monitor.IMonitor monitor;
        private Logger logger;

        private Dictionary<string, MHConsumerSecurity> securities = new Dictionary<string, MHConsumerSecurity>();

        private string serviceName = string.Empty;
        private string serviceUrl = string.Empty;

        internal MHConsumerService(Service consumerService, string url, string name, MDWithReconnection md, IMonitor mon, Logger log)
        {
            this.service = consumerService;
            this.serviceName = name;
            this.serviceUrl = url;
            this.database = DatabaseManager.CreateDatabase();
            this.monitor = mon;
            this.logger = log;
        }

        internal void AddSecurity(ConsumerValidationStorage storage, RefererenceWrapper objectRef)
        {
            MHConsumerSecurity mhSecurity = null;
            if (!this.securities.TryGetValue(storage.EventTopic, out mhSecurity))
            {
                // The security is created with this object as its listener, which is how Update
                // receives its messages.
                Security security = this.service.CreateSecurity(storage.EventTopic, this, true, null, true);
                mhSecurity = new MHConsumerSecurity(security, this.database, this.serviceUrl, this.serviceName, storage.EventTopic, this.monitor, this.logger);
                this.securities.Add(storage.EventTopic, mhSecurity);
                ILog log = this.logger.Get();
                if (log.IsInfoEnabled)
                    log.Info("Created topic with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
            }
            // Runs for new and existing topics, so several consumers of one topic share one
            // security.
            this.securities[storage.EventTopic].AddConsumer(storage, objectRef);
        }

        internal int RemoveSecurity(ConsumerValidationStorage storage)
        {
            MHConsumerSecurity mhSecurity = null;
            if (this.securities.TryGetValue(storage.EventTopic, out mhSecurity))
            {
                // A topic's security is disposed and removed only once its consumer count reaches
                // 0.
                int retValue = mhSecurity.RemoveConsumer(storage);
                if (retValue == 0)
                {
                    mhSecurity.Dispose();
                    ILog log = this.logger.Get();
                    if (log.IsInfoEnabled)
                        log.Info("Removed topic with URL: " + storage.ServiceURL + " ServiceName: " + storage.ServiceName + " Topic: " + storage.EventTopic);
                    this.securities.Remove(storage.EventTopic);
                }
            }
            return this.securities.Count;
        }

        #region IDisposable Members

        /// <summary>
        /// Closes and releases only the service; the securities in the map are not disposed here.
        /// </summary>
        public void Dispose()
        {
            service.Close();
            service.Dispose();
            service = null;
        }

        #endregion

        #region ISecurityListener Members

        public void NewStatus(Security security, Status oldStatus, Status newStatus)
        {; }

        public void SecurityDropped(Security security, DropType dropType, string reason)
        {; }

        public void Update(Security security, Message message, bool isImage)
        {
            MHConsumerSecurity mhSecurity = null;
            // The lookup relies on the security's Name matching the topic it was created under; a
            // miss is logged as fatal and the message is dropped.
            if (!this.securities.TryGetValue(security.Name, out mhSecurity))
            {
                ILog log = this.logger.Get();
                log.Fatal("Error finding topic with URL: " + this.serviceUrl + " ServiceName: " + this.serviceName + " Topic: " + security.Name);
                return;
            }
            mhSecurity.Update(message);
        }

        #endregion
    }
}
