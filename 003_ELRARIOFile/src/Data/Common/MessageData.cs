/*
 * Collects DataPropertyInfo entries in insertion order and serializes them as an int count
 * followed by each entry.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Container clas to save information about the service request.
    /// </summary>
    public class MessageData
    {
        private List<DataPropertyInfo> listData = new List<DataPropertyInfo>();

        public DataPropertyInfo[] Data
        {
            // Returns a copy, so changes to the returned array do not touch the list; use Add or
            // Clear to change it.
            get { return listData.ToArray();  }
        }

        public void Add(DataPropertyInfo data)
        {
            listData.Add(data);
        }

        public void Add(string propName, string name, string type, bool isProp)
        {
            listData.Add(new DataPropertyInfo(propName, name, type, isProp));
        }

        public void Clear()
        {
            listData.Clear();
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(listData.Count);
            foreach (DataPropertyInfo data in listData)
                data.ToStream(writer);
        }

        internal bool FromStream(System.IO.BinaryReader reader)
        {
            int count = 0;
            try
            {
                count = reader.ReadInt32();
            }
            catch { return false; }

            // Decoded entries are appended to what the list already holds. Reading stops at the
            // first entry that fails and keeps the ones before it, and a count of zero or less
            // adds nothing.
            for (int i = 0; i < count; i++)
            {
                DataPropertyInfo data = DataPropertyInfo.FromStream(reader);
                if (data == null) return false;
                listData.Add(data);
            }

            return true;
        }
    }
}
