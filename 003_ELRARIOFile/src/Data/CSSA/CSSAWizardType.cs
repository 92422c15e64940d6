using System;

namespace ELRARIOFile.Data.CSSA
{
    /// <summary>
    /// Defines the Wizard Type we want to show.
    /// </summary>
    public enum CSSAWizardType
    {
        /// <summary>
        /// Not part of the file format; only kept in memory.
        /// </summary>
        Client,
        Server,
        Both
    }
}
