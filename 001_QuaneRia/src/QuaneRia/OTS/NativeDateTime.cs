using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native date-time: milliseconds since 1970-01-01 UTC.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeDateTime
    {
        public long value;
    }
}
