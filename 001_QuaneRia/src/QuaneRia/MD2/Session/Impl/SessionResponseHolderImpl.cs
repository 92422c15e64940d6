using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl {

    /// <summary>
    /// Pending response for one request, keyed by guid. Its task runs if no answer arrives before
    /// the cleanup delay ends.
    /// </summary>
    internal class SessionResponseHolderImpl : DelayRunnableImpl {

        private readonly long guid;
        private readonly SessionResponse sessionResponse;
        private bool processed;
        private SessionId cSessionId;
        private readonly MHMonitor monitor = new MHMonitor();

        /// <summary>
        /// Uses the terminate-request form: it is due at once and has no response target.
        /// </summary>
        protected internal SessionResponseHolderImpl():base(true) {
        }

        protected internal SessionResponseHolderImpl(long delayMSec, long guid, SessionResponse sessionResponse) : base(delayMSec) {
            this.guid = guid;
            this.sessionResponse = sessionResponse;
        }
        
        protected internal SessionResponseHolderImpl(long delayMSec, long guid, SessionResponse sessionResponse, SessionId cSessionId) : base(delayMSec) {
            this.guid = guid;
            this.sessionResponse = sessionResponse;
            this.cSessionId = cSessionId;
        }
        
        private long GetGuid() {
            return guid;
        }
        
        protected internal SessionId GetSessionId() {
            return cSessionId;
        }
        
        protected internal SessionResponse GetSessionResponse() {
            return sessionResponse;
        }
        
        /// <summary>
        /// Delivers at most once. A real reply, a timeout and a lost connection can all race here,
        /// and only the first one gets through.
        /// </summary>
        public void SendResponse(ResponseMessage resultResponse) {
            monitor.Enter();
            try {
                if (processed)
                    return;
            
                // The flag is set under the lock, but the callback runs after the lock is
                // released, so listener code never runs while the monitor is held.
                processed = true;
            } finally {
                monitor.Exit();
            }
            sessionResponse.AsyncResponseArrived(resultResponse);
        }
        
        public override void SetTask(IRunnable runnable) {
            base.SetTask(runnable);
        }

    }
    
}
