using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
	/// Event must have exactly 1 parameter <br/>
	/// 1. Client
    /// Optional 2. Signal type for the method to be invoked
	/// </summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
	public class ELRARIOClientSendRequestEvent : System.Attribute
	{
		/// <summary>
		/// Marks the event raised when the client sends a request.
		/// </summary>
		public ELRARIOClientSendRequestEvent()
		{
		}
	}
}
