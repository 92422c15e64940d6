using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
	/// <summary>
	/// Declaration of FeedAdapterFactory implementation class.
	///
	/// This class bridges an call from C# to real functions
	/// exported from the underlying native module.  It loads
	/// the native module (DLL/.so), uses reflection to find
	/// exported functions and constructs delegates for them.
	///
	/// </summary>
	internal class FeedAdapterFactory
	{
		#region Structs

		/// <summary>
		/// Layout must match the struct MH_FeedAdapterFactory in FeedAdapterFactory.h
		/// </summary>
		struct NativeFactoryTable
		{
			/// <summary>
			/// Field order and count must match the native table exactly: PtrToStructure reads
			/// these four pointers by position, so reordering or inserting a field shifts every
			/// delegate below.
			/// </summary>
			public System.IntPtr addref_delegate;
			public System.IntPtr release_delegate;
			public System.IntPtr createSubscriptionFeedAdapterPtr;
			public System.IntPtr createPublishingFeedAdapterPtr;
		}

		#endregion

		#region Delegates

		//
		// Typedefs for exported C++ functions used in P/Invocation.
		//

		// Sig type for void refcounting
		private delegate int ref_delegate(System.IntPtr obj);

		// sig type for MH_FeedAdapterFactory_create
		private delegate System.IntPtr MH_FeedAdapterFactory_create();

		// sig type for createSubscriptionFeedAdapter
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private delegate int CreateSubscriptionFeedAdapter(string initString,
			[Out] out SubscriptionFeedAdapter result, out System.IntPtr error);
		// sig type for createPublishingFeedAdapter
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private delegate int CreatePublishingFeedAdapter(string initString,
			[Out] out PublishingFeedAdapter result, out System.IntPtr error);

		#endregion

		#region Fields

		/// <summary>
		/// Holds the loaded native module for the life of this factory; the delegates taken from it
		/// are only callable while the module stays loaded.
		/// </summary>
		UnmanagedLibrary lib_;

		// Handles to exported functions actually used.
		private CreateSubscriptionFeedAdapter createAdapter_;
		private CreatePublishingFeedAdapter createPublishingAdapter_;

		// The following functions are not exported as simple function pointers.
		// Access them indirectly through functions in the struct exported
		// from MH_FeedAdapterFactory_create:
		//
		//     addref_delegate
		//     release_delegate
		//     createSubscriptionFeedAdapterPtr
		//     createPublishingFeedAdapterPtr

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor - creates an instance of a FeedAdapterFactory object
		///
		/// Parameters:
		///     path - The path to the document specifies the physical location of the module. Typically should be FeedAdapterNative.dll
		///
		/// Exceptions:
		///     QuaneRia.MD2.Common.MHException
		/// </summary>
		public FeedAdapterFactory(string path)
		{
			lib_ = new UnmanagedLibrary(path);

			// Only this one function is looked up by name; every other entry point is reached
			// through the table it returns.
			MH_FeedAdapterFactory_create createFactory_ =
					lib_.GetUnmanagedFunction<MH_FeedAdapterFactory_create>(
							"MH_FeedAdapterFactory_create");

			// A missing export yields a null delegate rather than an exception, so it is turned
			// into an InvalidOperationException here.
			if (createFactory_ != null)
			{
				// The returned pointer is read directly as a NativeFactoryTable; a zero pointer is
				// not checked before it is read.
				System.IntPtr intPtr = createFactory_();

				// Copies the native table into a managed struct once; later changes to the native
				// table are not seen.
				NativeFactoryTable adapterFactory = (NativeFactoryTable)System.Runtime.InteropServices.Marshal.PtrToStructure(intPtr, typeof (NativeFactoryTable));

				// Only the two create pointers are wrapped; the addref and release pointers are
				// read but never called here.
				createAdapter_ = (CreateSubscriptionFeedAdapter)System.Runtime.InteropServices.Marshal.
					GetDelegateForFunctionPointer(adapterFactory.createSubscriptionFeedAdapterPtr,
						typeof(CreateSubscriptionFeedAdapter));

				createPublishingAdapter_ = (CreatePublishingFeedAdapter)System.Runtime.InteropServices.Marshal.
					GetDelegateForFunctionPointer(adapterFactory.createPublishingFeedAdapterPtr,
						typeof(CreatePublishingFeedAdapter));
			}
			else
			{
				throw new System.InvalidOperationException(
						"Unable to load the feed adapter implementation DLL");
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Implementation for initString.
		/// </summary>
		/// <param name="initString">The initString is contains a list of parameters
		/// used to configure the transport.  Each value is delimted by a colon (:)
		/// and is given in key=value pairs.  Below is a list of the valid parameters.
		///     feedAdapterName - The fully qualified .Net feed adapter assembly name and version, i.e. QuaneRia.MD2.RealTimeFeedAdapter, Version 1.0, Culture=neutral
		/// PublicKeyToken=d6cb30b42f244700
		///     FeedAdapterTypeName - The fully-qualified type name for the feed adapter.
		///     feedTypeName - A type name that should help the feed when the feed decides what to subscribe for, i.e. QuaneRia.FIX.Session.Response, when FIX is subscribed from QuaneRia
		///     initString - String used to connect to the feed, i.e. “host=localhost:port=8611:rulestype=FIX”
		///     logFeedMessages - indicates whether the client application should log (optional default is true)
		///     ignoreExceptionsInSubThread - indicate whether ELRARIO should ignore exception thrown by the processXXX methods and not propagate it to the main thread (optional default is false)
		///     exitNetRuntime - Indicate whether the managed .Net runtime should exit.  Use false if running in a process where the application may subsequently want to load a
		///                   later version of the .Net runtime.  Doing so after the drikless adapter exits the runtime will generate a CLR exception.  Use true (default) if not concerned
		///                   with this condition.  Failure to do so will result in the process not being able to exit.
		/// </param>
		public SubscriptionFeedAdapter CreateSubscriptionAdapter(string initString)
		{
			SubscriptionFeedAdapter result;
			System.IntPtr error;
			// The int status and the error pointer are ignored, so a failed create shows up only
			// as a null or zero-handle result.
			createAdapter_(initString, out result, out error);
			return result;
		}

		/// <summary>
		/// Implementation for initString.
		/// </summary>
		/// <param name="initString">The initString is contains a list of parameters
		/// used to configure the transport.  Each value is delimted by a colon (:)
		/// and is given in key=value pairs.  Below is a list of the valid parameters.
		///     feedAdapterName - The fully qualified .Net feed adapter assembly name and version, i.e. QuaneRia.MD2.RealTimeFeedAdapter, Version 1.0, Culture=neutral
		/// PublicKeyToken=d6cb30b42f244700
		///     FeedAdapterTypeName - The fully-qualified type name for the feed adapter.
		///     feedTypeName - A type name that should help the feed when the feed decides what to subscribe for, i.e. QuaneRia.FIX.Session.Response, when FIX is subscribed from QuaneRia
		///     initString - String used to connect to the feed, i.e. “host=localhost:port=8611:rulestype=FIX”
		///     logFeedMessages - indicates whether the client application should log (optional default is true)
		///     ignoreExceptionsInSubThread - indicate whether ELRARIO should ignore exception thrown by the processXXX methods and not propagate it to the main thread (optional default is false)
		///     exitNetRuntime - Indicate whether the managed .Net runtime should exit.  Use false if running in a process where the application may subsequently want to load a
		///                   later version of the .Net runtime.  Doing so after the drikless adapter exits the runtime will generate a CLR exception.  Use true (default) if not concerned
		///                   with this condition.  Failure to do so will result in the process not being able to exit.
		/// </param>
		public PublishingFeedAdapter CreatePublishingAdapter(string initString)
		{
			PublishingFeedAdapter result;
			System.IntPtr error;
			// As with the subscription call, the status and error output are discarded.
			createPublishingAdapter_(initString, out result, out error);
			return result;
		}
		#endregion
	}
}
