/*
 * Wraps a native array-change record from QuaneRiaAPI.dll. Seven static factories each pass an
 * index or size, and sometimes a Value, to one native constructor. Each returns the object the
 * native side fills in, or null on any non-zero status. The three read-only properties ask the
 * native side for the update type, operand and value on first access and keep the answer in a
 * private field. A flag set records which fields are already filled, so later reads skip the
 * native call, and since there are no setters a cached answer never changes for the object's
 * lifetime.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{

    internal class ArrayDelta : MHObject
    {
        /// <summary>
        /// Bit flags, one per cached property, combined with |; a cache value of 5 means UpdateType
        /// and Value are cached but Operand is not.
        /// </summary>
        [Flags]
        private enum Cache : byte
        {
            None = 0,
            UpdateType = 1,
            Operand = 2,
            Value = 4
        }

        /// <summary>
        /// Starts empty, so the first read of each property goes to native code; the getters only
        /// add bits and nothing clears them.
        /// </summary>
        private Cache cache = Cache.None;

        private ArrayUpdateType updateType;

        private Int32 operand;

        private Value value;

        internal ArrayDelta() { }

        public static ArrayDelta CreateImage(Int32 size, Value value)
        {
            ArrayDelta delta;

            // The signed size is cast to uint unchecked, so a negative value reaches native code
            // as a large number; for example -1 becomes 4294967295.
            int errorCode = Native.MH_ArrDelta_createImage(out delta, (uint)size, value);

            // Only zero counts as success; the status itself is dropped, and the caller sees just
            // null.
            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes a position rather than a size; the same unchecked uint cast and zero-means-success
        /// rule as CreateImage apply here and in the factories below.
        /// </summary>
        public static ArrayDelta CreateInsert(Int32 index, Value value)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createInsert(out delta, (uint)index, value);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        public static ArrayDelta CreateReplace(Int32 index, Value value)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createReplace(out delta, (uint)index, value);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        public static ArrayDelta CreateReplaceSweepUp(Int32 index, Value value)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createReplaceSweepUp(out delta, (uint)index, value);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Clear, Delete and DeleteSweepUp take only an index and pass no Value to native code.
        /// </summary>
        public static ArrayDelta CreateClear(Int32 index)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createClear(out delta, (uint)index);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        public static ArrayDelta CreateDelete(Int32 index)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createDelete(out delta, (uint)index);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        public static ArrayDelta CreateDeleteSweepUp(Int32 index)
        {
            ArrayDelta delta;

            int errorCode = Native.MH_ArrDelta_createDeleteSweepUp(out delta, (uint)index);

            if (errorCode == 0)
            {
                return delta;
            }
            else
            {
                return null;
            }
        }

        public ArrayUpdateType UpdateType
        {
            get
            {
                // Masking with the flag isolates this property's bit; a result of None means the
                // value has not been fetched yet.
                if ((cache & Cache.UpdateType) == Cache.None)
                {
                    updateType = (ArrayUpdateType)Native.MH_ArrDelta_getUpdateType(this);
                    cache |= Cache.UpdateType;
                }

                return updateType;
            }
        }

        public Int32 Operand
        {
            get
            {
                if ((cache & Cache.Operand) == Cache.None)
                {
                    // The native operand is unsigned, and the cast to Int32 wraps values above
                    // Int32.MaxValue, so 4294967295 reads back as -1.
                    operand = (Int32)Native.MH_ArrDelta_getOperand(this);
                    cache |= Cache.Operand;
                }

                return operand;
            }
        }

        public Value Value
        {
            get
            {
                if ((cache & Cache.Value) == Cache.None)
                {
                    value = Native.MH_ArrDelta_getValue(this);
                    // The flag is set before the handle check, so a value found empty is cached as
                    // null and the native call is not repeated on later reads.
                    cache |= Cache.Value;

                    // A wrapper whose NativeHandle is zero holds no native object, so it is
                    // reported as null rather than as an empty Value.
                    if (value != null && value.NativeHandle == IntPtr.Zero)
                    {
                        value = null;
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Bindings to exports of QuaneRiaAPI.dll. Each create call fills its out parameter with
        /// the new object and returns an int status, where zero is success. Each getter takes the
        /// object being queried and returns the raw field.
        /// </summary>
        private struct Native
        {
            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createImage")]
            public static extern int MH_ArrDelta_createImage(out ArrayDelta delta, uint size, Value value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createInsert")]
            public static extern int MH_ArrDelta_createInsert(out ArrayDelta delta, uint index, Value value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createReplace")]
            public static extern int MH_ArrDelta_createReplace(out ArrayDelta delta, uint index, Value value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createReplaceSweepUp")]
            public static extern int MH_ArrDelta_createReplaceSweepUp(out ArrayDelta delta, uint index, Value value);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createClear")]
            public static extern int MH_ArrDelta_createClear(out ArrayDelta delta, uint index);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createDelete")]
            public static extern int MH_ArrDelta_createDelete(out ArrayDelta delta, uint index);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_createDeleteSweepUp")]
            public static extern int MH_ArrDelta_createDeleteSweepUp(out ArrayDelta delta, uint index);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_getUpdateType")]
            public static extern int MH_ArrDelta_getUpdateType(ArrayDelta nativeHandle);

            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_getOperand")]
            public static extern UInt32 MH_ArrDelta_getOperand(ArrayDelta nativeHandle);


            [DllImportAttribute("QuaneRiaAPI.dll", CharSet = CharSet.Unicode, EntryPoint = "MH_ArrDelta_getValue")]
            public static extern Value MH_ArrDelta_getValue(ArrayDelta nativeHandle);
        }
    }
}
