using QuaneRia.OTS;

namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// The answer to a request: a message, or an error in its place.
	/// </summary>
	internal interface ResponseMessage
	{
		/// <summary>
		/// The response message, or null on error.
		/// </summary>
		Message GetMsg();

		/// <summary>
		/// The error, or null when a message arrived.
		/// </summary>
		ErrorMessage GetErrorMessage();
	}
}
