/*
 * Static wrappers that write integers, strings and whole messages into a ByteBuffer and read them
 * back through native calls. The value encode and decode methods throw InvalidOperationException
 * on any nonzero native status. Serialize and Deserialize instead return the native result
 * unchanged, and Deserialize takes a Database alongside the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
    class Encoding
    {
        /// <summary>
        /// Nesting the imports in a private struct means code outside this class cannot reach them;
        /// inside the class they are called as Native members.
        /// </summary>
        struct Native
        {
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_encodeSigned(ByteBuffer buffer, Int64 value);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_decodeSigned(ByteBuffer buffer, ref Int64 value);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_encodeUnsigned(ByteBuffer buffer, Int64 value);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_decodeUnsigned(ByteBuffer buffer, ref Int64 value);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_encodeString(ByteBuffer buffer, string value);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_decodeString(ByteBuffer byteBuffer, StringBuilder buffer, ref int bufferLength);

            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern int MH_Encoding_serialize(ByteBuffer byteBuffer, Message msg, Int64 streamId);
            [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
            public static extern Message MH_Encoding_deserialize(ByteBuffer byteBuffer, Database db);
        }

        public static void EncodeSigned(ByteBuffer buffer, Int64 value)
        {
            if (Native.MH_Encoding_encodeSigned(buffer, value) != 0)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// The result starts at 0 and is filled by reference; it is returned only when the native
        /// call returns zero.
        /// </summary>
        public static Int64 DecodeSigned(ByteBuffer buffer)
        {
            Int64 result = 0;
            if (Native.MH_Encoding_decodeSigned(buffer, ref result) != 0)
                throw new InvalidOperationException();
            return result;
        }

        /// <summary>
        /// Takes an Int64 even for unsigned encoding, so callers pass the value in a signed 64-bit
        /// type.
        /// </summary>
        public static void EncodeUnsigned(ByteBuffer buffer, Int64 value)
        {
            if (Native.MH_Encoding_encodeUnsigned(buffer, value) != 0)
                throw new InvalidOperationException();
        }

        public static Int64 DecodeUnsigned(ByteBuffer buffer)
        {
            Int64 result = 0;
            if (Native.MH_Encoding_decodeUnsigned(buffer, ref result) != 0)
                throw new InvalidOperationException();
            return result;
        }

        public static void EncodeString(ByteBuffer buffer, string value)
        {
            if (Native.MH_Encoding_encodeString(buffer, value) != 0)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Starts with a 256-character builder. On a nonzero first result the builder grows to the
        /// bufferSize the native call left behind, and the decode runs once more on the same
        /// ByteBuffer; a second nonzero result throws. This checks for a nonzero int, not for the
        /// zero IntPtr that the Database string getters test.
        /// </summary>
        public static string DecodeString(ByteBuffer buffer)
        {
            StringBuilder sb = new StringBuilder(256);
            int bufferSize = sb.Capacity; 
            if (Native.MH_Encoding_decodeString(buffer, sb, ref bufferSize) != 0) 
            {
                sb.EnsureCapacity(bufferSize);
                if (Native.MH_Encoding_decodeString(buffer, sb, ref bufferSize) != 0)
                    throw new InvalidOperationException("Unable to retrieve the string value");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the native status as is and leaves its handling to the caller, unlike the value
        /// encoders, which throw.
        /// </summary>
        public static int Serialize(ByteBuffer buffer, Message msg, Int64 streamId)
        {
            return Native.MH_Encoding_serialize(buffer, msg, streamId);
        }

        /// <summary>
        /// Returns the marshalled Message without a null or zero-handle check and without setting
        /// its Database.
        /// </summary>
        public static Message Deserialize(ByteBuffer buffer, Database db)
        {
            return Native.MH_Encoding_deserialize(buffer, db);
        }
    }
}
