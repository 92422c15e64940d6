using QuaneRia.MD2.Session;
using QuaneRia.OTS;
using Message = QuaneRia.OTS.Message;

namespace QuaneRia.MD2.Session.Impl {

    using Transport;

    /// <summary>
    /// Handle given to the listener so it can answer one async request. The reply goes back with
    /// the request id minus one.
    /// </summary>
    internal class HostSessionRequest : SessionRequest {

	    private long uuid;
	    private Transport.Base transport;
	    private ClientId clientSessionId;
	    private SessionBaseImpl sessionBase;

	    public HostSessionRequest(long uuid, Transport.Base transport,ClientId clientSessionId, SessionBaseImpl sessionBase) {
		    this.uuid = uuid;
		    this.transport = transport;
		    this.clientSessionId = clientSessionId;
		    this.sessionBase = sessionBase;
	    }

	    public void SendAsyncResponse(Message msg) {
		    // Here uuid is already the odd reply id, so the client matches it by adding one. For
		    // example, request 6 is answered with 5.
		    Message hmsg = sessionBase.addUUIDToMessage(msg, uuid);
            ((Transport.Host)transport).sendRequest(hmsg, clientSessionId);
	    }
    }

}
