using System;

namespace QuaneRia.Utils
{
    /// <summary> Single Linked list Node</summary>
	internal class LinkedListNode
	{

        internal object Data { get { return data; } }
        internal LinkedListNode Next { get { return next; } set { next = value; } }

        private readonly object data;
        private LinkedListNode next;

        internal LinkedListNode(object data)
        {
            this.data = data;
        }
        internal LinkedListNode(object data, LinkedListNode next)
        {
            this.data = data;
            this.next = next;
        }

    }
}
