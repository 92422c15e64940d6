using QuaneRia.Utils;

namespace ELRARIO
{
    /// <summary>
    /// EncryptionKeySize defines key sizes used for non-KEY encryption.
    /// </summary>
    public enum EncryptionKeySize
    {
        /// <summary>    
        /// Constant for 128-bit key size
        /// </summary>
        e128bit = 128,

        /// <summary>    
        /// Constant for 256-bit key size
        /// </summary>
        e256bit = 256,

        /// <summary>    
        /// Constant for 512-bit key size
        /// </summary>
        e512bit = 512,

        /// <summary>    
        /// Constant for 1024-bit key size
        /// </summary>
        e1024bit = 1024,

        /// <summary>    
        /// Constant for 2048-bit key size
        /// </summary>
        e2048bit = 2048,

        /// <summary>    
        /// Constant for 4096-bit key size
        /// </summary>
        e4096bit = 4096
    }
}
