namespace QuaneRia.OTS
{
    /// <summary>
    /// Native kinds of array delta, read as the native code from MH_ArrDelta_getUpdateType.
    /// </summary>
    internal enum ArrayUpdateType
    {
    }
}
