/*
 * Holds per-connection state on the transport side. The host and client instrument names are fixed
 * at construction, and the host and client security objects are set later. An arbitrary user tag
 * and a list of request ids are kept alongside them.
 */
namespace QuaneRia.MD2.Transport
{
    using System;
    using System.Collections.Generic;

    class ClientId
    {
        /// <summary>
        /// Both security objects stay null until their setters run.
        /// </summary>
        private Security clientSecurity;
        private PublisherSecurity hostSecurity;
        private object tag;
        private String hostInstrumentName;
        private String clientInstrumentName;
        /// <summary>
        /// A plain list: duplicate ids are kept, and removal drops only the first match and ignores
        /// ids that are not present. getRequestIds returns this same list, so callers change it
        /// directly.
        /// </summary>
        private List<long> requestIds = new List<long>();

        public ClientId(String hostInstrumentName, String clientInstrumentName)
        {
            this.hostInstrumentName = hostInstrumentName;
            this.clientInstrumentName = clientInstrumentName;
        }

        public void setClientSecurity(Security clientSecurity)
        {
            this.clientSecurity = clientSecurity;
        }

        public void setHostSecurity(PublisherSecurity hostSecurity)
        {
            this.hostSecurity = hostSecurity;
        }

        public Security getClientSecurity()
        {
            return this.clientSecurity;
        }

        public PublisherSecurity getHostSecurity()
        {
            return this.hostSecurity;

        }

        public String getClientSecurityName()
        {
            return this.clientInstrumentName;
        }

        public String getHostSecurityName()
        {
            return this.hostInstrumentName;
        }

        public void setUserTag(Object tag)
        {
            this.tag = tag;
        }

        public Object getUserTag()
        {
            return this.tag;
        }

        public void addRequestId(long id)
        {
            this.requestIds.Add(id);
        }

        public void removeRequestId(long id)
        {
            this.requestIds.Remove(id);
        }

        public List<long> getRequestIds()
        {
            return this.requestIds;
        }
    }
}
