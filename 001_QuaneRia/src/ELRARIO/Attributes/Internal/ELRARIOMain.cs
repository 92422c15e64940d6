using System;

namespace ELRARIO.Attributes.Internal
{
    /// <summary>
    /// Provides methods to get ELRARIO service name and URL.
    /// </summary>
    internal interface ELRARIOMain
    {
        /// <summary>
        /// Property for setting and getting ELRARIO service name
        /// </summary>
        String ELRARIOServiceName
        {
            // Both get and set are required, so any implementer must let the name be replaced
            // after it is created.
            get;
            set;
        }
        /// <summary>
        /// Property for setting and getting ELRARIO URL
        /// </summary>
        String ELRARIOUrl
        {
            get;
            set;
        }
    }
}
