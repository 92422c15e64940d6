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

				System.Text.UTF8Encoding utenc = new System.Text.UTF8Encoding();
				// A rejection is sent in plain text, so it is compared before any attempt to
				// decrypt.
				if(utenc.GetString(encryptedData).Equals(SecureSessionBaseImpl.unsuccessfullAuthetication))
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}

				//aes decription with given sym. Key from host
				byte[] cleartext = SecurityManager.DecryptSK(encryptedData, symKey);
				String strDcryptmess = null;
				try
				{
					strDcryptmess = System.Text.Encoding.UTF8.GetString(cleartext);
				}
				catch(Exception)
				{
				}

				// use "\n" to seperate challange, key and blom
				const string delimStr = "\n";
				char [] delimiter = delimStr.ToCharArray();
				// A null string here means UTF-8 decoding threw; this is reported as an
				// authentication failure.
				if(strDcryptmess == null)
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}
				// The expected layout is: challenge, key, then hex-encoded blom, one per line.
				// Fewer than three parts is rejected below.
				string[] info = strDcryptmess.Split(delimiter);

				string challange = info[0];
				//if the initial challange is not the same as response or the response is incomplete -> deauthentificate
				if(info.Length < 3 || challange.CompareTo(SecureSessionBaseImpl.successfullAuthetication) != 0)
				{
					listener.SecureSessionHandshakeDone(null, new ErrorMessageImpl(SessionError.AuthenticationFailed, "Authentication Failed"));
					return;
				}

				//get asymmetric key
				session.setAsymetricKey(SecurityManager.GetPrivateKey(info[1]));

				//get blom
				string blom = null;
				try
				{
					// A bad hex or UTF-8 blom leaves blom null, yet the handshake is still
					// reported as done with no error.
					blom = System.Text.Encoding.UTF8.GetString(SecurityManager.HexDecode(info[2]));
				}
				catch(Exception)
				{
				}

				listener.SecureSessionHandshakeDone(blom, null);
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
