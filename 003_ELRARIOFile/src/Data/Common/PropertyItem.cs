/*
 * Pairs a string value with a flag that marks whether it names a property rather than holding
 * literal data, and stores both as a length-prefixed string then a bool.
 */
using System.IO;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Container class to a property or a simple data.
    /// </summary>
    public class PropertyItem
    {
        private bool propertyIsProperty = false;
        private string propertyValue = string.Empty;


        /// <summary>
        /// Contructor.
        /// </summary>
        public PropertyItem(string value, bool isProperty)
        {
            propertyValue = value;
            propertyIsProperty = isProperty;
        }

        public string Value
        {
            get { return propertyValue; }
        }

        public bool IsProperty
        {
            get { return propertyIsProperty; }
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(propertyValue);
            writer.Write(propertyIsProperty);
        }

        internal static PropertyItem FromStream(BinaryReader reader)
        {
            try
            {
                // Returns null instead of throwing when the stream ends early or holds bad data,
                // so callers must check for null.
                return new PropertyItem(reader.ReadString(), reader.ReadBoolean());
            } catch { return null; }
        }
    }
}
