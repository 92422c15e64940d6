/*
 * Wraps a native connection handle that FeedAdapter.Connect returns and that Reconnect and
 * Disconnect take back.
 */
using System;

namespace QuaneRia.OTS
{
    class ConnectionToken : MHObject
    {
        internal ConnectionToken()
        {
        }

        public ConnectionToken(IntPtr nativeHandle) :  base(nativeHandle, true)
        {
            AddRef();
        }
    }
}
