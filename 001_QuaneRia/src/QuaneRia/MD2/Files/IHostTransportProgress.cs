using QuaneRia.MD2.Transport;

namespace QuaneRia.MD2.Files
{
	/// <summary>
	/// Told when a client's transport to the file host comes and goes.
	/// </summary>
	internal interface IHostTransportProgress
	{
		void transportEstablished(ClientId client);

		void transportLost(ClientId client);
	}
}
