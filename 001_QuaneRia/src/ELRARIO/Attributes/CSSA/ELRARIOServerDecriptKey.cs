using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// ELRARIOServerDecriptKey.
    /// This class declares a variable as a ELRARIOServerDecriptKey variable. This variable 
    /// is the encrypt key that all ELRARIOClients who use the ELRARIOModeType.SecureAuthentication 
    /// that claim to have the correct encrypt key.
    /// </summary>
    /// <remarks>
    /// Only one variable can be decalred in the ELRARIOClient as a ELRARIOServerDecriptKey variable. 
    /// If another variable is decalred as a ELRARIOServerDecriptKey variable, the current definition 
    /// will never be used and the newest definition will be used.
    /// </remarks>
    /// <example>
    /// This sample shows how to declared a variable in a ELRARIOServer as a ELRARIOServerDecriptKey variable.
    /// <code>
    /// using System;
    /// using ELRARIO.Attributes.CSSA;
    ///
    /// namespace ELRARIOExample
    /// {
    ///    [ELRARIOServer(ELRARIOModeType = ELRARIOModeType.NonSecure1,
    ///               ELRARIOAllowExclusive = ELRARIOAllowExclusive.All,
    ///               ELRARIOServiceName = "myService", 
    ///               ELRARIOUrl = "mh://QuaneRia@myComputerName:5151",
    ///               ELRARIOConversion = ELRARIODataConversionType.Managed,
    ///               ELRARIOLock = ELRARIOLockType.Managed)]
    ///    public class ELRARIOServerExample
    ///    {
    ///         [ELRARIOServerDecriptKey]
    ///         private string decryptKey;
    ///    }
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ELRARIOServerDecriptKey : Attribute
    {
    }
}
