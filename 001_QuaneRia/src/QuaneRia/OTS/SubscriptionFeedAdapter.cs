/*
 * Subscription-side feed adapter. AddDatabase passes this adapter and the database straight to the
 * native MH_FeedAdapter_addDatabase export in QuaneRiaAPI.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
	//
	// Declaration of SubscriptionFeedAdapter implementation, extends FeedAdapter.
	//
	internal class SubscriptionFeedAdapter : FeedAdapter
	{
#region private methods
		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_FeedAdapter_addDatabase", CharSet = CharSet.Unicode)]
		private static extern void MH_FeedAdapter_addDatabase(FeedAdapter nativeHandle, Database database);
#endregion

#region public methods
		// Object methods
		public void AddDatabase(Database database)
		{
			MH_FeedAdapter_addDatabase(this, database);
		}
#endregion
	}
}
