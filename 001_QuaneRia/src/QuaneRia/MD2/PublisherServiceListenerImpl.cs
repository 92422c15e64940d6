/*
 * Adapts an IPublisherServiceListener into the native callback table that CreatePublisherService
 * passes on. The constructor fills a sequential struct of delegates and copies it to unmanaged
 * memory. Native code then calls OnOpenSecurity and OnCloseSecurity through that table, and each
 * call wraps the security pointer in a new PublisherSecurity. The unmanaged block lives until the
 * finalizer runs.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneRia.MD2
{
	internal class PublisherServiceListenerImpl
	{
	   public PublisherServiceListenerImpl(IPublisherServiceListener listener)
	   {
		  listener_ = listener;
		
		  nativeListener_.onOpenSecurity += OnOpenSecurity;
		  nativeListener_.onCloseSecurity += OnCloseSecurity;
		  nativeListener_.addref_delegate += NullImpl;
		  nativeListener_.release_delegate += NullImpl;
		  nativeListenerPtr_ = Marshal.AllocHGlobal(Marshal.SizeOf(nativeListener_));
		  Marshal.StructureToPtr(nativeListener_, nativeListenerPtr_, false);
	   }
	   
	   /// <summary>
	   /// Stub for both reference-count slots; it always returns 1 and tracks nothing.
	   /// </summary>
	   int NullImpl(IntPtr ptr) { return 1; }
	   
	   /// <summary>
	   /// With no listener, native code receives false; otherwise it receives the listener's own
	   /// answer.
	   /// </summary>
	   private bool OnOpenSecurity(IntPtr listener, IntPtr security)
	   {
		  return listener_ != null && listener_.OpenSecurity(new QuaneRia.MD2.PublisherSecurity(security));
	   }

	   private void OnCloseSecurity(IntPtr listener, IntPtr security)
	   {
		  if (listener_ != null)
		  {
			 listener_.CloseSecurity(new QuaneRia.MD2.PublisherSecurity(security));
		  }
	   }

	   /// <summary>
	   /// Zeroing the pointer after FreeHGlobal prevents a double free.
	   /// </summary>
	   ~PublisherServiceListenerImpl()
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

	   private readonly IPublisherServiceListener listener_;

	   private delegate bool OpenSecurityDelegate(IntPtr listener, IntPtr security);
	   private delegate void CloseSecurityDelegate(IntPtr listener, IntPtr security);
	   private delegate int NullDelegate(IntPtr ptr);

	   /// <summary>
	   /// Field order is the native slot layout: reference-count slots first, then open, then
	   /// close.
	   /// </summary>
	   [StructLayout(LayoutKind.Sequential)]
	   private struct NativeStruct
	   {
		  public NullDelegate addref_delegate;
		  public NullDelegate release_delegate;
		  public OpenSecurityDelegate onOpenSecurity;
		  public CloseSecurityDelegate onCloseSecurity;
	   };

	   private IntPtr nativeListenerPtr_ = IntPtr.Zero;
	   private readonly NativeStruct nativeListener_ = new NativeStruct();
	}
}
