using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Event must have exactly 2 parameters<br/>
    /// 1. Client
    /// 2. Message sent by the client
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerMessageEvent : System.Attribute
    {
        /// <summary>
        /// Marks the event raised when a client sends a message to the server.
        /// </summary>
        public ELRARIOServerMessageEvent()
        {
        }
    }
}
