/*
 * Wraps an MD2 instance as its connection listener, forwards connection events to registered
 * listeners, and schedules reconnects for connections that closed or failed without internal
 * recovery. The callbacks queue a ConnectionInfo with a due time. A background thread wakes each
 * second, or when Stop pulses it, removes the due entries under monitor_ and calls
 * Adapter.Reconnect after releasing the lock. monitor_ guards the pending list and the stop
 * handshake, and connectionListenersMonitor_ guards the listener list. The listener list is copied
 * before each notification, so listeners are called without that lock held. Subclasses observe the
 * lifecycle and log events through the virtual On* hooks.
 */
using QuaneRia.OTS;
using System;
using System.Collections.Generic;
using System.Threading;

namespace QuaneRia.MD2
{
    class MDWithReconnection : IConnectionListener
    {
        private readonly MD2 md2_;

        private readonly QuaneRia.Utils.MHMonitor monitor_ = new QuaneRia.Utils.MHMonitor();

        private volatile bool shouldStop_ = false;
        private readonly List<ConnectionInfo> pendingConnections_ = new List<ConnectionInfo>();

        /// <summary>
        /// Milliseconds. It is added to Environment.TickCount for due times and divided by 1000 for
        /// the log text, so 5000 logs "5 sec".
        /// </summary>
        private readonly long reconnectInterval_ = 0;

        private readonly bool stopUnderlyingOnStop_;
        private System.Threading.Thread thread_ = null;

        private readonly QuaneRia.Utils.MHMonitor connectionListenersMonitor_ = new QuaneRia.Utils.MHMonitor();
        private List<IConnectionListener> connectionListeners_ = new List<IConnectionListener>();

        /// <summary>
        /// Start runs before md2_ is assigned, so the OnStarting and OnStarted hooks see the MD2
        /// property as null during construction.
        /// </summary>
        public MDWithReconnection(long reconnectionInterval, bool stopUnderlyingOnStop)
        {
            reconnectInterval_ = reconnectionInterval;

            stopUnderlyingOnStop_ = stopUnderlyingOnStop;

            Start();

            md2_ = MD2.Create(this);
        }

        public MDWithReconnection(long reconnectionInterval)
            : this(reconnectionInterval, true)
        {
        }

        public void AddConnectionListener(IConnectionListener listener)
        {
            connectionListenersMonitor_.Enter();
            try
            {
                connectionListeners_.Add(listener);
            }
            finally
            {
                connectionListenersMonitor_.Exit();
            }
        }

        public void RemoveConnectionListener(IConnectionListener listener)
        {
            connectionListenersMonitor_.Enter();
            try
            {
                connectionListeners_.Remove(listener);
            }
            finally
            {
                connectionListenersMonitor_.Exit();
            }
        }

        /// <summary>
        /// Does nothing while a worker thread exists. Stop clears thread_, which allows a later
        /// restart.
        /// </summary>
        public void Start()
        {
            if (thread_ != null)
            {
                return;
            }

            OnStarting();

            shouldStop_ = false;
            thread_ = new System.Threading.Thread(Run);
            thread_.IsBackground = true;
            thread_.Start();

            OnStarted();
        }

        /// <summary>
        /// Setting the flag and pulsing under monitor_ wakes Run from its Wait at once instead of
        /// after up to one second. Join is attempted first, and Abort is used only if Join throws.
        /// Queued reconnects are discarded at the end.
        /// </summary>
        public void Stop()
        {
            OnStopping();

            if (thread_ != null)
            {
                monitor_.Enter();
                try
                {
                    shouldStop_ = true;
                    monitor_.Pulse();
                }
                finally
                {
                    monitor_.Exit();
                }
                try
                {
                    thread_.Join();
                }
                catch
                {
                    thread_.Abort();
                }
                shouldStop_ = false;
                thread_ = null;
            }

            if (md2_ != null && stopUnderlyingOnStop_)
            {
                md2_.Stop();
            }

            pendingConnections_.Clear();

            OnStopped();
        }

        public MD2 MD2
        {
            get
            {
                return md2_;
            }
        }

        ///////////////////////////////////////////////////////////////////
        /// Callbacks

        protected virtual void OnStarting()
        {
        }
        protected virtual void OnStarted()
        {
        }
        protected virtual void OnStopping()
        {
        }
        protected virtual void OnStopped()
        {
        }
        protected virtual void OnLogReconnect(string message)
        {
        }
        protected virtual void OnLogConnectionClosed(string message)
        {
        }
        protected virtual void OnLogConnectionFailed(string message)
        {
        }
        protected virtual void OnLogConnectionEstablished(string message)
        {
        }

        ///////////////////////////////////////////////////////////////////
        /// IConnectionListener

