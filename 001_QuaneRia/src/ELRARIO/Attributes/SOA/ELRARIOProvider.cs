using System;
using ELRARIO.Attributes.Internal;

namespace ELRARIO.Attributes.SOA
{
    /// <summary>
    /// ELRARIOProvider.
    /// This class declares a class as a ELRARIOProvider class. This class will 
    /// expose its data as a service on the QuaneRia ELRARIO distributor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ELRARIOProvider : Attribute, ELRARIOMain
    {
        #region -Properties-

        #region --ELRARIOServiceName--

        /// <summary>
        /// This property is the name of the service exposed
        /// on the QuaneRia by the ELRARIOProvider.
        /// </summary>
        public string ELRARIOServiceName
        {
            // Name under which the provider's service is exposed on the QuaneRia.
            get;
            set;
        }

        #endregion

        #region --ELRARIOUrl--

        /// <summary>
        /// This property is the url address for the QuaneRia ELRARIO distributor.
        /// </summary>
        public string ELRARIOUrl
        {
            // Address of the QuaneRia distributor the provider connects to.
            get;
            set;
        }

        #endregion

        #endregion
    }
}
