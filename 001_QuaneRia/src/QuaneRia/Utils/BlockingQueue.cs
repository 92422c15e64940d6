using System;

namespace QuaneRia.Utils {
    /// <summary> Unbounded blocking queue supporting insertion and removal of elements.
    /// 
    /// </summary>
    internal class BlockingQueue {
        /// <summary>
        /// Unbounded FIFO queue guarded by a single monitor.
        /// </summary>
        private readonly LinkedList list = new LinkedList();
        private readonly MHMonitor monitor = new MHMonitor();

        /// <summary>
        /// Constructs new Blocking Queue
        /// </summary>
        public BlockingQueue() {
        }

        /// <summary>
        /// descructor
        /// </summary>
        ~BlockingQueue() {
            Clear();
            monitor.Dispose();
        }

        /// <summary>
        /// clears the list.
        /// </summary>
        public void Clear() {
            monitor.Enter();
            try {
                list.Clear();
            } finally {
                monitor.Exit();
            }
        }

        /// <summary> blocks until item available to remove. returns item
        ///
        /// </summary>
        public object Dequeue() {
            // Waits up to int.MaxValue milliseconds, about 24.8 days, and then returns null like
            // the timed forms.
            return Dequeue(int.MaxValue);
        }

        public object Dequeue(TimeSpan timeout) {
            // Long timeouts are clamped so the int cast cannot overflow.
            return Dequeue((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue));
        }
        
        public object Dequeue(int timeout){
            monitor.Enter();
            try {
                if (list.IsEmpty()) {
                    // Waits only once. A timeout or a wake-up that finds the list empty gives
                    // null, so callers must handle null.
                    monitor.Wait(timeout);
                    if (list.IsEmpty()){//timeout is specified explcially.
                        return null;
                    }
                }
                return list.RemoveFromFront();
            } finally {
                monitor.Exit();
            }
        }

        /// <summary> appends an item and wakes up a waiting consumer
        /// 
        /// </summary>
        public void Enqueue(object obj) {
            monitor.Enter();
            try {
                list.InsertAtBack(obj);
                // Pulse wakes one waiting consumer for each item added.
                monitor.Pulse();
            } finally {
                monitor.Exit();
            }
        }

        public void Remove(object data) {
            monitor.Enter();
            try {
                list.Remove(data);
            } finally {
                monitor.Exit();
            }
        }
    }
}
