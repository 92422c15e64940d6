/*
 * Builds one private log4net logger per instance, named by a new GUID, that writes to two
 * appenders: debug output and a size-rolling file under the user's local application data. Each
 * appender has its own level range filter. The filters are seeded from MainAttributes in the
 * constructor and later read or moved through the level properties. Those properties and Get take
 * the monitor that MainAttributes supplies for the configured lock type. Two private GetLevel
 * overloads translate between ELRARIOLoggingLevel and log4net levels; NotChanged means "leave as
 * is" on the way in and stands for an unknown level on the way out.
 */
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Monitor;
using log4net;
using log4net.Appender;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.Diagnostics;
using System.IO;

namespace ELRARIO.Internal.Logging
{
    internal class Logger
    {
        #region -Variables-

        #region --Const--
        /// <summary>
        /// Layout shared by both appenders: timestamp, thread, level padded to five characters,
        /// logger name (here the GUID), then the message.
        /// </summary>
        private static readonly string constPattern = "%date [%thread] %-5level %logger - %message%newline";
        /// <summary>
        /// With MaxSizeRollBackups of 10, the file rolls each time it reaches this size and at most
        /// ten older files are kept, so about eleven files of this size can exist at once.
        /// </summary>
        private static readonly string constSize = "5000KB";
        private static readonly string constDebugName = "ELRARIODebug";
        private static readonly string constRollerName = "ELRARIORoller";
        /// <summary>
        /// The directory string ends in a backslash so a file name can be appended directly, as the
        /// constructor and LogFileName do.
        /// </summary>
        private static readonly string constRollerDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ComPF\ELRARIO\Logs\";
        /// <summary>
        /// Level set on the logger itself. Events below it are discarded before either appender's
        /// filter is consulted, so the filters act only within Info and above.
        /// </summary>
        private static readonly log4net.Core.Level constMinLevel = log4net.Core.Level.Info;
        #endregion

        #region --Fields--

        private readonly IMonitor monitor;

        /// <summary>
        /// The filter objects are kept so the level properties can move their bounds after the
        /// appenders are active. Appenders consult their filters on each event, so no reactivation
        /// is needed.
        /// </summary>
        private readonly LevelRangeFilter debugFilter;
        private readonly LevelRangeFilter rollerFilter;
        private readonly DebugAppender debugAppender;
        private readonly RollingFileAppender rollerAppender;
        /// <summary>
        /// Name of this instance's log4net logger; a fresh GUID keeps each Logger's appenders off
        /// any logger that other instances use.
        /// </summary>
        private string logName;
        #endregion
        #endregion

        #region -Constructors-

        internal Logger()
        {
            //Static setup of logging.
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
            PatternLayout patternLayout = new PatternLayout();
            patternLayout.ConversionPattern = constPattern;
            patternLayout.ActivateOptions();

            this.logName = Guid.NewGuid().ToString();
            // The monitor guards the filter bounds and Get; its kind follows
            // MainAttributes.LockType.
            this.monitor = MainAttributes.GetMonitor(MainAttributes.LockType);

            this.debugFilter = new LevelRangeFilter();
            // GetLevel returns null for NotChanged or an unlisted value, and log4net treats a null
            // bound as no limit on that side.
            this.debugFilter.LevelMin = GetLevel(MainAttributes.DebugLevelMin);
            this.debugFilter.LevelMax = GetLevel(MainAttributes.DebugLevelMax);

            this.rollerFilter = new LevelRangeFilter();
            this.rollerFilter.LevelMin = GetLevel(MainAttributes.RollerLevelMin);
            this.rollerFilter.LevelMax = GetLevel(MainAttributes.RollerLevelMax);

            this.debugAppender = new DebugAppender();
            this.debugAppender.Name = constDebugName;
            this.debugAppender.Layout = patternLayout;
            // Options are activated before filters are set; ClearFilters followed by AddFilter
            // leaves the range filter as the only one on this appender.
            this.debugAppender.ActivateOptions();   
            this.debugAppender.ClearFilters();
            this.debugAppender.AddFilter(this.debugFilter);

            this.rollerAppender = new RollingFileAppender();
            this.rollerAppender.Name = constRollerName;
            this.rollerAppender.File = constRollerDir + MainAttributes.LogFileName;
            this.rollerAppender.Layout = patternLayout;
            this.rollerAppender.AppendToFile = true;
            // Rolls by size only. StaticLogFileName keeps writing to the same configured name,
            // while older content moves to numbered backups.
            this.rollerAppender.RollingStyle = RollingFileAppender.RollingMode.Size;
            this.rollerAppender.MaxSizeRollBackups = 10;
            this.rollerAppender.MaximumFileSize = constSize;
            this.rollerAppender.StaticLogFileName = true;
            this.rollerAppender.ActivateOptions();
            this.rollerAppender.ClearFilters();
            this.rollerAppender.AddFilter(this.rollerFilter);
            
            // LogManager creates the logger on the first request for this name and returns the
            // same one afterwards, which Get relies on.
            ILog newLogger = LogManager.GetLogger(this.logName);
            log4net.Repository.Hierarchy.Logger hierarchyLogger = (log4net.Repository.Hierarchy.Logger)newLogger.Logger;
            hierarchyLogger.Level = constMinLevel;
            hierarchyLogger.AddAppender(this.debugAppender);
            hierarchyLogger.AddAppender(this.rollerAppender);
            
            // Marks the repository as configured although no configuration file was read, so
            // log4net does not treat it as unconfigured.
            hierarchy.Configured = true;
        }

