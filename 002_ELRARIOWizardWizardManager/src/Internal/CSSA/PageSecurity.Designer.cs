namespace ELRARIO.Wizard.WizardManager.Internal.CSSA
{
    partial class PageSecurity
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.RadioButton rbSecure;
        private System.Windows.Forms.RadioButton rbNotSecurity;
        private System.Windows.Forms.Label lblSecurity;
        private System.Windows.Forms.Label lblIsPropertyInfo;
        private System.Windows.Forms.CheckBox cbClientKeyIsProperty;
        private System.Windows.Forms.TextBox tbServerKey;
        private System.Windows.Forms.PictureBox pbNotSecure;
        private System.Windows.Forms.PictureBox pbSecure;
        private System.Windows.Forms.TextBox tbClientKey;
        private System.Windows.Forms.Label lblServerKey;
        private System.Windows.Forms.Label lblClientKey;
        private System.Windows.Forms.GroupBox gbKeys;
        private System.Windows.Forms.CheckBox cbServerKeyIsProperty;
        private System.Windows.Forms.Button btnGenerateKeys;
        private System.Windows.Forms.Label lblGenerationInfo;
        private System.Windows.Forms.Label lblClientKeyInfo;
        private System.Windows.Forms.ComboBox comboKeySize;
        private System.Windows.Forms.CheckBox cbUseDefaults;
        private System.Windows.Forms.Label lblKeySize;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSecurity));
            this.rbSecure = new System.Windows.Forms.RadioButton();
            this.rbNotSecurity = new System.Windows.Forms.RadioButton();
            this.lblSecurity = new System.Windows.Forms.Label();
            this.lblIsPropertyInfo = new System.Windows.Forms.Label();
            this.cbClientKeyIsProperty = new System.Windows.Forms.CheckBox();
            this.tbServerKey = new System.Windows.Forms.TextBox();
            this.tbClientKey = new System.Windows.Forms.TextBox();
            this.lblServerKey = new System.Windows.Forms.Label();
            this.lblClientKey = new System.Windows.Forms.Label();
            this.gbKeys = new System.Windows.Forms.GroupBox();
            this.lblKeySize = new System.Windows.Forms.Label();
            this.comboKeySize = new System.Windows.Forms.ComboBox();
            this.cbUseDefaults = new System.Windows.Forms.CheckBox();
            this.lblClientKeyInfo = new System.Windows.Forms.Label();
            this.lblGenerationInfo = new System.Windows.Forms.Label();
            this.btnGenerateKeys = new System.Windows.Forms.Button();
            this.cbServerKeyIsProperty = new System.Windows.Forms.CheckBox();
            this.pbSecure = new System.Windows.Forms.PictureBox();
            this.pbNotSecure = new System.Windows.Forms.PictureBox();
            this.gbKeys.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSecure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNotSecure)).BeginInit();
            this.SuspendLayout();
            // 
            // rbSecure
            // 
            this.rbSecure.AutoSize = true;
            this.rbSecure.Location = new System.Drawing.Point(130, 191);
            this.rbSecure.Margin = new System.Windows.Forms.Padding(6, 14, 6, 6);
            this.rbSecure.Name = "rbSecure";
            this.rbSecure.Size = new System.Drawing.Size(229, 17);
            this.rbSecure.TabIndex = 36;
            this.rbSecure.Text = "Required - the transfered data is encrypted.\r\n";
            this.rbSecure.UseVisualStyleBackColor = true;
            this.rbSecure.CheckedChanged += new System.EventHandler(this.RbSecure_OnCheckedChanged);
            // 
            // rbNotSecurity
            // 
            this.rbNotSecurity.AutoSize = true;
            this.rbNotSecurity.Checked = true;
            this.rbNotSecurity.Location = new System.Drawing.Point(130, 76);
            this.rbNotSecurity.Margin = new System.Windows.Forms.Padding(6);
            this.rbNotSecurity.Name = "rbNotSecurity";
            this.rbNotSecurity.Size = new System.Drawing.Size(262, 17);
            this.rbNotSecurity.TabIndex = 35;
            this.rbNotSecurity.TabStop = true;
            this.rbNotSecurity.Text = "Not required - the transfered data is not encrypted.";
            this.rbNotSecurity.UseVisualStyleBackColor = true;
            // 
            // lblSecurity
            // 
            this.lblSecurity.AutoSize = true;
            this.lblSecurity.Location = new System.Drawing.Point(13, 10);
            this.lblSecurity.Name = "lblSecurity";
            this.lblSecurity.Size = new System.Drawing.Size(111, 13);
            this.lblSecurity.TabIndex = 37;
            this.lblSecurity.Text = "Is encryption required:";
            // 
            // lblIsPropertyInfo
            // 
            this.lblIsPropertyInfo.AutoSize = true;
            this.lblIsPropertyInfo.Location = new System.Drawing.Point(13, 97);
            this.lblIsPropertyInfo.Margin = new System.Windows.Forms.Padding(10, 4, 4, 4);
            this.lblIsPropertyInfo.Name = "lblIsPropertyInfo";
            this.lblIsPropertyInfo.Size = new System.Drawing.Size(361, 13);
            this.lblIsPropertyInfo.TabIndex = 42;
            this.lblIsPropertyInfo.Text = "If \"Use property\" is not checked then the value will be stored in an atribute.";
            // 
            // cbClientKeyIsProperty
            // 
            this.cbClientKeyIsProperty.AutoSize = true;
            this.cbClientKeyIsProperty.Enabled = false;
            this.cbClientKeyIsProperty.Location = new System.Drawing.Point(235, 46);
            this.cbClientKeyIsProperty.Name = "cbClientKeyIsProperty";
            this.cbClientKeyIsProperty.Size = new System.Drawing.Size(149, 17);
            this.cbClientKeyIsProperty.TabIndex = 41;
            this.cbClientKeyIsProperty.Text = "Use property for client key";
            this.cbClientKeyIsProperty.UseVisualStyleBackColor = true;
            // 
            // tbServerKey
            // 
            this.tbServerKey.Enabled = false;
            this.tbServerKey.Location = new System.Drawing.Point(73, 71);
            this.tbServerKey.Name = "tbServerKey";
            this.tbServerKey.Size = new System.Drawing.Size(156, 20);
            this.tbServerKey.TabIndex = 40;
            // 
            // tbClientKey
            // 
            this.tbClientKey.Enabled = false;
            this.tbClientKey.Location = new System.Drawing.Point(73, 44);
            this.tbClientKey.Name = "tbClientKey";
            this.tbClientKey.Size = new System.Drawing.Size(156, 20);
            this.tbClientKey.TabIndex = 45;
            // 
            // lblServerKey
            // 
            this.lblServerKey.AutoSize = true;
            this.lblServerKey.Location = new System.Drawing.Point(6, 74);
            this.lblServerKey.Name = "lblServerKey";
            this.lblServerKey.Size = new System.Drawing.Size(61, 13);
            this.lblServerKey.TabIndex = 46;
            this.lblServerKey.Text = "Server key:";
            // 
            // lblClientKey
            // 
            this.lblClientKey.AutoSize = true;
            this.lblClientKey.Location = new System.Drawing.Point(6, 47);
            this.lblClientKey.Name = "lblClientKey";
            this.lblClientKey.Size = new System.Drawing.Size(56, 13);
            this.lblClientKey.TabIndex = 47;
            this.lblClientKey.Text = "Client key:";
            // 
            // gbKeys
            // 
            this.gbKeys.Controls.Add(this.lblKeySize);
            this.gbKeys.Controls.Add(this.comboKeySize);
            this.gbKeys.Controls.Add(this.cbUseDefaults);
            this.gbKeys.Controls.Add(this.lblClientKeyInfo);
            this.gbKeys.Controls.Add(this.lblGenerationInfo);
            this.gbKeys.Controls.Add(this.btnGenerateKeys);
            this.gbKeys.Controls.Add(this.cbServerKeyIsProperty);
            this.gbKeys.Controls.Add(this.tbServerKey);
            this.gbKeys.Controls.Add(this.lblClientKey);
            this.gbKeys.Controls.Add(this.lblIsPropertyInfo);
            this.gbKeys.Controls.Add(this.lblServerKey);
            this.gbKeys.Controls.Add(this.cbClientKeyIsProperty);
            this.gbKeys.Controls.Add(this.tbClientKey);
            this.gbKeys.Location = new System.Drawing.Point(16, 264);
            this.gbKeys.Name = "gbKeys";
            this.gbKeys.Size = new System.Drawing.Size(621, 173);
            this.gbKeys.TabIndex = 48;
            this.gbKeys.TabStop = false;
            this.gbKeys.Text = "Encryption settings";
            this.gbKeys.Visible = false;
            // 
            // lblKeySize
            // 
            this.lblKeySize.AutoSize = true;
            this.lblKeySize.Location = new System.Drawing.Point(391, 47);
            this.lblKeySize.Name = "lblKeySize";
            this.lblKeySize.Size = new System.Drawing.Size(95, 13);
            this.lblKeySize.TabIndex = 54;
            this.lblKeySize.Text = "Generate key size:";
            // 
            // comboKeySize
            // 
            this.comboKeySize.Enabled = false;
            this.comboKeySize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboKeySize.FormattingEnabled = true;
            this.comboKeySize.Location = new System.Drawing.Point(394, 71);
            this.comboKeySize.Name = "comboKeySize";
            this.comboKeySize.Size = new System.Drawing.Size(92, 21);
            this.comboKeySize.TabIndex = 53;
            // 
            // cbUseDefaults
            // 
            this.cbUseDefaults.AutoSize = true;
            this.cbUseDefaults.Checked = true;
            this.cbUseDefaults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbUseDefaults.Location = new System.Drawing.Point(10, 20);
            this.cbUseDefaults.Name = "cbUseDefaults";
            this.cbUseDefaults.Size = new System.Drawing.Size(105, 17);
            this.cbUseDefaults.TabIndex = 52;
            this.cbUseDefaults.Text = "Use default keys";
            this.cbUseDefaults.UseVisualStyleBackColor = true;
            this.cbUseDefaults.CheckedChanged += new System.EventHandler(this.CbUseDefaults_OnCheckedChanged);
            // 
            // lblClientKeyInfo
            // 
            this.lblClientKeyInfo.AutoSize = true;
            this.lblClientKeyInfo.Location = new System.Drawing.Point(13, 118);
            this.lblClientKeyInfo.Margin = new System.Windows.Forms.Padding(4);
            this.lblClientKeyInfo.Name = "lblClientKeyInfo";
            this.lblClientKeyInfo.Size = new System.Drawing.Size(185, 13);
            this.lblClientKeyInfo.TabIndex = 51;
            this.lblClientKeyInfo.Text = "Same key will be shared for all clients.";
            // 
            // lblGenerationInfo
            // 
            this.lblGenerationInfo.AutoSize = true;
            this.lblGenerationInfo.Location = new System.Drawing.Point(13, 139);
            this.lblGenerationInfo.Margin = new System.Windows.Forms.Padding(4);
            this.lblGenerationInfo.Name = "lblGenerationInfo";
            this.lblGenerationInfo.Size = new System.Drawing.Size(529, 26);
            this.lblGenerationInfo.TabIndex = 50;
            this.lblGenerationInfo.Text = resources.GetString("lblGenerationInfo.Text");
            // 
            // btnGenerateKeys
            // 
            this.btnGenerateKeys.Enabled = false;
            this.btnGenerateKeys.Location = new System.Drawing.Point(492, 47);
            this.btnGenerateKeys.Name = "btnGenerateKeys";
            this.btnGenerateKeys.Size = new System.Drawing.Size(123, 45);
            this.btnGenerateKeys.TabIndex = 49;
            this.btnGenerateKeys.Text = "Generate\r\nKeys";
            this.btnGenerateKeys.UseVisualStyleBackColor = true;
            this.btnGenerateKeys.Click += new System.EventHandler(this.BtnGenerateKeys_OnClick);
            // 
            // cbServerKeyIsProperty
            // 
            this.cbServerKeyIsProperty.AutoSize = true;
            this.cbServerKeyIsProperty.Enabled = false;
            this.cbServerKeyIsProperty.Location = new System.Drawing.Point(235, 73);
            this.cbServerKeyIsProperty.Name = "cbServerKeyIsProperty";
            this.cbServerKeyIsProperty.Size = new System.Drawing.Size(153, 17);
            this.cbServerKeyIsProperty.TabIndex = 48;
            this.cbServerKeyIsProperty.Text = "Use property for server key";
            this.cbServerKeyIsProperty.UseVisualStyleBackColor = true;
            // 
            // pbSecure
            // 
            this.pbSecure.ErrorImage = null;
            this.pbSecure.Image = ((System.Drawing.Image)(resources.GetObject("pbSecure.Image")));
            this.pbSecure.InitialImage = null;
            this.pbSecure.Location = new System.Drawing.Point(25, 148);
            this.pbSecure.Name = "pbSecure";
            this.pbSecure.Size = new System.Drawing.Size(96, 96);
            this.pbSecure.TabIndex = 44;
            this.pbSecure.TabStop = false;
            // 
            // pbNotSecure
            // 
            this.pbNotSecure.ErrorImage = null;
            this.pbNotSecure.Image = ((System.Drawing.Image)(resources.GetObject("pbNotSecure.Image")));
            this.pbNotSecure.InitialImage = null;
            this.pbNotSecure.Location = new System.Drawing.Point(25, 34);
            this.pbNotSecure.Name = "pbNotSecure";
            this.pbNotSecure.Size = new System.Drawing.Size(96, 96);
            this.pbNotSecure.TabIndex = 43;
            this.pbNotSecure.TabStop = false;
            // 
            // PageSecurity
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbKeys);
            this.Controls.Add(this.pbSecure);
            this.Controls.Add(this.pbNotSecure);
            this.Controls.Add(this.lblSecurity);
            this.Controls.Add(this.rbSecure);
            this.Controls.Add(this.rbNotSecurity);
            this.Name = "PageSecurity";
            this.gbKeys.ResumeLayout(false);
            this.gbKeys.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSecure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbNotSecure)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
