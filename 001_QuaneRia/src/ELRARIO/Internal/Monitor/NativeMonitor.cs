/*
 * Implements IMonitor by forwarding Enter, Exit, Pulse and Wait unchanged to one MHMonitor that
 * each instance creates and owns.
 */
using System;


namespace ELRARIO.Internal.Monitor
{
    internal class NativeMonitor : IMonitor, IDisposable
    {

        #region IEnter––––––––––––––––––––

        /// <summary>
        /// Created with this object and never replaced, so every call here reaches the same
        /// monitor.
        /// </summary>
        private readonly QuaneRia.Utils.MHMonitor monitor = new QuaneRia.Utils.MHMonitor();

        public void Dispose()
        {
            monitor.Dispose();
        }

        public void Enter()
        {
            monitor.Enter();
        }

        public void Exit()
        {
            monitor.Exit();
        }

        public void Pulse()
        {
            monitor.Pulse();
        }

        public void Wait(int timeout)
        {
            monitor.Wait(timeout);
        }

        /// <summary>
        /// Disposes the wrapped monitor on finalization too, covering callers who never call
        /// Dispose.
        /// </summary>
        ~NativeMonitor()
        {
            Dispose();
        }

        #endregion

    }
}
