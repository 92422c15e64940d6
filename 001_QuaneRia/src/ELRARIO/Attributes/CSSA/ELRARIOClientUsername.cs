namespace ELRARIO.Attributes.CSSA
{
	using System;

	/// <summary>
	/// This attribute declarative equivalent of the <c >IClientHandler.Username</c> property.<para />
	/// Apply this attribute to a class property or field to which you want to assign the value of <c >Username</c> property automatically. <para />
	/// The attribute application is available for proxy classes only, where the attributed members get the values as long as <c >SetConfiguration</c> procedure is called on the proxy object.<para />
	/// When you use both attribues (ELRARIOClientUsername and ELRARIOClientPassword), the members for these properties can either be both <c >string</c> or both <c >ByteInfo</c> types,
	/// based on whether you want to use a symmetrically encrypted by default username/password combination, or an authentic message with an encrypted message digest.<para />
	/// Refer to the Authentication chapter of the ELRARIO Developer's Guide for additional information on Authentication
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ELRARIOClientUsername : Attribute
	{
	}
}
