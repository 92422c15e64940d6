using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// The native status of a feed adapter's connection, handed to connection listeners.
    /// </summary>
    internal class ConnectionStatus : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_ConnectionStatus_willRecover(ConnectionStatus nativeHandle);

        internal ConnectionStatus()
        {
        }

        internal ConnectionStatus(IntPtr handle) : base(handle, true)
        {
            AddRef();
        }

        /// <summary>
        /// False when the adapter gives up on the connection and a reconnect is up to the caller.
        /// </summary>
        public bool WillRecover
        {
            get { return MH_ConnectionStatus_willRecover(this); }
        }
    }
}
