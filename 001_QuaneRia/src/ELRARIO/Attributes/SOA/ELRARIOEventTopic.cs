using System;

namespace ELRARIO.Attributes.SOA
{
    /// <summary>
	/// Parameter is the topic name
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ELRARIOEventTopic : System.Attribute
	{
		/// <summary>
		/// Marks the member that holds the topic name.
		/// </summary>
		public ELRARIOEventTopic()
		{
		}
	}
}
