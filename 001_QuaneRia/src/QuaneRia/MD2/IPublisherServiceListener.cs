/*
 * Callback pair for opening and closing a published security; opening returns a bool.
 */
namespace QuaneRia.MD2
{
	internal interface IPublisherServiceListener
	{
        bool OpenSecurity(PublisherSecurity security);
        void CloseSecurity(PublisherSecurity security);
	}
}