        void IConnectionListener.OnConnectionClosed(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status)
        {
            // A recoverable close is only logged: registered listeners are not notified and no
            // reconnect is queued.
            if (status.WillRecover)
            {
                OnLogConnectionClosed(
                    string.Format("Connection {0} closed. Will recover internally.", connection));
                return;
            }

            OnLogConnectionClosed(
                string.Format("Connection {0} closed. Will attempt to reconnect in {1} sec.", connection, reconnectInterval_ / 1000));

            connectionListenersMonitor_.Enter();
            List<IConnectionListener> tl;
            try
            {
                // Works on a copy, so listeners may add or remove listeners during the callback
                // and are invoked without the lock held.
                tl = new List<IConnectionListener>(connectionListeners_);
            }
            finally
            {
                connectionListenersMonitor_.Exit();
            }

            foreach (IConnectionListener l in tl)
            {
                l.OnConnectionClosed(handler, connection, status);
            }

            monitor_.Enter();
            try
            {
                // With TickCount at 1,000,000 and an interval of 5000, the entry falls due at
                // 1,005,000.
                pendingConnections_.Add(new ConnectionInfo(connection, handler, Environment.TickCount + reconnectInterval_));
            }
            finally
            {
                monitor_.Exit();
            }
        }

        /// <summary>
        /// Established connections are always logged and forwarded, and never queued.
        /// </summary>
        void IConnectionListener.OnConnectionEstablished(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status)
        {
            OnLogConnectionEstablished(string.Format("Connection {0} established.", connection));

            connectionListenersMonitor_.Enter();
            List<IConnectionListener> tl;
            try
            {
                tl = new List<IConnectionListener>(connectionListeners_);
            }
            finally
            {
                connectionListenersMonitor_.Exit();
            }

            foreach (IConnectionListener l in tl)
            {
                l.OnConnectionEstablished(handler, connection, status);
            }
        }

        /// <summary>
        /// Handled like a close: a recoverable failure is only logged, otherwise listeners are
        /// notified and a reconnect is queued.
        /// </summary>
        void IConnectionListener.OnConnectionFailed(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status)
        {
            if (status.WillRecover)
            {
                OnLogConnectionFailed(string.Format("Connection {0} failed. Will recover internally.", connection));
                return;
            }

            OnLogConnectionFailed(
                string.Format("Connection {0} failed. Will attempt to reconnect in {1} sec.", connection, reconnectInterval_/1000));

            connectionListenersMonitor_.Enter();
            List<IConnectionListener> tl;
            try
            {
                tl = new List<IConnectionListener>(connectionListeners_);
            }
            finally
            {
                connectionListenersMonitor_.Exit();
            }

            foreach (IConnectionListener l in tl)
            {
                l.OnConnectionFailed(handler, connection, status);
            }

            monitor_.Enter();
            try
            {
                pendingConnections_.Add(new ConnectionInfo(connection, handler, Environment.TickCount + reconnectInterval_));
            }
            finally
            {
                monitor_.Exit();
            }
        }

        private void Run()
        {
            List<ConnectionInfo> tmpList = new List<ConnectionInfo>();

            while (!shouldStop_)
            {
                tmpList.Clear();

                monitor_.Enter();

                try
                {
                    // Releases monitor_ for up to 1000 ms, so a reconnect fires between its due
                    // time and about one second later. With a 5000 ms interval, that is roughly 5
                    // to 6 seconds after the event.
                    monitor_.Wait(1000);

                    // Checked after waking, so a pulse from Stop ends the loop without starting
                    // any reconnect.
                    if (shouldStop_)
                    {
                        break;
                    }

                    foreach (ConnectionInfo ci in pendingConnections_)
                    {
                        // Compared as a difference, so an entry stays due when TickCount
                        // wraps past int.MaxValue.
                        if (unchecked((int)(Environment.TickCount - ci.DueTime)) >= 0)
                        {
                            tmpList.Add(ci);
                        }
                    }

                    // Removal happens in a second pass, because changing pendingConnections_
                    // inside the foreach over it would throw.
                    foreach (ConnectionInfo ci in tmpList)
                    {
                        pendingConnections_.Remove(ci);
                    }
                }
                finally
                {
                    monitor_.Exit();
                }


                // Reconnect runs outside monitor_, so connection callbacks can queue new entries
                // while a reconnect is in progress.
                foreach (ConnectionInfo ci in tmpList)
                {
                    OnLogReconnect(string.Format("Attempting to reconnect {0}", ci.Connection));
                    ci.Adapter.Reconnect(ci.Connection);
                }
            }
        }
    }

    /// <summary>
    /// An immutable record of the connection to retry, the adapter that retries it, and the
    /// TickCount-based due time in milliseconds.
    /// </summary>
    sealed class ConnectionInfo
    {
        private readonly ConnectionToken connection_;
        private readonly FeedAdapter adapter_;
        private readonly long dueTime_;

        public ConnectionInfo(ConnectionToken connection, FeedAdapter adapter, long dueTime)
        {
            connection_ = connection;
            adapter_ = adapter;
            dueTime_ = dueTime;
        }

        public ConnectionToken Connection
        {
            get
            {
                return connection_;
            }
        }
        public FeedAdapter Adapter
        {
            get
            {
                return adapter_;
            }
        }
        public long DueTime
        {
            get
            {
                return dueTime_;
            }
        }
    }

}
