using System;

namespace ELRARIOFile.Data.CSSA
{
    /// <summary>
    /// Defines the Wizard Type we want to show. Not part of the file format; only kept in memory.
    /// </summary>
    public enum CSSAWizardType
    {
        Client,
        Server,
        Both
    }
}
