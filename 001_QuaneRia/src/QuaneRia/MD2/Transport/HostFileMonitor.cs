/*
 * Timeout watcher run under a shared monitor. It sets monitorRunning, and if timeoutHit is set it
 * waits up to chunkSize*2 for a pulse. If the flag is still set afterwards, it reports "Connection
 * timeout hit." to the listener. It then clears monitorRunning and pulses.
 */
using QuaneRia.Utils;
using QuaneRia.MD2.Files;

namespace QuaneRia.MD2.Transport
{
	internal class HostFileMonitor : IRunnable
	{
		private int chunkSize;
		private MHMonitor monitorEx;
		private AtomicBoolean timeoutHit;
		private AtomicBoolean monitorRunning;
		private IFileSendingProgressListener listener;

		public HostFileMonitor(MHMonitor monitorEx, AtomicBoolean timeoutHit,
										AtomicBoolean monitorRunning, int chunkSize,
										IFileSendingProgressListener listener)
		{
			this.monitorEx = monitorEx;
			this.timeoutHit = timeoutHit;
			this.monitorRunning = monitorRunning;
			this.listener = listener;
			this.chunkSize = chunkSize;
		}

		public void run()
		{
			monitorEx.Enter();
			try
			{
				monitorRunning.Value = true;

				if (timeoutHit.Value)
				{
					// The wait bound comes from chunkSize; for example, a chunkSize of 1000 gives
					// Wait(2000).
					monitorEx.Wait(chunkSize*2);
				}

				if (timeoutHit.Value)
				{
					listener.error("Connection timeout hit.");
				}

				monitorRunning.Value = false;
				monitorEx.Pulse();
			}
			finally
			{
				monitorEx.Exit();
			}
		}
	}
}
