/*
 * Wraps a native growable byte buffer from QuaneRiaAPI.dll that values are written into and read
 * back from in sequence. Factories build a buffer with a chunk size and byte order, 512 and
 * big-endian by default. The byte-array factories write the data and then rewind, so the buffer
 * can be read straight away. Each Put and Read method forwards to one native export and turns a
 * non-zero status into InvalidOperationException, while Create returns null instead of throwing.
 * GetArray rewinds before measuring Remaining, so it sizes its copy from the start of the buffer
 * and not from wherever earlier reads stopped.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    internal class ByteBuffer : MHObject
    {

        /// <summary>
        /// Passed to native code as its Int32 value, 0 or 1, when a buffer is created.
        /// </summary>
        public enum ByteOrder : int
        {
            LittleEndian = 0,
            BigEndian = 1
        }

        /// <summary>
        /// Chunk size that the parameterless Create hands to the native constructor.
        /// </summary>
        public const Int32 DefaultChunkSize = 512;

        /// <summary>
        /// Byte order that the parameterless Create hands to the native constructor, and so also
        /// every byte-array factory, since they all build on that overload.
        /// </summary>
        public const ByteBuffer.ByteOrder DefaultByteOrder = ByteOrder.BigEndian;

        internal ByteBuffer() { }

        public static ByteBuffer Create()
        {
            return ByteBuffer.Create(ByteBuffer.DefaultChunkSize, ByteBuffer.DefaultByteOrder);
        }

        public static ByteBuffer Create(Int32 chunkSize, ByteBuffer.ByteOrder byteOrder)
        {
            ByteBuffer result;
            IntPtr error;

            // The byte order goes over as a plain Int32. The error pointer that native code
            // returns is not read here, and any non-zero status yields null.
            int errorCode = Native.MH_ByteBuffer_create(chunkSize, (Int32)byteOrder, out result, out error);

            if (errorCode != 0)
            {
                return null; // ignore error code
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Each byte is reinterpreted as a signed byte, so 200 is stored as -56, and then the work
        /// is delegated; the buffer that comes back has already been rewound.
        /// </summary>
        public static ByteBuffer CreateAsArrI8FromU8(byte[] data)
        {
            // convert to a sbyte[] then use regular helper method
            sbyte[] sData = ToSByteArr(data);
            return Create(sData);
        }

        public static ByteBuffer Create(sbyte[] data)
        {
            // Uses the default chunk size and byte order.
            ByteBuffer bb = Create();
            bb.PutArrayI8(data);
            // The rewind after the write is what lets a fresh buffer be read from its first byte
            // without another call by the caller.
            bb.Rewind();
            return bb;
        }

        /// <summary>
        /// Any non-zero native status throws InvalidOperationException with no message. The same
        /// rule holds for the Put and Read methods below, except that ReadPrice checks no status
        /// and ReadString's exception carries a message.
        /// </summary>
        public void Rewind()
        {
            int errorCode = Native.MH_ByteBuffer_rewind(this);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        public void Reclaim()
        {
            int errorCode = Native.MH_ByteBuffer_reclaim(this);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        public Int32 Remaining
        {
            get
            {
                Int32 remaining = 0;

                // The native status is not checked, so if the call fails the getter returns the
                // initial 0.
                Native.MH_ByteBuffer_remaining(this, ref remaining);

                return remaining;
            }
        }

        public byte[] GetArray()
        {
            // Rewind comes before Remaining so the array is sized from the start of the buffer.
            // Calling GetArray therefore also moves the position that later reads begin from.
            Rewind();
            Int32 remainingBytes = Remaining;
            // An empty buffer gives Remaining of 0 and so a zero-length array.
            byte[] buffer =  new byte[remainingBytes];

            // The length passed is the count just measured, which matches the size of the array
            // being filled.
            int errorCode = Native.MH_ByteBuffer_getArray(this, buffer, remainingBytes);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return buffer;
        }


        public void PutArrayI8(sbyte[] array)
        {
            // A null array throws NullReferenceException at array.Length before any native call;
            // the same holds for every array writer and reader below.
            int errorCode = Native.MH_ByteBuffer_putArrayI8(this, array, array.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Applies the same bit-for-bit reinterpretation as CreateAsArrI8FromU8 and then the signed
        /// write. PutArrayU8 instead sends the unsigned array through its own export with no
        /// conversion.
        /// </summary>
        public void PutArrayU8AsI8(byte[] array)
        {
            sbyte[] convertedArray = ToSByteArr(array);
            PutArrayI8(convertedArray);
        }

        public void PutArrayU8(byte[] array)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayU8(this, array, array.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Reads into a temporary signed array of the caller's length, then copies it back
        /// bit-for-bit, so -56 read from the buffer lands in the caller's array as 200. On failure
        /// the exception is thrown before the copy, so the caller's array is left untouched.
        /// </summary>
        public void ReadArrayI8AsU8(byte[] array)
        {
            sbyte[] sbArray = new sbyte[array.Length];
            int errorCode = Native.MH_ByteBuffer_readArrayI8(this, sbArray, sbArray.Length);
            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
            Buffer.BlockCopy(sbArray, 0, array, 0, array.Length);
        }

        public void ReadArrayU8(byte[] array)
        {
            // Fills the caller's array in place, and its length sets how many bytes are requested,
            // so a zero-length array requests none.
            int errorCode = Native.MH_ByteBuffer_readArrayU8(this, array, array.Length);
            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        public void PutI8(sbyte value)
        {
            int errorCode = Native.MH_ByteBuffer_putI8(this, value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutU8(byte val)
        {
            int errorCode = Native.MH_ByteBuffer_putU8(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutI16(Int16 val)
        {
            int errorCode = Native.MH_ByteBuffer_putI16(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutU16(UInt16 val)
        {
            int errorCode = Native.MH_ByteBuffer_putU16(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutI32(Int32 value)
        {
            int errorCode = Native.MH_ByteBuffer_putI32(this, value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutU32(UInt32 val)
        {
            int errorCode = Native.MH_ByteBuffer_putU32(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutI64(Int64 val)
        {
            int errorCode = Native.MH_ByteBuffer_putI64(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutFloat(float val)
        {
            int errorCode = Native.MH_ByteBuffer_putFloat(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutDouble(double val)
        {
            int errorCode = Native.MH_ByteBuffer_putDouble(this, val);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutString(String val)
        {
            // The length sent is val.Length, the count of UTF-16 code units, which matches the
            // Unicode marshalling of the string. A null string throws NullReferenceException here
            // before native code is called.
            int errorCode = Native.MH_ByteBuffer_putString(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }

        public void PutPrice(Price val)
        {
            // Only the NativePrice form of the price is passed into native code.
            int errorCode = Native.MH_ByteBuffer_putPrice(this, val.NativePrice);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayI16(Int16[] val)
        {
            // Each typed array writer passes val.Length, the element count, not a byte count; four
            // Int32 values send 4.
            int errorCode = Native.MH_ByteBuffer_putArrayI16(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayU16(UInt16[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayU16(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayI32(Int32[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayI32(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayU32(UInt32[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayU32(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayI64(Int64[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayI64(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayFloat(float[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayFloat(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public void PutArrayDouble(double[] val)
        {
            int errorCode = Native.MH_ByteBuffer_putArrayDouble(this, val, val.Length);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }
        }


        public sbyte ReadI8()
        {
            // Each reader starts its result at zero and lets the native call fill it by reference,
            // and returns it only when the status is zero.
            sbyte value = 0;

            int errorCode = Native.MH_ByteBuffer_readI8(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }

        public byte ReadU8()
        {
            Byte value = 0;

            int errorCode = Native.MH_ByteBuffer_readU8(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public Int16 ReadI16()
        {
            Int16 value = 0;

            int errorCode = Native.MH_ByteBuffer_readI16(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public UInt16 ReadU16()
        {
            UInt16 value = 0;

            int errorCode = Native.MH_ByteBuffer_readU16(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public Int32 ReadI32()
        {
            Int32 value = 0;

            int errorCode = Native.MH_ByteBuffer_readI32(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public UInt32 ReadU32()
        {
            UInt32 value = 0;

            int errorCode = Native.MH_ByteBuffer_readU32(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public Int64 ReadI64()
        {
            Int64 value = 0;

            int errorCode = Native.MH_ByteBuffer_readI64(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public float ReadFloat()
        {
            float value = 0;

            int errorCode = Native.MH_ByteBuffer_readFloat(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }


        public double ReadDouble()
        {
            double value = 0;

            int errorCode = Native.MH_ByteBuffer_readDouble(this, ref value);

            if (errorCode != 0)
            {
                throw new InvalidOperationException();
            }

            return value;
        }

        public Price ReadPrice()
        {
            // This native call returns the NativePrice directly with no status, so a failed read
            // cannot be detected here and whatever comes back is wrapped.
            NativePrice result = Native.MH_ByteBuffer_readPrice(this);

            return new Price(result);
        }

        public String ReadString()
        {
            // Starts with room for 256 characters; a longer string depends on the retry below.
            StringBuilder stringBuilder = new StringBuilder(256);
            int stringBufferLength = stringBuilder.Capacity;

            // stringBufferLength goes in as the builder's capacity and is passed by reference, so
            // native code can change it.
            int errorCode = Native.MH_ByteBuffer_readString(this, stringBuilder, ref stringBufferLength);

            if (errorCode != 0)
            {
                // On a non-zero status, the length left in stringBufferLength is used to grow the
                // builder and the read is tried once more; a second failure throws. For example,
                // if a 300-character string makes the first call fail and 300 is written back,
                // capacity rises to at least 300 before the retry.
                stringBuilder.EnsureCapacity(stringBufferLength);
                errorCode = Native.MH_ByteBuffer_readString(this, stringBuilder, ref stringBufferLength);

                if (errorCode != 0)
                {
                    throw new InvalidOperationException("Unable to retrieve the string value");
                }
            }

            return stringBuilder.ToString();
        }

        private static sbyte[] ToSByteArr(byte[] data)
        {
            sbyte[] converted = new sbyte[data.Length];
            // Buffer.BlockCopy copies raw bytes, so values 0 to 127 keep their value and 128 to
            // 255 become negative; for example 255 becomes -1.
            Buffer.BlockCopy(data, 0, converted, 0, data.Length);
            return converted;
        }

        
        /// <summary>
        /// P/Invoke bindings to QuaneRiaAPI.dll. CharSet.Unicode makes the String and StringBuilder
        /// parameters marshal as UTF-16. Every export returns an int status, with zero meaning
        /// success, except readPrice, which returns the NativePrice itself.
        /// </summary>
        private struct Native
        {
            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_create")]
            public static extern int MH_ByteBuffer_create(Int32 chunkSize, Int32 byteOrder, out ByteBuffer nativeHandle, out IntPtr error);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_rewind")]
            public static extern int MH_ByteBuffer_rewind(ByteBuffer byteBuffer);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_reclaim")]
            public static extern int MH_ByteBuffer_reclaim(ByteBuffer byteBuffer);


            /// <summary>
            /// The result arrives through the ref parameter; the int returned is the status.
            /// </summary>
            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_remaining")]
            public static extern int MH_ByteBuffer_remaining(ByteBuffer byteBuffer, ref Int32 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_getArray")]
            public static extern int MH_ByteBuffer_getArray(ByteBuffer byteBuffer, byte[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putI8")]
            public static extern int MH_ByteBuffer_putI8(ByteBuffer byteBuffer, sbyte value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putU8")]
            public static extern int MH_ByteBuffer_putU8(ByteBuffer byteBuffer, byte value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putI16")]
            public static extern int MH_ByteBuffer_putI16(ByteBuffer byteBuffer, Int16 value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putU16")]
            public static extern int MH_ByteBuffer_putU16(ByteBuffer byteBuffer, UInt16 value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putI32")]
            public static extern int MH_ByteBuffer_putI32(ByteBuffer byteBuffer, Int32 value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putU32")]
            public static extern int MH_ByteBuffer_putU32(ByteBuffer byteBuffer, UInt32 value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putI64")]
            public static extern int MH_ByteBuffer_putI64(ByteBuffer byteBuffer, Int64 value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putFloat")]
            public static extern int MH_ByteBuffer_putFloat(ByteBuffer byteBuffer, float value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putDouble")]
            public static extern int MH_ByteBuffer_putDouble(ByteBuffer byteBuffer, double value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putString")]
            public static extern int MH_ByteBuffer_putString(ByteBuffer byteBuffer, String value, Int32 valueLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putPrice")]
            public static extern int MH_ByteBuffer_putPrice(ByteBuffer byteBuffer, NativePrice value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayI8")]
            public static extern int MH_ByteBuffer_putArrayI8(ByteBuffer byteBuffer, sbyte[] buffer, Int32 bufferLength);

            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayU8")]
            public static extern int MH_ByteBuffer_putArrayU8(ByteBuffer byteBuffer, byte[] buffer, Int32 bufferLength);

            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayI16")]
            public static extern int MH_ByteBuffer_putArrayI16(ByteBuffer byteBuffer, Int16[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayU16")]
            public static extern int MH_ByteBuffer_putArrayU16(ByteBuffer byteBuffer, UInt16[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayI32")]
            public static extern int MH_ByteBuffer_putArrayI32(ByteBuffer byteBuffer, Int32[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayU32")]
            public static extern int MH_ByteBuffer_putArrayU32(ByteBuffer byteBuffer, UInt32[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayI64")]
            public static extern int MH_ByteBuffer_putArrayI64(ByteBuffer byteBuffer, Int64[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayFloat")]
            public static extern int MH_ByteBuffer_putArrayFloat(ByteBuffer byteBuffer, float[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_putArrayDouble")]
            public static extern int MH_ByteBuffer_putArrayDouble(ByteBuffer byteBuffer, double[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readI8")]
            public static extern int MH_ByteBuffer_readI8(ByteBuffer byteBuffer, ref sbyte result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readU8")]
            public static extern int MH_ByteBuffer_readU8(ByteBuffer byteBuffer, ref byte result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readI16")]
            public static extern int MH_ByteBuffer_readI16(ByteBuffer byteBuffer, ref Int16 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readU16")]
            public static extern int MH_ByteBuffer_readU16(ByteBuffer byteBuffer, ref UInt16 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readI32")]
            public static extern int MH_ByteBuffer_readI32(ByteBuffer byteBuffer, ref Int32 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readU32")]
            public static extern int MH_ByteBuffer_readU32(ByteBuffer byteBuffer, ref UInt32 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readI64")]
            public static extern int MH_ByteBuffer_readI64(ByteBuffer byteBuffer, ref Int64 result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readFloat")]
            public static extern int MH_ByteBuffer_readFloat(ByteBuffer byteBuffer, ref float result);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readDouble")]
            public static extern int MH_ByteBuffer_readDouble(ByteBuffer byteBuffer, ref double result);


            /// <summary>
            /// bufferLength is passed by reference, so a length set by native code is visible to
            /// ReadString for its single retry.
            /// </summary>
            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readString")]
            public static extern int MH_ByteBuffer_readString(ByteBuffer byteBuffer, StringBuilder buffer, ref int bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readPrice")]
            public static extern NativePrice MH_ByteBuffer_readPrice(ByteBuffer byteBuffer);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayI8")]
            public static extern int MH_ByteBuffer_readArrayI8(ByteBuffer byteBuffer, sbyte[] buffer, Int32 bufferLength);

            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayU8")]
            public static extern int MH_ByteBuffer_readArrayU8(ByteBuffer byteBuffer, byte[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayI16")]
            public static extern int MH_ByteBuffer_readArrayI16(ByteBuffer byteBuffer, Int16[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayU16")]
            public static extern int MH_ByteBuffer_readArrayU16(ByteBuffer byteBuffer, UInt16[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayI32")]
            public static extern int MH_ByteBuffer_readArrayI32(ByteBuffer byteBuffer, Int32[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayU32")]
            public static extern int MH_ByteBuffer_readArrayU32(ByteBuffer byteBuffer, UInt32[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayI64")]
            public static extern int MH_ByteBuffer_readArrayI64(ByteBuffer byteBuffer, Int64[] buffer, Int32 bufferLength);

            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayU64")]
            public static extern int MH_ByteBuffer_readArrayU64(ByteBuffer byteBuffer, UInt64[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayFloat")]
            public static extern int MH_ByteBuffer_readArrayFloat(ByteBuffer byteBuffer, float[] buffer, Int32 bufferLength);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ByteBuffer_readArrayDouble")]
            public static extern int MH_ByteBuffer_readArrayDouble(ByteBuffer byteBuffer, double[] buffer, Int32 bufferLength);


        }
    }
}
