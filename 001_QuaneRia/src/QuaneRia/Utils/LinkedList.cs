namespace QuaneRia.Utils
{
	/// <summary>
	/// A simple singly linked list.
	/// </summary>
	internal class LinkedList
	{
		/// <summary>
		/// firstNode is null exactly when the list is empty, and lastNode is then null as well.
		/// </summary>
		private LinkedListNode firstNode;
		private LinkedListNode lastNode;

		public LinkedList()
		{
		}

		/// <summary>
		/// Removes all nodes from the list.
		/// </summary>
		public void Clear()
		{
			firstNode = lastNode = null;
		}

		/// <summary>
		/// Checks whether the list holds no nodes.
		/// </summary>
		/// <returns>true if the list is empty</returns>
		public bool IsEmpty()
		{
			return firstNode == null;
		}

		/// <summary>
		/// Inserts the data at the front of the list.
		/// </summary>
		/// <param name="data">the data to insert</param>
		public void InsertAtFront(object data)
		{
			if (IsEmpty())
			{
				firstNode = lastNode = new LinkedListNode(data);
			}
			else
			{
				firstNode = new LinkedListNode(data, firstNode);
			}
		}

		/// <summary>
		/// Inserts the data at the back of the list.
		/// </summary>
		/// <param name="data">the data to insert</param>
		public void InsertAtBack(object data)
		{
			if (IsEmpty())
			{
				firstNode = lastNode = new LinkedListNode(data);
			}
			else
			{
				// Links the new node after the old tail, then makes it the new tail.
				lastNode = lastNode.Next = new LinkedListNode(data);
			}
		}

		/// <summary>
		/// Removes the first node of the list.
		/// </summary>
		/// <returns>the removed data, or null if the list is empty</returns>
		public object RemoveFromFront()
		{
			if (IsEmpty())
			{
				return null;
			}

			object removedItem = firstNode.Data;

			if (firstNode == lastNode)
			{
				firstNode = lastNode = null;
			}
			else
			{
				firstNode = firstNode.Next;
			}

			return removedItem;
		}

		/// <summary>
		/// Removes the last node of the list.
		/// </summary>
		/// <returns>the removed data, or null if the list is empty</returns>
		public object RemoveFromBack()
		{
			if (IsEmpty())
			{
				return null;
			}

			object removedItem = lastNode.Data;

			if (firstNode == lastNode)
			{
				firstNode = lastNode = null;
			}
			else
			{
				// The list is singly linked, so finding the node before the tail walks the whole
				// list.
				LinkedListNode current = firstNode;
				while (current.Next != lastNode)
				{
					current = current.Next;
				}
				lastNode = current;
				lastNode.Next = null;
			}

			return removedItem;
		}

		/// <summary>
		/// Removes every node holding the data.
		/// </summary>
		/// <param name="data">the data to remove</param>
		public void Remove(object data)
		{
			// Data is matched by reference with ==, not Equals. Leading matches are removed first
			// so current starts at a node that is kept.
			while (firstNode != null && firstNode.Data == data)
			{
				RemoveFromFront();
			}

			if (IsEmpty())
			{
				return;
			}

			LinkedListNode current = firstNode;
			while (current != lastNode)
			{
				// current only advances when nothing was removed, so runs of matching nodes are
				// all removed.
				if (current.Next.Data == data)
				{
					// Removing the tail moves lastNode back so the loop ends and later appends go
					// to the right place.
					if (current.Next == lastNode)
					{
						lastNode = current;
					}
					current.Next = current.Next.Next;
				}
				else
				{
					current = current.Next;
				}
			}
		}
	}
}
