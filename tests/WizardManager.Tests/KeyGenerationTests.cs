using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELRARIOFile.Data.CSSA;
using Xunit;
using Wizards = ELRARIO.Wizard.WizardManager.WizardManager;
using D = WizardManager.Tests.WizardDriver;

namespace WizardManager.Tests
{
    /// <summary>
    /// The security page's Generate Keys button, which loads ELRARIO.dll from ELRARIO_HOME.
    /// </summary>
    public class KeyGenerationTests : IDisposable
    {
        private readonly string home = Environment.GetEnvironmentVariable("ELRARIO_HOME");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELRARIO_HOME", home);
        }

        private static WizardDriver ToSecurityPage()
        {
            return new WizardDriver()
                .Click("btnNext")
                .Next(w => D.Type(w, "tbServiceName", "Keys"))
                .Step(w =>
                {
                    D.Check(w, "rbSecure", true);
                    D.Check(w, "cbUseDefaults", false);
                    D.Select(w, "comboKeySize", D.Find<ComboBox>(w, "comboKeySize").Items[2]);
                });
        }

        [Fact]
        public void GenerateKeysFillsBothBoxesWithAMatchingPair()
        {
            // The build puts ELRARIO.dll, its packages and the native stand-in beside the wizard.
            Environment.SetEnvironmentVariable("ELRARIO_HOME", System.IO.Path.GetDirectoryName(typeof(Wizards).Assembly.Location));
            var replacements = new Dictionary<string, string>();
            CSSAData data = null;
            string client = null, server = null;
            WizardDriver driver = ToSecurityPage()
                .Click("btnGenerateKeys")
                .Step(w => { client = D.Find<TextBox>(w, "tbClientKey").Text; server = D.Find<TextBox>(w, "tbServerKey").Text; })
                .Click("btnNext")
                .Click("btnFinish");
            Assert.True(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Empty(driver.MessageBoxes);
            Assert.Matches("^[0-9A-F]+-[0-9A-F]+$", client);
            Assert.Matches("^[0-9A-F]+-[0-9A-F]+$", server);
            Assert.NotEqual(client, server);
            Assert.Equal(client, data.ClientKey.Value);
            Assert.Equal(server, data.ServerKey.Value);
            Assert.Contains("ELRARIOClientEncryptKey = \"" + client + "\"", replacements["//$clientclasstributes$"]);
            Assert.Contains("ELRARIOServerDecryptKey = \"" + server + "\"", replacements["//$serverclasstributes$"]);
        }

        [Fact]
        public void WithoutElrarioHomeTheButtonReportsTheMissingLibrary()
        {
            Environment.SetEnvironmentVariable("ELRARIO_HOME", null);
            var replacements = new Dictionary<string, string>();
            CSSAData data = null;
            string client = null;
            WizardDriver driver = ToSecurityPage()
                .Step(w => D.Type(w, "tbClientKey", "0A-0B"))
                .Click("btnGenerateKeys")
                .Step(w => client = D.Find<TextBox>(w, "tbClientKey").Text)
                .Click("btnCancel");
            Assert.False(driver.Run(() => Wizards.ShowCSSAWizard(replacements, out data)));

            Assert.Equal(new[] { "Missing library." }, driver.MessageBoxes);
            Assert.Equal("0A-0B", client);
        }
    }
}
