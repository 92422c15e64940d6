/*
 * Holds a SessionError code and its text message in readonly fields. The two getters return them
 * unchanged, so an instance never changes after construction.
 */
namespace QuaneRia.MD2.Session.Impl
{
	internal class ErrorMessageImpl : ErrorMessage
	{
		private readonly SessionError sessionError;
		private readonly string sessionErrorMessage;

		public ErrorMessageImpl(SessionError sessionError, string sessionErrorMessage)
		{
			this.sessionError = sessionError;
			this.sessionErrorMessage = sessionErrorMessage;
		}

		public SessionError GetError()
		{
			return this.sessionError;
		}

		public string GetErrorMessageString()
		{
			return this.sessionErrorMessage;
		}
	}
}
