using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;

namespace ELRARIOFile
{
    /// <summary>
    /// Class used to read and write ELRARIOInfo files.
    /// </summary>
    public static class FileManager
    {
        /// <summary>
        /// Writes a CSSAData structure into a file.
        /// </summary>
        public static bool DumpToFile(string filePath, CSSAData data)
        {
            System.IO.FileStream stream = null;
            System.IO.BinaryWriter writer = null;
            try
            {
                // File.Create truncates any existing file, so a failed write afterwards loses the
                // previous contents.
                stream = System.IO.File.Create(filePath);
                writer = new System.IO.BinaryWriter(stream);
            }
            catch
            {
                if (stream != null) stream.Close();
                return false;
            }

            // The file is closed even when a write fails.
            try
            {
                data.ToStream(writer);
            }
            finally
            {
                writer.Close();
                stream.Close();
            }
            return true;
        }

        /// <summary>
        /// Writes a SOAData structure into a file.
        /// </summary>
        public static bool DumpToFile(string filePath, SOAData data)
        {
            System.IO.FileStream stream = null;
            System.IO.BinaryWriter writer = null;
            try
            {
                stream = System.IO.File.Create(filePath);
                writer = new System.IO.BinaryWriter(stream);
            }
            catch
            {
                if (stream != null) stream.Close();
                return false;
            }

            // The file is closed even when a write fails.
            try
            {
                data.ToStream(writer);
            }
            finally
            {
                writer.Close();
                stream.Close();
            }
            return true;
        }


        /// <summary>
        /// Reads a file into a CSSAData structure.
        /// </summary>
        public static bool GetFromFile(string filePath, CSSAData data)
        {
            System.IO.FileStream stream = null;
            System.IO.BinaryReader reader = null;
            try
            {
                stream = System.IO.File.OpenRead(filePath);
                reader = new System.IO.BinaryReader(stream);
            }
            catch
            {
                if (stream != null) stream.Close();
                return false;
            }
            // Trailing bytes after the last section are ignored, not reported as an error.
            bool result = data.FromStream(reader);

            reader.Close();
            stream.Close();
            return result;
        }

        /// <summary>
        /// Reads a file into a SOAData structure.
        /// </summary>
        public static bool GetFromFile(string filePath, SOAData data)
        {
            System.IO.FileStream stream = null;
            System.IO.BinaryReader reader = null;
            try
            {
                stream = System.IO.File.OpenRead(filePath);
                reader = new System.IO.BinaryReader(stream);
            }
            catch
            {
                if (stream != null) stream.Close();
                return false;
            }
            bool result = data.FromStream(reader);

            reader.Close();
            stream.Close();
            return result;
        }
    }
}
