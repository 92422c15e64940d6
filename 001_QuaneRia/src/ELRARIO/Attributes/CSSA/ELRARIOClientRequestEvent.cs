using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
	/// Event must have exactly 2 parameters<br/>
	/// 1. Response message
	/// 2. Request message
	/// </summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
	public class ELRARIOClientRequestEvent : System.Attribute
	{
		/// <summary>
		/// Marks the event raised when the client receives a request.
		/// </summary>
		public ELRARIOClientRequestEvent()
		{
		}
	}
}
