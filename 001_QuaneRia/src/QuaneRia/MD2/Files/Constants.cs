/*
 * Shared names and defaults for the session layer. The fields cover timeouts and intervals,
 * service names, security names, record names and table names used in the session handshake,
 * heartbeat and leave exchanges, the default endpoint URIs, and -1 sentinels. Every field is
 * static but not readonly, so any code in the assembly can reassign it at run time. All the names
 * except the two endpoint URIs begin with two underscores.
 */
namespace QuaneRia.MD2.Files
{
	internal class Constants
	{
		/// <summary>
		/// An empty instance constructor; every member is static, so an instance carries no state.
		/// </summary>
		public Constants()
		{
		}

		/// <summary>
		/// Zero is the value named as the infinite timeout, so any check for "no timeout" compares
		/// against 0 and not a large number.
		/// </summary>
		public static long InfiniteTimeout = 0L;
		public static long DefaultSessionHeartbeatInterval = 5000;
		public static int DefaultSecurityResubscriptionInterval = 1000;
		
		/// <summary>
		/// Service names appear in the acquisition request, acquisition response and leave flows;
		/// no heartbeat service default is defined here.
		/// </summary>
		public static string DefaultSessionAcquisitionRequestServiceName = "__SESSION_ACQUISITION_REQUEST_SERVICE";
		public static string DefaultSessionAcquisitionResponseServiceName = "__SESSION_ACQUISITION_RESPONSE_SERVICE";
		public static string DefaultSessionLeaveRequestServiceName = "__SESSION_LEAVE_REQUEST_SERVICE";
		
		/// <summary>
		/// Security names for the same exchanges; acquisition also has an acknowledgement security
		/// with no service name of its own.
		/// </summary>
		public static string DefaultSessionAcquisitionRequestSecurityName = "__ACQUIRE_SESSION_REQUEST";
		public static string DefaultSessionAcquisitionAckSecurityName = "__ACQUIRE_SESSION_ACK";
		public static string DefaultSessionAcquisitionResponseSecurityName = "__ACQUIRE_SESSION_RESPONSE";
		public static string DefaultSessionLeaveRequestSecurityName = "__LEAVE_SESSION_REQUEST";
		
		/// <summary>
		/// -1 is the session id that marks "no valid session".
		/// </summary>
		public static long InvalidSessionId = -1;
		
		/// <summary>
		/// The out-of-process default is TCP on the loopback address, port 8606. The in-process
		/// default uses the inproc scheme.
		/// </summary>
		public static string DefaultOutprocEndpointUri = "tcp://127.0.0.1:8606";
		public static string DefaultInprocEndpointUri = "inproc://localhost";

		public static string SessionKeyRecord = "__SessionKey";
		public static string SessionIdRecord = "__SessionId";
		public static string SessionSequenceRecord = "__SessionSequence";
        public static string SessionIdentityKeysRecord = "__SessionIdentityKeys";
        public static string SessionIdentityValuesRecord = "__SessionIdentityValues";
		public static string SessionRejectReasonRecord = "__SessionRejectReason";
		
		/// <summary>
		/// Each direction, client to host and host to client, has a request and a response pair.
		/// Each pair names one service record and one security record.
		/// </summary>
		public static string SessionClientToHostRequestServiceNameRecord = "__SessionClientToHostRequestServiceName";
		public static string SessionClientToHostRequestSecurityNameRecord = "__SessionClientToHostRequestSecurityName";
		
		public static string SessionClientToHostResponseServiceNameRecord = "__SessionClientToHostResponseServiceName";
		public static string SessionClientToHostResponseSecurityNameRecord = "__SessionClientToHostResponseSecurityName";
		
		public static string SessionHostToClientRequestServiceNameRecord = "__SessionHostToClientRequestServiceName";
		public static string SessionHostToClientRequestSecurityNameRecord = "__SessionHostToClientRequestSecurityName";
	
		public static string SessionHostToClientResponseServiceNameRecord = "__SessionHostToClientResponseServiceName";
		public static string SessionHostToClientResponseSecurityNameRecord = "__SessionHostToClientResponseSecurityName";
		
		public static string SessionClientToHostHeartbeatServiceNameRecord = "__SessionClientToHostHeartbeatServiceName";
		public static string SessionClientToHostHeartbeatSecurityNameRecord = "__SessionClientToHostHeartbeatSecurityName";
		
		public static string SessionHostToClientHeartbeatServiceNameRecord = "__SessionHostToClientHeartbeatServiceName";
		public static string SessionHostToClientHeartbeatSecurityNameRecord = "__SessionHostToClientHeartbeatSecurityName";

		/// <summary>
		/// Table names for the six session message kinds: acquisition request, response, rejection
		/// response, acknowledgement, leave and heartbeat.
		/// </summary>
		public static string SessionAcquisitionRequestTable = "__SessionAcquisitionRequest";
		public static string SessionAcquisitionResponseTable = "__SessionAcquisitionResponse";
		public static string SessionAcquisitionRejectionResponseTable = "__SessionAcquisitionRejectionResponse";
		public static string SessionAcquisitionAcknowlegementTable = "__SessionAcquisitionAcknowlegement";
		public static string SessionLeaveRequestTable = "__SessionLeaveRequest";
		public static string SessionHeartbeatTable = "__SessionHeartbeat";

		public static string SessionUserId = "__Session_UserId";

		/// <summary>
		/// The same -1 value as InvalidSessionId, used here as the free marker for a table index.
		/// </summary>
		public static long FreeTableIndex = -1L;
	}
}
