/*
 * Reads configuration attributes by reflection, first from the entry assembly's entry point method
 * and, if none is found there, from the type that declares that method. Each group of settings is
 * loaded on the first read of any of its properties and then cached behind a flag. If no attribute
 * is found, or the lookup throws, the default from DefaultsAndConstants stays in place. GetMonitor
 * picks the monitor implementation for a lock type.
 */
using System;
using ELRARIO.Attributes.Common;
using ELRARIO.Internal.Monitor;
using System.Reflection;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Attributes.SOA;

namespace ELRARIO.Internal
{
    internal static class MainAttributes
    {
        #region Common Attributes
        /// <summary>
        /// Set by LoadLockType after the lookup, whether or not an attribute was found, so the
        /// reflection runs once.
        /// </summary>
        private static bool lockTypeLoaded = false;
        private static ELRARIOLockType lockType = DefaultsAndConstants.defaultLockType;
        internal static ELRARIOLockType LockType
        {
            get
            {
                if (!lockTypeLoaded)
                {
                    LoadLockType();
                }

                return lockType;
            }
        }

        private static bool useInvokeLoaded = false;
        private static bool useInvoke = DefaultsAndConstants.defaultUseInvoke;
        internal static bool UseInvoke
        {
            get
            {
                if (!useInvokeLoaded)
                {
                    LoadUseInvoke();
                }

                return useInvoke;
            }
        }

        /// <summary>
        /// Cached result of LoadDataConvertionType; the spelling of the names is the one used
        /// throughout this class.
        /// </summary>
        private static bool dataConvertionLoaded = false;
        private static ELRARIODataConversionType dataConvertionType = DefaultsAndConstants.defaultDataConversionType;
        internal static ELRARIODataConversionType DataConvertionType
        {
            get
            {
                if (!dataConvertionLoaded)
                {
                    LoadDataConvertionType();
                }
                return dataConvertionType;
            }
        }

        private static bool useCompressionLoaded = false;
        private static bool useCompression = DefaultsAndConstants.defaultUseCompression;
        internal static bool UseCompression
        {
            get
            {
                if (!useCompressionLoaded)
                {
                    LoadUseCompression();
                }

                return useCompression;
            }
        }

        #endregion

        #region SOA Attributes
        /// <summary>
        /// One flag covers the three connection values, because LoadConnectionSettings fills them
        /// all from a single ELRARIOConnection attribute; the first read of any of the three loads
        /// all of them.
        /// </summary>
        private static bool connectionSettingsLoaded = false;
        private static long reconnectionInterval = DefaultsAndConstants.defaultReconnectionInterval;
        internal static long ReconnectionInterval
        {
            get
            {
                if (!connectionSettingsLoaded)
                {
                    LoadConnectionSettings();
                }

                return reconnectionInterval;
            }
        }

        private static long resubscriptionInterval = DefaultsAndConstants.defaultResubscriptionInterval;
        internal static long ResubscriptionInterval
        {
            get
            {
                if (!connectionSettingsLoaded)
                {
                    LoadConnectionSettings();
                }

                return resubscriptionInterval;
            }
        }

        /// <summary>
        /// Taken from the attribute's feedAdapterPath member; until it is loaded, this holds the
        /// default path.
        /// </summary>
        private static string feedAdapterPath = DefaultsAndConstants.DefaultFeedAdapterPath;
        internal static string FeedAdapterPath
        {
            get
            {
                if (!connectionSettingsLoaded)
                {
                    LoadConnectionSettings();
                }

                return feedAdapterPath;
            }
        }
        #endregion

        #region Logging Attributes
        /// <summary>
        /// One flag covers all logging values, since a single ELRARIOLogging attribute supplies them
        /// together.
        /// </summary>
        private static bool loggingLoaded = false;
        private static ELRARIOLoggingLevel debugLevelMin = DefaultsAndConstants.defaultDebugLevelMin;
        internal static ELRARIOLoggingLevel DebugLevelMin
        {
            get
            {
                if (!loggingLoaded)
                {
                    LoadLogging();
                }

                return debugLevelMin;
            }
        }

        private static ELRARIOLoggingLevel debugLevelMax = DefaultsAndConstants.defaultDebugLevelMax;
        internal static ELRARIOLoggingLevel DebugLevelMax
        {
            get
            {
                if (!loggingLoaded)
                {
                    LoadLogging();
                }

                return debugLevelMax;
            }
        }

