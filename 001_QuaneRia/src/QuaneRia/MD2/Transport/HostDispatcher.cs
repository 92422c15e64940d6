using log4net;
using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Transport {

    /// <summary>
    /// Calls the host listener on one dedicated thread, in arrival order, so listener callbacks
    /// never run at the same time.
    /// </summary>
    internal class HostDispatcher : IRunnable {
        private readonly BlockingQueue tasks;
        private readonly Host parent;
        private readonly IHListener listener;
        private readonly ILog logger = Logger.GetLog();
    
        public HostDispatcher(Host parent, BlockingQueue tasks, IHListener listener) {
            this.parent = parent;
            this.tasks = tasks;
            this.listener = listener;
        }

        /// <summary>Starts executing the active part of the class' code.</summary>
        public void run() {
            // The stop flag is only checked between tasks, so a stop needs a queued task to wake a
            // blocked Dequeue.
            while (!parent.stopDispatcher.Value) {
                HostTask ht = (HostTask)tasks.Dequeue();
                switch (ht.getTaskType()) {
                    case TaskType.transportEstablished:
                        listener.TransportEstablished(ht.getClient());
                        break;
                    case TaskType.transportLost:
                        listener.TransportLost(ht.getClient());
                        break;
                    case TaskType.messageArrived:
                        listener.MessageArrived(ht.getClient(), ht.getMessage());
                        break;
                    // The none task exists only to wake the loop so it can see the stop flag.
                    case TaskType.none:
                        break;
                    default:
                        logger.Error("Unknow task [host].");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// One queued event: a connection change, or an arrived message together with its client.
    /// </summary>
    internal class HostTask {

        private TaskType taskType;
        private ClientId client;
        private OTS.Message message;

        public HostTask(TaskType taskType, ClientId client) {
            this.taskType = taskType;
            this.client = client;
            this.message = null;
        }

        public HostTask(TaskType taskType, ClientId client, OTS.Message message) {
            this.taskType = taskType;
            this.client = client;
            this.message = message;
        }
        public TaskType getTaskType() {
            return taskType;
        }
        public ClientId getClient() {
            return client;
        }

        public OTS.Message getMessage() {
            return message;
        }
    }
}
