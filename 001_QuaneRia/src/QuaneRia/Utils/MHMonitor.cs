/*
 * Wraps two handles from QuaneRiaAPI.dll, one passed to the MH_*CS functions and one to the
 * MH_*Event functions, into a lock with wait and pulse. Callers bracket work with Enter and Exit,
 * and call Wait only between them, while Pulse from another thread ends a pending Wait.
 */
using System;
using System.Runtime.InteropServices;
namespace QuaneRia.Utils
{
	internal class MHMonitor
	{
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern IntPtr MH_createCS();
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_intCS(IntPtr lpCriticalSection);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_enterCS(IntPtr lpCriticalSection);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_leaveCS(IntPtr lpCriticalSection);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_deleteCS(IntPtr lpCriticalSection);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_freeCS(IntPtr lpCriticalSection);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern IntPtr MH_createEvent();
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_setEvent(IntPtr hEvent);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_resetEvent(IntPtr hEvent);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_waitEvent(IntPtr hEvent, int dwMilliseconds);
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_closeEvent(IntPtr hEvent);
		/// <summary>
		/// Zero means not created or already disposed, and every public method then returns without
		/// a native call.
		/// </summary>
		private IntPtr lpCriticalSection = IntPtr.Zero;
		private IntPtr hEvent = IntPtr.Zero;
		public MHMonitor() 
		{
			lpCriticalSection = MH_createCS();
			MH_intCS(lpCriticalSection);
			hEvent = MH_createEvent();
		}
		public void Enter()
		{
			if (IntPtr.Zero.Equals(lpCriticalSection)) return;
			MH_enterCS(lpCriticalSection);
		}
		public void Exit()
		{
			if (IntPtr.Zero.Equals(lpCriticalSection)) return;
			MH_leaveCS(lpCriticalSection);
		}
		/// <summary>
		/// The event is reset while the lock is still held, so a Pulse made after MH_leaveCS stays
		/// set and ends MH_waitEvent. Wait returns with MH_enterCS called again, so the caller must
		/// still call Exit.
		/// </summary>
		public void Wait(int timeout)
		{
			if (IntPtr.Zero.Equals(hEvent)) return;
			if (IntPtr.Zero.Equals(lpCriticalSection)) return;
			MH_resetEvent(hEvent);
			MH_leaveCS(lpCriticalSection);
			MH_waitEvent(hEvent, timeout);
			MH_enterCS(lpCriticalSection);
		}
		public void Pulse()
		{
			if (IntPtr.Zero.Equals(hEvent)) return;
			MH_setEvent(hEvent);
		}
		/// <summary>
		/// Zeroing each handle after release makes a second call skip the native frees, such as the
		/// finalizer running after an explicit Dispose.
		/// </summary>
		public void Dispose()
		{
			if (!IntPtr.Zero.Equals(lpCriticalSection))
			{
				MH_deleteCS(lpCriticalSection);
				MH_freeCS(lpCriticalSection);
				lpCriticalSection = IntPtr.Zero;
			}
			if (!IntPtr.Zero.Equals(hEvent))
			{
				MH_closeEvent(hEvent);
				hEvent = IntPtr.Zero;
			}
		}
		~MHMonitor()
		{
			Dispose();
		}
	}
}
