using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    /// <summary>
    /// A native service or security status: a state with a text.
    /// </summary>
    internal class Status : MHObject
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Status_create(State state, string text, out Status result, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern State MH_Status_getState(Status nativeHandle);

        public const State State_LIVE = State.Live;

        internal Status()
        {
        }

        internal Status(IntPtr handle) : base(handle, true)
        {
            AddRef();
        }

        public static Status Create(State state, string text)
        {
            Status result;
            IntPtr error;
            if (0 != MH_Status_create(state, text, out result, out error))
                throw new InvalidOperationException("Cannot create a status");
            return result;
        }

        public State State
        {
            get { return MH_Status_getState(this); }
        }
    }
}
