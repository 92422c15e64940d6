/*
 * Lists, looks up and opens services on a native services handle. Enumeration hands the native
 * iterator a visitor callback and a GCHandle to a new list. The visitor adds a Service wrapper for
 * each native pointer, and the list's enumerator is returned as a snapshot. Name lookups and opens
 * go straight to QuaneRia exports.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace QuaneRia.MD2 {
internal class Services : QuaneRia.OTS.MHObject, IEnumerable<Service> {
    #region IEnumerable Members
    IEnumerator<Service> IEnumerable<Service>.GetEnumerator() {
        List<Service> services = new List<Service>();
        // The delegate is held in a local and kept alive until after the native call, so the
        // function pointer given to native code stays valid for the whole iteration.
        ServiceVisitorDelegate sv = ServiceVisitor;        
        try {
            IntPtr visitor = Marshal.GetFunctionPointerForDelegate(sv);
            
            GCHandle cookie = GCHandle.Alloc(services);
            try {
                MH_Services_iterate(this, visitor, GCHandle.ToIntPtr(cookie));
            }
            finally {
                cookie.Free();
            }
        }
        finally {
            GC.KeepAlive(sv);
        }
        return services.GetEnumerator();
    }   

    public IEnumerator GetEnumerator() {
        return ((IEnumerable<Service>)this).GetEnumerator();
    }    
    #endregion IEnumerable Members  
    #region Native Implementation
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet=CharSet.Ansi)]
    private delegate int ServiceVisitorDelegate(IntPtr service, IntPtr cookie);
    private static int ServiceVisitor(IntPtr service, IntPtr cookie) {
        GCHandle gch = GCHandle.FromIntPtr(cookie);
        // A cookie whose target is not a List<Service> makes the visitor skip the entry but still
        // return 1.
        List<Service> services = gch.Target as List<Service>;
        
        if (null != services) {
            services.Add(new Service(service));
        }       
        return 1;
    }    

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern Service MH_Services_openService(
        Services	nativeHandle,
        string		name,
        int			statusPropagation,
        int			resubscriptionInterval);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern Service MH_Services_getService(
        Services	nativeHandle,
        string		name);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern int MH_Services_iterate(
        Services nativeHandle,
        IntPtr visitor,
        IntPtr cookie);   
    #endregion     
    #region Properties
    /// <summary>
    /// A null name returns null without a native call. A returned wrapper whose IsInvalid is true
    /// is also mapped to null, so callers see null in both cases.
    /// </summary>
    public Service this[string name] { 
        get { 
            if (null == name) {
                return null;
            }
            Service service = MH_Services_getService(this, name);
            if (null != service && service.IsInvalid) {
                return null;
            }
            return service;
        }
    }
    
    public Service OpenService(string name, ServiceStatusPropagation statusPropagation, int resubscriptionInterval) {
        if (null == name) {
            return null;
        }
        // The propagation enum is passed as its int value; resubscriptionInterval is not checked.
        return MH_Services_openService(this, name, (int) statusPropagation, resubscriptionInterval);
    }
    
    public object UserTag {
        get {
            return UserTagImpl.Get(this);
        }
        set {
            if (value == null) {
                UserTagImpl.Remove(this);
            }
            else {
                UserTagImpl.Add(this, value);
            }
        }
    }
    #endregion
}
}
