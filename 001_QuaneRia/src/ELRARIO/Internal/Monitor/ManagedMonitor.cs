/*
 * Implements IMonitor on one private lock object with System.Threading.Monitor, so Enter and Exit
 * bracket a critical section and Wait and Pulse must be called while holding it; Dispose does
 * nothing.
 */
using System;
using System.Threading;

namespace ELRARIO.Internal.Monitor
{
    internal class ManagedMonitor : IMonitor, IDisposable
    {
        private readonly object monitor = new object();

        #region IMonitor Members

        public void Enter()
        {
            System.Threading.Monitor.Enter(monitor);
        }

        public void Exit()
        {
            System.Threading.Monitor.Exit(monitor);
        }

        public void Pulse()
        {
            System.Threading.Monitor.Pulse(monitor);
        }

        public void Wait(int timeout)
        {
            // The boolean result of Monitor.Wait is discarded, so callers cannot tell a timeout
            // from a pulse.
            System.Threading.Monitor.Wait(monitor, timeout);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
