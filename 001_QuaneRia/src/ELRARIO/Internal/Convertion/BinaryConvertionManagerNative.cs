/*
 * Chooses, for a member's CLR type, a pair of delegates that write a boxed value into a QuaneRia
 * ByteBuffer and read it back as a boxed object. GetDelegates is the entry point; each private
 * Get/Set pair encodes one primitive, so a writer and its reader are always chosen together to
 * keep the byte layout symmetric. PropertyStorage keeps the pair per member and
 * DataConvertionManager calls it while walking a buffer, so values carry no type tags and reader
 * and writer must agree on type and order. Types without a match get null delegates, which callers
 * treat as a member to skip.
 */
using System;
using QuaneRia.OTS;

namespace ELRARIO.Internal.Convertion
{
    internal static class BinaryConvertionManagerNative
    {
        internal delegate void ConvertToBytesNative(ByteBuffer data, object value);
        internal delegate object ConvertFromBytesNative(ByteBuffer data);

        /// <summary>
        /// Nullable forms share the plain delegates because a boxed Nullable with a value boxes as
        /// the plain value, and PropertyStorage filters out null values before any writer runs.
        /// </summary>
        internal static void GetDelegates(Type type, out ConvertToBytesNative writer, out ConvertFromBytesNative reader)
        {
            if (type == typeof(bool) || type == typeof(bool?))
            {
                writer = SetBoolean;
                reader = GetBoolean;
            }
            else if (type == typeof(byte) || type == typeof(byte?))
            {
                writer = SetByte;
                reader = GetByte;
            }
            else if (type == typeof(sbyte) || type == typeof(sbyte?))
            {
                writer = SetSByte;
                reader = GetSByte;
            }
            else if (type == typeof(char) || type == typeof(char?))
            {
                writer = SetChar;
                reader = GetChar;
            }
            else if (type == typeof(short) || type == typeof(short?))
            {
                writer = SetShort;
                reader = GetShort;
            }
            else if (type == typeof(ushort) || type == typeof(ushort?))
            {
                writer = SetUShort;
                reader = GetUShort;
            }
            else if (type == typeof(int) || type == typeof(int?))
            {
                writer = SetInt;
                reader = GetInt;
            }
            else if (type == typeof(uint) || type == typeof(uint?))
            {
                writer = SetUInt;
                reader = GetUInt;
            }
            else if (type == typeof(long) || type == typeof(long?))
            {
                writer = SetLong;
                reader = GetLong;
            }
            else if (type == typeof(ulong) || type == typeof(ulong?))
            {
                writer = SetULong;
                reader = GetULong;
            }
            else if (type == typeof(float) || type == typeof(float?))
            {
                writer = SetFloat;
                reader = GetFloat;
            }
            else if (type == typeof(double) || type == typeof(double?))
            {
                writer = SetDouble;
                reader = GetDouble;
            }
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                writer = SetDateTime;
                reader = GetDateTime;
            }
            else if (type == typeof(string))
            {
                writer = SetString;
                reader = GetString;
            }
            else if (type == typeof(byte[]))
            {
                writer = SetByteArray;
                reader = GetByteArray;
            }
            else if (type.IsEnum == true)
            {
                Type enumType = Enum.GetUnderlyingType(type);
                GetDelegates(enumType, out writer, out reader);
            }
            else
            {
                writer = null;
                reader = null;
            }
        }
        
        /// <summary>
        /// Any non-zero byte reads as true, so only 0 means false; SetBoolean writes exactly 1 or
        /// 0.
        /// </summary>
        private static object GetBoolean(ByteBuffer data)
        {
            return (data.ReadU8() > 0 ? true : false);
        }

        private static void SetBoolean(ByteBuffer data, object value)
        {
            byte bValue = (byte)((bool)value == true ? 1 : 0);
            data.PutU8(bValue);
        }

        private static object GetByte(ByteBuffer data)
        {
            return data.ReadU8();
        }

