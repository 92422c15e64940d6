using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using QuaneRia.OTS;

namespace QuaneRia.MD2 {

/// <summary>
/// Publisher-side security wrapper; it owns one native reference, taken in the constructor and
/// released by the base class.
/// </summary>
internal class PublisherSecurity : MHObject {

    #region Constructors

	internal PublisherSecurity(IntPtr handle) : base(handle, true) {
		// Balances the release the base class performs, because the handle passed in is still held
		// by its native owner.
		AddRef();
	}

	#endregion 

	#region Properties

	/// <summary>
	/// Gets the security name
	/// </summary>
	public string Name {
		get {
			StringBuilder name = new StringBuilder(256);
			int nameBufferLength = name.Capacity;
			// First attempt uses 256 chars; on a zero return the native side reports the required
			// length, and one larger retry is made before giving up.
			if (MH_PublisherSecurity_getName(this, name, ref nameBufferLength) == IntPtr.Zero) {
				name.EnsureCapacity(nameBufferLength);
				if (MH_PublisherSecurity_getName(this, name, ref nameBufferLength) == IntPtr.Zero) {
					throw new InvalidOperationException("Unable to retrieve the security name");
				}
			}
			return name.ToString();
		}
	}
	
    /// <summary>
    /// Gets/sets the publisher status
    /// </summary>
    public Status Status {
        get {
            // Returns a new wrapper over the native status on each read.
            return MH_PublisherSecurity_getStatus(this);
        }
        set {
            MH_PublisherSecurity_setStatus(this, value);
        }
    }

    /// <summary>
    /// Gets the service associated with the security
    /// </summary>
    public PublisherService Service {
        get {
            return MH_PublisherSecurity_getService(this);
        }
    }

    /// <summary>
    /// Gets the local dirty image
    /// </summary>
    public Image Image {
        get {
            return MH_PublisherSecurity_getRecords(this);
        }
    }
	
	#endregion		
		
    #region Publisher Interface

	/// <summary>
	/// Apply updates to the security
	/// </summary>
	/// <param name="message">The message representing the update to apply</param>
	/// <param name="isImage">true if the message is an image, false if it is an update</param>
    public void Update(Message message, bool isImage) {
        // The native API takes an int flag, so the bool is mapped to 1 for a full image and 0 for
        // an incremental update.
        MH_PublisherSecurity_update(this, message, isImage ? 1 : 0);
    }
	
    /// <summary>
    /// Disconnect all subscribers and release the security
    /// </summary>
    /// <param name="type">The type of drop to do</param>
    /// <param name="reason">The reason for the drop</param>
    public void Drop(DropType type, string reason) {
        // The tag entry is removed first so the static table stops holding this wrapper once the
        // native security has been dropped.
        UserTag = null;
        MH_PublisherSecurity_drop(this, type, reason);
    }
    #endregion

    /// <summary>
    /// Backed by the shared static tag table; a null value removes the entry so dropped wrappers
    /// are not kept alive by it.
    /// </summary>
    public object UserTag {
        get {
            return UserTagImpl.Get(this);
        }
        set {
            if (null == value) {
                UserTagImpl.Remove(this);
            }
            else {
                UserTagImpl.Add(this, value);
            }
        }
    }
    
    #region Marshalling
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern IntPtr MH_PublisherSecurity_getName(
        PublisherSecurity nativeHandle, 
        StringBuilder buffer, 
        ref int bufferLength);
    
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern Status MH_PublisherSecurity_getStatus(
        PublisherSecurity nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern PublisherService MH_PublisherSecurity_getService(
        PublisherSecurity nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern Image MH_PublisherSecurity_getRecords(
        PublisherSecurity nativeHandle);   
    
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherSecurity_update(
        PublisherSecurity   nativeHandle,
        Message             message,
        int                 isImage);
        
    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherSecurity_setStatus(
        PublisherSecurity nativeHandle,
        Status           status);

    [DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
    private static extern void MH_PublisherSecurity_drop(
        PublisherSecurity nativeHandle,
        DropType type,
        string reason);
	#endregion
}
}
