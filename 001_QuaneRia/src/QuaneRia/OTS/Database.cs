/*
 * Wraps a native database handle and reaches it through P/Invoke calls into QuaneRiaAPI.dll. A
 * Database comes from LoadFromTextFile, LoadFromBinaryFile or CreateDatabase, and each of these
 * returns null when the file is absent or the native call reports a nonzero status. String
 * properties read into a 256-character StringBuilder and retry once at a size the native side may
 * report back. Lookup methods wrap native records, tables, enum tables and messages, return null
 * for a zero handle, and set each result's Database to this instance. The Create methods return
 * new native objects, and the Add methods hand them back to the database.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuaneRia.OTS
{
    class Database : MHObject, IDatabase
    {
        /// <summary>
        /// The get functions fill the caller's StringBuilder and take its capacity by reference;
        /// the properties below treat a zero IntPtr result as failure.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_Database_getGuid(Database nativeHandle, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_setGuid(Database nativeHandle, string guid);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_Database_getDisplayName(Database nativeHandle, StringBuilder buffer, ref int bufferLength);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_setDisplayName(Database nativeHandle, string name);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr MH_Database_getDigest(Database nativeHandle, StringBuilder buffer, ref int bufferLength);

        /// <summary>
        /// These return ints that the boolean properties read as true when nonzero.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getRecordNamesCase(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getAliasNamesCase(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getEnumDisplaysCase(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getEnumDisplaysDuplication(Database nativeHandle);

        /// <summary>
        /// No index bounds are checked on the managed side before these index-based getters are
        /// called.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getRecordCount(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Record MH_Database_getRecordByIndex(Database nativeHandle, int index);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Record MH_Database_getRecord(Database nativeHandle, string name);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_indexOfRecord(Database nativeHandle, long recordId);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getTableCount(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Table MH_Database_getTable(Database nativeHandle, int index);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_indexOfTable(Database nativeHandle, string name);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_getEnumTableCount(Database nativeHandle);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern EnumTable MH_Database_getEnumTable(Database nativeHandle, int index);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_indexOfEnumTable(Database nativeHandle, string name);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Message MH_Database_createMessage(Database nativeHandle);

        /// <summary>
        /// File paths are marshalled as ANSI strings, unlike the Unicode strings in the other
        /// imports; the int result is zero on success, as the callers below read it.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
        static extern int MH_Database_saveToBinaryFile(Database nativeHandle, string fileName, IntPtr loggerId, out IntPtr error);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
        static extern int MH_Database_loadFromBinaryFile(string fileName, out Database nativeHandle, IntPtr loggerId, out IntPtr error);
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
        static extern int MH_Database_loadFromTextFile(string fileName, out Database nativeHandle, IntPtr loggerId, out IntPtr error);


        #region Static creation of databases
        /// <summary>
        /// enumTable is a raw native handle: IntPtr.Zero for plain record types, or an EnumTable's
        /// NativeHandle for enum records, as the two CreateRecord overloads pass it.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Record MH_Database_createRecord(Database database, Int64 Id, string name, string alias, RecordType recordType, IntPtr enumTable);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_addRecord(Database database, Record record);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern Table MH_Database_createTable(Database database, string name);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_addTable(Database database, Table table);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern EnumTable MH_Database_createEnumTable(Database database, string name, bool caseSensitive, bool displaysDuplication);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_addEnumTable(Database database, EnumTable enumTable);

        /// <summary>
        /// The booleans go in the order alias case, record case, enum display case, then
        /// duplication, and CreateDatabase passes them by that position.
        /// </summary>
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern int MH_Database_createDatabase(out Database database, string guid, string name, bool aliasNamesCase, bool recordNamesCase, bool enumDisplaysCase, bool enumDisplaysDuplication);
        #endregion

        #region Implementation

        internal Database()
        {
        }

        public Database(IntPtr handle) : base(handle, true)
        {
            AddRef();
        }
        #endregion

        #region IDatabase Members

        /// <summary>
        /// Returns null both when the file does not exist and when the native loader returns a
        /// nonzero status, so a caller cannot tell these apart; neither case throws.
        /// </summary>
        public static Database LoadFromTextFile(string fileName)
        {
            // The existence check runs before any native call, so a missing path never reaches the
            // loader.
            if (!System.IO.File.Exists(fileName))
                return null;

            Database result;
            IntPtr loggerId;
            // IntPtr.Zero is passed as the logger argument, and the native error pointer lands in
            // loggerId, which is never read.
            if (MH_Database_loadFromTextFile(fileName, out result, IntPtr.Zero, out loggerId) != 0)
                return null;
            return result;
        }
        /// <summary>
        /// Follows the same flow as LoadFromTextFile but calls the binary loader.
        /// </summary>
        public static Database LoadFromBinaryFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return null;

            Database result;
            IntPtr loggerId;
            if (MH_Database_loadFromBinaryFile(fileName, out result, IntPtr.Zero, out loggerId) != 0)
                return null;
            return result; 
        }

        /// <summary>
        /// Uses an empty name and sets all four case and duplication flags to true, so
        /// CreateDatabase(g) matches CreateDatabase(g, string.Empty, true, true, true, true).
        /// </summary>
        public static Database CreateDatabase(string guid)
        {
            Database result;
            if (MH_Database_createDatabase(out result, guid, string.Empty, true, true, true, true) != 0)
                return null;
            return result;
        }

        /// <summary>
        /// Forwards every argument in order; a nonzero native status yields null rather than an
        /// exception.
        /// </summary>
        public static Database CreateDatabase(string guid, string name, bool aliasNamesCase, bool recordNamesCase, bool enumDisplaysCase, bool enumDisplaysDuplication)
        {
            Database result;
            if (MH_Database_createDatabase(out result, guid, name, aliasNamesCase, recordNamesCase, enumDisplaysCase, enumDisplaysDuplication) != 0)
                return null;
            return result;
        }

        public string Guid
        {
            // Reads into a 256-character builder. If the call returns IntPtr.Zero, the builder
            // grows to the bufferSize the native side left behind and the call runs once more; for
            // example, a reported 300 grows the builder to 300 first. A second zero result throws
            // InvalidOperationException.
            get { 
                StringBuilder sb = new StringBuilder(256); 
                int bufferSize = sb.Capacity;
                if (MH_Database_getGuid(this, sb, ref bufferSize) == IntPtr.Zero) 
                {
                    sb.EnsureCapacity(bufferSize);
                    if (MH_Database_getGuid(this, sb, ref bufferSize) == IntPtr.Zero)
                        throw new InvalidOperationException("Unable to retrieve the database guid");
                }
                return sb.ToString(); 
            }

            // Unlike the Load and Create methods, a nonzero native status here throws instead of
            // returning a value.
            set { if (MH_Database_setGuid(this, value) != 0) throw new InvalidOperationException("Unable to set the database guid"); }
        }

        public string DisplayName
        {
            // Uses the same buffer-and-retry steps as Guid and throws if the second attempt also
            // returns IntPtr.Zero.
            get
            {
                StringBuilder sb = new StringBuilder(256);
                int bufferSize = sb.Capacity;
                if (MH_Database_getDisplayName(this, sb, ref bufferSize) == IntPtr.Zero)
                {
                    sb.EnsureCapacity(bufferSize);
                    if (MH_Database_getDisplayName(this, sb, ref bufferSize) == IntPtr.Zero)
                        throw new InvalidOperationException("Unable to retrieve the database display name");
                }
                return sb.ToString(); 
            }

            set { if (MH_Database_setDisplayName(this, value) != 0) throw new InvalidOperationException("Unable to set the database name"); }
        }

        /// <summary>
        /// Read-only, because no native setter is imported for the digest.
        /// </summary>
        public string Digest
        {
            get
            {
                StringBuilder sb = new StringBuilder(256);
                int bufferSize = sb.Capacity;
                if (MH_Database_getDigest(this, sb, ref bufferSize) == IntPtr.Zero)
                {
                    sb.EnsureCapacity(bufferSize);
                    if (MH_Database_getDigest(this, sb, ref bufferSize) == IntPtr.Zero)
                        throw new InvalidOperationException("Unable to retrieve the database digest");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Each flag maps the native int to true when it is nonzero, so any nonzero value, not only
        /// 1, reads as true.
        /// </summary>
        public bool RecordNamesCaseSensitive
        {
            get { return MH_Database_getRecordNamesCase(this) != 0; }
        }

        public bool AliasNamesCaseSensitive
        {
            get { return MH_Database_getAliasNamesCase(this) != 0; }
        }

        public bool EnumDisplayValuesCaseSensitive
        {
            get { return MH_Database_getEnumDisplaysCase(this) != 0; }
        }

        public bool EnumDisplaysDuplication
        {
            get { return MH_Database_getEnumDisplaysDuplication(this) != 0; }
        }

        public int RecordCount
        {
            get { return MH_Database_getRecordCount(this); }
        }

        /// <summary>
        /// A null result or a zero NativeHandle both come back as null; otherwise the record's
        /// Database is pointed back at this instance.
        /// </summary>
        public Record GetRecordByIndex(int index)
        {
            Record result = MH_Database_getRecordByIndex(this, index);
            if (result == null || result.NativeHandle.ToInt64() == 0)
                return null;
            // Setting Database ties the returned wrapper to this database; the CreateRecord
            // results skip this step.
            result.Database = this;
            return result;
        }

        /// <summary>
        /// The name match happens entirely in the native call, and the same null and zero-handle
        /// checks as GetRecordByIndex apply.
        /// </summary>
        public Record GetRecord(string recordName)
        {
            Record result = MH_Database_getRecord(this, recordName);
            if (result == null || result.NativeHandle.ToInt64() == 0)
                return null;
            result.Database = this;
            return result;
        }

        /// <summary>
        /// Returns the native index unchanged; no not-found value is translated on the managed
        /// side.
        /// </summary>
        public int IndexOfRecord(Int64 recordId)
        {
            return MH_Database_indexOfRecord(this, recordId);
        }

        public int TableCount
        {
            get { return MH_Database_getTableCount(this); }
        }

        /// <summary>
        /// Mirrors GetRecordByIndex for tables: null for a missing or zero handle, otherwise
        /// Database is set.
        /// </summary>
        public Table GetTable(int index)
        {
            Table result = MH_Database_getTable(this, index);
            if (result == null || result.NativeHandle.ToInt64() == 0)
                return null;
            result.Database = this;
            return result;
        }

        /// <summary>
        /// Returns the native index for the name as is, for use with GetTable.
        /// </summary>
        public int IndexOfTable(string tableName)
        {
            return MH_Database_indexOfTable(this, tableName);
        }

        public int EnumTableCount
        {
            get { return MH_Database_getEnumTableCount(this); }
        }

        /// <summary>
        /// Uses the same null and zero-handle handling as GetTable, here for enum tables.
        /// </summary>
        public EnumTable GetEnumTable(int index)
        {
            EnumTable result = MH_Database_getEnumTable(this, index);
            if (result == null || result.NativeHandle.ToInt64() == 0)
                return null;
            result.Database = this;
            return result;
        }

        /// <summary>
        /// Returns the native index for the name unchanged, for use with GetEnumTable.
        /// </summary>
        public int IndexOfEnumTable(string enumTableName)
        {
            return MH_Database_indexOfEnumTable(this, enumTableName);
        }


        /// <summary>
        /// The returned message has Database set, or null comes back when the handle is zero.
        /// </summary>
        public Message CreateMessage()
        {
            Message result = MH_Database_createMessage(this);
            if (result == null || result.NativeHandle.ToInt64() == 0)
                return null;
            result.Database = this;
            return result;
        }

        /// <summary>
        /// Returns true only when the native save returns zero; no logger is passed, and the error
        /// pointer received in loggerId is dropped.
        /// </summary>
        public bool SaveToBinaryFile(string filePath)
        {
            IntPtr loggerId;
            return (MH_Database_saveToBinaryFile(this, filePath, IntPtr.Zero, out loggerId) == 0);
        }

        /// <summary>
        /// Builds a non-enum record by passing IntPtr.Zero for the enum table. Unlike GetRecord,
        /// the result is returned without the null or zero-handle check and without setting
        /// Database.
        /// </summary>
        public Record CreateRecord(Int64 Id, string name, string alias, RecordType recordType)
        {
            return MH_Database_createRecord(this, Id, name, alias, recordType, IntPtr.Zero);
        }

        /// <summary>
        /// Forces RecordType.Enum and passes the table's native handle, so table must not be null:
        /// its NativeHandle is read before the native call.
        /// </summary>
        public Record CreateRecord(Int64 Id, string name, string alias, EnumTable table)
        {
            return MH_Database_createRecord(this, Id, name, alias, RecordType.Enum, table.NativeHandle);
        }

        /// <summary>
        /// Passes the record to the native database and returns its int status unchanged; nothing
        /// here interprets the status or throws.
        /// </summary>
        public int AddRecord(Record record)
        {
            return MH_Database_addRecord(this, record);
        }

        /// <summary>
        /// Returns the marshalled table as is; AddTable is the call that passes it to the database.
        /// </summary>
        public Table CreateTable(string name)
        {
            return MH_Database_createTable(this, name);
        }

        public int AddTable(Table table)
        {
            return MH_Database_addTable(this, table);
        }

        /// <summary>
        /// caseSensitive and displaysDuplication go straight to the native call; the database-wide
        /// flags with similar names are not consulted here.
        /// </summary>
        public EnumTable CreateEnumTable(string name, bool caseSensitive, bool displaysDuplication)
        {
            return MH_Database_createEnumTable(this, name, caseSensitive, displaysDuplication);
        }

        /// <summary>
        /// Returns the native int status unchanged, as AddRecord and AddTable do.
        /// </summary>
        public int AddEnumTable(EnumTable enumTable)
        {
            return MH_Database_addEnumTable(this, enumTable);
        }
        #endregion
    }
}
