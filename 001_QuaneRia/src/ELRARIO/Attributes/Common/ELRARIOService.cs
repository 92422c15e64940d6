using System;

namespace ELRARIO.Attributes.Common
{
  /// <summary>
  /// SOA and EA atribute that defines one event as one possible service.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ELRARIOService :Attribute
  {
  
  }
}
