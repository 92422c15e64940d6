using QuaneRia.OTS;

namespace QuaneRia.MD2.Transport
{
	/// <summary>
	/// What the host dispatcher hands on: each client's transport, and its messages.
	/// </summary>
	internal interface IHListener
	{
		void TransportEstablished(ClientId client);

		void TransportLost(ClientId client);

		void MessageArrived(ClientId client, Message message);
	}
}
