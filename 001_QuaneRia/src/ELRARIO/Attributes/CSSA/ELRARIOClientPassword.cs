using System;

namespace ELRARIO.Attributes.CSSA
{
    /// <summary>
    /// Specifies which parameter is the password of the ELRARIO Client (must be System.String). Used when the login function is overridden 
    /// is ELRARIO Server. Allowed to use only once in a class and must have no parameters
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ELRARIOClientPassword : Attribute
    {
    }
}
