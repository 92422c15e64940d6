using System.Windows.Forms;
using ELRARIO.Wizard.WizardManager.Properties;
using ELRARIOFile.Data.Common;
using ELRARIOFile.Enums;

namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
    /// <summary>
    /// Logging settings page inside the Add ELRARIO Wizard.
    /// </summary>
    internal partial class PageLogging : WizardPage
    {
        private LoggingData dataLogging = null;
        /// <summary>
        /// Set on the first OnShow only; also tells OnFinish whether the boxes hold saved values or
        /// just the OnInitialize defaults.
        /// </summary>
        private bool firstShown = false;

        /// <summary>
        /// Initializes the Page with LoggingData object.
        /// </summary>
        internal PageLogging(LoggingData data)
        {
            dataLogging = data;
            InitializeComponent();
        }

        /// <summary>
        /// Gets the title of the Page.
        /// </summary>
        internal override string GetTitle()
        {
            return "Logging Settings";
        }

        /// <summary>
        /// Called on WizardPage initialization.
        /// </summary>
        internal override void OnInitialize()
        {
            base.OnInitialize();

            // Enum.GetValues returns the values sorted by their numeric value, so each list runs
            // from lowest to highest level.
            LoggingLevel[] levels = (LoggingLevel[])(System.Enum.GetValues(typeof(LoggingLevel)));
            foreach (LoggingLevel level in levels)
            {
                cbDebugMin.Items.Add(level);
                cbDebugMax.Items.Add(level);
                cbRollingMin.Items.Add(level);
                cbRollingMax.Items.Add(level);
            }

            // Placeholder selections until the first OnShow replaces them with the saved values.
            cbDebugMin.SelectedItem = LoggingLevel.Debug;
            cbDebugMax.SelectedItem = LoggingLevel.Notice;
            cbRollingMin.SelectedItem = LoggingLevel.Debug;
            cbRollingMax.SelectedItem = LoggingLevel.Notice;
        }

        /// <summary>
        /// Called with every time the Page is being shown.
        /// </summary>
        internal override void OnShow()
        {
            base.OnShow();
            // Saved values load only on the first show, so going back to this page keeps the
            // user's edits.
            if (!firstShown)
            {
                firstShown = true;
                cbDebugMin.SelectedItem = dataLogging.DebugMin;
                cbDebugMax.SelectedItem = dataLogging.DebugMax;
                cbRollingMin.SelectedItem = dataLogging.RollingMin;
                cbRollingMax.SelectedItem = dataLogging.RollingMax;
                tbFileName.Text = dataLogging.RollingFileName;
            }
        }

        /// <summary>
        /// Called with every time the Page is being hidden.
        /// </summary>
        internal override bool OnHide()
        {
            return base.OnHide();
        }

        /// <summary>
        /// Called on Wizard finishing.
        /// </summary>
        internal override void OnFinish()
        {
            base.OnFinish();
            // If the page was never shown, the boxes still hold the defaults above, and writing
            // them would overwrite the saved values.
            if (!firstShown)
                return;
            // Each cast needs a selected item in its box; the boxes take no typed text.
            dataLogging.SetDebugLevels((LoggingLevel)cbDebugMin.SelectedItem, (LoggingLevel)cbDebugMax.SelectedItem);
            dataLogging.SetRollingLevels((LoggingLevel)cbRollingMin.SelectedItem, (LoggingLevel)cbRollingMax.SelectedItem, tbFileName.Text);
        }
    }
}
