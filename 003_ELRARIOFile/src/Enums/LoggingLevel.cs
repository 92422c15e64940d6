namespace ELRARIOFile.Enums
{
    /// <summary>
    /// Logging levels we can define on the ELRARIOInfo object for logging between Minimun and Maximun levels.
    /// </summary>
    public enum LoggingLevel
    {
        Alert,
        All,
        Critical,
        Debug,
        Emergency,
        Error,
        Fatal,
        Fine,
        Finer,
        Finest,
        Info,
        Notice,
        Off,
        Severe,
        Trace,
        Verbose,
        Warn,
        NotChanged
    }
}
