using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native library loaded by path through the platform loader (dlopen on this machine), and
    /// the exports found in it. The library stays loaded until Dispose.
    /// </summary>
    internal sealed class UnmanagedLibrary : IDisposable
    {
        const int RTLD_NOW = 2;

        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string fileName, int flags);
        [DllImport("libdl.so.2")]
        static extern IntPtr dlsym(IntPtr library, string symbol);
        [DllImport("libdl.so.2")]
        static extern int dlclose(IntPtr library);
        [DllImport("libdl.so.2")]
        static extern IntPtr dlerror();

        private IntPtr library_;

        /// <summary>
        /// Throws when the library can't be loaded. Windows separators in the path are read as
        /// this machine's.
        /// </summary>
        public UnmanagedLibrary(string fileName)
        {
            library_ = dlopen(fileName.Replace('\\', System.IO.Path.DirectorySeparatorChar), RTLD_NOW);
            if (library_ == IntPtr.Zero)
                throw new DllNotFoundException("Cannot load " + fileName + ": " + Marshal.PtrToStringAnsi(dlerror()));
        }

        /// <summary>
        /// The export as a delegate, or null when the library has no such export.
        /// </summary>
        public TDelegate GetUnmanagedFunction<TDelegate>(string functionName) where TDelegate : class
        {
            IntPtr function = dlsym(library_, functionName);
            if (function == IntPtr.Zero)
                return null;
            return Marshal.GetDelegateForFunctionPointer(function, typeof(TDelegate)) as TDelegate;
        }

        public void Dispose()
        {
            if (library_ != IntPtr.Zero)
            {
                dlclose(library_);
                library_ = IntPtr.Zero;
            }
        }
    }
}
