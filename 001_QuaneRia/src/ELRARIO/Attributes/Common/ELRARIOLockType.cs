namespace ELRARIO.Attributes.Common
{
    /// <summary>
    /// ELRARIOLockType specifies whether to use native object to lock or to use
    /// ELRARIO Monitor subscriber interface for locking.
    /// </summary>
    public enum ELRARIOLockType
    {
        /// <summary>    
        /// use native object to lock.
        /// </summary>
        Native,

        /// <summary>    
        /// Uses ELRARIO Monitor subscriber interface for locking.
        /// </summary>
        Managed
    }
}
