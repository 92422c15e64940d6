namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// Receives the response to an asynchronous request.
	/// </summary>
	internal interface SessionResponse
	{
		/// <summary>
		/// called when the response, or an error in its place, arrived.
		/// </summary>
		void AsyncResponseArrived(ResponseMessage resultMsg);
	}
}
