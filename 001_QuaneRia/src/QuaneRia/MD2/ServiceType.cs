namespace QuaneRia.MD2
{
	/// <summary>
	/// Native kinds of publisher service; MultiSource lets several publishers serve one service.
	/// </summary>
	internal enum ServiceType
	{
		MultiSource = 0
	}
}
