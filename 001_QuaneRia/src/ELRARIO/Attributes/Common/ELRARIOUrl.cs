using System;

namespace ELRARIO.Attributes.Common
{
    /// <summary>
	/// Specifies the property of the variable as a URL which is used to connect to ELRARIO Distributor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ELRARIOUrl : System.Attribute
	{
		/// <summary>
		/// Marks the member that holds the distributor URL.
		/// </summary>
		public ELRARIOUrl()
		{
		}
	}
}
