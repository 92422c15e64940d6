namespace QuaneRia.OTS
{
    /// <summary>
    /// A container of record values looked up by record: Message and Image.
    /// </summary>
    internal interface IRecordValueContainer
    {
        RecordValue this[Record record] { get; }
    }
}
