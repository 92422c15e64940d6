using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ELRARIOFile;
using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;
using ELRARIOFile.Enums;
using Xunit;
using Wizards = ELRARIO.Wizard.WizardManager.WizardManager;
using D = WizardManager.Tests.WizardDriver;

namespace WizardManager.Tests
{
    public class WizardTests : IDisposable
    {
        private readonly string settings = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N") + ".dat");
        private readonly Dictionary<string, string> replacements = new Dictionary<string, string>();

        public void Dispose()
        {
            if (File.Exists(settings)) File.Delete(settings);
        }

        private static readonly string[] ClientKeys = { "//$clientmainfuncattributes$", "//$clientnewevents$", "//$clientnewfunctions$",
            "//$clientclasstributes$", "//$clientconstructor$", "//$clientproperties$", "//$clientconestablishedfunc$" };
        private static readonly string[] ServerKeys = { "//$servermainfuncattributes$", "//$servernewevents$", "//$servernewfunctions$",
            "//$serverclasstributes$", "//$serverconstructor$", "//$serverproperties$" };

        /// <summary>
        /// The service page, then the CSSA security and authentication pages as given.
        /// </summary>
        private static WizardDriver CSSAStart(Action<Form> security, Action<Form> authentication)
        {
            return new WizardDriver()
                .Click("btnNext")
                .Next(w => { D.Type(w, "tbServiceName", "Quotes"); D.Type(w, "tbServiceURL", "tcp://127.0.0.1:9000"); })
                .Next(security)
                .Next(authentication);
        }

        /// <summary>
        /// The logging, synchronization and message pages, then Finish.
        /// </summary>
        private static WizardDriver CommonEnd(WizardDriver driver)
        {
            return driver
                .Next(w =>
                {
                    D.Select(w, "cbDebugMin", LoggingLevel.Warn);
                    D.Select(w, "cbDebugMax", LoggingLevel.Critical);
                    D.Select(w, "cbRollingMin", LoggingLevel.Info);
                    D.Select(w, "cbRollingMax", LoggingLevel.Fatal);
                    D.Type(w, "tbFileName", "wizard.log");
                })
                .Next(w => D.Check(w, "rbLockNative", true))
                .Step(w => { D.AddRow(w, "Price", "price", "double", true); D.AddRow(w, "Symbol", "symbol", "string", false); })
                .Click("btnFinish");
        }

        private static void Secure(Form w)
        {
            D.Check(w, "rbSecure", true);
            D.Check(w, "cbUseDefaults", false);
            D.Type(w, "tbClientKey", "0A1B-2C3D");
            D.Type(w, "tbServerKey", "4E5F-6A7B");
        }

        private static void Authenticated(Form w)
        {
            D.Check(w, "rbAuthentication", true);
            D.Type(w, "tbUsername", "alice");
            D.Check(w, "cbUsernameIsProperty", false);
            D.Type(w, "tbPassword", "secret");
            D.Check(w, "cbPasswordIsProperty", false);
        }

        private static void AssertCommon(Dictionary<string, string> replacements, string mainKey, ModeType mode)
        {
            Assert.Contains("ELRARIODebugLevelMin = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.Warn", replacements[mainKey]);
            Assert.Contains("ELRARIORollerLevelMax = ELRARIO.Attributes.Common.ELRARIOLoggingLevel.Fatal", replacements[mainKey]);
            Assert.Contains("ELRARIOLogFileName = \"wizard.log\"", replacements[mainKey]);
            Assert.Contains("ELRARIOLockType.Native", replacements[mainKey]);
            Assert.Contains("ELRARIOModeType." + mode + ")", replacements[mainKey]);
            Assert.Contains("\t\t[ELRARIO.Attributes.Data.ELRARIOProperty(ELRARIOPropertyName = \"Price\")]" + Environment.NewLine
                + "\t\tpublic double price { get; set; }" + Environment.NewLine, replacements["//$messageproperties$"]);
            Assert.Contains("\t\t[ELRARIO.Attributes.Data.ELRARIOProperty(ELRARIOPropertyName = \"Symbol\")]" + Environment.NewLine
                + "\t\tpublic string symbol;" + Environment.NewLine, replacements["//$messageproperties$"]);
        }

