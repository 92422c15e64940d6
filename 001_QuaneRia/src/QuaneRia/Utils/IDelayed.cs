using System;

namespace QuaneRia.Utils
{
	/// <summary>
	/// An element of a delay queue: how long it still has to wait.
	/// </summary>
	internal interface IDelayed
	{
		TimeSpan Delay { get; }
	}
}
