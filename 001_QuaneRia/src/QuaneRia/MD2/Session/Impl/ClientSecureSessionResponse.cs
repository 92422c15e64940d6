using System;
using Org.BouncyCastle.Crypto.Parameters;
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl
{
	/// <summary>
	/// Handles the host's reply to the secure handshake: it checks for rejection, decrypts with the
	/// shared symmetric key, then stores the asymmetric key on the session.
	/// </summary>
	internal class ClientSecureSessionResponse : SessionResponse
	{
		protected Record recordHandshake;
		/// <summary>
		/// sym key will be received and set by the firstHandShakeResponse
		/// </summary>
		private KeyParameter symKey;
		/// <summary>
		/// will be used to add pending secure sessions which complete the handshaking
		/// </summary>
		private ClientSecureSessionListener listener;
		/// <summary>
		/// the session whom to set the asym key for later usage when creating messages with encryption
		/// </summary>
		private ClientSecureSessionImpl session;

		public ClientSecureSessionResponse(Record recordHandshake, KeyParameter symKey,
                                     ClientSecureSessionListener listener, ClientSecureSessionImpl session)
		{
			this.recordHandshake = recordHandshake;
			this.symKey = symKey;
			this.listener = listener;
			this.session = session;
		}

        public void AsyncResponseArrived(ResponseMessage resultMsg) {
			if(resultMsg.GetMsg() != null)
			{
				byte[] encryptedData = null;
			
				// The handshake payload is read as a signed-byte array delta reinterpreted as
				// unsigned bytes.
				RecordValue recVal = (RecordValue)SecureSessionBaseImpl.GetValueByRecord(resultMsg.GetMsg(), recordHandshake);
				encryptedData = recVal.Value.ArrayDelta.Value.ArrI8AsU8;

				System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
				// A rejection is sent in plain text, so it is compared before any attempt to
				// decrypt.
				if(utf8.GetString(encryptedData).Equals(SecureSessionBaseImpl.unsuccessfulAuthentication))
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}

				//aes decription with given sym. Key from host
				byte[] cleartext = SecurityManager.DecryptSK(encryptedData, symKey);
				String strDecryptedMessage = null;
				try
				{
					strDecryptedMessage = System.Text.Encoding.UTF8.GetString(cleartext);
				}
				catch(Exception)
				{
				}

				// use "\n" to seperate challenge, key and meta
				const string delimStr = "\n";
				char [] delimiter = delimStr.ToCharArray();
				// A null string here means UTF-8 decoding threw; this is reported as an
				// authentication failure.
				if(strDecryptedMessage == null)
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}
				// The expected layout is: challenge, key, then hex-encoded meta, one per line.
				// Fewer than three parts is rejected below.
				string[] info = strDecryptedMessage.Split(delimiter);

				string challenge = info[0];
				//if the initial challenge is not the same as response or the response is incomplete -> deauthentificate
				if(info.Length < 3 || challenge.CompareTo(SecureSessionBaseImpl.successfulAuthentication) != 0)
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}

				//get asymmetric key
				session.setAsymmetricKey(SecurityManager.GetPrivateKey(info[1]));

				//get meta
				string meta = null;
				try
				{
					// A bad hex or UTF-8 meta leaves meta null, yet the handshake is still
					// reported as done with no error.
					meta = System.Text.Encoding.UTF8.GetString(SecurityManager.HexDecode(info[2]));
				}
				catch(Exception)
				{
				}

				listener.SecureSessionHandshakeDone(meta, null);
			}
			else
			{
				// A transport-level error is passed straight through to the listener instead of an
				// authentication error.
				listener.SecureSessionHandshakeDone(null, resultMsg.GetErrorMessage());
			}
		}
	}
}
