namespace ELRARIO.Wizard.WizardManager.Internal.CSSA
{
    using System;
    using System.Windows.Forms;
    using ELRARIOFile.Enums;
    using ELRARIOFile.Data.CSSA;

    /// <summary>
    /// Manages the authentication page for all CSSA wizards: whether the client authenticates, and
    /// the client's username and password, each a value or a property.
    /// </summary>
    internal class PageAutentication : WizardPage
    {
        private CSSAData dataCSSA;

        private bool firstShown = false;

        #region Construction And Initialization

        internal PageAutentication(CSSAData data)
        {
            this.dataCSSA = data;

            this.InitializeComponent();
        }

        internal override string GetTitle()
        {
            return "Authentication Settings";
        }

        internal override void OnInitialize()
        {
            base.OnInitialize();

            // The credentials belong to the client, so the server wizard only chooses the mode.
            if (this.dataCSSA.WizardType == CSSAWizardType.Server)
            {
                this.tbUsername.ReadOnly = true;
                this.tbPassword.ReadOnly = true;
                this.cbUsernameIsProperty.Enabled = false;
                this.cbPasswordIsProperty.Enabled = false;
            }
        }

        internal override void OnShow()
        {
            base.OnShow();

            // The page is filled from the data only on the first show, so coming back to it keeps
            // the user's edits.
            if (!this.firstShown)
            {
                this.firstShown = true;

                this.rbAuthentication.Checked = this.dataCSSA.Mode == ModeType.NonSecureAuthentication || this.dataCSSA.Mode == ModeType.SecureAuthentication;
                this.rbNoAuthentication.Checked = !this.rbAuthentication.Checked;
                this.gbCredentials.Visible = this.rbAuthentication.Checked;

                this.tbUsername.Text = this.dataCSSA.Username.Value;
                this.cbUsernameIsProperty.Checked = this.dataCSSA.Username.IsProperty;
                this.tbPassword.Text = this.dataCSSA.Password.Value;
                this.cbPasswordIsProperty.Checked = this.dataCSSA.Password.IsProperty;
            }
        }

        internal override void OnFinish()
        {
            base.OnFinish();

            // If the page was never shown, the mode and credentials stay as they are.
            if (!this.firstShown)
            {
                return;
            }

            this.dataCSSA.SetAuthentication(this.rbAuthentication.Checked);

            if (this.rbAuthentication.Checked)
            {
                this.dataCSSA.SetUsername(this.tbUsername.Text, this.cbUsernameIsProperty.Checked, this.tbPassword.Text, this.cbPasswordIsProperty.Checked);
            }
        }
        #endregion

        #region Events

        private void RbAuthentication_OnCheckedChanged(object sender, EventArgs e)
        {
            this.gbCredentials.Visible = this.rbAuthentication.Checked;
        }
        #endregion

