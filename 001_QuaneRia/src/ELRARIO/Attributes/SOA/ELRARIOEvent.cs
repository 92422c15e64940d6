using System;

namespace ELRARIO.Attributes.SOA
{
    /// <summary>
	/// Event must have 1 or 2 parameters<br/>
    /// If it has one parameter, this parameter is the completion token
    /// If it has two parameters, the first one is the completion token
	/// </summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
	public class ELRARIOEvent : System.Attribute
	{
        /// <summary>
        /// Names the topic the event is published under.
        /// </summary>
        public string ELRARIOTopicName{ get; set; }

		/// <summary>
		/// Marks an event published by a service provider.
		/// </summary>
		public ELRARIOEvent()
		{
		}
	}
}
