/*
 * Per-client session identity. It holds a ClientId, an asymmetric key and a symmetric key set
 * through plain setters, and a string-keyed tag dictionary. The user tag is not stored here: it is
 * read from and written to the ClientId.
 */
using System;
using System.Collections.Generic;

using QuaneRia.MD2.Transport;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace QuaneRia.MD2.Session.Impl
{
	internal class SessionIdImpl : SessionId
	{
		private readonly ClientId clientId;
		private AsymmetricKeyParameter clientAsymKey;
		private KeyParameter clientSymKey;
		private readonly Dictionary<string, object> storage = new Dictionary<string, object>();

		protected internal SessionIdImpl(ClientId clientId)
		{
			this.clientId = clientId;
		}

		protected internal ClientId GetClientId()
		{
			return clientId;
		}

		public AsymmetricKeyParameter GetClientAsymKey()
		{
			return clientAsymKey;
		}

		public void SetClientAsymKey(AsymmetricKeyParameter clientAsymKey)
		{
			this.clientAsymKey = clientAsymKey;
		}

		public KeyParameter GetClientSymKey()
		{
			return clientSymKey;
		}

		public void SetClientSymKey(KeyParameter clientSymKey)
		{
			this.clientSymKey = clientSymKey;
		}

		#region UserTag

		public void SetUserTag(object tag)
		{
			clientId.setUserTag(tag);
		}

		public object GetUserTag()
		{
			return clientId.getUserTag();
		}

		#endregion

		#region Tag storage

		public void addTag(String key, Object value)
		{
			// Dictionary.Add throws for a key that is already present or a null key.
			storage.Add(key, value);
		}

		public Object getTag(String key)
		{
			Object result = null;
			// An unknown key leaves result null, so null comes back with no exception.
			storage.TryGetValue(key, out result);
			return result;
		}
		#endregion Tag Storage
	}
}
