using QuaneRia.OTS;

namespace QuaneRia.MD2.Transport
{
	/// <summary>
	/// What the client dispatcher hands on: the transport to the host, and its messages.
	/// </summary>
	internal interface ICListener
	{
		void TransportEstablished();

		void TransportLost();

		void MessageArrived(Message message);
	}
}
