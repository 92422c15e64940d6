/*
 * Describes one named data entry with a type and a property flag, and writes or reads it as three
 * length-prefixed strings followed by a bool.
 */
using System.IO;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Data descriptor used for the service request.
    /// </summary>
    public class DataPropertyInfo
    {
        private bool isProperty = false;
        private string propertyName = string.Empty;
        private string dataName = string.Empty;
        private string dataType = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataPropertyInfo(string propName, string name, string type, bool isProp)
        {
            propertyName = propName;
            dataName = name;
            dataType = type;
            isProperty = isProp;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public string DataName
        {
            get { return dataName; }
        }

        public string DataType
        {
            get { return dataType; }
        }

        public bool IsProperty
        {
            get { return isProperty; }
        }

        /// <summary>
        /// The field order here must match the argument order read in FromStream, and
        /// BinaryWriter.Write(string) throws on a null string, so none of the three names may be
        /// null when saved.
        /// </summary>
        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(propertyName);
            writer.Write(dataName);
            writer.Write(dataType);
            writer.Write(isProperty);
        }

        internal static DataPropertyInfo FromStream(BinaryReader reader)
        {
            try
            {
                // C# evaluates arguments left to right, which keeps these reads in the same order
                // as ToStream; any read failure yields null instead of an exception.
                return new DataPropertyInfo(reader.ReadString(), reader.ReadString(),
                    reader.ReadString(), reader.ReadBoolean());
            }
            catch { return null; }
        }
    }
}
