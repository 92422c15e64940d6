using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.MD2.Transport {
    class ClientDispatcher : IRunnable {
        private BlockingQueue tasks;
        private Client parent;
        private ICListener listener;
        private Security sec;

        public void setSecurity(Security sec) {
            this.sec = sec;
        }

        private log4net.ILog logger = Logger.GetLog();

        public ClientDispatcher(Client parent, BlockingQueue tasks, ICListener listener) {
            this.parent = parent;
            this.tasks = tasks;
            this.listener = listener;
        }

        public void run() {
            // The stop flag is checked only between tasks; a queued none task wakes a blocked
            // Dequeue so the loop can exit.
            while (!parent.stopDispatcher.Value) {
                ClientTask task = (ClientTask)tasks.Dequeue();
                switch (task.getTaskType()) {
                    case TaskType.transportEstablished:
                        listener.TransportEstablished();
                        break;
                    case TaskType.transportLost:
                        listener.TransportLost();
                        // sec must be set through setSecurity before a transportLost task arrives.
                        sec.Close();
                        break;
                    case TaskType.messageArrived:
                        listener.MessageArrived(task.message);
                        break;
                    case TaskType.none:
                        break;
                    default:
                        logger.Error("Unknow task [client].");
                        break;
                }
            }
        }
    }
}
