namespace QuaneRia.OTS
{
    /// <summary>
    /// Native price formats: Standard prints decimals; any other code prints a fraction.
    /// </summary>
    internal enum PriceFormat
    {
        Standard = 0
    }
}
