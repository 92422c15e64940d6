/*
 * Bridges native service events to a managed IServiceListener. The constructor places a sequential
 * table of delegates in unmanaged memory and exposes its address through GetNativeListener;
 * SubscriptionListenerImpl returns that address to native code from its new-service callback.
 * Native calls to NewStatus and ServiceAttached wrap raw pointers in Service, Database and Status
 * objects before forwarding them. The table is freed in the finalizer, so the owner must keep this
 * object reachable.
 */
using System;
using System.Runtime.InteropServices;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
   internal class ServiceListenerImpl
   {
      public ServiceListenerImpl(IServiceListener listener)
      {
         listener_ = listener;
		 nativeListener_.onNewStatus += NewStatus;
		 nativeListener_.onServiceAttached += ServiceAttached;
		 nativeListener_.addref_delegate += NullImpl;
		 nativeListener_.release_delegate += NullImpl;

         nativeListenerPtr_ = Marshal.AllocHGlobal(Marshal.SizeOf(nativeListener_));
         Marshal.StructureToPtr(nativeListener_, nativeListenerPtr_, false);
      }

	   // ----------- Callbacks ------------------
	   int NullImpl(IntPtr handle)
	   {
			return 1;
	   }
      /// <summary>
      /// isAttached arrives as an int, and any nonzero value counts as attached, so 2 maps to true
      /// just as 1 does.
      /// </summary>
      private void ServiceAttached(IntPtr listener, IntPtr service, IntPtr database,int isAttached)
      {
         if (listener_ != null)
         {
            listener_.ServiceAttached(new QuaneRia.MD2.Service(service), new Database(database), isAttached != 0);
         }
      }
      private void NewStatus(IntPtr listener, IntPtr service, IntPtr oldState, IntPtr newState)
      {
         if (listener_ != null)
         {
            // Both the old and the new state pointers are wrapped, which gives the listener the
            // full transition.
            listener_.NewStatus(new QuaneRia.MD2.Service(service), new Status(oldState), new Status(newState));
         }
      }

		~ServiceListenerImpl()
		{
			if (nativeListenerPtr_ != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(nativeListenerPtr_);
				nativeListenerPtr_ = IntPtr.Zero;
			}
		}

      public IntPtr GetNativeListener()
      {
         return nativeListenerPtr_;
      }

      private readonly IServiceListener listener_;

		private delegate int NullDelegate(IntPtr handle);

		private delegate void NewStatusDelegate(IntPtr listener, IntPtr service, IntPtr oldState, IntPtr newState);

		private delegate void ServiceAttachedDelegate(IntPtr listener, IntPtr service, IntPtr database, int isAttached);

		/// <summary>
		/// The order addref, release, onNewStatus, onServiceAttached defines the native slot
		/// layout; changing it would route calls to the wrong delegate.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct NativeStruct
		{
			public NullDelegate             addref_delegate;
			public NullDelegate             release_delegate;
			public NewStatusDelegate        onNewStatus;
			public ServiceAttachedDelegate  onServiceAttached;
		};

      private IntPtr                  nativeListenerPtr_ = IntPtr.Zero;
      private NativeStruct            nativeListener_ = new NativeStruct();
   }
}
