/*
 * When run, it builds a TimeoutWaitingForResponse error with the text "Timeout hit." and sends it
 * through the held SessionResponseHolderImpl.
 */
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl
{
	internal class ErrorRunnable : IRunnable
	{
		private SessionResponseHolderImpl sessionResponseHolder;

		public ErrorRunnable(SessionResponseHolderImpl sessionResponseHolder)
		{
			this.sessionResponseHolder = sessionResponseHolder;
		}

		public void run()
		{
			sessionResponseHolder.SendResponse(new ResponseMessageImpl(new ErrorMessageImpl(SessionError.TimeoutWaitingForResponse, "Timeout hit.")));
		}
	}
}
