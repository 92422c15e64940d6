using ELRARIO.Internal;
using System;

namespace ELRARIO.Attributes.Common
{
    /// <summary>
    ///  If ELRARIOEventChange is used <see cref="ELRARIO.Attributes.Server.ELRARIOEventChange"/> - the invoke settings are taken for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ELRARIOInvoke : Attribute
    {
        //This is the default value of the UseInvoke
        private bool useInvoke = DefaultsAndConstants.defaultUseInvoke;

        /// <summary>
        /// UseInvoke serves the purpose of allowing the Events published by the the ELRARIOClient, to not invoke in the control space, if they do not have to (or or should not)
        /// </summary>
        /// <value>
        /// False - do not use invoke
        /// </value>
        public bool UseInvoke
        {
            get
            {
                return useInvoke;
            }
            // True means handlers on a Control target are marshalled through Control.Invoke. False
            // runs them directly on the thread that raised the event.
            set 
            {
                useInvoke = value;
            }
        }
    }
}
