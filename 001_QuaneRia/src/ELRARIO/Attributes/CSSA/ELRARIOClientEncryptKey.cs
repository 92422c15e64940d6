using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// ELRARIOClientEncryptKey.
    /// This class declares a variable as a ELRARIOClientEncryptKey variable. 
    /// This variable is the encrypt key that the ELRARIOClient sends to the ELRARIOServer 
    /// when the using the secure and authenticated ELRARIOModeType.
    /// </summary>
    /// <remarks>
    /// Only one variable can be decalred in the ELRARIOClient as a ELRARIOClientEncryptKey variable. 
    /// If another variable is decalred as a ELRARIOClientEncryptKey variable, the current definition 
    /// will never be used and the newest definition will be used.
    /// </remarks>
    /// <example>
    /// This sample shows how to declared a variable in a ELRARIOClient as a ELRARIOClientEncryptKey variable.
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
    ///    public class ELRARIOClientExample
    ///    {
    ///         private string uniqueString;
    ///         
    ///         [ELRARIOClientEncryptKey]
    ///         public string EncryptKey { get; set; }
    ///    }
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ELRARIOClientEncryptKey : Attribute
    {
    }
}