        private static ELRARIOLoggingLevel rollerLevelMin = DefaultsAndConstants.defaultRollerLevelMin;
        internal static ELRARIOLoggingLevel RollerLevelMin
        {
            get
            {
                if (!loggingLoaded)
                {
                    LoadLogging();
                }

                return rollerLevelMin;
            }
        }

        private static ELRARIOLoggingLevel rollerLevelMax = DefaultsAndConstants.defaultRollerLevelMax;
        internal static ELRARIOLoggingLevel RollerLevelMax
        {
            get
            {
                if (!loggingLoaded)
                {
                    LoadLogging();
                }

                return rollerLevelMax;
            }
        }

        private static string logFileName = DefaultsAndConstants.defaultLogFileName;
        internal static string LogFileName
        {
            get
            {
                if (!loggingLoaded)
                {
                    LoadLogging();
                }

                return logFileName;
            }
        }
        #endregion

        #region CSSA attributes
        /// <summary>
        /// Filled from ELRARIOMode.ELRARIOModeKind by LoadModeType.
        /// </summary>
        private static bool modeTypeLoaded = false;
        private static ELRARIOModeType modeType = DefaultsAndConstants.defaultModeType;
        internal static ELRARIOModeType ModeType
        {
            get
            {
                if (!modeTypeLoaded)
                {
                    LoadModeType();
                }

                return modeType;
            }
        }

        private static bool licenseLoaded = false;
        /// <summary>
        /// Stays 0 when no ELRARIOLicense attribute is present.
        /// </summary>
        private static ulong licenseCRC = 0;
        /// <summary>
        /// When the attribute is present, this is a CRC computed over the 16 bytes of the
        /// attribute's GUID key.
        /// </summary>
        internal static ulong LicenseCRC
        {
            get
            {
                if (!licenseLoaded)
                {
                    LoadLicense();
                }

                return licenseCRC;
            }
        }
        #endregion

        /// <summary>
        /// Any lock type other than Native gets a ManagedMonitor.
        /// </summary>
        internal static IMonitor GetMonitor(ELRARIOLockType lockType)
        {
            if (lockType == ELRARIOLockType.Native)
            {
                // A new monitor instance is built on each call, so callers that need to share one
                // must keep it themselves.
                return new NativeMonitor();
            }
            else
            {
                return new ManagedMonitor();
            }
        }

