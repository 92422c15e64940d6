/*
 * Keeps a minimum and maximum level for a debug log and for a rolling file log, plus the rolling
 * file name, and serializes them as four ints and a string.
 */
using System.IO;
using ELRARIOFile.Enums;

namespace ELRARIOFile.Data.Common
{
    /// <summary>
    /// Data structure for Logging information.
    /// </summary>
    public class LoggingData
    {
        /// <summary>
        /// Both ranges default to Info through Fatal, and the file name defaults to empty.
        /// </summary>
        private LoggingLevel debugMin = LoggingLevel.Info;
        private LoggingLevel debugMax = LoggingLevel.Fatal;
        private LoggingLevel rollingMin = LoggingLevel.Info;
        private LoggingLevel rollingMax = LoggingLevel.Fatal;
        private string rollingFileName = string.Empty;

        public LoggingLevel DebugMin
        {
            get { return debugMin; }
        }

        public LoggingLevel DebugMax
        {
            get { return debugMax; }
        }

        public LoggingLevel RollingMin
        {
            get { return rollingMin; }
        }

        public LoggingLevel RollingMax
        {
            get { return rollingMax; }
        }

        public string RollingFileName
        {
            get { return rollingFileName; }
        }

        public void SetDebugLevels(LoggingLevel min, LoggingLevel max)
        {
            debugMin = min;
            debugMax = max;
        }

        public void SetRollingLevels(LoggingLevel min, LoggingLevel max, string fileName)
        {
            rollingMin = min;
            rollingMax = max;
            rollingFileName = fileName;
        }

        internal void ToStream(BinaryWriter writer)
        {
            // Each range is written max first, then min, and FromStream reads in the same order,
            // so the two methods must change together.
            writer.Write((int)debugMax);
            writer.Write((int)debugMin);
            writer.Write((int)rollingMax);
            writer.Write((int)rollingMin);
            writer.Write(rollingFileName);
        }

        /// <summary>
        /// Fields are assigned as they are read, so a failure partway, such as a stream ending
        /// after the two debug levels, leaves those levels replaced and the rest as before, and
        /// returns false.
        /// </summary>
        internal bool FromStream(System.IO.BinaryReader reader)
        {
            try
            {
                debugMax = (LoggingLevel)reader.ReadInt32();
                debugMin = (LoggingLevel)reader.ReadInt32();
                rollingMax = (LoggingLevel)reader.ReadInt32();
                rollingMin = (LoggingLevel)reader.ReadInt32();
                rollingFileName = reader.ReadString();
                return true;
            }
            catch { return false; }
        }
    }
}
