using System;
using QuaneRia.Utils;
using QuaneRia.OTS;

namespace ELRARIO.Internal.MH.Common
{
    /// <summary>
    /// Builds the schema that carries the two blobs: one record for the property header and one for
    /// the value block.
    /// </summary>
    internal static class DatabaseManager
    {
        internal const string DATABASE_NAME = "ELRARIO_DATABASE";
        internal const string DATABASE_TABLE_NAME = "ELRARIO_DATA";
        internal const string PROPERTIES_NAME = "ELRARIO_PROPERTIES";
        internal const string VALUES_NAME = "ELRARIO_VALUES";

        /// <summary>
        /// Full variant: both records go into the database and into a single table. The GUID suffix
        /// is applied only after all records and the table are in place.
        /// </summary>
        internal static Database CreateDatabase()
        {
            Database database = Database.CreateDatabase(DATABASE_NAME, DATABASE_NAME, true, true, true, true);
            Table table = database.CreateTable(DATABASE_TABLE_NAME);
            Record record = null;

            //Get the RecordId given our dataType constant and the database.
            long newRecordId = DatabaseUtilities.GenRecordId(1, database);
            //Create the record with this unique Id, the name, displayName and type (with no value)
            record = database.CreateRecord(newRecordId, PROPERTIES_NAME, PROPERTIES_NAME, RecordType.I8);
            //Add this record to the Database
            database.AddRecord(record);
            //Add this record to the Table, making it Parented.
            table.AddRecord(record, true);

            //Get the RecordId given our dataType constant and the database.
            newRecordId = DatabaseUtilities.GenRecordId(2, database);
            //Create the record with this unique Id, the name, displayName and type (with no value)
            record = database.CreateRecord(newRecordId, VALUES_NAME, VALUES_NAME, RecordType.I8);
            //Add this record to the Database
            database.AddRecord(record);
            //Add this record to the Table, making it Parented.
            table.AddRecord(record, true);

            //Add the Table to the Database.
            database.AddTable(table);

            //Manually add the schema digest to the database GUID.
            database.Guid = database.Guid + "_" + database.Digest;

            return database;
        }

        /// <summary>
        /// Session variant with the same two records and GUID suffix but no table. The display name
        /// is set separately because this overload takes only the name.
        /// </summary>
        internal static Database CreateSessionDatabase()
        {
            Database database = Database.CreateDatabase(DATABASE_NAME);
            database.DisplayName = DATABASE_NAME;
            Record record = null;

            //Get the RecordId given our dataType constant and the database.
            long newRecordId = DatabaseUtilities.GenRecordId(1, database);
            //Create the record with this unique Id, the name, displayName and type (with no value)
            record = database.CreateRecord(newRecordId, PROPERTIES_NAME, PROPERTIES_NAME, RecordType.I8);
            //Add this record to the Database
            database.AddRecord(record);

            //Get the RecordId given our dataType constant and the database.
            newRecordId = DatabaseUtilities.GenRecordId(2, database);
            //Create the record with this unique Id, the name, displayName and type (with no value)
            record = database.CreateRecord(newRecordId, VALUES_NAME, VALUES_NAME, RecordType.I8);
            //Add this record to the Database
            database.AddRecord(record);

            //Manually add the schema digest to the database GUID.
            database.Guid = database.Guid + "_" + database.Digest;

            return database;
        }
    }
}
