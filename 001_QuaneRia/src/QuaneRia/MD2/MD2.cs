/*
 * Wraps the native MD2 engine behind static and instance methods that forward to QuaneRiaAPI.dll.
 * Create builds the native instance with a connection listener, and AddFeed and
 * CreatePublisherService attach feeds and services to it. Every managed listener adapter handed to
 * native code is added to a static, monitor-guarded list so its delegates and unmanaged table stay
 * alive; entries are added but never removed here. A separate static dictionary, under its own
 * monitor, maps keys to registered instances. A nonzero native return code is turned into a null
 * result.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
   internal class MD2 : MHObject
   {
	   // Dictionary to keep track of MD2 instances
		private static Dictionary<object, object> instances = new Dictionary<object, object>();

		// used to synchronize multi-thread accesses to the dictionary
		private static QuaneRia.Utils.MHMonitor monitorInstances = new QuaneRia.Utils.MHMonitor();

		// used to synchronize multi-thread accesses to the listeners
		private static readonly QuaneRia.Utils.MHMonitor listenersMonitor_ = new QuaneRia.Utils.MHMonitor();

		// keeps the native listeners alive
		private static readonly List<object> listeners_ = new List<object>();

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a duplicate key; the finally block still
		/// releases the monitor, so a failed add leaves the lock free.
		/// </summary>
		internal static void AddInstance (object key, object instance)
		{
			monitorInstances.Enter ();
			try
			{
				instances.Add (key, instance);
			}
			finally
			{
				monitorInstances.Exit ();
			}
		}

		/// <summary>
		/// Removing a key that is not present is a no-op and does not throw.
		/// </summary>
		internal static void RemoveInstance (object key)
		{
			monitorInstances.Enter ();
			try
			{
				instances.Remove (key);
			}
			finally
			{
				monitorInstances.Exit ();
			}
		}

		// Returns the instance registered under this key, if it exists
		internal static object GetInstance (object key)
		{
			monitorInstances.Enter ();
			try
			{
				// TryGetValue leaves value null when the key is absent, so a miss returns null
				// instead of throwing.
				object value = null;
				instances.TryGetValue (key, out value);
				return value;
			}
			finally
			{
				monitorInstances.Exit ();
			}
		}
      [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_create")]
      private static extern int MH_MD2_create(out MD2 instance, IntPtr listener, out IntPtr error);

		/// <summary>
		/// The adapter must exist before the native call because MH_MD2_create needs its table
		/// pointer. It is added to listeners_ only when rc is 0; on a nonzero code the method
		/// returns null and the error pointer is not read.
		/// </summary>
		public static MD2 Create(IConnectionListener listener)
		{
			ConnectionListenerImpl impl = new ConnectionListenerImpl(listener);
			IntPtr error;
			MD2 result;
			int rc = MH_MD2_create(out result, impl.GetNativeListener(), out error);
			if (rc != 0)
			{
				return null;
			}

			// Holding impl in the static list keeps its delegates and unmanaged table alive for as
			// long as the native instance may call back.
			listenersMonitor_.Enter();
			try
			{
				listeners_.Add(impl);
			}
			finally
			{
				listenersMonitor_.Exit();
			}

			return result;
		}

      [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_shutdown")]
		private static extern void MH_MD2_shutdown();

		public static void Shutdown()
		{
         MH_MD2_shutdown();
		}

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_addSubFeed")]
		private static extern int MH_MD2_addSubFeed(MD2 nativeHandle, SubscriptionFeedAdapter adapter, IntPtr listener, int resubscriptionInterval, int queuedUpdates, out SubscriptionFeed result, out IntPtr error);

      /// <summary>
      /// Convenience overload that passes queuedUpdates as false.
      /// </summary>
      public SubscriptionFeed AddFeed(SubscriptionFeedAdapter adapter, ISubscriptionListener listener, int resubscriptionInterval)
      {
         return AddFeed(adapter, listener, resubscriptionInterval, false);
      }

		/// <summary>
		/// A null adapter returns null before anything is registered. A null listener reaches
		/// native code as IntPtr.Zero. resubscriptionInterval is passed through unchecked.
		/// </summary>
		public SubscriptionFeed AddFeed(SubscriptionFeedAdapter adapter, ISubscriptionListener listener, int resubscriptionInterval, bool queuedUpdates)
		{
			if (adapter == null)
			{
				return null;
			}
			IntPtr subscriptionListener = IntPtr.Zero;
			if (listener != null)
			{
				// we must keep the native listeners alive.
				SubscriptionListenerImpl listenerImpl = new SubscriptionListenerImpl(listener);
				subscriptionListener = listenerImpl.GetNativeListener();

				listenersMonitor_.Enter();
				try
				{
					// The adapter is registered before the native call, so it stays in listeners_
					// even when MH_MD2_addSubFeed fails.
					listeners_.Add(listenerImpl);
				}
				finally
				{
					listenersMonitor_.Exit();
				}
			}
			SubscriptionFeed result = null;
			IntPtr error;
			// Booleans cross the boundary as ints: true becomes 1 and false becomes 0.
			int errorCode = MH_MD2_addSubFeed(this, adapter, subscriptionListener, resubscriptionInterval, queuedUpdates ? 1 : 0, out result, out error);
			if (errorCode != 0)
			{
				return null;
			}
			return result;
		}

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_addPubFeed")]
		private static extern int MH_MD2_addPubFeed(MD2 nativeHandle, PublishingFeedAdapter adapter, out PublishingFeed result, out IntPtr error);

		/// <summary>
		/// No listener adapter is involved here; a null publisher and a nonzero native code both
		/// yield null.
		/// </summary>
		public PublishingFeed AddFeed(PublishingFeedAdapter publisher)
		{
			if (publisher == null)
			{
				return null;
			}

			PublishingFeed result = null;
			IntPtr error;
			int errorCode = MH_MD2_addPubFeed(this, publisher, out result, out error);
			if (errorCode != 0)
			{
				return null;
			}
			return result;
		}

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_getFeeds")]
		private static extern Feeds MH_MD2_getFeeds(MD2 nativeHandle);

		public Feeds Feeds
		{
			// Each read calls into native code again; nothing is cached on the managed side.
			get { return MH_MD2_getFeeds(this); }
		}

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_createPublisherService", CallingConvention = CallingConvention.Cdecl)]
		private static extern int MH_MD2_createPublisherService(MD2 nativeHandle, string name, Database database, IntPtr listener, int type, int permissioned, int redundancyGroup, int keepLocalCache, out PublisherService result, out IntPtr error);

		/// <summary>
		/// A null database throws ArgumentNullException, while name and listener may be null. Other
		/// failures return null. type is passed as its integer value and both booleans as 1 or 0.
		/// </summary>
		public PublisherService CreatePublisherService(string name, Database database, IPublisherServiceListener listener, ServiceType type, bool permissioned, int redundancyGroup, bool keepLocalCache)
		{
			if (database == null)
			{
				throw new ArgumentNullException("database");
			}
			IntPtr publisherServiceListener = IntPtr.Zero;
			if (listener != null)
			{
				PublisherServiceListenerImpl listenerImpl = new PublisherServiceListenerImpl(listener);
				// we must keep the native listeners alive.
				listenersMonitor_.Enter();
				try
				{
					listeners_.Add(listenerImpl);
				}
				finally
				{
					listenersMonitor_.Exit();
				}

				publisherServiceListener = listenerImpl.GetNativeListener();
			}
			PublisherService result = null;
			IntPtr error;
			int errorCode = MH_MD2_createPublisherService(this, name, database, publisherServiceListener, (int)type, permissioned ? 1 : 0, redundancyGroup, keepLocalCache ? 1 : 0, out result, out error);
			if (errorCode != 0)
			{
				return null;
			}

			return result;
		}

      [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_MD2_stop")]
		private static extern void MH_MD2_stop(MD2 nativeHandle);

		public void Stop()
		{
			MH_MD2_stop(this);
		}
      [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_getBuildConfiguration")]
      private static extern IntPtr MH_getBuildConfiguration(System.Text.StringBuilder buffer, ref int bufferLength);

      /// <summary>
      /// Starts with a 256-character buffer and passes its capacity by reference. A zero return
      /// means the text did not fit, and bufferSize is then used as the needed length: a
      /// 300-character result grows the buffer to at least 300 and the call is repeated once. A
      /// second zero return throws InvalidOperationException.
      /// </summary>
      public static string BuildConfiguration()
      {
         var buffer = new System.Text.StringBuilder(256);
         int bufferSize = buffer.Capacity;
         if (MH_getBuildConfiguration(buffer, ref bufferSize) == (IntPtr)0) // only if the buffer was too small
         {
            buffer.EnsureCapacity(bufferSize);
            if (MH_getBuildConfiguration(buffer, ref bufferSize) == (IntPtr)0)
            {
               throw new InvalidOperationException("Unable to retrieve the build configuration");
            }
         }
         return buffer.ToString();
      }

      [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_getBuildPlatform")]
      private static extern IntPtr MH_getBuildPlatform(System.Text.StringBuilder buffer, ref int bufferLength);

      /// <summary>
      /// Uses the same two-attempt buffer scheme as BuildConfiguration, starting from 256
      /// characters.
      /// </summary>
      public static string BuildPlatform()
      {
         var buffer = new System.Text.StringBuilder(256);
         int bufferSize = buffer.Capacity;
         if (MH_getBuildPlatform(buffer, ref bufferSize) == (IntPtr)0) // only if the buffer was too small
         {
            buffer.EnsureCapacity(bufferSize);
            if (MH_getBuildPlatform(buffer, ref bufferSize) == (IntPtr)0)
            {
               throw new InvalidOperationException("Unable to retrieve the build platform");
            }
         }
         return buffer.ToString();
      }

		[DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_isWow64Process")]
		private static extern bool MH_isWow64Process();

		public static bool IsWow64Process()
		{
			return MH_isWow64Process();
		}
	}
}
