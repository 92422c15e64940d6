/*
 * Wraps a native feed adapter. Start and Stop run it, Connect opens a connection from a URI string
 * and returns a ConnectionToken, and Reconnect and Disconnect take that token back. Failures come
 * back as false or null, and the native error pointer is discarded. UserTag attaches any object to
 * an adapter through UserTagImpl.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    class FeedAdapter : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
        static extern int MH_FeedAdapter_connect(FeedAdapter nativeHandle, string connectionString, out ConnectionToken connectionToken, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern void MH_FeedAdapter_disconnect(FeedAdapter nativeHandle, ConnectionToken connectionToken);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_FeedAdapter_reconnect(FeedAdapter nativeHandle, ConnectionToken connectionToken, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_FeedAdapter_start(FeedAdapter nativeHandle, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern void MH_FeedAdapter_stop(FeedAdapter nativeHandle);

        internal FeedAdapter()
            : base()
        {
        }

        public FeedAdapter(IntPtr nativeHandle) : base(nativeHandle, true)
        {
            AddRef();
        }

        public bool Start()
        {
            IntPtr error;
            return (MH_FeedAdapter_start(this, out error) == 0);
        }
        
        public void Stop()
        {
            MH_FeedAdapter_stop(this);
        }

        /// <summary>
        /// Passes uri.ToString(), the unescaped canonical form, rather than the original string.
        /// </summary>
        public ConnectionToken Connect(Uri uri)
        {
            return Connect(uri.ToString());
        }

        /// <summary>
        /// Returns null on any nonzero native status; the connection string is marshalled as ANSI.
        /// </summary>
        public ConnectionToken Connect(string uriString)
        {
            ConnectionToken result;
            IntPtr error;
            if (MH_FeedAdapter_connect(this, uriString, out result, out error) != 0)
                return null;
            return result;
        }

        public bool Reconnect(ConnectionToken connection)
        {
            IntPtr error;
            return (MH_FeedAdapter_reconnect(this, connection, out error) == 0);
        }

        /// <summary>
        /// The native call returns nothing, so this method has no status to pass on.
        /// </summary>
        public void Disconnect(ConnectionToken connection)
        {
            MH_FeedAdapter_disconnect(this, connection);
        }

        public object UserTag
        {
            get
            {
                return UserTagImpl.Get(this);
            }
            // A null value goes to UserTagImpl.Remove rather than Add, so a null tag is never
            // stored.
            set
            {
                if (value == null)
                    UserTagImpl.Remove(this);
                else
                    UserTagImpl.Add(this, value);
            }
        }
    }
}
