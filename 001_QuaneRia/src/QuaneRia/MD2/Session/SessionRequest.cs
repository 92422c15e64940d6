using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// A request that arrived asynchronously; the receiver answers through it.
	/// </summary>
	internal interface SessionRequest
	{
		/// <summary>
		/// Sends the response to the request's sender.
		/// </summary>
		void SendAsyncResponse(Message msg);
	}
}
