using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native record definition: id, name, alias and type, in the database that created it.
    /// </summary>
    internal class Record : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern long MH_Record_getId(Record nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_Record_getName(Record nativeHandle, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_Record_getAlias(Record nativeHandle, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Record_getType(Record nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern long MH_Record_getIndex(Record nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern EnumTable MH_Record_getEnumTable(Record nativeHandle);

        internal Record()
        {
        }

        public Database Database { get; internal set; }

        public long Id
        {
            get { return MH_Record_getId(this); }
        }

        public string Name
        {
            get { return ReadString((StringBuilder b, ref int l) => MH_Record_getName(this, b, ref l)); }
        }

        public string Alias
        {
            get { return ReadString((StringBuilder b, ref int l) => MH_Record_getAlias(this, b, ref l)); }
        }

        public RecordType Type
        {
            get { return RecordTypes.FromInt(MH_Record_getType(this)); }
        }

        /// <summary>
        /// The position of the record in its database.
        /// </summary>
        public long Index
        {
            get { return MH_Record_getIndex(this); }
        }

        /// <summary>
        /// The enum table of an Enum record, else null.
        /// </summary>
        public EnumTable EnumTable
        {
            get
            {
                EnumTable table = MH_Record_getEnumTable(this);
                return table.IsInvalid ? null : table;
            }
        }
    }
}
