/*
 * Bridges a managed ISecurityListener to native code. A struct of delegates is copied into
 * unmanaged memory, and GetNativeListener hands out the pointer to it. Each native callback wraps
 * its raw pointers in Security, Message or Status objects and forwards them to the managed
 * listener, if one was given. The delegates stay referenced from nativeListener_, and the
 * finalizer frees the unmanaged block, so the pointer is usable only while this object is still
 * reachable.
 */
using System;
using System.Runtime.InteropServices;
using QuaneRia.OTS;

namespace QuaneRia.MD2
{
    class SecurityListenerImpl
    {
        /// <summary>
        /// The field order sets the order of the function pointers written to unmanaged memory, so
        /// it must match the layout the native side reads.
        /// </summary>
        struct NativeStruct
        {
            public RefDelegate addref_delegate;
            public RefDelegate release_delegate;
            public UpdateDelegate onUpdate;
            public NewStateDelegate onNewState;
            public SecurityDroppedDelegate onSecurityDropped;
        }
        private delegate void NewStateDelegate(IntPtr listener, IntPtr security, IntPtr oldStatus, IntPtr newStatus);
        private delegate int RefDelegate(IntPtr obj);

        private delegate void SecurityDroppedDelegate(IntPtr listener, IntPtr security, DropType type, [MarshalAs(UnmanagedType.LPWStr)] string reason);

        private delegate void UpdateDelegate(IntPtr listener, IntPtr security, IntPtr message, int isImage);

        private readonly ISecurityListener listener_;
        private readonly Object tag_;

        /// <summary>
        /// The tag is applied to the Security wrapper on the first callback of any kind. Later
        /// callbacks skip that step.
        /// </summary>
        private bool inited_ = false;

        private IntPtr nativeListenerPtr_ = System.IntPtr.Zero;
        private readonly NativeStruct nativeListener_=new NativeStruct();

        public SecurityListenerImpl(ISecurityListener listener, Object tag)
        {
            listener_ = listener;
            tag_ = tag;

            nativeListener_.onNewState += OnNewState;
            nativeListener_.onSecurityDropped += OnSecurityDropped;
            nativeListener_.onUpdate += OnUpdate;

            nativeListener_.addref_delegate += NullImpl;
            nativeListener_.release_delegate += NullImpl;

            // The block is freshly allocated, so StructureToPtr is told there is no previous
            // content to release.
            nativeListenerPtr_ = Marshal.AllocHGlobal(Marshal.SizeOf(nativeListener_));
            Marshal.StructureToPtr(nativeListener_, nativeListenerPtr_, false);
        }

        /// <summary>
        /// Serves as both addref and release: it returns 1 and keeps no count.
        /// </summary>
        private int NullImpl(IntPtr obj)
        {
            return 1;
        }

        private void OnUpdate(IntPtr listener, IntPtr security, IntPtr message, int isImage)
        {
            Security sec = new Security(security);
            if (!inited_)
            {
                sec.UserTag = tag_;
                inited_ = true;
            }
            if (listener_ != null)
            {
                // Any nonzero isImage is reported as true.
                listener_.Update(sec, new Message(message), isImage != 0 ? true : false);
            }
        }

        private void OnSecurityDropped(IntPtr listener, IntPtr security, DropType type, string reason)
        {
            Security sec = new Security(security);
            if (!inited_)
            {
                sec.UserTag = tag_;
                inited_ = true;
            }
            if (listener_ != null)
            {
                listener_.SecurityDropped(sec, type, reason);
            }
        }

        private void OnNewState(IntPtr listener, IntPtr security, IntPtr oldStatus, IntPtr newStatus)
        {
            Security sec = new Security(security);
            if (!inited_)
            {
                sec.UserTag = tag_;
                inited_ = true;
            }
            if (listener_ != null)
            {
                listener_.NewStatus(sec, new Status(oldStatus), new Status(newStatus));
            }
        }

        /// <summary>
        /// Frees the unmanaged delegate table. After this runs, the pointer from GetNativeListener
        /// no longer refers to valid memory.
        /// </summary>
        ~SecurityListenerImpl()
        {
            if (nativeListenerPtr_ != System.IntPtr.Zero)
            {
                Marshal.FreeHGlobal(nativeListenerPtr_);
                nativeListenerPtr_ = System.IntPtr.Zero;
            }
        }

        public IntPtr GetNativeListener()
        {
            return nativeListenerPtr_;
        }

        public ISecurityListener GetUnderlying()
        {
            return listener_;
        }
    }
}
