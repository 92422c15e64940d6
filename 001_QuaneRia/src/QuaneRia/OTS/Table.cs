using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
	//
	// Declaration of Table implementation class
	//
	internal class Table : MHObject
	{
#region private fields
		private Database database_;
#endregion

#region public methods
		// Object
		internal Table()
		{
		}

		/// <summary>
		/// Lazily fetched from native on first read and cached; once set, through the internal
		/// setter or the first fetch, the native side is not asked again.
		/// </summary>
		public Database Database
		{
			get
			{
				if (database_ == null)
				{
					database_ = MH_Table_getDatabase(this);
				}
				return database_;
			}

			internal set
			{
				database_ = value;
			}
		}

		public long DatabaseIndex
		{
			get
			{
				return MH_Table_getDatabaseIndex(this);
			}
		}

		public string Name
		{
			get
			{
				// The buffer starts at 256 characters; len goes in as the capacity and comes back
				// holding the length the native side needs.
				StringBuilder sb = new StringBuilder(256);

				int len = sb.Capacity;
				IntPtr result = MH_Table_getName(NativeHandle, sb, ref len);
				// A zero result means the buffer was too small: grow it to the reported length and
				// try once more. For example, a 300-character name makes the first call fail and
				// the second call succeed with capacity 300.
				if (result == IntPtr.Zero)
				{
					sb.EnsureCapacity(len);
					result = MH_Table_getName(NativeHandle, sb, ref len);

					// A second failure is treated as fatal rather than retried again.
					if (result == IntPtr.Zero)
					{
						throw new System.InvalidOperationException("Unable to retrieve the table name");
					}
				}
				return sb.ToString();
			}
		}

		public int Count
		{
			get
			{
				return MH_Table_getCount(NativeHandle);
			}
		}

		public Record GetRecord(int index, out bool isArray)
		{
			int isArrayAsInt = 0;
			Record result = MH_Table_getRecord(NativeHandle, index,
					ref isArrayAsInt);
			// Native may return an object whose handle is zero; both that and a null result count
			// as "no record", and isArray is then forced to false.
			if (result == null || result.NativeHandle.ToInt64() == 0)
			{
				isArray = false;
				return null;
			}

			isArray = isArrayAsInt != 0;
			// The record takes this table's cached database_ field, which is still null if the
			// Database property was never read.
			result.Database = database_;
			return result;
		}

		/// <summary>
		/// Returns the index of a record
		/// Returns 0 if not found.
		/// </summary>
		public int IndexByRecordName(string recordName)
		{
			return MH_Table_indexByRecordName(NativeHandle, recordName);
		}

		/// <summary>
		/// Returns the index of a record
		/// Returns 0 if not found.
		/// </summary>
		public int IndexByRecordId(long recordId)
		{
			return MH_Table_indexByRecordId(NativeHandle, recordId);
		}

		/// <summary>
		/// Returns the index of a record
		/// Returns 0 if not found.
		/// </summary>
		public int IndexByRecord(Record record)
		{
			// Although the summary says 0 when not found, a null record returns -1 without calling
			// native; otherwise the native result is passed through unchanged.
			if (record == null)
			{
				return -1;
			}

			return MH_Table_indexByRecord(NativeHandle, record.NativeHandle);
		}

		/// <summary>
		/// Create a Message.
		///         A Message object is typically used to transmit the contents of an entire Table
		///         object via a Session connection.
		///
		/// Parameters:
		///        useIndex - If 'true', then the resulting Message will use the index to identify
		///         a Record rather than the record name (to reduce bandwidth).
		///         
		/// Returns:
		///        Message object. 
		/// 
		/// If the Message object could not be created, null is returned.
		/// </summary>
		public Message CreateMessage(bool useIndex)
		{
			// The bool is passed as an int flag: 1 means use the index, 0 means use the record
			// name.
			Message result = MH_Table_createMessage(NativeHandle, useIndex ? 1 : 0);

			// A zero handle is treated like null, so callers only ever get null or a usable
			// Message.
			if (result == null || result.NativeHandle.ToInt64() == 0)
			{
				return null;
			}

			// Database and Table are set on the managed wrapper, because the native result does
			// not carry them back.
			result.Database = database_;
			result.Table = this;
			return result;
		}

		public void AddRecord(Record record, bool isArray)
		{
			MH_Table_addRecord(this, record, isArray);
		}
#endregion

#region private methods
		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_getDatabase", CharSet = CharSet.Unicode)]
		private static extern Database MH_Table_getDatabase(Table nativeHandle);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_getDatabaseIndex", CharSet = CharSet.Unicode)]
		private static extern int MH_Table_getDatabaseIndex(Table nativeHandle);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_getName", CharSet = CharSet.Unicode)]
		private static extern IntPtr MH_Table_getName(IntPtr nativeHandle, StringBuilder buffer, ref int bufferLength);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_setName", CharSet = CharSet.Unicode)]
		private static extern void MH_Table_setName(IntPtr NativeHandle, string name, int len);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_getCount", CharSet = CharSet.Unicode)]
		private static extern int MH_Table_getCount(IntPtr nativeHandle);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_getRecord", CharSet = CharSet.Unicode)]
		private static extern Record MH_Table_getRecord(IntPtr nativeHandle, int index, ref int isArray);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_indexByRecordName", CharSet = CharSet.Unicode)]
		private static extern int MH_Table_indexByRecordName(IntPtr nativeHandle, string recordName);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_indexByRecordId", CharSet = CharSet.Unicode)]
		private static extern int MH_Table_indexByRecordId(IntPtr nativeHandle, long recordId);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_indexByRecord", CharSet = CharSet.Unicode)]
		private static extern int MH_Table_indexByRecord(IntPtr nativeHandle, IntPtr record);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_createMessage", CharSet = CharSet.Unicode)]
		private static extern Message MH_Table_createMessage(IntPtr nativeHandle, int useIndex);

		[DllImport("QuaneRiaAPI.dll", EntryPoint = "MH_Table_addRecord", CharSet = CharSet.Unicode)]
		private static extern void MH_Table_addRecord(Table table, Record record, bool isArray);
#endregion
	}
}
