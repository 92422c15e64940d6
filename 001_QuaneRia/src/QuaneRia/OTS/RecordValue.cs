using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A value of one record in a message, either a scalar or an array delta.
    /// </summary>
    internal class RecordValue : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_RecordValue_create(Record record, Value value, bool isArrayDelta, out RecordValue result, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Record MH_RecordValue_getRecord(RecordValue nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Value MH_RecordValue_getValue(RecordValue nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_RecordValue_isArrayDelta(RecordValue nativeHandle);

        internal RecordValue()
        {
        }

        internal RecordValue(IntPtr handle) : base(handle, true)
        {
            AddRef();
        }

        public static RecordValue Create(Record record, Value value, bool isArrayDelta)
        {
            RecordValue result;
            IntPtr error;
            if (0 != MH_RecordValue_create(record, value, isArrayDelta, out result, out error))
                throw new InvalidOperationException("Cannot create a record value");
            return result;
        }

        public static RecordValue Create(Record record, Value value)
        {
            return Create(record, value, false);
        }

        public Record Record
        {
            get { return MH_RecordValue_getRecord(this); }
        }

        public Value Value
        {
            get { return MH_RecordValue_getValue(this); }
        }

        public bool IsArrayDelta
        {
            get { return MH_RecordValue_isArrayDelta(this); }
        }

        public override string ToString()
        {
            return Value.ToString(this);
        }
    }
}
