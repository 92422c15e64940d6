using System;
using System.Text;
using System.Runtime.InteropServices;

namespace QuaneRia.MD2
{
    /**
     * A class which represents a provider service. Each feed query must specify
     * the service it is sent for.
     * A user may utilize single service for all feed queries or relate each query
     * with a service of its own.
     * This depends on has the service has been created or it aggregates the
     * sources of data.
     */
    class Service : QuaneRia.OTS.MHObject
    {
        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern IntPtr MH_Service_getName(QuaneRia.MD2.Service nativeHandle, StringBuilder buffer, ref int bufferLength);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern SubscriptionFeed MH_Service_getFeed(QuaneRia.MD2.Service nativeHandle);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern QuaneRia.OTS.Status MH_Service_getStatus(QuaneRia.MD2.Service nativeHandle);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern Security MH_Service_createSecurity(QuaneRia.MD2.Service nativeHandle, String name, IntPtr listener, int keepCache, int open);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern Securities MH_Service_getOpenSecurities(QuaneRia.MD2.Service nativeHandle);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern int MH_Service_isAttached(QuaneRia.MD2.Service nativeHandle);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern int MH_Service_getStatusPropagation(QuaneRia.MD2.Service nativeHandle);

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern void MH_Service_setStatusPropagation(QuaneRia.MD2.Service nativeHandle, int value);


        internal Service() { }
        internal Service(IntPtr handle) : base(handle, true) { AddRef(); }

        /**
        * The name of this service
        */
        public string Name
        {
            get
            {
                StringBuilder buffer = new StringBuilder(256);
                int bufferLength = buffer.Capacity;
                // A zero result means the 256-char buffer was too small. The call is retried once
                // with the length reported back.
                if (MH_Service_getName(this, buffer, ref bufferLength) == System.IntPtr.Zero)
                {
                    buffer.EnsureCapacity(bufferLength);
                    if (MH_Service_getName(this, buffer, ref bufferLength) == System.IntPtr.Zero)
                    {
                        throw new InvalidOperationException("Unable to retrieve the service name");
                    }
                }
                return buffer.ToString();
            }
        }

        /**
        * The common feed to be used with this service.
        */

        public SubscriptionFeed Feed
        {
            get
            {
                return MH_Service_getFeed(this);
            }
        }

        /**
        * Service status. This is the common status which applyes to
        * all the securities open with it.
        * @see Security#getStatus
        */

        public QuaneRia.OTS.Status Status
        {
            get
            {
                return MH_Service_getStatus(this);
            }
        }

        ///////////////////////////////////////////////////////////////
        /// Create
        public Security CreateSecurity(String name, ISecurityListener listener, Boolean keepCache, Object tag)
        {
            return CreateSecurity(name, listener, keepCache, tag, true);
        }

        public Security CreateSecurity(String name, ISecurityListener listener, Boolean keepCache, Object tag, Boolean open)
        {
            // Names must be unique per service. A name already open throws before any native
            // object is created.
            if (OpenSecurities[name] != null)
            {
                throw new InvalidOperationException("Security with the same name on the same service already created : " + this.Name + "[" + name + "]");
            }

            SecurityListenerImpl listenerImpl = new SecurityListenerImpl(listener, tag);

            // The security is always created closed (open=0), so UserTag and the listener
            // registration are in place before Open can deliver callbacks.
            Security security = MH_Service_createSecurity(this, name, listenerImpl.GetNativeListener(), keepCache ? 1 : 0, 0);
            if (security != null)
            {
                security.UserTag = tag;
                // Holds listenerImpl alongside the security, which keeps its delegates and native
                // table alive.
                MD2.AddInstance(security, listenerImpl);

                if (open == true)
                {
                    security.Open();
                }
            }

            return security;
        }

        public override string ToString()
        {
            return Name;
        }

        /**
        * Returns the container of securities open with this service
        * @see Security
        */
        public Securities OpenSecurities
        {
            get
            {
                return MH_Service_getOpenSecurities(this);
            }
        }

        /**
         * Specifies whether this service is attached.
         * In a multi-threaded the feed and a number of worker threads
         * are attuched to the same service.
         */
        public Boolean Attached
        {
            get
            {
                // Any nonzero native result means attached.
                return (MH_Service_isAttached(this)) == 0 ? false : true;
            }
        }

        /**
        * Specifies whether MHServiceStatus values should be propagated to downstream securities. 
        * If the value is SSP_SINGLE, then only the securities opened with that service would receive these notifications. 
        * If the service is not propagating, it is up to the user code to update every single security on a service if required. 
        */
        public ServiceStatusPropagation StatusPropagation
        {
            get
            {
                return (ServiceStatusPropagation)MH_Service_getStatusPropagation(this);
            }
            set
            {
                MH_Service_setStatusPropagation(this, (int)value);
            }
        }

        /**
        * An object user tag to simplify passing the "context" into the
        * callbacks.
        * @param value a user tag object
        */
        public object UserTag
        {
            get
            {
                return UserTagImpl.Get(this);
            }
            set
            {
                if (value == null)
                {
                    UserTagImpl.Remove(this);
                }
                else
                {
                    UserTagImpl.Add(this, value);
                }
            }
        }
    }
}
