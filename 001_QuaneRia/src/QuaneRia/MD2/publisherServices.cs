/*
 * Exposes a native collection of publisher services. Lookup by name and creation pass straight to
 * QuaneRiaAPI.dll, and enumeration asks the native side to visit each service. GetEnumerator keeps
 * the visitor delegate alive and turns a managed list into a GCHandle cookie, then passes both as
 * raw pointers. The static visitor appends each reported service to that list, so the result is a
 * snapshot taken at call time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
	internal class PublisherServices : MHObject, IEnumerable<PublisherService>
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private delegate int PublisherServiceVisitorDelegate(IntPtr service, IntPtr cookie);

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_PublisherServices_addService")]
		private static extern PublisherService MH_PublisherServices_addService(PublisherServices nativeHandle, string name);

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_PublisherServices_getService")]
		private static extern PublisherService MH_PublisherServices_getService(PublisherServices nativeHandle, string name);

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_PublisherServices_iterate")]
		private static extern int MH_PublisherServices_iterate(PublisherServices nativeHandle, IntPtr visitor, IntPtr cookie);

		public PublisherService this[string name]
		{
			get
			{
                             PublisherService res = MH_PublisherServices_getService(this, name);
				// A handle that reports IsInvalid is returned as null, so callers need only a null
				// check.
				if (res != null && res.IsInvalid)
				{
					return null;
				}

				return res;
			}
		}

		public PublisherService AddService(string name)
		{
			return MH_PublisherServices_addService(this, name);
		}

		/// <summary>
		/// Recovers the list from the cookie handle; if the target is not a
		/// List&lt;PublisherService&gt;, the item is dropped. It returns 1 for every item.
		/// </summary>
		private static int PublisherServiceVisitor(IntPtr service, IntPtr cookie)
		{
			var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(cookie);
			var listOfServices = handle.Target as List<PublisherService>;
			if (listOfServices != null)
			{
				listOfServices.Add(new PublisherService(service));
			}
			return 1;
		}

		public IEnumerator<PublisherService> GetEnumerator()
		{
			var services = new List<PublisherService>();
			// The delegate is held in a local so that GC.KeepAlive in the finally keeps it, and so
			// its function pointer, valid until the native iteration returns.
			PublisherServiceVisitorDelegate pfVisitor = PublisherServiceVisitor;
			try
			{
				IntPtr pfVisitorPtr = Marshal.GetFunctionPointerForDelegate(pfVisitor);

				// The GCHandle turns the managed list into an IntPtr cookie that the visitor can
				// resolve; it is freed as soon as the iteration ends, even if the iteration
				// throws.
				var handle = System.Runtime.InteropServices.GCHandle.Alloc(services);
				try
				{
					MH_PublisherServices_iterate(this, pfVisitorPtr, System.Runtime.InteropServices.GCHandle.ToIntPtr(handle));
				}
				finally
				{
					handle.Free();
				}
			}
			finally
			{
				System.GC.KeepAlive(pfVisitor);
			}
			// Enumerating the returned list does not call native code again, so later native
			// changes are not seen.
			return services.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
