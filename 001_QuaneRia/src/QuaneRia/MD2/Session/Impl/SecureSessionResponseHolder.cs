using QuaneRia.OTS;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace QuaneRia.MD2.Session.Impl {
	/// <summary>
	/// Wraps a response so that a non-empty reply is decoded with the session keys before the inner
	/// listener sees it.
	/// </summary>
	internal class SecureSessionResponseHolder : SessionResponse {

        private readonly SessionResponse sessionResponse;
        private readonly AsymmetricKeyParameter pubKey;
        private readonly KeyParameter secKey;
        private readonly SecureSessionBaseImpl session;

        public SecureSessionResponseHolder(SessionResponse sessionResponse, AsymmetricKeyParameter pubKey,KeyParameter secKey, SecureSessionBaseImpl session) {
            this.session = session;
            this.sessionResponse = sessionResponse;
            this.pubKey = pubKey;
            this.secKey = secKey;
        }

        public void AsyncResponseArrived(ResponseMessage resultMsg) {
            // Replies with no message, such as error replies, are passed on unchanged because
            // there is nothing to decode.
            if(resultMsg.GetMsg()!=null)
                resultMsg=session.Decode(resultMsg, pubKey, secKey);
            sessionResponse.AsyncResponseArrived(resultMsg);
        }
	}

}
