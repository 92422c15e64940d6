namespace QuaneRia.MD2.Transport
{
	/// <summary>
	/// The listeners a transport registers on the publishing and subscribing sides.
	/// </summary>
	internal interface IBaseListener : IPublisherServiceListener, IServiceListener, ISecurityListener, ISubscriptionListener
	{
	}
}