        /// <summary>
        /// Byte and sbyte are each a single byte, written with the unsigned and signed calls
        /// respectively.
        /// </summary>
        private static void SetByte(ByteBuffer data, object value)
        {
            data.PutU8((byte)value);
        }
        
       private static object GetSByte(ByteBuffer data)
        {
            return data.ReadI8();
        }

        private static void SetSByte(ByteBuffer data, object value)
        {
            data.PutI8((sbyte)value);
        }
       
        private static object GetChar(ByteBuffer data)
        {
            return (char)data.ReadI16();
        }

        private static void SetChar(ByteBuffer data, object value)
        {
            data.PutI16((short)((char)value));
        }

        private static object GetShort(ByteBuffer data)
        {
            return data.ReadI16();
        }

        private static void SetShort(ByteBuffer data, object value)
        {
            data.PutI16((short)value);
        }

        private static object GetUShort(ByteBuffer data)
        {
            return data.ReadU16();
        }

        private static void SetUShort(ByteBuffer data, object value)
        {
            data.PutU16((ushort)value);
        }

        private static object GetInt(ByteBuffer data)
        {
            return data.ReadI32();
        }

        private static void SetInt(ByteBuffer data, object value)
        {
            data.PutI32((int)value);
        }

        private static object GetUInt(ByteBuffer data)
        {
            return data.ReadU32();
        }

        private static void SetUInt(ByteBuffer data, object value)
        {
            data.PutU32((uint)value);
        }

        private static object GetLong(ByteBuffer data)
        {
            return data.ReadI64();
        }

        private static void SetLong(ByteBuffer data, object value)
        {
            data.PutI64((long)value);
        }

        /// <summary>
        /// ulong shares the signed 64-bit encoding and the casts reinterpret bits, so
        /// ulong.MaxValue is written as -1 and read back as ulong.MaxValue.
        /// </summary>
        private static object GetULong(ByteBuffer data)
        {
            return (ulong)data.ReadI64();
        }

        private static void SetULong(ByteBuffer data, object value)
        {
            data.PutI64((long)(ulong)value);
        }

        private static object GetFloat(ByteBuffer data)
        {
            return data.ReadFloat();
        }

        private static void SetFloat(ByteBuffer data, object value)
        {
            data.PutFloat((float)value);
        }

        private static object GetDouble(ByteBuffer data)
        {
            return data.ReadDouble();
        }

        private static void SetDouble(ByteBuffer data, object value)
        {
            data.PutDouble((double)value);
        }

        /// <summary>
        /// Only Ticks are stored, so DateTimeKind is lost: a UTC or local value reads back with the
        /// same tick count and Kind Unspecified.
        /// </summary>
        private static object GetDateTime(ByteBuffer data)
        {
            return new DateTime(data.ReadI64());
        }

        private static void SetDateTime(ByteBuffer data, object value)
        {
            data.PutI64(((DateTime)value).Ticks);
        }

        /// <summary>
        /// Strings rely entirely on the buffer's own string encoding; null strings never reach
        /// SetString because PropertyStorage skips null values.
        /// </summary>
        private static object GetString(ByteBuffer data)
        {
            return data.ReadString();
        }

        private static void SetString(ByteBuffer data, object value)
        {
            data.PutString((string)value);
        }

        /// <summary>
        /// The array is prefixed with its 64-bit length so the reader can size it before filling
        /// it; a 3-byte array is written as length 3 followed by its 3 bytes.
        /// </summary>
        private static object GetByteArray(ByteBuffer data)
        {
            long length = data.ReadI64();
            byte[] retValue = new byte[length];
            data.ReadArrayI8AsU8(retValue);
            return retValue;
        }

        private static void SetByteArray(ByteBuffer data, object value)
        {
            byte[] bytes = (byte[])value;
            data.PutI64(bytes.LongLength);
            data.PutArrayU8AsI8(bytes);
        }
    }
}
