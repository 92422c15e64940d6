/*
 * Converts integers to RecordType values and supplies a boxed zero or empty default for each
 * record type.
 */
using System;

namespace QuaneRia.OTS
{
    static class RecordTypes
    {
        public static RecordType FromInt(int value)
        {
            // Only ordinals defined in RecordType pass; anything else throws ArgumentException.
            if (!Enum.IsDefined(typeof(RecordType), value))
                throw new ArgumentException("Invalid ordinal");
            return (RecordType)value;
        }

        public static object getDefaultValue(RecordType recordType)
        {
            switch (recordType)
            {
                case RecordType.None: return null;
                case RecordType.I8: return (byte) 0;
                case RecordType.I16: return (short)0;
                case RecordType.I32: return 0;
                case RecordType.I64: return (long)0;
                case RecordType.Float: return (float)0;
                case RecordType.Double: return (double)0;
                case RecordType.String: return string.Empty;
                case RecordType.Enum: return 0;
                // U8, U16 and U32 box into the next wider signed type (short, int, long), whose
                // range covers theirs; U64 uses ulong.
                case RecordType.U8: return (short)0;
                case RecordType.U16: return 0;
                case RecordType.U32: return (long)0;
                case RecordType.U64: return (ulong)0;
                case RecordType.Price: return new Price();
                case RecordType.DateTime: return (long)0;
                default: return null;
            }
        }
    }
}
