/*
 * Callback contract for connection outcomes. Each call receives the feed adapter, the connection
 * token and its status.
 */
using QuaneRia.OTS;
using FeedAdapter = QuaneRia.OTS.FeedAdapter;

namespace QuaneRia.MD2
{
	internal interface IConnectionListener
	{
		void OnConnectionEstablished(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status);
		void OnConnectionClosed(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status);
		void OnConnectionFailed(FeedAdapter handler, ConnectionToken connection, ConnectionStatus status);
	}
}