        /// <summary>
        /// Lookup order, for example: with Main declared in class Program, an ELRARIOLock on Main
        /// wins; if Main has none, the one on Program is used; if neither has one, the default
        /// remains.
        /// </summary>
        private static void LoadLockType()
        {
            try
            {
                // The inherit flag on GetCustomAttributes is ignored for methods, so only
                // attributes placed directly on the entry point count here.
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOLock), true);
                // Only the first matching attribute is read.
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    lockType = ((ELRARIOLock)attributes[0]).ELRARIOLockKind;
                }
                else
                {
                    // The fallback is the class that contains the entry point, searched with
                    // inheritance.
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOLock), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        lockType = ((ELRARIOLock)attributes[0]).ELRARIOLockKind;
                    }
                }
            }
            catch { }

            // Assembly.GetEntryAssembly can return null, for example under an unmanaged host; the
            // resulting exception is swallowed above and the default is kept. The flag is set
            // anyway, so a failed lookup is not retried.
            lockTypeLoaded = true;
        }

        /// <summary>
        /// Same method-then-declaring-type lookup as LoadLockType, for ELRARIOInvoke.UseInvoke.
        /// </summary>
        private static void LoadUseInvoke()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOInvoke), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    useInvoke = ((ELRARIOInvoke)attributes[0]).UseInvoke;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOInvoke), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        useInvoke = ((ELRARIOInvoke)attributes[0]).UseInvoke;
                    }
                }
            }
            catch { }

            useInvokeLoaded = true;
        }

        /// <summary>
        /// Same lookup order, for ELRARIODataConversion.DataConversionType.
        /// </summary>
        private static void LoadDataConvertionType()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIODataConversion), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    dataConvertionType = ((ELRARIODataConversion)attributes[0]).DataConversionType;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIODataConversion), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        dataConvertionType = ((ELRARIODataConversion)attributes[0]).DataConversionType;
                    }
                }
            }
            catch { }

            dataConvertionLoaded = true;
        }

        /// <summary>
        /// Same lookup order, for ELRARIOCompression.UseCompression.
        /// </summary>
        private static void LoadUseCompression()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOCompression), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    useCompression = ((ELRARIOCompression)attributes[0]).UseCompression;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOCompression), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        useCompression = ((ELRARIOCompression)attributes[0]).UseCompression;
                    }

                }
            }
            catch { }

            useCompressionLoaded = true;
        }

        /// <summary>
        /// All three values come from the same attribute instance. An attribute on the entry point
        /// hides one on the declaring type completely, for all three values.
        /// </summary>
        private static void LoadConnectionSettings()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOConnection), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    ELRARIOConnection connection = (ELRARIOConnection)attributes[0];
                    reconnectionInterval = connection.ELRARIOReconnectInterval;
                    resubscriptionInterval = connection.ELRARIOResubscriptionInterval;
                    feedAdapterPath = connection.feedAdapterPath;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOConnection), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        ELRARIOConnection connection = (ELRARIOConnection)attributes[0];
                        reconnectionInterval = connection.ELRARIOReconnectInterval;
                        resubscriptionInterval = connection.ELRARIOResubscriptionInterval;
                        feedAdapterPath = connection.feedAdapterPath;
                    }
                }
            }
            catch { }

            connectionSettingsLoaded = true;
        }

        /// <summary>
        /// Reads the five logging values from one ELRARIOLogging attribute, method first and then
        /// declaring type; a method-level attribute replaces the class-level one as a whole.
        /// </summary>
        private static void LoadLogging()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOLogging), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    ELRARIOLogging logging = (ELRARIOLogging)attributes[0];
                    debugLevelMin = logging.ELRARIODebugLevelMin;
                    debugLevelMax = logging.ELRARIODebugLevelMax;
                    rollerLevelMin = logging.ELRARIORollerLevelMin;
                    rollerLevelMax = logging.ELRARIORollerLevelMax;
                    logFileName = logging.ELRARIOLogFileName;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOLogging), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        ELRARIOLogging logging = (ELRARIOLogging)attributes[0];
                        debugLevelMin = logging.ELRARIODebugLevelMin;
                        debugLevelMax = logging.ELRARIODebugLevelMax;
                        rollerLevelMin = logging.ELRARIORollerLevelMin;
                        rollerLevelMax = logging.ELRARIORollerLevelMax;
                        logFileName = logging.ELRARIOLogFileName;
                    }

                }
            }
            catch { }

            loggingLoaded = true;
        }

        /// <summary>
        /// Same lookup order, for ELRARIOMode.ELRARIOModeKind.
        /// </summary>
        private static void LoadModeType()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOMode), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    modeType = ((ELRARIOMode)attributes[0]).ELRARIOModeKind;
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOMode), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        modeType = ((ELRARIOMode)attributes[0]).ELRARIOModeKind;
                    }
                }
            }
            catch { }

            modeTypeLoaded = true;
        }

        /// <summary>
        /// Hashes the GUID key of ELRARIOLicense, found on the method first and then on the
        /// declaring type; with no attribute, licenseCRC keeps its value.
        /// </summary>
        private static void LoadLicense()
        {
            try
            {
                MemberInfo info = System.Reflection.Assembly.GetEntryAssembly().EntryPoint;
                object[] attributes = info.GetCustomAttributes(typeof(ELRARIOLicense), true);
                if (attributes.Length > 0 && attributes[0] != null)
                {
                    Guid guid = ((ELRARIOLicense)attributes[0]).GuidKey;
                    // Guid.ToByteArray yields 16 bytes, and GenerateCRC is computed over exactly
                    // those bytes.
                    licenseCRC = CRCGenerator.GenerateCRC(guid.ToByteArray());
                }
                else
                {
                    attributes = info.DeclaringType.GetCustomAttributes(typeof(ELRARIOLicense), true);
                    if (attributes.Length > 0 && attributes[0] != null)
                    {
                        licenseCRC = CRCGenerator.GenerateCRC(((ELRARIOLicense)attributes[0]).GuidKey.ToByteArray());
                    }
                }
            }
            catch { }
        }
    }
}
