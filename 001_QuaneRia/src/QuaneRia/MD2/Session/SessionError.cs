namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// Kinds of session error.
	/// </summary>
	internal enum SessionError
	{
		SyncRequestOnDispatcherThread,
		TimeoutWaitingForResponse,
		HostWentAway,
		AuthenticationFailed
	}
}
