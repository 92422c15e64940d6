using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A price as the native library passes it, by value and in arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativePrice
    {
        public double value;
        public ushort min_digits;
        public ushort max_digits;
        public ushort denominator;
        public int format;
    }
}
