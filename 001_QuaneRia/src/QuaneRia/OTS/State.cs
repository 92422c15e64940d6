namespace QuaneRia.OTS
{
    /// <summary>
    /// Native states of a status.
    /// </summary>
    internal enum State
    {
        Stale = 0,
        Live
    }
}
