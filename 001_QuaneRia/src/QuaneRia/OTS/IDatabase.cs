namespace QuaneRia.OTS
{
    /// <summary>
    /// Marks a schema database; Database implements it.
    /// </summary>
    internal interface IDatabase
    {
    }
}