        #endregion

        #region -Properties-

        #region --DebugLevelMin--

        /// <summary>
        /// The getter maps the filter's current lower bound back through GetLevel under the
        /// monitor. The setter ignores NotChanged, so a caller can pass a whole set of levels and
        /// change only some; any other value replaces the bound under the monitor. Example: setting
        /// Debug lets the debug filter accept Debug, yet the logger level still holds back anything
        /// below Info.
        /// </summary>
        internal ELRARIOLoggingLevel DebugLevelMin
        {
            get
            {
                this.monitor.Enter();
                try
                {
                    return GetLevel(this.debugFilter.LevelMin);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
            set
            {
                if (value == ELRARIOLoggingLevel.NotChanged)
                {
                    return;
                }
                this.monitor.Enter();
                try
                {
                    this.debugFilter.LevelMin = GetLevel(value);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
        }

        #endregion

        #region --DebugLevelMax---

        /// <summary>
        /// Same pattern as DebugLevelMin, acting on the upper bound of the debug output filter.
        /// </summary>
        internal ELRARIOLoggingLevel DebugLevelMax
        {
            get
            {
                this.monitor.Enter();
                try
                {
                    return GetLevel(this.debugFilter.LevelMax);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
            set
            {
                if (value == ELRARIOLoggingLevel.NotChanged)
                {
                    return;
                }
                this.monitor.Enter();
                try
                {
                    this.debugFilter.LevelMax = GetLevel(value);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
        }

        #endregion

        #region --RollerLevelMin---

        /// <summary>
        /// Same pattern, on the lower bound of the rolling file filter; raising it to Error keeps
        /// warnings out of the file.
        /// </summary>
        internal ELRARIOLoggingLevel RollerLevelMin
        {
            get
            {
                this.monitor.Enter();
                try
                {
                    return GetLevel(this.rollerFilter.LevelMin);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
            set
            {
                if (value == ELRARIOLoggingLevel.NotChanged)
                {
                    return;
                }
                this.monitor.Enter();
                try
                {
                    this.rollerFilter.LevelMin = GetLevel(value);                 
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
        }

        #endregion

        #region --RollerLevelMax---

        /// <summary>
        /// Same pattern, on the upper bound of the rolling file filter.
        /// </summary>
        internal ELRARIOLoggingLevel RollerLevelMax
        {
            get
            {
                this.monitor.Enter();
                try
                {
                    return GetLevel(this.rollerFilter.LevelMax);
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
            set
            {
                if (value == ELRARIOLoggingLevel.NotChanged)
                {
                    return;
                }
                this.monitor.Enter();
                try
                {
                    this.rollerFilter.LevelMax = GetLevel(value);              
                }
                finally
                {
                    this.monitor.Exit();
                }
            }
        }

        #endregion

        #region --LogFileName---

        internal string LogFileName
        {
            get
            {
               // Strips the directory prefix to give back just the file name set through the
               // attributes. The active appender holds the full form of the path.
               return this.rollerAppender.File.Replace(Path.GetFullPath(constRollerDir),string.Empty);
            }
            set
            {
                // The appender is activated again, so it closes the old file and writes to the new.
                this.rollerAppender.File = constRollerDir + value;
                this.rollerAppender.ActivateOptions();
            }
        }

        #endregion

        #endregion

        #region -Methods-

        #region --Get--

        /// <summary>
        /// Looks the logger up by its GUID name on each call, so every call returns the same
        /// instance that the constructor configured.
        /// </summary>
        internal ILog Get()
        {
            this.monitor.Enter();
            try
            {
                return LogManager.GetLogger(this.logName);
            }
            finally
            {
                this.monitor.Exit();
            }
        }
        #endregion

        #region --GetLevel--

        /// <summary>
        /// One-to-one mapping. NotChanged and any value not listed give null, which as a filter
        /// bound means no limit on that side.
        /// </summary>
        private log4net.Core.Level GetLevel(ELRARIOLoggingLevel level)
        {
            switch(level)
            {
                case ELRARIOLoggingLevel.Alert:
                    return log4net.Core.Level.Alert;
                case ELRARIOLoggingLevel.All:
                    return log4net.Core.Level.All;
                case ELRARIOLoggingLevel.Critical:
                    return log4net.Core.Level.Critical;
                case ELRARIOLoggingLevel.Debug:
                    return log4net.Core.Level.Debug;
                case ELRARIOLoggingLevel.Emergency:
                    return log4net.Core.Level.Emergency;
                case ELRARIOLoggingLevel.Error:
                    return log4net.Core.Level.Error;
                case ELRARIOLoggingLevel.Fatal:
                    return log4net.Core.Level.Fatal;
                case ELRARIOLoggingLevel.Fine:
                    return log4net.Core.Level.Fine;
                case ELRARIOLoggingLevel.Finer:
                    return log4net.Core.Level.Finer;
                case ELRARIOLoggingLevel.Finest:
                    return log4net.Core.Level.Finest;
                case ELRARIOLoggingLevel.Info:
                    return log4net.Core.Level.Info;
                case ELRARIOLoggingLevel.Notice:
                    return log4net.Core.Level.Notice;
                case ELRARIOLoggingLevel.Off:
                    return log4net.Core.Level.Off;
                case ELRARIOLoggingLevel.Severe:
                    return log4net.Core.Level.Severe;
                case ELRARIOLoggingLevel.Trace:
                    return log4net.Core.Level.Trace;
                case ELRARIOLoggingLevel.Verbose:
                    return log4net.Core.Level.Verbose;
                case ELRARIOLoggingLevel.Warn:
                    return log4net.Core.Level.Warn;
                case ELRARIOLoggingLevel.NotChanged:
                default:
                    return null;
            }
        }
        #endregion

        #region --GetLevel--

        /// <summary>
        /// Reverse mapping. Null or any unlisted level reads back as NotChanged.
        /// </summary>
        private ELRARIOLoggingLevel GetLevel(log4net.Core.Level level)
        {
            // Checks run in a fixed order and the first match returns; a null level matches none
            // of them and falls through to NotChanged.
            if (level == log4net.Core.Level.Alert)
            {
                return ELRARIOLoggingLevel.Alert;
            }
            else if (level == log4net.Core.Level.All)
            {
                return ELRARIOLoggingLevel.All;
            }
            else if (level == log4net.Core.Level.Critical)
            {
                return ELRARIOLoggingLevel.Critical;
            }
            else if (level == log4net.Core.Level.Debug)
            {
                return ELRARIOLoggingLevel.Debug;
            }
            else if (level == log4net.Core.Level.Emergency)
            {
                return ELRARIOLoggingLevel.Emergency;
            }
            else if (level == log4net.Core.Level.Error)
            {
                return ELRARIOLoggingLevel.Error;
            }
            else if (level == log4net.Core.Level.Fatal)
            {
                return ELRARIOLoggingLevel.Fatal;
            }
            else if (level == log4net.Core.Level.Fine)
            {
                return ELRARIOLoggingLevel.Fine;
            }
            else if (level == log4net.Core.Level.Finer)
            {
                return ELRARIOLoggingLevel.Finer;
            }
            else if (level == log4net.Core.Level.Finest)
            {
                return ELRARIOLoggingLevel.Finest;
            }
            else if (level == log4net.Core.Level.Info)
            {
                return ELRARIOLoggingLevel.Info;
            }
            else if (level == log4net.Core.Level.Notice)
            {
                return ELRARIOLoggingLevel.Notice;
            }
            else if (level == log4net.Core.Level.Off)
            {
                return ELRARIOLoggingLevel.Off;
            }
            else if (level == log4net.Core.Level.Trace)
            {
                return ELRARIOLoggingLevel.Trace;
            }
            else if (level == log4net.Core.Level.Verbose)
            {
                return ELRARIOLoggingLevel.Verbose;
            }
            else if (level == log4net.Core.Level.Warn)
            {
                return ELRARIOLoggingLevel.Warn;
            }
            else if (level == log4net.Core.Level.Severe)
            {
                return ELRARIOLoggingLevel.Severe;
            }
           
            return ELRARIOLoggingLevel.NotChanged;
        }
        #endregion

        #endregion
    }
}
