namespace QuaneRia.OTS
{
    /// <summary>
    /// Native record types; the values are the native codes.
    /// </summary>
    internal enum RecordType
    {
        None = 0,
        I8,
        I16,
        I32,
        I64,
        Float,
        Double,
        String,
        Enum,
        U8,
        U16,
        U32,
        U64,
        Price,
        DateTime
    }
}
