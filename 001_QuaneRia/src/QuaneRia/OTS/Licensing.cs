/*
 * Static pass-through wrappers over native licensing calls. They check the time left for a feature
 * in a license file, add licensing info, and run a simple license check keyed by a crc and a
 * message title.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaneRia.OTS
{
    class Licensing
    {
        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern LicensingResult MH_Licensing_getTimeLeft(string feature, string licenseFile, out long timeLeft);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_Licensing_addLicensingInfo(string feature, string licenseFile);

        [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
        static extern bool MH_CheckSimpleLicense(UInt64 crc, string msgTitle);


        public static LicensingResult GetTimeLeft(string feature, string licenseFile, out long timeLeft)
        {
            return MH_Licensing_getTimeLeft(feature, licenseFile, out timeLeft);
        }

        public static bool AddLicensingInfo(string feature, string licenseFile)
        {
            return MH_Licensing_addLicensingInfo(feature, licenseFile);
        }

        /// <summary>
        /// The bool returned by the native check is discarded, so this method reports nothing to
        /// its caller.
        /// </summary>
        public static void EnterSimpleLicensing(UInt64 crc, string title)
        {
            MH_CheckSimpleLicense(crc, title);
        }
    }
}
