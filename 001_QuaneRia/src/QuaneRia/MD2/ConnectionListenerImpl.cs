/*
 * Adapts a managed IConnectionListener into a native listener table. The constructor fills a
 * sequential struct of delegates, copies it into unmanaged memory, and GetNativeListener hands
 * that address to native code such as MH_MD2_create. Native calls then reach the private
 * callbacks, which wrap the raw pointers and forward them to the managed listener. The unmanaged
 * block is freed only by the finalizer, so this object must stay reachable while native code may
 * call through it; MD2.Create does this by adding it to its static listener list.
 */
using System;
using System.Runtime.InteropServices;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
   internal class ConnectionListenerImpl
   {
      public ConnectionListenerImpl(IConnectionListener listener)
      {
         listener_ = listener;

         nativeListener_ = new NativeStruct();
		 nativeListener_.onConnectionEstablished += OnConnectionEstablished;
		 nativeListener_.onConnectionClosed += OnConnectionClosed;
		 nativeListener_.onConnectionFailed += OnConnectionFailed;
		 // Both reference-count slots get a stub that returns 1, so no lifetime is tracked on the
		 // managed side.
		 nativeListener_.addref_delegate += NullImpl;
		 nativeListener_.release_delegate += NullImpl;

         nativeListenerPtr_ = Marshal.AllocHGlobal(Marshal.SizeOf(nativeListener_));

         // fDeleteOld is false because the freshly allocated block holds no earlier structure to
         // release; the delegates are marshaled as function pointers that stay callable only while
         // this object keeps them reachable.
         Marshal.StructureToPtr(nativeListener_, nativeListenerPtr_, false);
      }

      // ----------- Callbacks ------------------

      private void OnConnectionEstablished(IntPtr adapter, IntPtr connection, IntPtr status)
      {
         // A null listener is allowed, since MD2.Create passes it through unchecked; every
         // callback then does nothing.
         if (listener_ != null)
         {
            listener_.OnConnectionEstablished(new FeedAdapter(adapter), new ConnectionToken(connection), new ConnectionStatus(status));
         }
      }
      private void OnConnectionClosed(IntPtr adapter, IntPtr connection, IntPtr status)
      {
         if (listener_ != null)
         {
            listener_.OnConnectionClosed(new FeedAdapter(adapter), new ConnectionToken(connection), new ConnectionStatus(status));
         }
      }
      private void OnConnectionFailed(IntPtr adapter, IntPtr connection, IntPtr status)
      {
         if (listener_ != null)
         {
            listener_.OnConnectionFailed(new FeedAdapter(adapter), new ConnectionToken(connection), new ConnectionStatus(status));
         }
      }

		int NullImpl(IntPtr ptr) { return 1; }

		/// <summary>
		/// Resetting the pointer to zero after freeing keeps a second pass from freeing the same
		/// block twice.
		/// </summary>
		~ConnectionListenerImpl()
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

      private readonly IConnectionListener listener_;

      private delegate void ConnectionStatusChangedDelegate(IntPtr adapter, IntPtr connection, IntPtr status);
		private delegate int NullDelegate(IntPtr ptr);

		/// <summary>
		/// Field order is the native slot layout: the two reference-count slots come first, then
		/// established, closed and failed; reordering would make native code call the wrong method.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct NativeStruct
		{
			public NullDelegate				addref_delegate;
			public NullDelegate				release_delegate;
			public ConnectionStatusChangedDelegate onConnectionEstablished;
			public ConnectionStatusChangedDelegate onConnectionClosed;
			public ConnectionStatusChangedDelegate onConnectionFailed;
		};

		private NativeStruct nativeListener_;
		private IntPtr nativeListenerPtr_ = IntPtr.Zero;
   }
}
