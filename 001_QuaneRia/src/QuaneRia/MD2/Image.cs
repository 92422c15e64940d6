using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QuaneRia.OTS;


namespace QuaneRia.MD2
{
    /**
     * A container of RecordValues. Each snapshot and update Message 
     * contains the entity of this type.
     */
    class Image : MHObject, IRecordValueContainer, IEnumerable<RecordValue>
    {
        [DllImport("QuaneRiaAPI", CharSet=CharSet.Unicode)]
        static private extern int MH_Records_iterate(Image nativeHandle, IntPtr visitor, IntPtr cookie);

        [DllImport("QuaneRiaAPI", CharSet=CharSet.Unicode)]
        static private extern RecordValue MH_Records_getValue(Image nativeHandle, Record record);


        /** Obtains the value with a given Record
         @param record the record to be obtained
         @return a RecordValue with specified record or null*/
        public RecordValue this[Record record]
        {
            // A null record returns null without a native call. A native result marked invalid is
            // also turned into null.
            get
            {
                if (record == null)
                {
                    return null;
                }
                RecordValue res = MH_Records_getValue(this, record);
                if (res != null && res.IsInvalid)
                {
                    return null;
                }
                return res;
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        delegate int RecordValueVisitorDelegate(IntPtr rv, IntPtr cookie);

        /// <summary>
        /// Native callback for each record value. The cookie is a GCHandle to the List that
        /// collects results. Returning 1 lets the iteration go on.
        /// </summary>
        static private int RecordValueVisitor(IntPtr rv, IntPtr cookie)
        {
            GCHandle gc = GCHandle.FromIntPtr(cookie);
            List<RecordValue> l = gc.Target as List<RecordValue>;
            if (l != null)
            {
                l.Add(new RecordValue(rv));
            }
            return 1;
        }

        /// <summary>
        /// Builds a snapshot list through the native iterator. Enumerating it afterwards does not
        /// touch native state.
        /// </summary>
        IEnumerator<RecordValue> IEnumerable<RecordValue>.GetEnumerator()
        {
            List<RecordValue> l = new List<RecordValue>();
            RecordValueVisitorDelegate x = new RecordValueVisitorDelegate(RecordValueVisitor);
            try
            {
                IntPtr cb = Marshal.GetFunctionPointerForDelegate(x);
                // The GCHandle gives native code an opaque pointer to the list. It is freed as
                // soon as iteration returns.
                GCHandle lh = GCHandle.Alloc(l);
                try
                {
                    MH_Records_iterate(this, cb, GCHandle.ToIntPtr(lh));
                }
                finally
                {
                    lh.Free();
                }
            }
            finally
            {
                // Keeps the delegate reachable until the native call has finished. If it were
                // collected early, the function pointer would dangle.
                GC.KeepAlive(x);
            }
            return l.GetEnumerator();
        }

        /**
         * Returns an enumerator over the RecordValues in this container. 
         * Since the enumerator expects a set of values that do not change, it is useless for real-time data processing 
         * because the data will precede faster than a container can be enumerated.
         * @return an enumerator for this container
         */
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<RecordValue>)this).GetEnumerator();
        }
    }
}
