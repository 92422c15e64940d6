/*
 * Converts between a pair of byte arrays (properties and values) and a QuaneRia OTS message that
 * holds each array as an I8 array-delta record value. SetDatabase has to run first: it finds the
 * two records that GetMessage writes and GetArrays reads. If no database is set, or the database
 * has the wrong layout, GetMessage returns null. GetArrays reports a malformed message by logging
 * and handing back empty arrays. Every error is logged through LogError, which adds the URL, the
 * service name and either the topic or the client ID.
 */
using System;

using QuaneRia.OTS;
using ELRARIO.Internal.Logging;

namespace ELRARIO.Internal.MH.Common
{
    class MessageConverter
    {
        private Database database;
        private Record recProps;
        private Record recValues;
        private Logger logger;

        private string serviceURL = string.Empty;
        private string serviceName = string.Empty;
        /// <summary>
        /// Stays empty unless the four-argument constructor is used; a non-empty topic takes
        /// precedence over the client ID in LogError.
        /// </summary>
        private string eventTopic = string.Empty;

        internal MessageConverter(Logger log, string url, string name)
        {
            logger = log;
            serviceURL = url;
            serviceName = name;
        }

        internal MessageConverter(Logger log, string url, string name, string topic)
        {
            logger = log;
            serviceURL = url;
            serviceName = name;
            eventTopic = topic;
        }

        /// <summary>
        /// Passing null clears both records. On a wrong format, the database field is also set back
        /// to null, so later GetMessage calls return null instead of writing to missing records.
        /// </summary>
        internal void SetDatabase(Database db)
        {
            this.database = db;
            if (database == null)
            {
                this.recProps = null;
                this.recValues = null;
            }
            else
            {
                // With any table count other than one, the records are looked up by the names
                // ELRARIO_PROPERTIES and ELRARIO_VALUES.
                if (database.TableCount != 1)
                {
                    recProps = database.GetRecord("ELRARIO_PROPERTIES");
                    recValues = database.GetRecord("ELRARIO_VALUES");
                    if (recProps == null || recValues == null)
                    {
                        LogError("Error when setting up database. Wrong database format.", string.Empty);
                        database = null;
                        recProps = null;
                        recValues = null;
                    }
                }
                else
                {
                    // A single-table database must hold exactly two records: index 0 is taken as
                    // the properties record and index 1 as the values record.
                    Table table = database.GetTable(0);
                    if (table.Count != 2)
                    {
                        LogError("Error when setting up database. Wrong database format.", string.Empty);
                        database = null;
                        recProps = null;
                        recValues = null;
                    }
                    else
                    {
                        bool isIndex;
                        // The isIndex flag is not used; only the records are kept.
                        recProps = table.GetRecord(0, out isIndex);
                        recValues = table.GetRecord(1, out isIndex);
                    }
                }
            }
        }

        internal Message GetMessage(byte[] properties, byte[] values)
        {
            return GetMessage(properties, values, string.Empty);
        }

        /// <summary>
        /// Returns null if no usable database is set or if either array is null; clientID is not
        /// used on this path. Each array becomes a full image delta of its own length, so a 5-byte
        /// properties array becomes an image of length 5 on the properties record.
        /// </summary>
        internal Message GetMessage(byte[] properties, byte[] values, string clientID)
        {
            if (database == null || properties == null || values == null)
            {
                return null;
            }
            Message msg = database.CreateMessage();

            Value valueProps = Value.CreateI8ArrFromU8Ex(properties);
            ArrayDelta delProps = ArrayDelta.CreateImage(properties.Length, valueProps);
            Value valDelProps = Value.Create(delProps);
            RecordValue rvProps = RecordValue.Create(recProps, valDelProps, true);
            msg.AddValue(rvProps);

            Value valueValues = Value.CreateI8ArrFromU8Ex(values);
            ArrayDelta delValues = ArrayDelta.CreateImage(values.Length, valueValues);
            Value valDelValues = Value.Create(delValues);
            RecordValue rvValues = RecordValue.Create(recValues, valDelValues, true);
            msg.AddValue(rvValues);

            return msg;
        }

        internal void GetArrays(Message msg, out byte[] properties, out byte[] values)
        {
            GetArrays(msg, out properties, out values, string.Empty);
        }

        /// <summary>
        /// On any failure both out arrays are empty instead of null, so callers can read Length
        /// without a null check.
        /// </summary>
        internal void GetArrays(Message msg, out byte[] properties, out byte[] values, string clientID)
        {
            if (msg.RecordCount < 2)
            {
                LogError("Error when parsing message. Wrong message format. ", clientID);
                properties = new byte[0];
                values = new byte[0];
                return;
            }

            // The message is indexed by the record objects that SetDatabase resolved, so the
            // message must come from the same database layout.
            RecordValue rvProps = msg[recProps];
            RecordValue rvValues = msg[recValues];
            if (rvProps == null || rvValues == null ||
                !rvProps.IsArrayDelta || !rvValues.IsArrayDelta ||
                rvProps.Record.Type != RecordType.I8 || rvValues.Record.Type != RecordType.I8)
            {
                LogError("Error when parsing message. Wrong message format. ", clientID);
                properties = new byte[0];
                values = new byte[0];
                return;
            }

            // The I8 payload is read back as unsigned bytes, the reverse of the
            // CreateI8ArrFromU8Ex conversion in GetMessage.
            properties = rvProps.Value.ArrayDelta.Value.ArrI8AsU8Ex;
            values = rvValues.Value.ArrayDelta.Value.ArrI8AsU8Ex;
        }

        /// <summary>
        /// Chooses exactly one suffix. For example, a converter built with a topic and called with
        /// client ID "c1" logs only the Topic part and never the ClientID.
        /// </summary>
        private void LogError(string message, string clientID)
        {
            if (!string.IsNullOrEmpty(eventTopic))
            {
                logger.Get().Error(message + " URL: " + serviceURL + " ServiceName: " + serviceName + " Topic: " + eventTopic);
            }
            else if (!string.IsNullOrEmpty(clientID))
            {
                logger.Get().Error(message + " URL: " + serviceURL + " ServiceName: " + serviceName + " ClientID: " + clientID);
            }
            else
            {
                logger.Get().Error(message + " URL: " + serviceURL + " ServiceName: " + serviceName);
            }
        }
    }
}
