/*
 * A Feed that also exposes the publisher services of a native publishing feed.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneRia.MD2
{
    class PublishingFeed : Feed
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        private static extern PublisherServices MH_PublishingFeed_getServices(
            PublishingFeed nativeHandle);

        #region Constructors

        public PublishingFeed() {
        }

        internal PublishingFeed(IntPtr handle)
            : base(handle) {
        }

        #endregion

        public PublisherServices Services {
            // Each read makes a fresh native call and returns the wrapper marshalled from its
            // result.
            get {
                return MH_PublishingFeed_getServices(this);
            }
        }
    }
}
