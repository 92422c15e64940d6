namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Specifies ELRARIO connection mode.
    /// </summary>
    public enum ELRARIOModeType 
    {
        /// <summary>    
        /// In this mode None of the Security is used.
        /// </summary>
        NonSecure,

        /// <summary>    
        /// In this mode Host authentication is used.
        /// </summary>
        NonSecureAuthentication,

        /// <summary>    
        /// In this mode Complete Security is Provided for DATA PACKETS.
        /// </summary>
        Secure,

        /// <summary>    
        /// In this mode Complete Security is Provided for DATA PACKETS along with
        /// the Host authentication.
        /// </summary>
        SecureAuthentication
    }
}
