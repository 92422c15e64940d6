using System;

namespace ELRARIO.Attributes.CSSA
{
  /// <summary>
  /// CSSA atribute that defines one event as provider of client disconnection.
  /// </summary>
  [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
  public class ELRARIOClientConnectionLostEvent : Attribute
  { }
}
