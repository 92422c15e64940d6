/*
 * Lists the reasons a security can be dropped, and a listener that receives a security's updates,
 * status changes and drops with a reason.
 */
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
	internal enum DropType
	{
		Regular = 0,
		Inactive = 1,
		Disconnected = 2
	}

	internal interface ISecurityListener
    {
        void Update(Security security, Message message, bool isImage);
        void NewStatus(Security security, Status oldStatus, Status newStatus);
		void SecurityDropped(Security security, DropType dropType, string reason);
    }
}
