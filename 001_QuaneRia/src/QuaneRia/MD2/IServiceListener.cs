/*
 * Receives a service's status changes and its attach or detach events for a database.
 */
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
	internal interface IServiceListener
	{
		void NewStatus(Service service, Status oldStatus, Status newStatus);
		void ServiceAttached(Service service, Database database, bool isAttached);
	}
}
