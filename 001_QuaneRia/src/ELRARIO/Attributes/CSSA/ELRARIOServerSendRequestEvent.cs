using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Event must have exactly 2 parameters<br/>
    /// 1. Client
    /// 2. Response message
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerSendRequestEvent : System.Attribute
    {
        /// <summary>
        /// Marks the event the server uses to send a request to a client.
        /// </summary>
        public ELRARIOServerSendRequestEvent()
        {
        }
    }
}
