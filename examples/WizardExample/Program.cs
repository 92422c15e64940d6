using System;
using System.Collections.Generic;
using ELRARIO.Wizard.WizardManager;
using ELRARIOFile;
using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;

namespace WizardExample
{
    /// <summary>
    /// Does the template host's part: shows the wizard named on the command line, prints the
    /// replacements for the code template, and saves the collected settings.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WizardExample.exe Client|Server|CSSA|SOA SETTINGS_FILE");
                return 2;
            }
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            bool finished;
            bool saved;
            switch (args[0])
            {
                case "Client":
                case "Server":
                case "CSSA":
                    CSSAData cssa;
                    finished = args[0] == "Client" ? WizardManager.ShowClientWizard(replacements, out cssa)
                        : args[0] == "Server" ? WizardManager.ShowServerWizard(replacements, out cssa)
                        : WizardManager.ShowCSSAWizard(replacements, out cssa);
                    saved = finished && FileManager.DumpToFile(args[1], cssa);
                    break;
                case "SOA":
                    SOAData soa;
                    finished = WizardManager.ShowSOAWizard(replacements, out soa);
                    saved = finished && FileManager.DumpToFile(args[1], soa);
                    break;
                default:
                    Console.Error.WriteLine("Unknown wizard: " + args[0]);
                    return 2;
            }
            if (!finished)
            {
                Console.WriteLine("Cancelled: nothing replaced or saved.");
                return 1;
            }
            foreach (KeyValuePair<string, string> replacement in replacements)
            {
                Console.WriteLine(replacement.Key + " =>");
                Console.WriteLine(replacement.Value);
            }
            Console.WriteLine(saved ? "Settings saved to " + args[1] : "Could not save the settings to " + args[1]);
            return saved ? 0 : 1;
        }
    }
}
