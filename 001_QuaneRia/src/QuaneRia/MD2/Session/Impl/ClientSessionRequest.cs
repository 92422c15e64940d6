/*
 * Replies to a request received on the client side. The session base stamps the reply with the
 * stored request identifier, and the reply is then sent as a request through the transport, which
 * must be a Client.
 */
namespace QuaneRia.MD2.Session.Impl
{
    using QuaneRia.OTS;
    using QuaneRia.MD2.Transport;

    class ClientSessionRequest : SessionRequest
    {
        private long uuid;
        private QuaneRia.MD2.Transport.Base transport;
        private SessionBaseImpl sessionBase;

        public ClientSessionRequest(long uuid, Base transport, SessionBaseImpl sessionBase)
        {
            this.uuid = uuid;
            this.transport = transport;
            this.sessionBase = sessionBase;
        }

        public void SendAsyncResponse(OTS.Message msg)
        {
            OTS.Message message = this.sessionBase.addUUIDToMessage(msg, this.uuid);
            ((QuaneRia.MD2.Transport.Client)this.transport).SendRequest(message);
        }
    }
}
