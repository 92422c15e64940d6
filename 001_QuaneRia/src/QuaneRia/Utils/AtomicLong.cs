using System.Threading;

namespace QuaneRia.Utils
{
    ///<summary>long type which guarrantees atomic reads and writes</summary>
    internal class AtomicLong
    {
        /// <summary>
        /// Interlocked is needed because 64-bit reads and writes can tear in a 32-bit process.
        /// </summary>
        private long value;

        /// <summary>Initialize flag with initial value</summary>
        public AtomicLong(long value) {
            this.value = value;
        }

        public long Get() {
            return Interlocked.Read(ref value);
        }
        public void Set(long value) {
            Interlocked.Exchange(ref this.value, value);
        }
        public long IncrementAndGet() {
            return Interlocked.Increment(ref value);
        }
        /// <summary>
        /// Returns the new value. Starting from 0, AddAndGet(2) returns 2 and then 4.
        /// </summary>
        public long AddAndGet(long inc) {
            return Interlocked.Add(ref value, inc);
        }
    }
}
