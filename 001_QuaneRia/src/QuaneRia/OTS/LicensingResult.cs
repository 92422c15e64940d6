namespace QuaneRia.OTS
{
    /// <summary>
    /// Native results of a licence query, read as the native code.
    /// </summary>
    internal enum LicensingResult
    {
    }
}
