using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native message: record values in the order they were added, looked up by position or by
    /// record id.
    /// </summary>
    internal class Message : MHObject, IRecordValueContainer, IEnumerable<RecordValue>
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Message_addValue(Message nativeHandle, RecordValue value);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Message_getRecordCount(Message nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern RecordValue MH_Message_getValueAt(Message nativeHandle, int index);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern RecordValue MH_Message_getValue(Message nativeHandle, long recordId);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Table MH_Message_getTable(Message nativeHandle);

        private Table table_;

        internal Message()
        {
        }

        internal Message(IntPtr handle) : base(handle, true)
        {
            AddRef();
        }

        /// <summary>
        /// Set by Database.CreateMessage and Table.CreateMessage.
        /// </summary>
        public Database Database { get; internal set; }

        /// <summary>
        /// The table the message was created from; for a received message it is asked of the
        /// native side. Null for a message without a table.
        /// </summary>
        public Table Table
        {
            get
            {
                if (table_ == null)
                {
                    Table table = MH_Message_getTable(this);
                    table_ = table.IsInvalid ? null : table;
                }
                return table_;
            }

            internal set { table_ = value; }
        }

        public int RecordCount
        {
            get { return MH_Message_getRecordCount(this); }
        }

        public RecordValue this[int index]
        {
            get { return MH_Message_getValueAt(this, index); }
        }

        /// <summary>
        /// The value of the record with the same id, or null when the message has none.
        /// </summary>
        public RecordValue this[Record record]
        {
            get
            {
                RecordValue value = MH_Message_getValue(this, record.Id);
                return value.IsInvalid ? null : value;
            }
        }

        /// <summary>
        /// Appends the value, or replaces the value of the same record.
        /// </summary>
        public void AddValue(RecordValue value)
        {
            if (MH_Message_addValue(this, value) != 0)
                throw new InvalidOperationException("Cannot add the value to the message");
        }

        public IEnumerator<RecordValue> GetEnumerator()
        {
            int count = RecordCount;
            for (int i = 0; i < count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
