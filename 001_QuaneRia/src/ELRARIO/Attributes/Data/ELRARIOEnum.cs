using System;

namespace ELRARIO.Attributes.Data
{
    /// <summary>
	/// Specifies the customer attribute in two ways:<br/>
	/// - it is an enum<br/>
	/// - it has <b>true</b> attribute <i>HasOwnTypes</i><br/><br/>
	/// 
	/// If the type is remote (ELRARIORemote customer attribute), specify the attribute on the ClassInfo level<br/>
	/// If the type is a POJO or Value instance, specify the attribute on the DataInfo level of such class
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
	public class ELRARIOEnum : System.Attribute
	{
		/// <summary>
		/// Allowed on enums only, so the attribute cannot be placed on a class or on data fields.
		/// </summary>
		public ELRARIOEnum()
		{
		}
	}
}
