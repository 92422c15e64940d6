using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Event must have exactly 3 parameters<br/>
    /// 1. ClientInfo
    /// 2. Username
    /// 3. Password
    /// </summary>
    [AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
    public class ELRARIOServerAuthenticateEvent : System.Attribute
    {
        /// <summary>
        /// Marks the event the server raises to authenticate a connecting client.
        /// </summary>
        public ELRARIOServerAuthenticateEvent()
        {
        }
    }
}
