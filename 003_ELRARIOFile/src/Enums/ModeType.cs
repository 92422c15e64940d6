namespace ELRARIOFile.Enums
{
    /// <summary>
    /// Secure Types modes where can be the events / requests
    /// </summary>
    public enum ModeType
    {
        NonSecure,
        NonSecureAuthentication,
        Secure,
        SecureAuthentication
    }
}
