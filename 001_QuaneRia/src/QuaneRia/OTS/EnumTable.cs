using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native table of enum values and their display texts.
    /// </summary>
    internal class EnumTable : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_EnumTable_getName(EnumTable nativeHandle, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_EnumTable_getCaseSensitive(EnumTable nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_EnumTable_getDisplaysDuplication(EnumTable nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_EnumTable_getValueCount(EnumTable nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_EnumTable_getValueByIndex(EnumTable nativeHandle, int index);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_EnumTable_getDisplayByIndex(EnumTable nativeHandle, int index, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_EnumTable_getDisplayByValue(EnumTable nativeHandle, int value, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_EnumTable_addValue(EnumTable nativeHandle, int value, string display);

        internal EnumTable()
        {
        }

        public Database Database { get; internal set; }

        public string Name
        {
            get { return ReadString((StringBuilder b, ref int l) => MH_EnumTable_getName(this, b, ref l)); }
        }

        public bool CaseSensitive
        {
            get { return MH_EnumTable_getCaseSensitive(this); }
        }

        public bool DisplaysDuplication
        {
            get { return MH_EnumTable_getDisplaysDuplication(this); }
        }

        public int ValueCount
        {
            get { return MH_EnumTable_getValueCount(this); }
        }

        public int GetValueByIndex(int index)
        {
            return MH_EnumTable_getValueByIndex(this, index);
        }

        public string GetDisplayByIndex(int index)
        {
            return ReadString((StringBuilder b, ref int l) => MH_EnumTable_getDisplayByIndex(this, index, b, ref l));
        }

        public string GetDisplayByValue(int value)
        {
            return ReadString((StringBuilder b, ref int l) => MH_EnumTable_getDisplayByValue(this, value, b, ref l));
        }

        public void AddValue(int value, string display)
        {
            if (MH_EnumTable_addValue(this, value, display) != 0)
                throw new InvalidOperationException("Cannot add the enum value");
        }
    }
}
