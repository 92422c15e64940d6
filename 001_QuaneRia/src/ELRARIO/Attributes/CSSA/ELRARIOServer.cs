using ELRARIO.Attributes.Internal;
using ELRARIO.Internal;
using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Every class that contains a ELRARIO Server needs to have a <see cref="System.Web.Services.WebServiceAttribute"/>, <see cref="System.Web.Services.Protocols.SoapDocumentServiceAttribute"/> and <see cref="ELRARIO.Attributes.Internal.ELRARIOMain"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ELRARIOServer : Attribute, ELRARIOMain
    {
        /// <summary>
        /// The name of the OTS, same for provider and consumer
        /// </summary>
        public string ELRARIOServiceName { get; set; }

        /// <summary>
        /// The server name, same for provider and consumer for the same ELRARIO Service
        /// </summary>
        public string ELRARIOUrl { get; set; }

        /// <summary>
        /// The client encrypted private key "client encrypted key" "-" "server public key"
        /// </summary>
        public string ELRARIOServerDecryptKey
        {
            get
            {
                return decryptKey;
            }
            set
            {
                decryptKey = value;
            }
        }

        /// <summary>
        /// Applies only when ELRARIOServerDecryptKey is not set on the attribute. Assigning null
        /// replaces this default with null, not with the default again.
        /// </summary>
        private string decryptKey = DefaultsAndConstants.defaultServerKey;
    }
}
