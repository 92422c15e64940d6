/*
 * Builds new copies of a Database and finds free record names and ids. RemapWithoutTablesLocal
 * copies the header settings, the enum tables with their values, and the records. Enum records are
 * linked to the copied tables rather than the source ones. RemapWithoutTables returns that copy
 * and logs an error if the source had tables. Remap also rebuilds the tables, fetching each record
 * from the copy by its source index.
 */
using System;
using System.Collections.Generic;

using QuaneRia.OTS;
using QuaneRia.Utils;

namespace QuaneRia.Utils
{
    internal class DatabaseUtilities
    {
        protected static log4net.ILog logger = QuaneRia.Utils.Logger.GetLog();

        private static Database RemapWithoutTablesLocal(Database database)
        {
            // Maps each source enum table to its copy, so the record loop below can point enum
            // records at the copy.
            Dictionary<EnumTable, EnumTable> remappedEnumTables
                = new Dictionary<EnumTable, EnumTable>();

            Database result = Database.CreateDatabase(
                                database.Guid,
                                database.DisplayName,
                                database.AliasNamesCaseSensitive,
                                database.RecordNamesCaseSensitive,
                                database.EnumDisplayValuesCaseSensitive,
                                database.EnumDisplaysDuplication);

            // enumtable remaping
            for (int enumTableIndex = 0; enumTableIndex < database.EnumTableCount; enumTableIndex++)
            {
                EnumTable enumTable = database.GetEnumTable(enumTableIndex);

                EnumTable rEnumTable = result.CreateEnumTable(enumTable.Name, enumTable.CaseSensitive, enumTable.DisplaysDuplication);

                for (int valueIndex = 0; valueIndex < enumTable.ValueCount; valueIndex++)
                {
                    rEnumTable.AddValue(enumTable.GetValueByIndex(valueIndex), enumTable.GetDisplayByIndex(valueIndex));
                }

                // This entry must exist before the record loop reads the map.
                remappedEnumTables.Add(enumTable, rEnumTable);
                result.AddEnumTable(rEnumTable);
            }

            // Record remaping
            for (int recordIndex = 0; recordIndex < database.RecordCount; recordIndex++)
            {
                Record oldRecord = database.GetRecordByIndex(recordIndex);

				Record newRecord;

				if(oldRecord.Type == RecordType.Enum)
				{
					EnumTable enumTable;

					// If no copy is found, TryGetValue leaves enumTable null, and that null is
					// passed to CreateRecord.
					remappedEnumTables.TryGetValue(oldRecord.EnumTable, out enumTable);

					newRecord =
						result.CreateRecord(oldRecord.Id, oldRecord.Name, oldRecord.Alias, enumTable);
				}
				else
				{
					newRecord =
						result.CreateRecord(oldRecord.Id, oldRecord.Name, oldRecord.Alias, oldRecord.Type);
				}

                // Remap fetches records from the copy by their source index, so this loop keeps
                // the source order.
                result.AddRecord(newRecord);
            }
    
            return result;
        }

        /// <summary>
        /// Remaps a database without tables in it.
        /// </summary>
        /// <param name="database">The database that will be remaped</param>
        /// <returns>The remaped database</returns>
        public static Database RemapWithoutTables(Database database)
        {
            Database result = RemapWithoutTablesLocal(database);

            // The copy is returned even when the source has tables; those tables are only logged
            // and left out.
            if (database.TableCount != 0)
            {
                logger.Error("Remap without tables requested, but source database has tables.");
            }
            return result;
        }

        /// <summary>
        /// Remaps a database with tables in it.
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        public static Database Remap(Database database)
        {
            Database result = RemapWithoutTablesLocal(database);

            // Table remaping
            for (int tableIndex = 0; tableIndex < database.TableCount; tableIndex++)
            {
                Table table = database.GetTable(tableIndex);
                Table remappedTable = result.CreateTable(table.Name);

                for (int recordIndex = 0; recordIndex < table.Count; recordIndex++)
                {
                    try
                    {
                        bool readOnly;
                        // Reads the record Index and the read-only flag from the source table's
                        // entry, then fetches the record at that index in the copy.
                        Record rec = result.GetRecordByIndex((int)table.GetRecord(recordIndex, out readOnly).Index);

                        remappedTable.AddRecord(rec, readOnly);
                    }
                    catch (Exception e)
                    {
                        // If a record fails, it is logged and skipped, and the table is still
                        // added without it.
                        logger.Error(e.StackTrace);
                    }
                }
                result.AddTable(remappedTable);
            }
            return result;
        }
        public static String GenRecordName(String wishName, Database database)
        {
            String baseName = wishName;
            int genIndex = 1;
            // Suffixes are added to the original name each time. Example: "Bid" with "Bid" and
            // "Bid-1" taken tries "Bid-1", then "Bid-2", and returns "Bid-2".
            while (database.GetRecord(wishName) != null)
            {
                wishName = baseName + "-" + genIndex;
                genIndex++;
            }
            return wishName;
        }
        public static long GenRecordId(long wishId, Database database)
        {
            long genIndex = wishId;
            // Counts up until IndexOfRecord is negative. Example: 100 with 100 and 101 in use
            // returns 102.
            while (database.IndexOfRecord(wishId) >= 0)
            {
                wishId = wishId + 1;
                genIndex++;
            }
            return wishId;
        }
    }
}
