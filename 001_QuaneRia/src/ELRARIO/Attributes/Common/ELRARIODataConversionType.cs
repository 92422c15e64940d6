using QuaneRia.Utils;

namespace ELRARIO.Attributes.Common
{
    /// <summary>
    /// ELRARIODataConversionType specifies whether to use native data structures 
    /// or .net data structures
    /// </summary>
    public enum ELRARIODataConversionType
    {
        /// <summary>
        /// Native Indicates the use of Native structures.
        /// </summary>
        Native,

        /// <summary>
        /// Managed Indicates the use of .net structures.
        /// </summary>
        Managed
    }
}
