using System;
using ELRARIO.Attributes.Common;
using ELRARIO.Attributes.Internal;
using ELRARIO.Internal;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// ELRARIOClient.
    /// This class declares a class as a ELRARIOClient class. This class will 
    /// act as a Client in the ELRARIO as long as the ELRARIOServiceName is a 
    /// ELRARIOServer in the currently active ELRARIO . The ELRARIOClient can interact 
    /// with the ELRARIOServer, but the ELRARIOServer can still only directly interact 
    /// with ELRARIOConsumers and ELRARIOProviders. 
    /// </summary>
    /// <remarks>
    /// Only one instance of the ELRARIOClient is allowed in the ELRARIO. If another instance 
    /// is declared with a ELRARIOClient attribute, it will be ignored and will never get registered.
    /// </remarks> 
    /// <example>
    /// This sample shows how to declared a class as a ELRARIOClient class.
    /// <code>
    /// using System;
    /// using ELRARIO.Attributes.CSSA;
    /// using ELRARIO.Attributes.Common;
    ///
    /// namespace ELRARIOExample
    /// {
    ///    [ELRARIOClient(ELRARIOModeType = ELRARIOModeType.SecureAuthentication,
    ///               ELRARIOServiceName = "myService", 
    ///               ELRARIOUrl = "mh://QuaneRia@myComputerName:5151",
    ///               ELRARIOClientUsername = "myUsername",
    ///               ELRARIOClientPassword = "MyPassword",
    ///               ELRARIOConversion = ELRARIODataConversionType.Managed,
    ///               ELRARIOLock = ELRARIOLockType.Managed)]
    ///    public class ELRARIOClientExample{}
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ELRARIOClient : Attribute, ELRARIOMain
    {
        #region -Variables-

        /// <summary>
        /// Starts at the library default client key, so a client that never sets
        /// ELRARIOClientEncryptKey sends that default.
        /// </summary>
        private string encryptKey = DefaultsAndConstants.defaultClientKey;
        #endregion

        #region -Properties-

        #region --ELRARIOServiceName--

        /// <summary>
        /// This property is the name of the service exposed
        /// on the QuaneRia by the ELRARIOServer.
        /// </summary>
        public string ELRARIOServiceName
        {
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
            get;
            set;
        }

        #endregion

        #region --ELRARIOClientUsername--

        public string ELRARIOClientUsername
        {
            get;
            set;
        }

        #endregion

        #region --ELRARIOClientPassword--

        public string ELRARIOClientPassword
        {
            get;
            set;
        }

        #endregion

        #region --ELRARIOClientEncryptKey--

        /// <summary>
        /// Unlike the other properties this has a backing field, so reading it before any set
        /// returns the default key rather than null.
        /// </summary>
        public string ELRARIOClientEncryptKey
        {
            get
            {
                return encryptKey;
            }
            set
            {
                this.encryptKey = value;
            }
        }

        #endregion

        #endregion
    }
}
