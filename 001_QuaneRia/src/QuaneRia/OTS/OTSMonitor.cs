using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// Monitor class that provides thread sync capabilities.
    /// </summary>
    internal class OTSMonitor
    {
        #region Native functions

        /// @brief Create Critical Section.
        /// This is a native call to CreateCriticalSection.
        /// @return Pointer to critical session used in subsequent calls.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern System.IntPtr MH_createCS();

        /// @brief Initialize Critical Section.
        /// This is a native call to InitializeCriticalSection.
        /// @param lpCriticalSection [IN] - Pointer to critical section.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_intCS(IntPtr lpCriticalSection);

        /// @brief Enter Critical Section.
        /// This is a native call to EnterCriticalSection.
        /// @param lpCriticalSection [IN] - Pointer to critical section.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_enterCS(IntPtr lpCriticalSection);

        /// @brief Leave Critical Section.
        /// This is a native call to LeaveCriticalSection.
        /// @param lpCriticalSection [IN] - Pointer to critical section.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_leaveCS(IntPtr lpCriticalSection);

        /// @brief Delete Critical Section.
        /// This is a native call to DeleteCriticalSection.
        /// @param lpCriticalSection [IN] - Pointer to critical section.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_deleteCS(IntPtr lpCriticalSection);

        /// @brief Free Critical Section.
        /// This is a native call that frees critical section memory.
        /// @param lpCriticalSection [IN] - Pointer to critical section.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_freeCS(IntPtr lpCriticalSection);

        /// @brief Create Event.
        /// This is a native call to CreateEvent.
        /// @return Pointer to event.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern System.IntPtr MH_createEvent();

        /// @brief Set Event.
        /// This is a native call to SetEvent.
        /// @param hEvent [IN] - Pointer to event.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_setEvent(IntPtr hEvent);

        /// @brief Reset Event.
        /// This is a native call to ResetEvent.
        /// @param hEvent [IN] - Pointer to event.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_resetEvent(IntPtr hEvent);

        /// @brief Wait Event.
        /// This is a native call to WaitForSingleObject.
        /// @param hEvent [IN] - Pointer to event.
        /// @param dwMilliseconds [IN] - Milliseconds.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_waitEvent(IntPtr hEvent, int dwMilliseconds);

        /// @brief Close Event.
        /// This is a native call to CloseHandle.
        /// @param hEvent [IN] - Pointer to event.
        [DllImport("QuaneRiaAPI.dll")]
        private static extern void MH_closeEvent(IntPtr hEvent);

        #endregion

        /// Critical section handle.
        private System.IntPtr lpCriticalSection = System.IntPtr.Zero;

        /// Event handle.
        private System.IntPtr hEvent = System.IntPtr.Zero;

        /// @brief Constructor.
        /// This method is called by the API and it's not available
        /// to API users.
        internal OTSMonitor()
        {
            // The native block is allocated first and initialised next; entering it before
            // MH_intCS runs is not valid.
            lpCriticalSection = MH_createCS();
            MH_intCS(lpCriticalSection);
            hEvent = MH_createEvent();
        }

        /// @brief Synchronization method.
        /// This method enters critical session.
        internal void Enter()
        {
            // After Dispose the handle is zero, so this returns without taking any lock.
            if (IntPtr.Zero.Equals(lpCriticalSection)) return;
            MH_enterCS(lpCriticalSection);
        }

        /// @brief Synchronization method.
        /// This method leaves critical session.
        internal void Exit()
        {
            // Same zero check as Enter; after Dispose nothing is released.
            if (IntPtr.Zero.Equals(lpCriticalSection)) return;
            MH_leaveCS(lpCriticalSection);
        }

        /// @brief Synchronization method.
        /// This method waits signalized or sleeping for requested
        /// amount of time.
        /// @param timeout [IN] - Milliseconds to wait for signal
        /// or before next automatic check.
        internal void Wait(int timeout)
        {
            // The caller must already hold the lock through Enter, because the lock is released
            // here and re-entered before returning.
            if (IntPtr.Zero.Equals(hEvent)) return;
            if (IntPtr.Zero.Equals(lpCriticalSection)) return;
            // Resetting while still holding the lock drops any earlier Pulse; only a Pulse after
            // this point ends the wait early.
            MH_resetEvent(hEvent);
            MH_leaveCS(lpCriticalSection);
            // No result comes back, so a signal and an elapsed timeout look the same to the
            // caller.
            MH_waitEvent(hEvent, timeout);
            MH_enterCS(lpCriticalSection);
        }

        /// @brief Synchronization method.
        /// This method signalizes the waiting thread.
        internal void Pulse()
        {
            if (IntPtr.Zero.Equals(hEvent)) return;
            // The event stays set until the next Wait resets it, so a Pulse with no thread waiting
            // is discarded by that Wait.
            MH_setEvent(hEvent);
        }

        /// @brief Synchronization method that frees native memory.
        /// This method will often make a critical session dissapear.
        internal void Dispose()
        {
            if (!IntPtr.Zero.Equals(lpCriticalSection))
            {
                // The section is deleted before its memory is freed, since deletion uses that
                // memory.
                MH_deleteCS(lpCriticalSection);
                MH_freeCS(lpCriticalSection);
                // Zeroing the handles makes a second call, such as the finalizer after an explicit
                // Dispose, do nothing.
                lpCriticalSection = System.IntPtr.Zero;
            }
            if (!IntPtr.Zero.Equals(hEvent))
            {
                MH_closeEvent(hEvent);
                hEvent = System.IntPtr.Zero;
            }
        }

        /// @brief Finalizer.
        /// Destructor. Shouldn't be relied upon because it only is executed
        /// when object is garbage collected which is uncertain, unless
        /// GC is forced.
        ~OTSMonitor()
        {
            // Explicit Dispose does not suppress finalization, so this also runs after it and
            // finds the handles already zeroed.
            Dispose();
        }
    }
}
