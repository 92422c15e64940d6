/*
 * A wizard page for choosing between default and custom settings, for both a feed adapter path and
 * the reconnect and resubscription intervals, backed by an SOAData object. On first show it copies
 * the stored values into the checkboxes and text boxes. OnHide keeps the user on the page while
 * either interval box holds non-empty text that is not a whole number. OnFinish writes the choices
 * back, but only if the page was ever shown. The checkbox handlers keep each text box enabled only
 * while its "use defaults" box is unchecked.
 */
using System;
using System.Windows.Forms;
using ELRARIOFile.Data.SOA;

namespace ELRARIO.Wizard.WizardManager.Internal.SOA
{
    /// <summary>
    /// This is the connection settings page.
    /// </summary>
    internal partial class PageConnection : WizardPage
    {
        #region Constructors

        /// <summary>
        /// Creates the connection settings page.
        /// </summary>
        internal PageConnection(SOAData data)
        {
            InitializeComponent();
            dataSOA = data;
        }

        #endregion

        #region Members

        /// <summary>
        /// The SOA data wrapper. 
        /// </summary>
        SOAData dataSOA;

        /// <summary>
        /// Whether the page has already been shown.
        /// </summary>
        bool firstShown = false;

        #endregion

        #region Methods

        /// <summary>
        /// Return the title of the page. Force override.
        /// </summary>
        internal override string GetTitle()
        {
            return "Connection Settings";
        }

        /// <summary>
        /// Overrided initialize method.
        /// </summary>
        internal override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// Show the page. 
        /// </summary>
        internal override void OnShow()
        {
            base.OnShow();
            // Loading happens once, so returning to the page keeps the user's edits instead of
            // reloading the stored values.
            if (!firstShown)
            {
                firstShown = true;
                //initialize boxes
                cbFeedUseDefaults.Checked = dataSOA.UseDefaultAdapter;
                // Text is loaded only for custom settings, so choosing defaults leaves the path
                // box empty.
                if (!cbFeedUseDefaults.Checked)
                {
                    tbFeedAdapterPath.Enabled = true;
                    tbFeedAdapterPath.Text = dataSOA.PathAdapter;
                }
                cbIntervalsUseDefaults.Checked = dataSOA.UseDefaultTimeOuts;
                if (!cbIntervalsUseDefaults.Checked)
                {
                    tbIntervalReconnect.Enabled = true;
                    tbIntervalResubscription.Enabled = true;
                    // With default timeouts these boxes stay empty and disabled.
                    tbIntervalReconnect.Text = dataSOA.ReconnectionInterval.ToString();
                    tbIntervalResubscription.Text = dataSOA.ResubscriptionInterval.ToString();
                }
            }
        }

        /// <summary>
        /// Hide the page.
        /// </summary>
        internal override bool OnHide()
        {
            // A refusal from the base page is passed on before any field is checked.
            if (!base.OnHide())
            {
                return false;
            }
            {
                // Only validity matters here, so the parsed value is discarded. Empty text passes,
                // "1500" passes, and "1.5" or "abc" shows the message and blocks leaving. The
                // checks run even when the defaults box is checked.
                long parsed = 0;
                if ((!string.IsNullOrEmpty(this.tbIntervalReconnect.Text))
                    && (!long.TryParse(this.tbIntervalReconnect.Text, out parsed)))
                {
                    MessageBox.Show("Reconnection interval field have to be a whole number.", "Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                if ((!string.IsNullOrEmpty(this.tbIntervalResubscription.Text))
                    && (!long.TryParse(this.tbIntervalResubscription.Text, out parsed)))
                {
                    MessageBox.Show("Resubscription interval field have to be a whole number.", "Invalid input", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Finalize the page. Add the details to the structure.
        /// </summary>
        internal override void OnFinish()
        {
            base.OnFinish();
            // An unshown page still holds the designer defaults rather than the stored data, so
            // the data object is left untouched.
            if (!firstShown)
            {
                return;
            }

            //add data
            if (cbFeedUseDefaults.Checked)
            {
                dataSOA.SetFeedAdapter(true, string.Empty);
            }
            else
            {
                dataSOA.SetFeedAdapter(false, tbFeedAdapterPath.Text);
            }

            if (cbIntervalsUseDefaults.Checked)
            {
                // The interval values are ignored when defaults are chosen, so zeros are passed.
                dataSOA.SetIntervals(true, 0, 0);
            }
            else
            {
                // An empty box yields 0. A failed parse also yields 0, since TryParse sets its out
                // value to 0 on failure.
                long parsedIntervalReconnect = 0;
                long parsedIntervalResubscription = 0;

                if (!string.IsNullOrEmpty(tbIntervalReconnect.Text))
                {
                    long.TryParse(tbIntervalReconnect.Text, out parsedIntervalReconnect);
                }

                if (!string.IsNullOrEmpty(tbIntervalResubscription.Text))
                {
                    long.TryParse(tbIntervalResubscription.Text, out parsedIntervalResubscription);
                }
                dataSOA.SetIntervals(false, parsedIntervalReconnect, parsedIntervalResubscription);
            }
        }

        private void CbFeedUseDefaults_OnCheckedChanged(object sender, EventArgs e)
        {
            // Unchecking "use defaults" is what allows a custom path to be typed.
            this.tbFeedAdapterPath.Enabled = !cbFeedUseDefaults.Checked;
        }

        private void CbIntervalsUseDefaults_OnCheckedChanged(object sender, EventArgs e)
        {
            // Both interval boxes follow the single shared checkbox.
            this.tbIntervalReconnect.Enabled = !cbIntervalsUseDefaults.Checked;
            this.tbIntervalResubscription.Enabled = !cbIntervalsUseDefaults.Checked;
        }

        #endregion
    }
}
