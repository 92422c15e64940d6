namespace QuaneRia.Utils
{
	/// <summary>
	/// A thread safe, non-blocking queue built on a linked list.
	/// </summary>
	internal class LinkedQueue
	{
		/// <summary>
		/// Every operation takes monitor, so the list is never changed by two callers at once.
		/// Dequeue returns null on an empty queue instead of blocking.
		/// </summary>
		private readonly LinkedList list = new LinkedList();
		private readonly MHMonitor monitor = new MHMonitor();

		public LinkedQueue()
		{
		}

		~LinkedQueue()
		{
			Clear();
			monitor.Dispose();
		}

		/// <summary>
		/// Removes all elements from the queue.
		/// </summary>
		public void Clear()
		{
			monitor.Enter();
			try
			{
				list.Clear();
			}
			finally
			{
				monitor.Exit();
			}
		}

		/// <summary>
		/// Retrieves and removes the head of this queue.
		/// </summary>
		/// <returns>the head of the queue, or null if the queue is empty</returns>
		public object Dequeue()
		{
			monitor.Enter();
			try
			{
				return list.RemoveFromFront();
			}
			finally
			{
				monitor.Exit();
			}
		}

		/// <summary>
		/// Adds the element at the tail of this queue.
		/// </summary>
		/// <param name="obj">the element to enqueue.</param>
		public void Enqueue(object obj)
		{
			monitor.Enter();
			try
			{
				list.InsertAtBack(obj);
			}
			finally
			{
				monitor.Exit();
			}
		}

		/// <summary>
		/// Removes every occurrence of the element from this queue.
		/// </summary>
		/// <param name="data">the element to remove.</param>
		public void Remove(object data)
		{
			monitor.Enter();
			try
			{
				// Matches by reference, as LinkedList.Remove does.
				list.Remove(data);
			}
			finally
			{
				monitor.Exit();
			}
		}
	}
}
