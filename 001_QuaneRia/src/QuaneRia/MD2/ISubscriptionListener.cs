/*
 * Returns a service listener when told about a new service.
 */
namespace QuaneRia.MD2
{
	internal interface ISubscriptionListener
	{
		IServiceListener NewService(Service service);
	}
}
