using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using QuaneRia.OTS;

namespace QuaneRia.MD2
{
	/// <summary>
	/// Subscriber-side security wrapper; listeners are tracked through MD2 so their native
	/// callbacks stay reachable while subscribed.
	/// </summary>
	internal class Security : MHObject
	{

		#region Constructors

		internal Security()
		{
		}

		internal Security(IntPtr handle) : base(handle, true)
		{
			// The base class takes ownership of the handle, and AddRef gives this wrapper its own
			// native reference to release later.
			AddRef();
		}
	
		#endregion		

		#region Properties

		public override string ToString() {
			// Each call goes through the native name lookup, so it can throw if the name cannot be
			// read.
			return Name;
		}

		/// <summary>
		/// Gets the name of the security
		/// </summary>
		public string Name {
			get {
				StringBuilder name = new StringBuilder(256);
				int nameBufferLength = name.Capacity;
				// The retry grows the buffer to the length the first call reported, so names
				// longer than 256 chars are still returned whole.
				if (IntPtr.Zero == MH_Security_getName(this, name, ref nameBufferLength)) {
					name.EnsureCapacity(nameBufferLength);
					if (IntPtr.Zero == MH_Security_getName(this, name, ref nameBufferLength)) {
						throw new InvalidOperationException("Unable to retrieve the security name");
					}
				}
				return name.ToString();
			}
		}
		
		/// <summary>
		/// Gets the status associated with this security
		/// </summary>
		public Status Status {
			get {
				return MH_Security_getStatus(this);
			}
		}

		/// <summary>
		/// Gets the service associated with this security
		/// </summary>
		public Service Service {
			get {
				return MH_Security_getService(this);
			}
		}

		/// <summary>
		/// Gets the local records for the security
		/// </summary>
		public Image Image {
			get {
				return MH_Security_getRecords(this);
			}
		}
		
        /// <summary>
        /// Gets the object referred to by UserTag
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

		#endregion

		#region Subscriber Interface

        /// <summary>
        /// Close the subscription to the security
        /// </summary>
		public void Close () {
			// Closes the native subscription first, then removes the MD2 registration and the tag
			// so neither keeps this wrapper alive after close.
			MH_Security_close(this);
			MD2.RemoveInstance(this);
            UserTag = null;
		}

        public void Open() {
			MH_Security_open(this);
        }

		/// <summary>
		/// Configure a subscription using a <see cref="ISecurityListener"/>.
		/// </summary>
		/// <param name="listener"> The listener to configure</param>
		/// <param name="requestOpen">
		/// If false the listener will be added but the security will remain closed until the
		/// Open() method is called.  Otherwise, the subscription will automatically be opened.
		/// </param>
		public void AddListener(ISecurityListener listener, bool requestOpen)
		{
			// The adapter is registered in MD2 under the caller's listener, which keeps its native
			// callback alive and lets RemoveListener find the same native pointer later.
			SecurityListenerImpl sli = new SecurityListenerImpl(listener, null);
			MD2.AddInstance(listener, sli);
			// requestOpen is passed as 1 or 0; with 0 the security stays closed until Open is
			// called.
			MH_Security_addListener(this, sli.GetNativeListener(), requestOpen ? 1 : 0);
		}

		/// <summary>
		/// Removes a <see cref="ISecurityListener"/> that was configured by <see cref="AddListener"/>
		/// </summary>
		/// <param name="listener"> The listener to remove</param>
		/// <param name="closeIfLast">If true the security will be closed if it is the last</param>
		public void RemoveListener(ISecurityListener listener, bool closeIfLast)
		{
			// Needs the same adapter created by AddListener; a listener that was never added gives
			// a null lookup, and the call then fails with NullReferenceException.
			SecurityListenerImpl sli = (SecurityListenerImpl) MD2.GetInstance(listener);
			MD2.RemoveInstance(listener);
			// The MD2 entry is removed before the native removal, so the adapter is kept alive
			// through the local variable until the call returns.
			MH_Security_removeListener(this, sli.GetNativeListener(), closeIfLast ? 1 : 0);
			GC.KeepAlive(sli);
		}
		#endregion 

		#region Marshalling
		
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern IntPtr MH_Security_getName(
			Security		nativeHandle,
			StringBuilder	buffer,
			ref int			bufferLength);
			
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern Status MH_Security_getStatus(
			Security nativeHandle);
		
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern Service MH_Security_getService(
			Security nativeHandle);

		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern Image MH_Security_getRecords(
			Security nativeHandle);

		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_Security_close(
			Security nativeHandle);

		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_Security_open(
			Security nativeHandle);
		
		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_Security_addListener (
			Security  nativeHandle,
			IntPtr    listener,
			int       requestOpen);

		[DllImport("QuaneRiaAPI.dll", CharSet=CharSet.Unicode)]
		private static extern void MH_Security_removeListener (
			Security  nativeHandle,
			IntPtr    listener,
			int       closeIfLast);

		#endregion
	}
}
