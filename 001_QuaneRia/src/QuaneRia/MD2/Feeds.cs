/*
 * Gives a native feed collection a managed enumeration by having the native side walk its feeds
 * and call back into managed code for each one. Each enumeration passes a GCHandle to a fresh list
 * as the cookie. The static visitor recovers that list and wraps each native pointer in a Feed.
 * The filled list's enumerator is returned, so the result is a snapshot of one walk.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace QuaneRia.MD2 {
internal class Feeds : QuaneRia.OTS.MHObject, IEnumerable<Feed> {
    #region IEnumerable Members
    IEnumerator<Feed> IEnumerable<Feed>.GetEnumerator() {
        List<Feed> feeds = new List<Feed>();
        FeedVisitorDelegate fv = FeedVisitor;        
        try {
            IntPtr visitor = Marshal.GetFunctionPointerForDelegate(fv);
            
            // Freed in finally so the handle is released even if the native iteration throws.
            GCHandle cookie = GCHandle.Alloc(feeds);
            try {
                MH_Feeds_iterate(this, visitor, GCHandle.ToIntPtr(cookie));
            }
            finally {
                cookie.Free();
            }
        }
        finally {
            GC.KeepAlive(fv);
        }
        return feeds.GetEnumerator();
    }   
    
    public IEnumerator GetEnumerator() {
        return ((IEnumerable<Feed>)this).GetEnumerator();
    }    
    #endregion IEnumerable Members  
    #region Native Implementation
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet=CharSet.Ansi)]
    private delegate int FeedVisitorDelegate(IntPtr feed, IntPtr cookie);
    private static int FeedVisitor(IntPtr feed, IntPtr cookie) {
        GCHandle gch = GCHandle.FromIntPtr(cookie);
        List<Feed> feeds = gch.Target as List<Feed>;
        
        if (null != feeds) {
            feeds.Add(new Feed(feed));
        }       
        return 1;
    }    
                                
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern int MH_Feeds_iterate(
        Feeds   nativeHandle,
        IntPtr  visitor,
        IntPtr  cookie);   
    #endregion        
}
}
