using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
    /// <summary>
    /// Base of every native handle class. Handles returned by the native library carry their own
    /// reference, which ReleaseHandle gives back once; wrappers made from a borrowed pointer call
    /// AddRef. Two wrappers of the same native object are equal.
    /// </summary>
    internal abstract class MHObject : SafeHandle
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern void MH_Object_addRef(IntPtr nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern void MH_Object_release(IntPtr nativeHandle);

        /// <summary>
        /// Native getters that fill a string buffer, as MH_Security_getName does.
        /// </summary>
        internal delegate IntPtr StringGetter(StringBuilder buffer, ref int bufferLength);

        protected MHObject() : base(IntPtr.Zero, true)
        {
        }

        protected MHObject(IntPtr nativeHandle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(nativeHandle);
        }

        protected void AddRef()
        {
            if (!IsInvalid)
                MH_Object_addRef(handle);
        }

        public IntPtr NativeHandle
        {
            get { return handle; }
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            MH_Object_release(handle);
            return true;
        }

        /// <summary>
        /// Reads a string through a native getter: a too small buffer reports the length needed,
        /// and the getter is asked once more with that capacity.
        /// </summary>
        internal static string ReadString(StringGetter getter)
        {
            StringBuilder buffer = new StringBuilder(256);
            int length = buffer.Capacity;
            if (IntPtr.Zero == getter(buffer, ref length))
            {
                buffer.EnsureCapacity(length);
                if (IntPtr.Zero == getter(buffer, ref length))
                    throw new InvalidOperationException("Unable to retrieve the string");
            }
            return buffer.ToString();
        }

        public override bool Equals(object obj)
        {
            MHObject other = obj as MHObject;
            return other != null && other.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle.GetHashCode();
        }
    }
}
