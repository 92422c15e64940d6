/*
 * Holds a service name and URL, each a PropertyItem, that are written and read as two consecutive
 * items.
 */
using System.IO;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Container class to save service information.
    /// </summary>
    public class ServiceData
    {
        private PropertyItem serviceName = new PropertyItem(string.Empty, false);
        private PropertyItem serviceURL = new PropertyItem(string.Empty, false);

        public PropertyItem ServiceName
        {
            get { return serviceName; }
        }

        public PropertyItem ServiceURL
        {
            get { return serviceURL; }
        }

        public void SetServiceAndURL(string name, bool nameIsProperty, string url, bool urlIsProperty)
        {
            // Both items are replaced together, so references taken earlier from ServiceName or
            // ServiceURL keep the old values.
            serviceName = new PropertyItem(name, nameIsProperty);
            serviceURL = new PropertyItem(url, urlIsProperty);
        }

        internal void ToStream(BinaryWriter writer)
        {
            serviceName.ToStream(writer);
            serviceURL.ToStream(writer);
        }

        internal bool FromStream(System.IO.BinaryReader reader)
        {
            // A section that can't be read keeps the items there were.
            PropertyItem name = PropertyItem.FromStream(reader);
            PropertyItem url = PropertyItem.FromStream(reader);

            // Assigns only when both items decoded, so a failed read never leaves a name and URL
            // that came from different reads.
            if (name == null || url == null) return false;
            serviceName = name;
            serviceURL = url;
            return true;
        }
    }
}
