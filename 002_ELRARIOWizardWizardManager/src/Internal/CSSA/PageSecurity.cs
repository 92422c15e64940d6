/*
 * Runs the wizard page where the user chooses whether CSSA traffic is encrypted and, if so, which
 * client and server keys to use. The page reads the shared CSSAData once, the first time it is
 * shown; it checks typed keys when the user leaves the page; and it writes the choices back in
 * OnFinish. The wizard type decides which key box is read-only and which "use property" checkbox
 * can be enabled. Keys can be typed, left empty for the defaults, or generated by an ELRARIO.dll
 * that is loaded at run time.
 */
namespace ELRARIO.Wizard.WizardManager.Internal.CSSA
{
    using System;
    using System.Windows.Forms;
    using ELRARIOFile.Enums;
    using ELRARIOFile.Data.CSSA;

    /// <summary>
    /// Manages the security page for all CSSA wizards.
    /// </summary>
    internal partial class PageSecurity : WizardPage
    {
        /// <summary>
        /// Only uppercase hex digits and the hyphen are accepted in a key, so "1A-2B" passes but
        /// "1a-2b" fails.
        /// </summary>
        private static char[] keyValidChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', '-' };

        /// <summary>
        /// Shared wizard data: read in OnShow and written back in OnFinish.
        /// </summary>
        private CSSAData dataCSSA;

        /// <summary>
        /// Ensures the page loads from the data only once, so later visits keep what the user has
        /// edited. It also tells OnFinish whether the user ever saw this page.
        /// </summary>
        private bool firstShown = false;

        #region Construction And Initialization

        internal PageSecurity(CSSAData data)
        {
            this.dataCSSA = data;

            this.InitializeComponent();
        }

        internal override string GetTitle()
        {
            return "Security Settings";
        }

        internal override void OnInitialize()
        {
            base.OnInitialize();

            // A Client wizard cannot edit the server key and a Server wizard cannot edit the
            // client key. Both leaves both boxes editable.
            switch (this.dataCSSA.WizardType)
            {
                case CSSAWizardType.Client:
                    this.tbServerKey.ReadOnly = true;
                    break;
                case CSSAWizardType.Server:
                    this.tbClientKey.ReadOnly = true;
                    break;
                case CSSAWizardType.Both:
                    break;
            }

            // Every EncryptionKeySize value is listed in declaration order, and 512 bit is
            // preselected.
            EncryptionKeySize[] comboItems = (EncryptionKeySize[])Enum.GetValues(typeof(EncryptionKeySize));
            foreach (EncryptionKeySize item in comboItems)
            {
                this.comboKeySize.Items.Add(item);
            }

            this.comboKeySize.SelectedItem = EncryptionKeySize.e512bit;
        }

        internal override void OnShow()
        {
            base.OnShow();

            if (!this.firstShown)
            {
                this.firstShown = true;

                // Both Secure and SecureAuthentication count as encrypted here.
                this.rbSecure.Checked = this.dataCSSA.Mode == ModeType.Secure || this.dataCSSA.Mode == ModeType.SecureAuthentication;

                if (this.rbSecure.Checked)
                {
                    this.rbNotSecurity.Checked = false;

                    this.gbKeys.Visible = true;
                    // cbUseDefaults starts checked, so setting it to true raises no CheckedChanged
                    // event. This is why ShowHideControls is called directly on the next line.
                    this.cbUseDefaults.Checked = string.IsNullOrEmpty(this.dataCSSA.ServerKey.Value) && string.IsNullOrEmpty(this.dataCSSA.ClientKey.Value);
                    this.ShowHideControls();

                    this.tbClientKey.Text = this.dataCSSA.ClientKey.Value;
                    this.cbClientKeyIsProperty.Checked = this.dataCSSA.ClientKey.IsProperty;

                    this.tbServerKey.Text = this.dataCSSA.ServerKey.Value;
                    this.cbServerKeyIsProperty.Checked = this.dataCSSA.ServerKey.IsProperty;
                }
            }
        }

