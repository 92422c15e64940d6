namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
    partial class PageLogging
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false the call comes from the finalizer, and managed objects must
            // not be touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class disposes the child controls added to Controls.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageLogging));
            this.lblLoggingDebug = new System.Windows.Forms.Label();
            this.tbFileName = new System.Windows.Forms.TextBox();
            this.lblLoggingFileName = new System.Windows.Forms.Label();
            this.cbRollingMax = new System.Windows.Forms.ComboBox();
            this.lblLoggingRollingMax = new System.Windows.Forms.Label();
            this.cbRollingMin = new System.Windows.Forms.ComboBox();
            this.lblRollingMin = new System.Windows.Forms.Label();
            this.cbDebugMax = new System.Windows.Forms.ComboBox();
            this.lblLoggingDebugMax = new System.Windows.Forms.Label();
            this.lblLoggingDebugMin = new System.Windows.Forms.Label();
            this.cbDebugMin = new System.Windows.Forms.ComboBox();
            this.pbLoggingRolling = new System.Windows.Forms.PictureBox();
            this.lblLoggingRolling = new System.Windows.Forms.Label();
            this.pbLoggingDebug = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoggingRolling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoggingDebug)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLoggingDebug
            // 
            this.lblLoggingDebug.AutoSize = true;
            this.lblLoggingDebug.Location = new System.Drawing.Point(13, 33);
            this.lblLoggingDebug.Name = "lblLoggingDebug";
            this.lblLoggingDebug.Size = new System.Drawing.Size(166, 13);
            this.lblLoggingDebug.TabIndex = 2;
            this.lblLoggingDebug.Text = "Output Window Logging Settings:";
            // 
            // tbFileName
            // 
            this.tbFileName.Location = new System.Drawing.Point(168, 387);
            this.tbFileName.Margin = new System.Windows.Forms.Padding(10);
            this.tbFileName.Name = "tbFileName";
            this.tbFileName.Size = new System.Drawing.Size(200, 20);
            this.tbFileName.TabIndex = 19;
            // 
            // lblLoggingFileName
            // 
            this.lblLoggingFileName.AutoSize = true;
            this.lblLoggingFileName.Location = new System.Drawing.Point(161, 364);
            this.lblLoggingFileName.Name = "lblLoggingFileName";
            this.lblLoggingFileName.Size = new System.Drawing.Size(287, 13);
            this.lblLoggingFileName.TabIndex = 18;
            this.lblLoggingFileName.Text = "Logging File Name (sets the name of the file in which to log)";
            // 
            // cbRollingMax
            // 
            this.cbRollingMax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRollingMax.FormattingEnabled = true;
            this.cbRollingMax.Location = new System.Drawing.Point(168, 333);
            this.cbRollingMax.Margin = new System.Windows.Forms.Padding(10);
            this.cbRollingMax.Name = "cbRollingMax";
            this.cbRollingMax.Size = new System.Drawing.Size(200, 21);
            this.cbRollingMax.TabIndex = 17;
            // 
            // lblLoggingRollingMax
            // 
            this.lblLoggingRollingMax.AutoSize = true;
            this.lblLoggingRollingMax.Location = new System.Drawing.Point(161, 310);
            this.lblLoggingRollingMax.Name = "lblLoggingRollingMax";
            this.lblLoggingRollingMax.Size = new System.Drawing.Size(419, 13);
            this.lblLoggingRollingMax.TabIndex = 16;
            this.lblLoggingRollingMax.Text = "Maximum level - sets the maximum threshold for allowed logging level to be saved " +
    "in file.";
            // 
            // cbRollingMin
            // 
            this.cbRollingMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRollingMin.FormattingEnabled = true;
            this.cbRollingMin.Location = new System.Drawing.Point(168, 279);
            this.cbRollingMin.Margin = new System.Windows.Forms.Padding(10);
            this.cbRollingMin.Name = "cbRollingMin";
            this.cbRollingMin.Size = new System.Drawing.Size(200, 21);
            this.cbRollingMin.TabIndex = 15;
            // 
            // lblRollingMin
            // 
            this.lblRollingMin.AutoSize = true;
            this.lblRollingMin.Location = new System.Drawing.Point(161, 256);
            this.lblRollingMin.Name = "lblRollingMin";
            this.lblRollingMin.Size = new System.Drawing.Size(416, 13);
            this.lblRollingMin.TabIndex = 14;
            this.lblRollingMin.Text = "Minimum level - sets the minimum threshold for allowed logging level to be saved i" +
    "n file. ";
            // 
            // cbDebugMax
            // 
            this.cbDebugMax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDebugMax.FormattingEnabled = true;
            this.cbDebugMax.Location = new System.Drawing.Point(168, 159);
            this.cbDebugMax.Margin = new System.Windows.Forms.Padding(10);
            this.cbDebugMax.Name = "cbDebugMax";
            this.cbDebugMax.Size = new System.Drawing.Size(200, 21);
            this.cbDebugMax.TabIndex = 13;
            // 
            // lblLoggingDebugMax
            // 
            this.lblLoggingDebugMax.AutoSize = true;
            this.lblLoggingDebugMax.Location = new System.Drawing.Point(161, 123);
            this.lblLoggingDebugMax.Name = "lblLoggingDebugMax";
            this.lblLoggingDebugMax.Size = new System.Drawing.Size(394, 26);
            this.lblLoggingDebugMax.TabIndex = 12;
            this.lblLoggingDebugMax.Text = "Maximum level - sets the maximum threshold for allowed logging level to be shown " +
    "\r\nin output window. ";
            // 
            // lblLoggingDebugMin
            // 
            this.lblLoggingDebugMin.AutoSize = true;
            this.lblLoggingDebugMin.Location = new System.Drawing.Point(161, 56);
            this.lblLoggingDebugMin.Name = "lblLoggingDebugMin";
            this.lblLoggingDebugMin.Size = new System.Drawing.Size(376, 26);
            this.lblLoggingDebugMin.TabIndex = 11;
            this.lblLoggingDebugMin.Text = "Minimal level - sets the minimal threshold for allowed logging level to be shown " +
    "\r\nin output window.";
            // 
            // cbDebugMin
            // 
            this.cbDebugMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDebugMin.FormattingEnabled = true;
            this.cbDebugMin.Location = new System.Drawing.Point(168, 92);
            this.cbDebugMin.Margin = new System.Windows.Forms.Padding(10);
            this.cbDebugMin.Name = "cbDebugMin";
            this.cbDebugMin.Size = new System.Drawing.Size(200, 21);
            this.cbDebugMin.TabIndex = 10;
            // 
            // pbLoggingRolling
            // 
            this.pbLoggingRolling.ErrorImage = null;
            this.pbLoggingRolling.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.logging_rolling;
            this.pbLoggingRolling.InitialImage = null;
            this.pbLoggingRolling.Location = new System.Drawing.Point(20, 266);
            this.pbLoggingRolling.Margin = new System.Windows.Forms.Padding(10);
            this.pbLoggingRolling.Name = "pbLoggingRolling";
            this.pbLoggingRolling.Size = new System.Drawing.Size(128, 128);
            this.pbLoggingRolling.TabIndex = 1;
            this.pbLoggingRolling.TabStop = false;
            // 
            // lblLoggingRolling
            // 
            this.lblLoggingRolling.AutoSize = true;
            this.lblLoggingRolling.Location = new System.Drawing.Point(13, 233);
            this.lblLoggingRolling.Margin = new System.Windows.Forms.Padding(3, 26, 3, 0);
            this.lblLoggingRolling.Name = "lblLoggingRolling";
            this.lblLoggingRolling.Size = new System.Drawing.Size(108, 13);
            this.lblLoggingRolling.TabIndex = 20;
            this.lblLoggingRolling.Text = "File Logging Settings:";
            // 
            // pbLoggingDebug
            // 
            this.pbLoggingDebug.ErrorImage = null;
            this.pbLoggingDebug.Image = ((System.Drawing.Image)(resources.GetObject("pbLoggingDebug.Image")));
            this.pbLoggingDebug.InitialImage = null;
            this.pbLoggingDebug.Location = new System.Drawing.Point(20, 56);
            this.pbLoggingDebug.Margin = new System.Windows.Forms.Padding(10);
            this.pbLoggingDebug.Name = "pbLoggingDebug";
            this.pbLoggingDebug.Size = new System.Drawing.Size(128, 128);
            this.pbLoggingDebug.TabIndex = 0;
            this.pbLoggingDebug.TabStop = false;
            // 
            // PageLogging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblLoggingRolling);
            this.Controls.Add(this.tbFileName);
            this.Controls.Add(this.lblLoggingFileName);
            this.Controls.Add(this.cbRollingMax);
            this.Controls.Add(this.lblLoggingRollingMax);
            this.Controls.Add(this.cbRollingMin);
            this.Controls.Add(this.lblRollingMin);
            this.Controls.Add(this.cbDebugMax);
            this.Controls.Add(this.lblLoggingDebugMax);
            this.Controls.Add(this.lblLoggingDebugMin);
            this.Controls.Add(this.cbDebugMin);
            this.Controls.Add(this.lblLoggingDebug);
            this.Controls.Add(this.pbLoggingRolling);
            this.Controls.Add(this.pbLoggingDebug);
            this.Name = "PageLogging";
            ((System.ComponentModel.ISupportInitialize)(this.pbLoggingRolling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoggingDebug)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pbLoggingDebug;
        private System.Windows.Forms.PictureBox pbLoggingRolling;
        private System.Windows.Forms.Label lblLoggingDebug;
        /// <summary>
        /// The text is passed on exactly as typed when the wizard finishes, with no check here.
        /// </summary>
        private System.Windows.Forms.TextBox tbFileName;
        private System.Windows.Forms.Label lblLoggingFileName;
        /// <summary>
        /// The combo boxes keep the default DropDown style, so typed text that matches no item
        /// leaves SelectedItem null.
        /// </summary>
        private System.Windows.Forms.ComboBox cbRollingMax;
        private System.Windows.Forms.Label lblLoggingRollingMax;
        private System.Windows.Forms.ComboBox cbRollingMin;
        private System.Windows.Forms.Label lblRollingMin;
        private System.Windows.Forms.ComboBox cbDebugMax;
        private System.Windows.Forms.Label lblLoggingDebugMax;
        private System.Windows.Forms.Label lblLoggingDebugMin;
        private System.Windows.Forms.ComboBox cbDebugMin;
        private System.Windows.Forms.Label lblLoggingRolling;
    }
}