        #region Design

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RadioButton rbNoAuthentication;
        private System.Windows.Forms.RadioButton rbAuthentication;
        private System.Windows.Forms.PictureBox pbWithoutAuthentication;
        private System.Windows.Forms.PictureBox pbWithAuthentication;
        private System.Windows.Forms.GroupBox gbCredentials;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox tbUsername;
        private System.Windows.Forms.CheckBox cbUsernameIsProperty;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.CheckBox cbPasswordIsProperty;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rbNoAuthentication = new System.Windows.Forms.RadioButton();
            this.rbAuthentication = new System.Windows.Forms.RadioButton();
            this.pbWithoutAuthentication = new System.Windows.Forms.PictureBox();
            this.pbWithAuthentication = new System.Windows.Forms.PictureBox();
            this.gbCredentials = new System.Windows.Forms.GroupBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.cbUsernameIsProperty = new System.Windows.Forms.CheckBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.cbPasswordIsProperty = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbWithoutAuthentication)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWithAuthentication)).BeginInit();
            this.gbCredentials.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbWithoutAuthentication
            // 
            this.pbWithoutAuthentication.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.without_authentication;
            this.pbWithoutAuthentication.Location = new System.Drawing.Point(25, 34);
            this.pbWithoutAuthentication.Name = "pbWithoutAuthentication";
            this.pbWithoutAuthentication.Size = new System.Drawing.Size(96, 96);
            this.pbWithoutAuthentication.TabStop = false;
            // 
            // rbNoAuthentication
            // 
            this.rbNoAuthentication.AutoSize = true;
            this.rbNoAuthentication.Checked = true;
            this.rbNoAuthentication.Location = new System.Drawing.Point(140, 70);
            this.rbNoAuthentication.Name = "rbNoAuthentication";
            this.rbNoAuthentication.TabIndex = 0;
            this.rbNoAuthentication.TabStop = true;
            this.rbNoAuthentication.Text = "Clients connect without authentication";
            this.rbNoAuthentication.UseVisualStyleBackColor = true;
            // 
            // pbWithAuthentication
            // 
            this.pbWithAuthentication.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.with_authentication;
            this.pbWithAuthentication.Location = new System.Drawing.Point(25, 148);
            this.pbWithAuthentication.Name = "pbWithAuthentication";
            this.pbWithAuthentication.Size = new System.Drawing.Size(96, 96);
            this.pbWithAuthentication.TabStop = false;
            // 
            // rbAuthentication
            // 
            this.rbAuthentication.AutoSize = true;
            this.rbAuthentication.Location = new System.Drawing.Point(140, 184);
            this.rbAuthentication.Name = "rbAuthentication";
            this.rbAuthentication.TabIndex = 1;
            this.rbAuthentication.Text = "Clients authenticate with a username and a password";
            this.rbAuthentication.UseVisualStyleBackColor = true;
            this.rbAuthentication.CheckedChanged += new System.EventHandler(this.RbAuthentication_OnCheckedChanged);
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(13, 28);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Text = "Username:";
            // 
            // tbUsername
            // 
            this.tbUsername.Location = new System.Drawing.Point(90, 25);
            this.tbUsername.Name = "tbUsername";
            this.tbUsername.Size = new System.Drawing.Size(250, 20);
            this.tbUsername.TabIndex = 0;
            // 
            // cbUsernameIsProperty
            // 
            this.cbUsernameIsProperty.AutoSize = true;
            this.cbUsernameIsProperty.Location = new System.Drawing.Point(355, 27);
            this.cbUsernameIsProperty.Name = "cbUsernameIsProperty";
            this.cbUsernameIsProperty.TabIndex = 1;
            this.cbUsernameIsProperty.Text = "Use property for username";
            this.cbUsernameIsProperty.UseVisualStyleBackColor = true;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(13, 62);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(90, 59);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(250, 20);
            this.tbPassword.TabIndex = 2;
            // 
            // cbPasswordIsProperty
            // 
            this.cbPasswordIsProperty.AutoSize = true;
            this.cbPasswordIsProperty.Location = new System.Drawing.Point(355, 61);
            this.cbPasswordIsProperty.Name = "cbPasswordIsProperty";
            this.cbPasswordIsProperty.TabIndex = 3;
            this.cbPasswordIsProperty.Text = "Use property for password";
            this.cbPasswordIsProperty.UseVisualStyleBackColor = true;
            // 
            // gbCredentials
            // 
            this.gbCredentials.Controls.Add(this.lblUsername);
            this.gbCredentials.Controls.Add(this.tbUsername);
            this.gbCredentials.Controls.Add(this.cbUsernameIsProperty);
            this.gbCredentials.Controls.Add(this.lblPassword);
            this.gbCredentials.Controls.Add(this.tbPassword);
            this.gbCredentials.Controls.Add(this.cbPasswordIsProperty);
            this.gbCredentials.Location = new System.Drawing.Point(13, 270);
            this.gbCredentials.Name = "gbCredentials";
            this.gbCredentials.Size = new System.Drawing.Size(620, 100);
            this.gbCredentials.TabStop = false;
            this.gbCredentials.Text = "Client credentials";
            this.gbCredentials.Visible = false;
            // 
            // PageAutentication
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbWithoutAuthentication);
            this.Controls.Add(this.rbNoAuthentication);
            this.Controls.Add(this.pbWithAuthentication);
            this.Controls.Add(this.rbAuthentication);
            this.Controls.Add(this.gbCredentials);
            this.Name = "PageAutentication";
            ((System.ComponentModel.ISupportInitialize)(this.pbWithoutAuthentication)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbWithAuthentication)).EndInit();
            this.gbCredentials.ResumeLayout(false);
            this.gbCredentials.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
