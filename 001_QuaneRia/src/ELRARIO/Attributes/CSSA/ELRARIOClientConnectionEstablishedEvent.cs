using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Specifies which ELRARIOClient event will be triggered then a client connects to the ELRARIOMasterServer. Allowed to use only once in a class and must have no parameters
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOClientConnectionEstablishedEvent : Attribute
    {
    }
}
