using System;
using System.Collections;

using QuaneRia.Utils;

namespace QuaneRia.Utils
{
	/// <summary>
	/// DelayBlockingQueue is a blocking queue in which elements
	/// become available only after their delay has passed.
	/// </summary>
	internal class DelayBlockingQueue
	{
		/// <summary>
		/// Elements wait in waitingElements, sorted by Delay, until the dispatcher thread moves
		/// them into queue, from which Dequeue takes them.
		/// </summary>
		private readonly BlockingQueue queue;
        private ArrayList waitingElements = new ArrayList();
		private readonly ComparerIDelayed comparer = new ComparerIDelayed();

		private System.Threading.ThreadStart dispatcherStart = null;
		private System.Threading.Thread dispatcher = null;
		private volatile bool dispatcherStop = false;

        /// <summary>
        /// Guards waitingElements and dispatcherStop; a Pulse on it wakes the dispatcher before its
        /// wait ends.
        /// </summary>
        private MHMonitor monitor = new MHMonitor();
		private void startDispatcher()
		{
			dispatcherStop = false;
			dispatcherStart = new System.Threading.ThreadStart(run);
			dispatcher = new System.Threading.Thread(dispatcherStart);
			// A background thread, so a running dispatcher does not keep the process alive.
			dispatcher.IsBackground = true;
			dispatcher.Start();
		}

		private void stopDispatcher()
		{
            // The flag is set and pulsed under the monitor so the dispatcher cannot miss it
            // between its check and its Wait.
            monitor.Enter();
            try
            {
                dispatcherStop = true;
                monitor.Pulse();
            }
            finally
            {
                monitor.Exit();
            }
			// Blocks until run has left its loop.
			dispatcher.Join();
		}

		/// <summary> 
		/// Constructs a new, empty queue.
		/// </summary>
		public DelayBlockingQueue()
		{
            queue = new BlockingQueue();
			startDispatcher();
		}

		~DelayBlockingQueue()
		{
			stopDispatcher();
			queue.Clear();
            waitingElements.Clear();
		}

		/// <summary>
		/// This method get element from queue. (Delegated to BlockingQueue).
		/// Retrieves and removes the head of this queue, waiting
        /// if necessary until an element becomes available.
		/// </summary>
		/// <returns>the head element of the queue</returns>
		public IDelayed Dequeue()
		{
            return (IDelayed)queue.Dequeue();
		}

        /// <summary>
        /// This method get element from queue. (Delegated to BlockingQueue).
        /// Retrieves and removes the head of this queue, waiting if
        /// necessary up to the specified wait time, if no elements
        /// are present on this queue.
        /// </summary>
        /// <param name="timeout">how long to wait before giving up.</param>
        /// <returns>the head of this queue, or null if the
        /// specified waiting time elapses before an element is present.</returns>
        public IDelayed Dequeue(TimeSpan timeout)
        {
            return (IDelayed)queue.Dequeue(timeout);
        }

        /// <summary>
        /// This method get element from queue. (Delegated to BlockingQueue).
        /// Retrieves and removes the head of this queue, waiting if
        /// necessary up to the specified wait time, if no elements
        /// are present on this queue.
        /// </summary>
        /// <param name="timeout">how long to wait before giving up.
        /// 0 if the blocking should be indefinitely.</param>
        /// <returns>the head of this queue, or null if the
        /// specified waiting time elapses before an element is present.</returns>
        public IDelayed Dequeue(int timeout)
        {
            return (IDelayed)queue.Dequeue(timeout);
        }

		/// <summary>
		/// This method adds specified element to a waiting list.
		/// When specified delay (from IDelayed interface) will be passed,
		/// specified element will be added to a queue.
		/// </summary>
        /// <param name="obj">the element to enqueue.</param>
		public void Enqueue(IDelayed obj)
		{
            monitor.Enter();
            try
            {
                waitingElements.Add(obj);
                // Sorted again on every add so that index 0 always holds the element with the
                // shortest delay.
                waitingElements.Sort(comparer);
                // Wakes the dispatcher so a newly added shorter delay is not held back behind the
                // current wait.
                monitor.Pulse();
            }
            finally
            {
                monitor.Exit();
            }
		}

        /// <summary>
        /// Removes specified element from specified queue.
        /// </summary>
        /// <param name="obj">the element to remove.</param>
		public void Remove(IDelayed obj)
		{
            monitor.Enter();
            try
            {
                // Removed from both places because the element may still be waiting or may already
                // have been released.
                waitingElements.Remove(obj);
                queue.Remove(obj);
            }
            finally
            {
                monitor.Exit();
            }
		}

		private void run()
		{
            monitor.Enter();
            try
            {
                while (true)
                {
                    if (dispatcherStop)
                    {
                        break;
                    }

                    // With nothing waiting, the dispatcher wakes once a second to check the stop
                    // flag again.
                    int timeToWait = 1000;

                    if (waitingElements.Count > 0)
                    {
                        // Delay is read anew on every pass and the head is released only once it
                        // is under 1 ms; e.g. 250.7 ms truncates to a 250 ms wait.
                        timeToWait =
                            (int)((IDelayed)waitingElements[0]).Delay.TotalMilliseconds;

                        if (timeToWait < 1)
                        {
                            queue.Enqueue(waitingElements[0]);
                            waitingElements.RemoveAt(0);
                            // Loops without waiting so that several due elements are released in
                            // one pass.
                            continue;
                        }
                    }
                    monitor.Wait(timeToWait);
                }
            }
            finally
            {
                monitor.Exit();
            }
		}
	}
}
