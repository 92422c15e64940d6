namespace QuaneRia.MD2.Session
{
	/// <summary>
	/// Identifies one client's session on the host.
	/// </summary>
	internal interface SessionId
	{
		/// <summary>
		/// The object the host attached to this session.
		/// </summary>
		object GetUserTag();
	}
}
