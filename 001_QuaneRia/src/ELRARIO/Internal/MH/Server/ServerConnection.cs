namespace ELRARIO.Internal.MH.Server
{
	using System;
	using QuaneRia.Utils;

	/// <summary>
	/// Represents a single client connection to the market data server<para />
	/// Addeas the ELRARIO-specific features for the MarketDataConnection
	/// </summary>
	class ServerConnection
	{
		#region Member fields
		/// <summary>
		/// Kept atomic so ReadyToSend can be read and written from different threads without a
		/// lock.
		/// </summary>
		AtomicBoolean readyToSend = new AtomicBoolean(false);
		/// <summary>
		/// Assigned once per instance from a new Guid, so every connection gets a distinct ID that
		/// never changes.
		/// </summary>
		string clientID = Guid.NewGuid().ToString();
		#endregion Member fields

		#region Constructors
		// This class is not intended for instantiation outside the market data server
		internal ServerConnection() { }
		#endregion Constructors

		#region Internal properties
		internal bool ReadyToSend
		{
			get { return this.readyToSend.Value; }
			set { this.readyToSend.Value = value; }
		}
		internal string ClientID { get { return this.clientID; } }
		#endregion Internal properties
	}
}
