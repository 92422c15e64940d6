namespace QuaneRia.Utils
{
	/// <summary>
	/// Work that a thread or a queue runs.
	/// </summary>
	internal interface IRunnable
	{
		void run();
	}
}
