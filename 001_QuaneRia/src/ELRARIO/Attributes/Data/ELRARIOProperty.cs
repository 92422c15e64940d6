using System;

namespace ELRARIO.Attributes.Data
{
    /// <summary>
    /// Attribute used to mark any variable or property of any service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ELRARIOProperty : Attribute
    {
        /// <summary>
        /// Optional name for the marked member; unset means null.
        /// </summary>
        public string ELRARIOPropertyName { get; set; }

        public ELRARIOProperty()
        {
        }
    }
}
