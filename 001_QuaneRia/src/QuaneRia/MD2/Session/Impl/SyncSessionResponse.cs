/*
 * Callback for synchronous waits. Under the shared monitor it sets success, stores the response in
 * the shared wrapper, and pulses one thread waiting on that monitor.
 */
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl
{
	internal class SyncSessionResponse :  SessionResponse
	{
		private readonly MHMonitor local_monitor;

		private readonly AtomicBoolean success;

		private readonly MessageWraperImpl result;
		public SyncSessionResponse(MHMonitor local_monitor, AtomicBoolean success, MessageWraperImpl result)
		{
			this.local_monitor = local_monitor;
			this.success = success;
			this.result = result;
		}

		public void AsyncResponseArrived(ResponseMessage resultMsg)
		{
			local_monitor.Enter();
			try
			{
				success.Value = true;
				result.SetResponseMessage(resultMsg);
				local_monitor.Pulse();
			}
			finally
			{
				local_monitor.Exit();
			}
		}
	}
}
