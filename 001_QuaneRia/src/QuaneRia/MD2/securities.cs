/*
 * Wraps a native set of securities with name lookup and enumeration. Enumeration runs the native
 * iterator with a static visitor and a GCHandle cookie that points to a managed list, so each
 * visited security is wrapped and appended. The filled list is then enumerated as a snapshot, with
 * no further native calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
	internal class Securities : MHObject, IEnumerable<Security>
	{
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private delegate int SecurityVisitorDelegate(IntPtr security, IntPtr cookie);

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_Securities_iterate")]
		private static extern int MH_Securities_iterate(Securities nativeHandle, IntPtr visitor, IntPtr cookie);

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_Securities_getSecurity")]
		private static extern Security MH_Securities_getSecurity(Securities nativeHandle, string name);

		public Security this[string name]
		{
			get
			{
				// A null name returns null without making a native call.
				if (name == null)
				{
					return null;
				}

				Security res = MH_Securities_getSecurity(this, name);
				// A handle that reports IsInvalid becomes null, so callers test only for null.
				if (res != null && res.IsInvalid)
				{
					return null;
				}

				return res;
			}
		}

		/// <summary>
		/// Returns 1 after each item; a cookie whose target is not a List&lt;Security&gt; adds
		/// nothing.
		/// </summary>
		private static int SecurityVisitor(IntPtr security, IntPtr cookie)
		{
			var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(cookie);
			var listOfSecurities = handle.Target as List<Security>;
			if (listOfSecurities != null)
			{
				listOfSecurities.Add(new Security(security));
			}
			return 1;
		}

		IEnumerator<Security> IEnumerable<Security>.GetEnumerator()
		{
			var securities = new List<Security>();
			// Keeping the delegate in a local lets the GC.KeepAlive in the finally hold it until
			// MH_Securities_iterate returns, so the function pointer stays callable throughout.
			SecurityVisitorDelegate pfVisitor = SecurityVisitor;
			try
			{
				IntPtr pfVisitorPtr = Marshal.GetFunctionPointerForDelegate(pfVisitor);

				var handle = System.Runtime.InteropServices.GCHandle.Alloc(securities);
				try
				{
					MH_Securities_iterate(this, pfVisitorPtr, System.Runtime.InteropServices.GCHandle.ToIntPtr(handle));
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
			return securities.GetEnumerator();
		}

		/// <summary>
		/// foreach on a variable typed Securities binds to this public non-generic method and
		/// yields items as object; enumerating through IEnumerable&lt;Security&gt; yields them
		/// typed as Security.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<Security>)this).GetEnumerator();
		}
	}
}
