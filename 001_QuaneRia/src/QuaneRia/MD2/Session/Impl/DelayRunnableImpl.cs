using System;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Session.Impl {

    /// <summary>
    /// Queue entry that runs its task once its trigger time, in milliseconds, has passed. Entries
    /// are ordered by trigger time.
    /// </summary>
    internal class DelayRunnableImpl : ComparerIDelayed, IDelayed, IRunnable {
        private readonly long trigger;
        private IRunnable task;
        private readonly bool rqstToTerminate;
        
        public DelayRunnableImpl(long delayMSec){
            // FileTime counts 100 ns ticks, so dividing by 10000 gives milliseconds. With
            // delayMSec 500, the trigger is now plus 500 ms.
            this.trigger = (DateTime.Now.ToFileTime() / 10000) + delayMSec;
            rqstToTerminate = false;
        }
        
        /// <summary>
        /// The trigger is set to now, so this entry comes due at once and only carries the
        /// terminate flag.
        /// </summary>
        public DelayRunnableImpl(bool requestToTerminate) {
            this.trigger = DateTime.Now.ToFileTime()/10000;
            rqstToTerminate = requestToTerminate;
        }
        
        public virtual void SetTask(IRunnable task) {
            this.task = task;
        }
        
        /// <summary>Starts executing the active part of the class' code.</summary>
        public void run() {
            if (task != null)
                task.run();
        }
        
        public TimeSpan Delay {
            get {
                // Remaining time can be negative once the trigger has passed. The cast to int
                // assumes the gap fits in about 24 days.
                return new TimeSpan(0, 0, 0, 0, (int)(trigger - (DateTime.Now.ToFileTime()/10000)));
            }
        }
        
        public int compareTo(IDelayed o) {
            // Assumes every IDelayed in the queue is a DelayRunnableImpl; any other type throws
            // InvalidCastException.
            long thisDelayed = ((DelayRunnableImpl)o).trigger;
            if(trigger < thisDelayed) return -1;
            else if(trigger > thisDelayed) return 1;
            return 0;
        }
        
        public bool requestToTerminate() {
            return rqstToTerminate;
        }
        
    }
}
