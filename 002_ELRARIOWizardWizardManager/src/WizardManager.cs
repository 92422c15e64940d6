/*
 * Shows modal setup wizards for CSSA (client, server or both) or SOA and applies the chosen
 * settings to a template replacements dictionary. Each public method creates a fresh data object
 * and passes it to a private builder. The builder adds pages that write into that object or its
 * sub-objects. The method then shows the wizard and disposes it on close. Only an OK result leads
 * to the matching replacement manager call and a true return. Both builders share the file,
 * service, logging, synchronization and data pages but differ in their middle pages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;
using ELRARIO.Wizard.WizardManager.Internal;
using ELRARIO.Wizard.WizardManager.Internal.Common;
using ELRARIO.Wizard.WizardManager.Internal.CSSA;
using ELRARIO.Wizard.WizardManager.Internal.SOA;

namespace ELRARIO.Wizard.WizardManager
{
    public static class WizardManager
    {

        public static Boolean ShowClientWizard(Dictionary<string, string> replacementsDictionary, 
            out CSSAData data)
        {
            // The out parameter is assigned before the dialog opens, so callers receive a data
            // object even when they get false; the Client type is what separates this path from
            // the server and combined paths.
            data = new CSSAData(CSSAWizardType.Client);
            // The modal form is disposed once it is closed; its pages have filled data.
            DialogResult result;
            using (Internal.Wizard wizard = CreateCSSAWizard(data))
                result = wizard.ShowDialog();
            // Any other result, such as Cancel or closing the window, returns false and leaves
            // replacementsDictionary unchanged.
            if (result != DialogResult.OK)
            {
                return false;
            }
            // Runs only after OK, so the dictionary receives values from a completed wizard.
            CSSAReplacementManager.ReplaceClientStrings(replacementsDictionary, data);
            return true;
        }


        public static Boolean ShowServerWizard(Dictionary<string, string> replacementsDictionary,
            out CSSAData data)
        {
            data = new CSSAData(CSSAWizardType.Server);
            DialogResult result;
            using (Internal.Wizard wizard = CreateCSSAWizard(data))
                result = wizard.ShowDialog();
            if (result != DialogResult.OK)
            {
                return false;
            }
            CSSAReplacementManager.ReplaceServerStrings(replacementsDictionary, data);
            return true;
        }

        public static Boolean ShowCSSAWizard(Dictionary<string, string> replacementsDictionary, 
            out CSSAData data)
        {
            // Both marks a wizard covering client and server together, which ReplaceCSSAStrings
            // then handles.
            data = new CSSAData(CSSAWizardType.Both);
            DialogResult result;
            using (Internal.Wizard wizard = CreateCSSAWizard(data))
                result = wizard.ShowDialog();
            if (result != DialogResult.OK)
            {
                return false;
            }
            CSSAReplacementManager.ReplaceCSSAStrings(replacementsDictionary, data);
            return true;
        }

        public static Boolean ShowSOAWizard(Dictionary<string, string> replacementsDictionary,
            out SOAData data)
        {
            data = new SOAData();
            // The SOA wizard has topic and connection pages instead of security and
            // authentication.
            DialogResult result;
            using (Internal.Wizard wizard = CreateSOAWizard(data))
                result = wizard.ShowDialog();
            if (result != DialogResult.OK)
            {
                return false;
            }
            SOAReplacementManager.ReplaceSOAStrings(replacementsDictionary, data);
            return true;
        }

        private static Internal.Wizard CreateCSSAWizard(CSSAData data)
        {
            Internal.Wizard wizard = new Internal.Wizard();

            // PageFromFile takes the CSSA data first and null for SOA; the SOA builder passes the
            // arguments the other way round, so each call gives it exactly one non-null data
            // object.
            PageFromFile pageFromFile = new PageFromFile(data, null);
            wizard.AddPage(pageFromFile);

            // The service, logging, synchronization and data pages receive only their own
            // sub-object, while the security and authentication pages receive the whole CSSAData.
            PageService pageService = new PageService(data.DataService);
            wizard.AddPage(pageService);

            PageSecurity pageSecurity = new PageSecurity(data);
            wizard.AddPage(pageSecurity);

            PageAutentication pageAutentication = new PageAutentication(data);
            wizard.AddPage(pageAutentication);

            PageLogging pageLogging = new PageLogging(data.DataLogging);
            wizard.AddPage(pageLogging);

            PageSynchronization pageSynchronization = new PageSynchronization(data.DataSync);
            wizard.AddPage(pageSynchronization);

            PageData pageData = new PageData(data.DataMessage);
            wizard.AddPage(pageData);
            return wizard;
        }

        private static Internal.Wizard CreateSOAWizard(SOAData data)
        {
            Internal.Wizard wizard = new Internal.Wizard();

            // A null first argument marks this as the SOA variant of the shared file page.
            PageFromFile pageFromFile = new PageFromFile(null, data);
            wizard.AddPage(pageFromFile);

            PageService pageService = new PageService(data.DataService);
            wizard.AddPage(pageService);

            // The topic and connection pages take the whole SOAData, in the same position that
            // security and authentication hold in the CSSA wizard.
            PageTopic pageTopic = new PageTopic(data);
            wizard.AddPage(pageTopic);

            PageConnection pageConnection = new PageConnection(data);
            wizard.AddPage(pageConnection);

            PageLogging pageLogging = new PageLogging(data.DataLogging);
            wizard.AddPage(pageLogging);

            PageSynchronization pageSynchronization = new PageSynchronization(data.DataSync);
            wizard.AddPage(pageSynchronization);

            PageData pageData = new PageData(data.DataMessage);
            wizard.AddPage(pageData);
            return wizard;
        }

    }
}
