namespace QuaneRia.Utils
{
    ///<summary>Boolean type which guarrantees atomic reads and writes</summary>
	internal class AtomicBoolean
	{
        /// <summary>Initialize flag with initial value</summary>
        public AtomicBoolean(bool value)
        {
            this.value = value;
        }

        public bool Value
        {
            get
            {
                return (this.value);
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// volatile makes each read see the latest write, but read-modify-write is not atomic.
        /// </summary>
        private volatile bool value;
    }
}
