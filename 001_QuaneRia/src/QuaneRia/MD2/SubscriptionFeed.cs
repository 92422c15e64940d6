using System;

using System.Runtime.InteropServices;

namespace QuaneRia.MD2
{
    /**
    * This feed is used in the second phase after QueryFeed has 
    * delivered the list of securities matched by the query, and 
    * allows to actually subscribe for updates of those securities 
    * @see QueryFeed
    * @see Service
    */
    internal class SubscriptionFeed : Feed
    {
        public SubscriptionFeed() { }
        /// <summary>
        /// Wraps an existing native feed handle. The base constructor takes a native reference.
        /// </summary>
        internal SubscriptionFeed(IntPtr handle) : base(handle) { }

        [DllImport("QuaneRiaAPI", CharSet = CharSet.Unicode)]
        static private extern Services MH_SubscriptionFeed_getServices(SubscriptionFeed nativeHandle);

        /**
        * Services in use
        * @return services 
        */
        public Services Services
        {
            // Each read asks the native layer again. Nothing is cached here.
            get
            {
                return MH_SubscriptionFeed_getServices(this);
            }
        }
    }
}
