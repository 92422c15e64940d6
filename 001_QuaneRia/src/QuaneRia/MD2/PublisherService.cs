/*
 * Wraps a native publisher service handle: it reads the service's type, name and database, sets
 * its status, registers permissioning records and values, and drops it. Each member passes this
 * object as the handle to a QuaneRiaAPI.dll export. Per-instance user tags live in the shared
 * UserTagImpl table rather than on the object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using QuaneRia.OTS;

namespace QuaneRia.MD2 {
internal class PublisherService : MHObject {

    /// <summary>
    /// Gets the service type
    /// </summary>
    public ServiceType Type {
        get {
            // The native type comes back as an int and is cast without a range check, so an
            // unknown code yields an undefined ServiceType value.
            return (ServiceType) MH_PublisherService_getType(this);
        }
    }

    /// <summary>
    /// Gets the service name
    /// </summary>
    public string Name {
        get {
            StringBuilder name = new StringBuilder(256);
            int nameBufferLength = name.Capacity;
            // The first call uses a 256-character buffer. A zero return grows the buffer to the
            // length the native call left in nameBufferLength and retries once, and a second zero
            // return throws.
            if (MH_PublisherService_getName(this, name, ref nameBufferLength) == IntPtr.Zero) {
                name.EnsureCapacity(nameBufferLength);
                if (MH_PublisherService_getName(this, name, ref nameBufferLength) == IntPtr.Zero) {
                    throw new InvalidOperationException("Unable to retrieve the service name");
                }
            }
            return name.ToString();
        }
    }

    /// <summary>
    /// Gets a reference to the database
    /// </summary>
    public Database Database {
        get {
            return MH_PublisherService_getDatabase(this);
        }
    }
    /// <summary>
    /// Sets the service status
    /// </summary>
    public Status Status {
        // Set-only; a null status throws before reaching native code, and the int the native
        // setter returns is discarded.
        set {
            if (value == null) {
                throw new ArgumentNullException();
            }
            MH_PublisherService_setStatus(this, value);
        }
    }

    public void AddPermissioningRecord(Record record) {
        if (record == null) {
            throw new ArgumentNullException("record");
        }
        MH_PublisherService_addPermissioningRecord(this, record);
    }

    /// <summary>
    /// Both arguments are checked for null before the native call; the value is marshalled as a
    /// Unicode string.
    /// </summary>
    public void AddPermissioningValue(Record record, String value) {
        if (record == null) {
            throw new ArgumentNullException("record");
        }
        if (value == null) {
            throw new ArgumentNullException("value");
        }
        MH_PublisherService_addPermissioningValue(this, record, value);
    }

    public void Drop(DropType type, string reason) {
        // The user tag entry is removed before the native drop, so the table no longer holds this
        // object or its tag afterwards.
        UserTag = null;
        MH_PublisherService_drop(this, type, reason);
    }
    
    /// <summary>
    /// Stored in the static UserTagImpl table keyed by this object; assigning null removes the
    /// entry and any other value replaces it.
    /// </summary>
    public Object UserTag {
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
    
    public PublisherService() {    
    }

    /// <summary>
    /// Wraps an existing native handle and calls AddRef on it.
    /// </summary>
    public PublisherService(System.IntPtr handle) : base(handle, true) {
        AddRef();
    }   

    #region Native Implementation
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern int MH_PublisherService_getType(
        PublisherService nativeHandle);
    
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern IntPtr MH_PublisherService_getName(
        PublisherService nativeHandle,   
        StringBuilder    buffer, 
        ref int          bufferLength);
    
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern Database MH_PublisherService_getDatabase(
        PublisherService nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern int MH_PublisherService_setStatus(
        PublisherService nativeHandle,
        Status           status);   

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherService_addPermissioningRecord(
        PublisherService nativeHandle,
        Record           record);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherService_addPermissioningValue(
        PublisherService nativeHandle,
        Record           record,
        string           value);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern int MH_PublisherService_getKeepLocalCache(
        PublisherService nativeHandle);    
    
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherService_drop(
        PublisherService nativeHandle,
        DropType         type,
        string           reason);

    #endregion
}
}
