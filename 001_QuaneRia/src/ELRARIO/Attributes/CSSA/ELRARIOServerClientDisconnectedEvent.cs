using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Event must have exactly 1 parameter<br/>
    /// 1. Client ID
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerClientDisconnectedEvent : System.Attribute
    {
        /// <summary>
        /// Marks the event raised after a client disconnects.
        /// </summary>
        public ELRARIOServerClientDisconnectedEvent()
        {
        }
    }
}
