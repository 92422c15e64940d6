/*
 * Holds one flag that selects native synchronization, stored as a single bool byte.
 */
using System.IO;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Configuration data for the Synchronization module.
    /// </summary>
    public class SynchronizationData
    {
        private bool isNative = false;

        public bool IsNative
        {
            get { return isNative; }
        }

        public void SetType(bool native)
        {
            isNative = native;
        }

        internal void ToStream(BinaryWriter writer)
        {
            writer.Write(isNative);
        }

        internal bool FromStream(System.IO.BinaryReader reader)
        {
            try
            {
                // A stream with no byte left makes ReadBoolean throw; that becomes false, and the
                // flag keeps its old value.
                isNative = reader.ReadBoolean();
                return true;
            }
            catch { return false; }
        }
    }
}
