namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// Defines different types of callbacks associated with any session object.
	/// </summary>
    internal enum CallBackType
    {
		/// <summary>
		/// client side asynchronous packets received from host
		/// </summary>
		ClientAsyncMessage,

		/// <summary>
		/// client side asynchronous request packets received from host
		/// </summary>
		ClientAsyncRequest,

		/// <summary>
		/// client side synchronous request packets received from host
		/// </summary>
		ClientSyncRequest,

		/// <summary>
		/// host side asynchronous packets received from client
		/// </summary>
		HostAsyncMessage,

		/// <summary>
		/// host side asynchronous request packets received from client
		/// </summary>
		HostAsyncRequest,

		/// <summary>
		/// host side synchronous request packets received from client
		/// </summary>
		HostSyncRequest,
		
		/// <summary>
		/// asynchronous response for both client and host
		/// </summary>
		AsyncResponse
    }
}
