/*
 * Holds the library's fallback settings in one static class: credentials and keys, reconnection
 * and resubscription intervals, logging ranges and file name, lock and conversion types, and the
 * mode. Most values are readonly; the logging defaults and the stored feed adapter path are not.
 * The feed adapter path is the one computed value: it is obtained from DLLManager.LoadLibrary on
 * first read and then kept in a static field for the rest of the process.
 */
using System;

namespace ELRARIO.Internal
{
    /// <summary>
    /// This class is all about the DefaultAndConstants of file.
    /// </summary>
    internal static class DefaultsAndConstants
    {
        #region -Variables-

        #region --RSA----

        /// <summary>
        /// Default encrypt key for a ELRARIOClient; the client attribute starts with this value until
        /// ELRARIOClientEncryptKey is set.
        /// </summary>
        internal static readonly string defaultClientKey = "CLIENT_KEY_PLACEHOLDER";
        internal static readonly string defaultServerKey = "SERVER_KEY_PLACEHOLDER";
        internal static readonly string defaultUsername = "username";
        internal static readonly string defaultPassword = "password";

        #endregion

        #region --IMonitor--

        internal static readonly long defaultReconnectionInterval = 10000;

        #endregion

        #region --FeedAdapter---
        //make it his own because they will always need a feedAdapter to run
        private static string defaultFeedAdapterPath = String.Empty;
        private static readonly string defaultFeedAdapterResource = "ELRARIO.x86.QuaneRiaFeedAdapters.dll";
        private static readonly string defaultFeedAdapterResource64 = "ELRARIO.x64.QuaneRiaFeedAdapters.dll";
        internal static readonly string defaultFeedAdapterDisplayPath = "FeedAdapter.dll";
        /// <summary>
        /// Lazily resolves the feed adapter library. The first read picks the resource that matches
        /// the process bitness, hands it to DLLManager.LoadLibrary with the name FeedAdapter.dll,
        /// and stores the returned path. Later reads return the stored path; only a null or empty
        /// result makes the next read try again.
        /// </summary>
        internal static string DefaultFeedAdapterPath
        {
            get
            {
                if (String.IsNullOrEmpty(defaultFeedAdapterPath))
                {
                    string resource = defaultFeedAdapterResource;
                    // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the x64
                    // resource is chosen only when running as 64-bit.
                    if (IntPtr.Size == 8)
                    {
                        resource = defaultFeedAdapterResource64;
                    }

                    defaultFeedAdapterPath = DLLManager.LoadLibrary(resource, "FeedAdapter.dll");
                }

                return defaultFeedAdapterPath;
            }
        }

        #endregion

        #region --MDSubscription---

        internal static readonly long defaultResubscriptionInterval = 10000;

        #endregion

        #region --Logging--

        /// <summary>
        /// The debug output range starts as Info to Fatal and the rolling file range as Warn to
        /// Fatal, so by default the file gets only warnings and worse. These fields are not
        /// readonly and can be changed at run time.
        /// </summary>
        internal static ELRARIO.Attributes.Common.ELRARIOLoggingLevel defaultDebugLevelMin = Attributes.Common.ELRARIOLoggingLevel.Info;
        internal static ELRARIO.Attributes.Common.ELRARIOLoggingLevel defaultDebugLevelMax = Attributes.Common.ELRARIOLoggingLevel.Fatal;
        internal static ELRARIO.Attributes.Common.ELRARIOLoggingLevel defaultRollerLevelMin = Attributes.Common.ELRARIOLoggingLevel.Warn;
        internal static ELRARIO.Attributes.Common.ELRARIOLoggingLevel defaultRollerLevelMax = Attributes.Common.ELRARIOLoggingLevel.Fatal;
        internal static string defaultLogFileName = "ELRARIO.log";

        #endregion

        #region --Managers----

        internal static readonly ELRARIO.Attributes.Common.ELRARIOLockType defaultLockType = Attributes.Common.ELRARIOLockType.Managed;
        internal static readonly ELRARIO.Attributes.Common.ELRARIODataConversionType defaultDataConversionType = Attributes.Common.ELRARIODataConversionType.Managed;
        internal static readonly bool defaultUseInvoke = true;
        internal static readonly bool defaultUseCompression = false;

        #endregion

        #region --Mode--

        internal static readonly ELRARIO.Attributes.CSSA.ELRARIOModeType defaultModeType = Attributes.CSSA.ELRARIOModeType.NonSecure;

        #endregion
        #endregion
    }
}