        internal override bool OnHide()
        {
            if (!base.OnHide())
            {
                return false;
            }

            // Keys are only checked in secure mode. An empty box always passes, since empty means
            // "use the default key".
            if (this.rbSecure.Checked)
            {
                // The client key is checked unless this is a Server wizard, whose client box is
                // read-only.
                if ((this.dataCSSA.WizardType != CSSAWizardType.Server) && !string.IsNullOrEmpty(this.tbClientKey.Text) && !this.ValidateKey(this.tbClientKey.Text))
                {
                    MessageBox.Show("The client key is not a valid key. Please put in a correct key or leave it empty for default key.", "Invalid key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning false keeps the wizard on this page.
                    return false;
                }

                if ((this.dataCSSA.WizardType != CSSAWizardType.Client) && !string.IsNullOrEmpty(this.tbServerKey.Text) && !this.ValidateKey(this.tbServerKey.Text))
                {
                    MessageBox.Show("The server key is not a valid key. Please put in a correct key or leave it empty for default key.", "Invalid key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        internal override void OnFinish()
        {
            base.OnFinish();

            // If the page was never shown, the data is left exactly as it was loaded.
            if (!this.firstShown)
            {
                return;
            }

            this.dataCSSA.SetSecure(this.rbSecure.Checked);

            // Keys are written only for secure mode: the boxes' keys with default keys off, and the
            // default (empty) keys with them on. Otherwise the stored keys are left unchanged.
            if (this.rbSecure.Checked && !this.cbUseDefaults.Checked)
            {
                this.dataCSSA.SetKeys(this.tbClientKey.Text, this.cbClientKeyIsProperty.Checked, this.tbServerKey.Text, this.cbServerKeyIsProperty.Checked);
            }
            else if (this.rbSecure.Checked)
            {
                this.dataCSSA.SetKeys(string.Empty, false, string.Empty, false);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// A key must contain at least one hyphen, and every character must be in keyValidChars.
        /// For example, "1A2B" fails because it has no hyphen, and "1A-2G" fails on the "G".
        /// </summary>
        private bool ValidateKey(string key)
        {
            if (!key.Contains("-"))
            {
                return false;
            }

            foreach (char c in key)
            {
                bool result = false;
                foreach (char validC in keyValidChars)
                {
                    if (c == validC)
                    {
                        result = true;
                    }
                }

                if (!result)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
        #region Events

        private void RbSecure_OnCheckedChanged(object sender, EventArgs e)
        {
            // The key settings are shown only while encryption is selected.
            this.gbKeys.Visible = this.rbSecure.Checked;
        }

        private void BtnGenerateKeys_OnClick(object sender, EventArgs e)
        {
            // The enum's integer value is passed to the generator as the key size.
            int size = (int)(EncryptionKeySize)this.comboKeySize.SelectedItem;
            string privatekey = string.Empty;
            string publickey = string.Empty;

            try
            {
                string libraryPath = Environment.GetEnvironmentVariable("ELRARIO_HOME");
                if (string.IsNullOrEmpty(libraryPath))
                {
                    MessageBox.Show("Error while trying to load the library for generating keys.", "Missing library.");
                    return;
                }

                // ELRARIO_HOME must name the folder that holds ELRARIO.dll.
                libraryPath += @"\ELRARIO.dll";

                System.Reflection.Assembly library = System.Reflection.Assembly.LoadFile(libraryPath);
                if (library == null)
                {
                    MessageBox.Show("Error while trying to load the library for generating keys.", "Missing library.");
                    return;
                }

                Type managerType = library.GetType("ELRARIO.ELRARIOManager");
                if (managerType == null)
                {
                    MessageBox.Show("Error while trying to load the class for generating keys.", "Missing class.");
                    return;
                }

                // Slots 1 and 2 are filled in by the call, because reflection copies out-parameter
                // results back into the argument array.
                object[] args = new object[] { size, null, null };

                System.Reflection.MethodInfo info = managerType.GetMethod("GenerateKeys");
                if (info == null)
                {
                    MessageBox.Show("Error while trying to load the method for generating keys.", "Missing method.");
                    return;
                }

                // No target object is given, so GenerateKeys is called as a static method.
                info.Invoke(null, System.Reflection.BindingFlags.Static, null, args, null);

                privatekey = (string)args[1];
                publickey = (string)args[2];
            }
            catch
            {
                // Any failure here leaves both key boxes as they were, and the user is told.
                MessageBox.Show("Error while trying to generate the keys.", "Keys not generated.");
                return;
            }
            
            // The public key goes to the server box and the private key goes to the client box.
            // This happens even when that box is read-only, because only typing is blocked.
            this.tbServerKey.Text = publickey;
            this.tbClientKey.Text = privatekey;
        }

        private void CbUseDefaults_OnCheckedChanged(object sender, EventArgs e)
        {
            this.ShowHideControls();
        }

        private void ShowHideControls()
        {
            // With default keys on, every key control is disabled.
            this.btnGenerateKeys.Enabled = !this.cbUseDefaults.Checked;
            this.tbClientKey.Enabled = !this.cbUseDefaults.Checked;
            this.tbServerKey.Enabled = !this.cbUseDefaults.Checked;
            this.comboKeySize.Enabled = !this.cbUseDefaults.Checked;
            // Each "use property" checkbox also depends on the wizard type. For example, in a
            // Client wizard with defaults off, only the client checkbox is enabled.
            this.cbClientKeyIsProperty.Enabled = this.dataCSSA.WizardType != CSSAWizardType.Server && !this.cbUseDefaults.Checked;
            this.cbServerKeyIsProperty.Enabled = this.dataCSSA.WizardType != CSSAWizardType.Client && !this.cbUseDefaults.Checked;
        }
        #endregion
    }
}
