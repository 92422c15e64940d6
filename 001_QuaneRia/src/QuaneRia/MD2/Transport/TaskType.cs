namespace QuaneRia.MD2.Transport
{
	/// <summary>
	/// Kinds of task queued for the host and client dispatchers; none only wakes them.
	/// </summary>
	internal enum TaskType
	{
		none,
		transportEstablished,
		transportLost,
		messageArrived
	}
}