        private static void AssertData(CSSAData data, ModeType mode)
        {
            Assert.Equal(mode, data.Mode);
            Assert.Equal("Quotes", data.DataService.ServiceName.Value);
            Assert.Equal("tcp://127.0.0.1:9000", data.DataService.ServiceURL.Value);
            Assert.Equal(LoggingLevel.Warn, data.DataLogging.DebugMin);
            Assert.Equal("wizard.log", data.DataLogging.RollingFileName);
            Assert.True(data.DataSync.IsNative);
            Assert.Equal(new[] { "price", "symbol" }, data.DataMessage.Data.Select(d => d.DataName));
        }

        [Fact]
        public void CSSAWizardFillsClientAndServerReplacements()
        {
            CSSAData data = null;
            WizardDriver driver = CommonEnd(CSSAStart(Secure, Authenticated));
            Assert.True(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Equal(ClientKeys.Concat(ServerKeys).Concat(new[] { "//$messageproperties$" }).OrderBy(k => k), replacements.Keys.OrderBy(k => k));
            AssertCommon(replacements, "//$clientmainfuncattributes$", ModeType.SecureAuthentication);
            AssertCommon(replacements, "//$servermainfuncattributes$", ModeType.SecureAuthentication);
            Assert.Contains("ELRARIOServiceName = \"Quotes\"", replacements["//$clientclasstributes$"]);
            Assert.Contains("ELRARIOClientUsername = \"alice\"", replacements["//$clientclasstributes$"]);
            Assert.Contains("ELRARIOClientPassword = \"secret\"", replacements["//$clientclasstributes$"]);
            Assert.Contains("ELRARIOClientEncryptKey = \"0A1B-2C3D\"", replacements["//$clientclasstributes$"]);
            Assert.Contains("ELRARIOServerDecryptKey = \"4E5F-6A7B\"", replacements["//$serverclasstributes$"]);
            Assert.Equal(new[] { "Authentication Settings" }, driver.Titles.Where(t => t.StartsWith("Auth")).Distinct());

            AssertData(data, ModeType.SecureAuthentication);
            Assert.Equal("alice", data.Username.Value);
            Assert.Equal("0A1B-2C3D", data.ClientKey.Value);
            Assert.Equal("4E5F-6A7B", data.ServerKey.Value);
        }

        [Fact]
        public void ClientWizardFillsClientReplacements()
        {
            CSSAData data = null;
            WizardDriver driver = CommonEnd(CSSAStart(w => { }, Authenticated));
            Assert.True(driver.Run(() => Wizards.ShowClientWizard(replacements, out data)));

            Assert.Equal(ClientKeys.Concat(new[] { "//$messageproperties$" }).OrderBy(k => k), replacements.Keys.OrderBy(k => k));
            AssertCommon(replacements, "//$clientmainfuncattributes$", ModeType.NonSecureAuthentication);
            Assert.Contains("ELRARIOClientUsername = \"alice\"", replacements["//$clientclasstributes$"]);
            Assert.DoesNotContain("this.isConnected = true;", replacements["//$clientconestablishedfunc$"]);
            AssertData(data, ModeType.NonSecureAuthentication);
        }

        [Fact]
        public void ServerWizardWritesTheServerKeyAsAProperty()
        {
            CSSAData data = null;
            WizardDriver driver = CommonEnd(CSSAStart(w => { Secure(w); D.Check(w, "cbServerKeyIsProperty", true); }, w => { }));
            Assert.True(driver.Run(() => Wizards.ShowServerWizard(replacements, out data)));

            Assert.Equal(ServerKeys.Concat(new[] { "//$messageproperties$" }).OrderBy(k => k), replacements.Keys.OrderBy(k => k));
            AssertCommon(replacements, "//$servermainfuncattributes$", ModeType.Secure);
            Assert.Contains("public string DecryptKey { get; set; }", replacements["//$serverproperties$"]);
            Assert.Contains("this.DecryptKey = \"4E5F-6A7B\";", replacements["//$serverconstructor$"]);
            Assert.DoesNotContain("ELRARIOServerDecryptKey", replacements["//$serverclasstributes$"]);
            AssertData(data, ModeType.Secure);
            Assert.True(data.ServerKey.IsProperty);
        }

        [Fact]
        public void SOAWizardFillsTopicAndConnectionReplacements()
        {
            SOAData data = null;
            WizardDriver driver = CommonEnd(new WizardDriver()
                .Click("btnNext")
                .Next(w => { D.Type(w, "tbServiceName", "Quotes"); D.Type(w, "tbServiceURL", "tcp://127.0.0.1:9000"); })
                .Next(w => { D.Type(w, "tbEventTopic", "Prices"); D.Check(w, "cbEventTopicIsProperty", false); })
                .Next(w =>
                {
                    D.Check(w, "cbFeedUseDefaults", false);
                    D.Type(w, "tbFeedAdapterPath", @"C:\adapters\feed.dll");
                    D.Check(w, "cbIntervalsUseDefaults", false);
                    D.Type(w, "tbIntervalReconnect", "1500");
                    D.Type(w, "tbIntervalResubscription", "2500");
                }));
            Assert.True(driver.Run(() => Wizards.ShowSOAWizard(replacements, out data)));

            Assert.Equal(new[] { "//$consumermainfuncattributes$", "//$providermainfuncattributes$", "//$soaeventattributes$",
                "//$consumerclasstributes$", "//$providerclasstributes$", "//$soaconstructor$", "//$soaproperties$", "//$messageproperties$" }
                .OrderBy(k => k), replacements.Keys.OrderBy(k => k));
            AssertCommon2(replacements["//$providermainfuncattributes$"]);
            Assert.Contains("Prices", replacements["//$soaeventattributes$"]);
            Assert.Equal("Prices", data.TopicName.Value);
            Assert.Equal(@"C:\adapters\feed.dll", data.PathAdapter);
            Assert.Equal(1500, data.ReconnectionInterval);
            Assert.Equal(2500, data.ResubscriptionInterval);
            Assert.Equal(new[] { "price", "symbol" }, data.DataMessage.Data.Select(d => d.DataName));
        }

        private static void AssertCommon2(string main)
        {
            // The generated literal escapes the path's backslashes.
            Assert.Contains("ELRARIOFeedAdapterPath = \"C:\\\\adapters\\\\feed.dll\"", main);
            Assert.Contains("1500", main);
            Assert.Contains("2500", main);
            Assert.Contains("ELRARIOLockType.Native", main);
        }

        [Fact]
        public void LoadedCSSASettingsAreShownAndKept()
        {
            CSSAData saved = new CSSAData(CSSAWizardType.Both);
            saved.SetSecure(true);
            saved.SetAuthentication(true);
            saved.SetKeys("0A1B-2C3D", true, "4E5F-6A7B", false);
            saved.SetUsername("bob", true, "hidden", false);
            saved.DataService.SetServiceAndURL("Loaded", true, "tcp://loaded:1", false);
            saved.DataMessage.Add("Qty", "qty", "int", false);
            Assert.True(FileManager.DumpToFile(settings, saved));

            CSSAData data = null;
            string shownUser = null, shownService = null;
            bool secureShown = false;
            WizardDriver driver = new WizardDriver()
                .Next(w => { D.Check(w, "cbUseFromFile", true); D.Type(w, "tbFilePath", settings); })
                .Next(w => shownService = D.Find<TextBox>(w, "tbServiceName").Text)
                .Next(w => secureShown = D.Find<RadioButton>(w, "rbSecure").Checked)
                .Next(w => shownUser = D.Find<TextBox>(w, "tbUsername").Text)
                .Click("btnNext").Click("btnNext").Click("btnFinish");
            Assert.True(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Equal("Loaded", shownService);
            Assert.True(secureShown);
            Assert.Equal("bob", shownUser);
            Assert.Equal(ModeType.SecureAuthentication, data.Mode);
            Assert.True(data.DataService.ServiceName.IsProperty);
            Assert.False(data.DataService.ServiceURL.IsProperty);
            Assert.True(data.ClientKey.IsProperty);
            Assert.True(data.Username.IsProperty);
            Assert.Equal("hidden", data.Password.Value);
            Assert.Equal(new[] { "qty" }, data.DataMessage.Data.Select(d => d.DataName));
            Assert.Single(Regex.Matches(replacements["//$messageproperties$"], "public int qty;").Cast<Match>());
        }

        [Fact]
        public void TickingDefaultKeysReplacesLoadedKeys()
        {
            CSSAData saved = new CSSAData(CSSAWizardType.Both);
            saved.SetSecure(true);
            saved.SetKeys("0A1B-2C3D", true, "4E5F-6A7B", false);
            Assert.True(FileManager.DumpToFile(settings, saved));

            CSSAData data = null;
            WizardDriver driver = new WizardDriver()
                .Next(w => { D.Check(w, "cbUseFromFile", true); D.Type(w, "tbFilePath", settings); })
                .Click("btnNext")
                .Next(w => D.Check(w, "cbUseDefaults", true))
                .Click("btnNext").Click("btnNext").Click("btnNext").Click("btnFinish");
            Assert.True(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Equal(ModeType.Secure, data.Mode);
            Assert.Equal(string.Empty, data.ClientKey.Value);
            Assert.Equal(string.Empty, data.ServerKey.Value);
            Assert.DoesNotContain("0A1B-2C3D", replacements["//$clientconstructor$"]);
        }

        [Fact]
        public void LoadedSOASettingsAreShownAndKept()
        {
            SOAData saved = new SOAData();
            saved.SetEventTopic("Loaded", true);
            saved.SetFeedAdapter(false, "/opt/loaded.so");
            saved.SetIntervals(false, 700, 800);
            saved.DataService.SetServiceAndURL("Svc", false, "tcp://loaded:1", true);
            Assert.True(FileManager.DumpToFile(settings, saved));

            SOAData data = null;
            string shownTopic = null;
            WizardDriver driver = new WizardDriver()
                .Next(w => { D.Check(w, "cbUseFromFile", true); D.Type(w, "tbFilePath", settings); })
                .Click("btnNext")
                .Next(w => shownTopic = D.Find<TextBox>(w, "tbEventTopic").Text)
                .Click("btnFinish");
            Assert.True(driver.Run(() => Wizards.ShowSOAWizard(replacements, out data)));

            Assert.Equal("Loaded", shownTopic);
            Assert.Equal("Loaded", data.TopicName.Value);
            Assert.True(data.TopicName.IsProperty);
            Assert.True(data.DataService.ServiceURL.IsProperty);
            Assert.Equal("/opt/loaded.so", data.PathAdapter);
            Assert.Equal(700, data.ReconnectionInterval);
        }

        [Fact]
        public void CancelReturnsFalseAndReplacesNothing()
        {
            CSSAData data = null;
            WizardDriver driver = new WizardDriver()
                .Click("btnNext")
                .Step(w => D.Type(w, "tbServiceName", "Cancelled"))
                .Click("btnCancel");
            Assert.False(driver.Run(() => Wizards.ShowClientWizard(replacements, out data)));
            Assert.Empty(replacements);
            Assert.Equal(string.Empty, data.DataService.ServiceName.Value);
        }

        [Fact]
        public void PagesKeepTheUserOnAMistakeWithAMessage()
        {
            CSSAData data = null;
            WizardDriver driver = new WizardDriver()
                .Click("btnNext")
                .Next(w => D.Type(w, "tbServiceURL", "http://wrong"))
                .Next(w => D.Type(w, "tbServiceURL", "tcp://127.0.0.1:9000"))
                .Next(w => { Secure(w); D.Type(w, "tbClientKey", "not a key"); })
                .Next(w => D.Type(w, "tbClientKey", "0A-0B"))
                .Click("btnBack")
                .Click("btnNext")
                .Click("btnNext").Click("btnNext").Click("btnNext")
                .Step(w => D.AddRow(w, "Price", "price", null, false))
                .Click("btnFinish")
                .Step(w => D.Find<DataGridView>(w, "dgvData").Rows[0].Cells["DataType"].Value = "double")
                .Click("btnFinish");
            Assert.True(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Equal(new[] { "Invalid URL", "Invalid key", "Data Type missing" }, driver.MessageBoxes);
            Assert.Equal("tcp://127.0.0.1:9000", data.DataService.ServiceURL.Value);
            Assert.Equal("0A-0B", data.ClientKey.Value);
            Assert.Equal(new[] { "price" }, data.DataMessage.Data.Select(d => d.DataName));
        }
    }
}
