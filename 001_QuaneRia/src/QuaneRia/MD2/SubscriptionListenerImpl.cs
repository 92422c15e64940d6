/*
 * Turns an ISubscriptionListener into the native callback table passed by MD2.AddFeed. When native
 * code reports a new service, NewService asks the managed listener for an IServiceListener. If one
 * is given, it builds a ServiceListenerImpl and returns that adapter's native table pointer. These
 * child adapters are held in listeners_, so they live as long as this object.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace QuaneRia.MD2
{
	internal class SubscriptionListenerImpl
	{
	   public SubscriptionListenerImpl(ISubscriptionListener listener)
	   {
		  listener_ = listener;
		  nativeListener_ = new NativeStruct();
		  nativeListener_.onNewService += NewService;
		  nativeListener_.addref_delegate += NullImpl;
		  nativeListener_.release_delegate += NullImpl;

		  nativeListenerPtr_ = Marshal.AllocHGlobal(Marshal.SizeOf(nativeListener_));
		  Marshal.StructureToPtr(nativeListener_, nativeListenerPtr_, false);
	   }

	   // ----------- Callbacks ------------------
	   int NullImpl(IntPtr ptr)
	   {
			return 1;
	   }

		/// <summary>
		/// Returns IntPtr.Zero when there is no subscription listener or when the listener declines
		/// the service by returning null; otherwise returns the table pointer of a new adapter.
		/// </summary>
		private IntPtr NewService(IntPtr listener, IntPtr service)
		{
         if (listener_ != null)
			{
				IServiceListener serviceListener = listener_.NewService( new QuaneRia.MD2.Service( service ) );
				if (serviceListener == null )
				{
					return IntPtr.Zero;
				}
				ServiceListenerImpl result = new ServiceListenerImpl(serviceListener);
				// Adding the adapter to listeners_ keeps the child table alive after its pointer
				// has left managed code.
				listeners_.Add(result);
				return result.GetNativeListener();
			}
			return IntPtr.Zero;
		}

	   ~SubscriptionListenerImpl()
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

	   private readonly ISubscriptionListener listener_;
		private readonly List<ServiceListenerImpl> listeners_ = new List<ServiceListenerImpl>();

		private delegate int NullDelegate(IntPtr ptr);
		private delegate IntPtr NewServiceDelegate(IntPtr listener, IntPtr service);

	   /// <summary>
	   /// Layout: two reference-count slots, then the new-service callback.
	   /// </summary>
	   [StructLayout(LayoutKind.Sequential)]
	   private struct NativeStruct
	   {
		  public NullDelegate				addref_delegate;
		  public NullDelegate				release_delegate;
		  public NewServiceDelegate			onNewService;
	   };
	   
	   private NativeStruct nativeListener_;
	   private IntPtr nativeListenerPtr_ = IntPtr.Zero;
	}
}
