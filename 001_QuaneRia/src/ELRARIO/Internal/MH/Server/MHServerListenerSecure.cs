/*
 * Connects a registered server object to a secure host session. Start builds the message
 * converter, the authentication provider and the host session, and points the storage's send
 * delegates at SendMessage and SendRequest. Session callbacks add and remove entries in two maps
 * that link session ids and client ids. Incoming messages are turned into property and value byte
 * arrays and passed to the storage with the client id. Outgoing sends go the other way: client id
 * to session id to connection, then a ready check, then a secure or plain send.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using QuaneRia.MD2.Session;
using QuaneRia.OTS;
using ELRARIO.Internal.Logging;
using ELRARIO.Internal.MH.Common;
using ELRARIO.Internal.Validation.CSSA;
using ELRARIO.Exceptions;
using ELRARIO.Internal.Validation;

namespace ELRARIO.Internal.MH.Server
{
	internal class MHServerListenerSecure : MHServer, IDisposable, HostSecureSessionListener, HostSessionListener
	{
		private HostSecureSession hostSession;
		private ServerSessionAuthenticationProvider authenticationProvider;
		private MessageConverter msgConverter;
		/// <summary>
		/// The registered object, read through Reference on every callback; when Reference is null,
		/// incoming traffic is dropped and no notification is raised.
		/// </summary>
		private RefererenceWrapper refWrapper;
		private ServerValidationStorage serverStorage;
		private Logger logger;

		/// <summary>
		/// Selects SendSecureAsyncMessage and SendSecureSyncRequest over the plain calls;
		/// useAuthentication only goes to the authentication provider.
		/// </summary>
		private bool useSecure;
		private bool useAuthentication;

		/// <summary>
		/// These two maps are kept in step, each session id with the client id of its connection;
		/// every add or remove touches both. The session thread and the application's sends use
		/// them at once, so each is a concurrent map.
		/// </summary>
		private IDictionary<SessionId, ServerConnection> clientIDs = new ConcurrentDictionary<SessionId,ServerConnection>();
		private IDictionary<string, SessionId> sessionIDs = new ConcurrentDictionary<string,SessionId>();

		internal MHServerListenerSecure(RefererenceWrapper reference, ServerValidationStorage storage, Logger log, bool secure, bool authentication)
		{
			this.refWrapper = reference;
			this.serverStorage = storage;
			this.logger = log;
			this.useSecure = secure;
			this.useAuthentication = authentication;
		}

		#region MHServer Members

		/// <summary>
		/// Order matters: the provider is created before the host session because the session takes
		/// it. The delegates are set before the session starts, so application sends are routed
		/// here. The converter gets the database after the session has updated it.
		/// </summary>
		public void Start()
		{
			this.msgConverter = new MessageConverter(this.logger, this.serverStorage.ServiceURL, this.serverStorage.ServiceName);
			this.authenticationProvider = new ServerSessionAuthenticationProvider(this, this.serverStorage.ClientPublicKey, this.useAuthentication);
			this.hostSession = new QuaneRia.MD2.Session.Impl.HostSecureSessionImpl(this.serverStorage.ServiceURL, this.serverStorage.ServiceName, this, this.authenticationProvider, this.serverStorage.ServerPrivateKey);
			// Uses the default constant from DefaultsAndConstants, not a value from the storage.
			this.hostSession.SetFeedAdaptersPath(DefaultsAndConstants.DefaultFeedAdapterPath);
			this.serverStorage.SetDelegates(new ServerValidationStorage.SendMessageDelegate(this.SendMessage), new ServerValidationStorage.SendRequestDelegate(this.SendRequest));

			QuaneRia.OTS.Database db = DatabaseManager.CreateSessionDatabase();
			db = this.hostSession.UpdateDatabase(db);
			this.msgConverter.SetDatabase(db);

			// Any exception from Start is replaced by one ELRARIOCommunicationException, and the
			// original exception is not attached.
			try
			{
				this.hostSession.Start();
			}
			catch
			{
				throw new ELRARIOCommunicationException("Server can not start. Could not find the ELRARIO Distributor at the specified URL.");
			}
		}

		/// <summary>
		/// Only stops the host session; the connection maps are not cleared and the storage stays
		/// alive until Dispose.
		/// </summary>
		public void Stop()
		{
			this.hostSession.Stop();
		}

		/// <summary>
		/// Call only after Stop, because callbacks and sends read serverStorage, which is null
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			this.serverStorage.Dispose();

			this.serverStorage = null;
		}

		#endregion

		#region HostSecureSessionListener Members

		public void SessionEstablished(SessionId sessionId)
		{
			// Each new session gets a fresh ServerConnection and its ClientID. Add through
			// IDictionary throws if either key is already present.
			ServerConnection sConn = new ServerConnection();
			clientIDs.Add(sessionId, sConn);
			sessionIDs.Add(sConn.ClientID, sessionId);
		}

		/// <summary>
		/// Entries are removed from both maps before the disconnect notice, so a send to this
		/// client id made during SendDisconnected fails the lookup. Unknown sessions are ignored.
		/// </summary>
		public void SessionLost(SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				this.clientIDs.Remove(sessionId);
				this.sessionIDs.Remove(sConn.ClientID);

				object serviceObject = this.refWrapper.Reference;
				if (serviceObject != null)
				{
					sConn.ReadyToSend = false;
					this.serverStorage.SendDisconnected(serviceObject, sConn.ClientID);
				}
			}
		}

		/// <summary>
		/// A handshake for a session not found in clientIDs is ignored.
		/// </summary>
		public void SecureSessionHandshakeDone(SessionId sessionId, string meta, QuaneRia.MD2.Session.ErrorMessage error)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				object serviceObject = this.refWrapper.Reference;
				// If the service object is no longer available, or the handshake failed, the
				// connection stays not ready, and sends to it throw.
				if (serviceObject != null && error == null)
				{
					sConn.ReadyToSend = true;

					this.serverStorage.SendConnected(serviceObject, sConn.ClientID);
				}
			}
		}

		#endregion

		#region MD2.Session.HostListener Members

		/// <summary>
		/// Secure and plain async messages take the same path. A session not in clientIDs is
		/// dropped without error.
		/// </summary>
		public void AsyncSecureMessageArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				Byte[] properties = null;
				Byte[] values = null;

				this.msgConverter.GetArrays(message, out properties, out values, sConn.ClientID);
				object s = this.refWrapper.Reference;
				if (s != null)
				{
					this.serverStorage.SendMessage(s, sConn.ClientID, properties, values);
				}
			}
		}

		/// <summary>
		/// If the object is gone, propertiesReturn and valuesReturn stay null and are still passed
		/// to GetMessage. An unknown session returns null.
		/// </summary>
		public QuaneRia.OTS.Message SyncSecureRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				Byte[] properties = null;
				Byte[] values = null;
				Byte[] propertiesReturn = null;
				Byte[] valuesReturn = null;

				this.msgConverter.GetArrays(message, out properties, out values, sConn.ClientID);
				object s = this.refWrapper.Reference;
				if (s != null)
				{
					this.serverStorage.SendSyncRequest(s, sConn.ClientID, properties, values, out propertiesReturn, out valuesReturn);
				}
				QuaneRia.OTS.Message retMessage = this.msgConverter.GetMessage(propertiesReturn, valuesReturn, sConn.ClientID);

				return retMessage;
			}
			return null;
		}

		/// <summary>
		/// Same path as AsyncSecureMessageArrived, for messages that arrive without encryption.
		/// </summary>
		public void AsyncMessageArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				Byte[] properties = null;
				Byte[] values = null;

				this.msgConverter.GetArrays(message, out properties, out values, sConn.ClientID);
				object s = this.refWrapper.Reference;
				if (s != null)
				{
					this.serverStorage.SendMessage(s, sConn.ClientID, properties, values);
				}
			}
		}

		/// <summary>
		/// Same path as SyncSecureRequestArrived, for requests that arrive without encryption.
		/// </summary>
		public QuaneRia.OTS.Message SyncRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				Byte[] properties = null;
				Byte[] values = null;
				Byte[] propertiesReturn = null;
				Byte[] valuesReturn = null;

				this.msgConverter.GetArrays(message, out properties, out values, sConn.ClientID);
				object s = this.refWrapper.Reference;
				if (s != null)
				{
					this.serverStorage.SendSyncRequest(s, sConn.ClientID, properties, values, out propertiesReturn, out valuesReturn);
				}
				QuaneRia.OTS.Message retMessage = this.msgConverter.GetMessage(propertiesReturn, valuesReturn, sConn.ClientID);

				return retMessage;
			}
			return null;
		}


		// Async requests and signed variants are never sent by ELRARIO clients; as on the client
		// side, they throw if the session delivers them.
		public void AsyncRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId, SessionRequest sessionRequest)
		{
			throw new NotSupportedException();
		}

		public void AsyncSecureRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId, SessionRequest sessionRequest)
		{
			throw new NotSupportedException();
		}

		public void AsyncSignedMessageArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			throw new NotSupportedException();
		}

		public void AsyncSignedRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId, SessionRequest sessionRequest)
		{
			throw new NotSupportedException();
		}

		public void AsyncSignedSecureMessageArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			throw new NotSupportedException();
		}

		public void AsyncSignedSecureRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId, SessionRequest sessionRequest)
		{
			throw new NotSupportedException();
		}

		public QuaneRia.OTS.Message SyncSignedRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			throw new NotSupportedException();
		}

		public QuaneRia.OTS.Message SyncSignedSecureRequestArrived(QuaneRia.OTS.Message message, SessionId sessionId)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Receiving
		/// <summary>
		/// Returns false when the session is unknown or the object is gone; otherwise returns the
		/// storage's answer for that client id.
		/// </summary>
		internal bool SendAuthentication(String username, String password, SessionId sessionId)
		{
			ServerConnection sConn = null;
			if (this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				object s = this.refWrapper.Reference;
				if (s != null)
				{
					return this.serverStorage.SendAuthentication(s, sConn.ClientID, username, password);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns String.Empty when the registered object is no longer available.
		/// </summary>
		internal string SendMetadata(String username)
		{
			object s = this.refWrapper.Reference;
			if (s != null)
			{
				return this.serverStorage.SendMetaData(s, username);
			}
			return String.Empty;
		}
		#endregion

		//client->server
		internal void SendMessage(String clientID, byte[] properties, byte[] values)
		{
			// Two lookups are needed, client id to session id and then session id to connection.
			// The second can still fail if SessionLost removed the entry between them. Each
			// failure is logged and thrown as ELRARIOCommunicationException.
			SessionId sessionId = null;
			if (!this.sessionIDs.TryGetValue(clientID, out sessionId))
			{
				String error = "There is no connection with the clientID \"" + clientID + "\"";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			ServerConnection sConn = null;
			if (!this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				String error = "There is no connection with the clientID \"" + clientID + "\"";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			// ReadyToSend becomes true only after a handshake with no error, and false again on
			// SessionLost.
			if (!sConn.ReadyToSend)
			{
				String error = "The connection with clientID \"" + clientID + "\" is not fully ready to send messages.";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			QuaneRia.OTS.Message message = this.msgConverter.GetMessage(properties, values, clientID);
			// Secure or plain is fixed when the listener is constructed; the manager picks it from
			// the mode type.
			if (this.useSecure)
			{
				this.hostSession.SendSecureAsyncMessage(message, sessionId);
			}
			else
			{
				this.hostSession.SendAsyncMessage(message, sessionId);
			}
		}

		/// <summary>
		/// Runs the same three checks as SendMessage, then sends a synchronous request and waits
		/// for the response.
		/// </summary>
		internal void SendRequest(String clientID, byte[] properties, byte[] values, out byte[] propertiesReturn, out byte[] valuesReturn)
		{
			SessionId sessionId = null;
			if (!this.sessionIDs.TryGetValue(clientID, out sessionId))
			{
				String error = "There is no connection with the clientID \"" + clientID + "\"";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			ServerConnection sConn = null;
			if (!this.clientIDs.TryGetValue(sessionId, out sConn))
			{
				String error = "There is no connection with the clientID \"" + clientID + "\"";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			if (!sConn.ReadyToSend)
			{
				String error = "The connection with clientID \"" + clientID + "\" is not fully ready to send requests.";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}

			QuaneRia.OTS.Message message = this.msgConverter.GetMessage(properties, values, clientID);
			ResponseMessage sa = null;
			if (this.useSecure)
			{
				sa = this.hostSession.SendSecureSyncRequest(message, sessionId);
			}
			else
			{
				sa = this.hostSession.SendSyncRequest(message, sessionId);
			}
			// When the response carries an error, the error is logged and thrown, and the out
			// arrays are never assigned.
			if (sa.GetErrorMessage() != null)
			{
				String error = "An error occurred while sending request. Error: \"" + sa.GetErrorMessage().GetErrorMessageString() + "\"";
				this.logger.Get().Error(error);
				throw new ELRARIOCommunicationException(error);
			}
			QuaneRia.OTS.Message returnMsg = sa.GetMsg();

			// The reply is converted back into the caller's property and value arrays for this
			// client id.
			this.msgConverter.GetArrays(returnMsg, out propertiesReturn, out valuesReturn, clientID);
		}
	}
}
