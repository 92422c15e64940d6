using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
	/// Event must have exactly 1 parameter <br/>
	/// 1. Client
	/// </summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
	public class ELRARIOClientSendMessageEvent : System.Attribute
	{
		/// <summary>
		/// Marks the event raised when the client sends a message.
		/// </summary>
		public ELRARIOClientSendMessageEvent()
		{
		}
	}
}
