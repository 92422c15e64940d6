using QuaneRia.OTS;

namespace QuaneRia.MD2.Transport
{
    /// <summary>
    /// A unit of work for the transport: a task type plus an optional message, which is null for
    /// tasks built without one.
    /// </summary>
    internal  class ClientTask
    {
    	private TaskType taskType;
    	
    	internal Message message;

    	public ClientTask(TaskType taskType)
        {
    		this.taskType = taskType;
    		this.message = null;
    	}
    	
    	public ClientTask(TaskType taskType, Message message)
        {
            this.taskType = taskType;
            this.message = message;
        }

    	public TaskType getTaskType() 
        {
    		return taskType;
    	}

    	public Message getMessage()
        {
    		return message;
    	}
    }
}
