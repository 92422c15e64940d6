using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// The life cycle that host and client sessions share.
	/// </summary>
	internal interface Session
	{
		/// <summary>
		/// Starts the session's transport.
		/// </summary>
		void Start();

		/// <summary>
		/// Stops the session's transport.
		/// </summary>
		void Stop();

		/// <summary>
		/// Sets the path of the feed adapter library that the transport loads.
		/// </summary>
		void SetFeedAdaptersPath(string path);

		/// <summary>
		/// Merges the caller's records into the session database and returns the database to build
		/// messages from.
		/// </summary>
		Database UpdateDatabase(Database database);
	}
}
