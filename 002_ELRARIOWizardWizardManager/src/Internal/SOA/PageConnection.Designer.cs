namespace ELRARIO.Wizard.WizardManager.Internal.SOA
{
    partial class PageConnection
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
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.gbFeedAdapter = new System.Windows.Forms.GroupBox();
            this.lblFeedAdapterInfo = new System.Windows.Forms.Label();
            this.lblFeedAdapterPath = new System.Windows.Forms.Label();
            this.tbFeedAdapterPath = new System.Windows.Forms.TextBox();
            this.cbFeedUseDefaults = new System.Windows.Forms.CheckBox();
            this.pbFeedAdapter = new System.Windows.Forms.PictureBox();
            this.gbIntervals = new System.Windows.Forms.GroupBox();
            this.lblIntervalResubscription = new System.Windows.Forms.Label();
            this.tbIntervalReconnect = new System.Windows.Forms.TextBox();
            this.lblIntervalReconnect = new System.Windows.Forms.Label();
            this.cbIntervalsUseDefaults = new System.Windows.Forms.CheckBox();
            this.pbIntervals = new System.Windows.Forms.PictureBox();
            this.tbIntervalResubscription = new System.Windows.Forms.TextBox();
            this.gbFeedAdapter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFeedAdapter)).BeginInit();
            this.gbIntervals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIntervals)).BeginInit();
            this.SuspendLayout();
            // 
            // gbFeedAdapter
            // 
            this.gbFeedAdapter.Controls.Add(this.lblFeedAdapterInfo);
            this.gbFeedAdapter.Controls.Add(this.lblFeedAdapterPath);
            this.gbFeedAdapter.Controls.Add(this.tbFeedAdapterPath);
            this.gbFeedAdapter.Controls.Add(this.cbFeedUseDefaults);
            this.gbFeedAdapter.Controls.Add(this.pbFeedAdapter);
            this.gbFeedAdapter.Location = new System.Drawing.Point(13, 13);
            this.gbFeedAdapter.Name = "gbFeedAdapter";
            this.gbFeedAdapter.Padding = new System.Windows.Forms.Padding(5);
            this.gbFeedAdapter.Size = new System.Drawing.Size(624, 197);
            this.gbFeedAdapter.TabIndex = 0;
            this.gbFeedAdapter.TabStop = false;
            this.gbFeedAdapter.Text = "Feed adapter settings";
            // 
            // lblFeedAdapterInfo
            // 
            this.lblFeedAdapterInfo.AutoSize = true;
            this.lblFeedAdapterInfo.Location = new System.Drawing.Point(178, 152);
            this.lblFeedAdapterInfo.Margin = new System.Windows.Forms.Padding(6);
            this.lblFeedAdapterInfo.Name = "lblFeedAdapterInfo";
            this.lblFeedAdapterInfo.Size = new System.Drawing.Size(298, 13);
            this.lblFeedAdapterInfo.TabIndex = 5;
            this.lblFeedAdapterInfo.Text = "Use default if you do not intend to use your own feed adapter.";
            // 
            // lblFeedAdapterPath
            // 
            this.lblFeedAdapterPath.AutoSize = true;
            this.lblFeedAdapterPath.Location = new System.Drawing.Point(206, 63);
            this.lblFeedAdapterPath.Margin = new System.Windows.Forms.Padding(6);
            this.lblFeedAdapterPath.Name = "lblFeedAdapterPath";
            this.lblFeedAdapterPath.Size = new System.Drawing.Size(97, 13);
            this.lblFeedAdapterPath.TabIndex = 3;
            this.lblFeedAdapterPath.Text = "Feed adapter path:";
            // 
            // tbFeedAdapterPath
            // 
            this.tbFeedAdapterPath.Enabled = false;
            this.tbFeedAdapterPath.Location = new System.Drawing.Point(209, 85);
            this.tbFeedAdapterPath.Name = "tbFeedAdapterPath";
            this.tbFeedAdapterPath.Size = new System.Drawing.Size(186, 20);
            this.tbFeedAdapterPath.TabIndex = 2;
            // 
            // cbFeedUseDefaults
            // 
            this.cbFeedUseDefaults.AutoSize = true;
            this.cbFeedUseDefaults.Checked = true;
            this.cbFeedUseDefaults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbFeedUseDefaults.Location = new System.Drawing.Point(181, 37);
            this.cbFeedUseDefaults.Name = "cbFeedUseDefaults";
            this.cbFeedUseDefaults.Size = new System.Drawing.Size(197, 17);
            this.cbFeedUseDefaults.TabIndex = 1;
            this.cbFeedUseDefaults.Text = "Use default settings for feed adapter";
            this.cbFeedUseDefaults.UseVisualStyleBackColor = true;
            this.cbFeedUseDefaults.CheckedChanged += new System.EventHandler(this.CbFeedUseDefaults_OnCheckedChanged);
            // 
            // pbFeedAdapter
            // 
            this.pbFeedAdapter.ErrorImage = null;
            this.pbFeedAdapter.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.feed_adapter;
            this.pbFeedAdapter.InitialImage = null;
            this.pbFeedAdapter.Location = new System.Drawing.Point(34, 37);
            this.pbFeedAdapter.Name = "pbFeedAdapter";
            this.pbFeedAdapter.Size = new System.Drawing.Size(128, 128);
            this.pbFeedAdapter.TabIndex = 0;
            this.pbFeedAdapter.TabStop = false;
            // 
            // gbIntervals
            // 
            this.gbIntervals.Controls.Add(this.tbIntervalResubscription);
            this.gbIntervals.Controls.Add(this.lblIntervalResubscription);
            this.gbIntervals.Controls.Add(this.tbIntervalReconnect);
            this.gbIntervals.Controls.Add(this.lblIntervalReconnect);
            this.gbIntervals.Controls.Add(this.cbIntervalsUseDefaults);
            this.gbIntervals.Controls.Add(this.pbIntervals);
            this.gbIntervals.Location = new System.Drawing.Point(13, 228);
            this.gbIntervals.Name = "gbIntervals";
            this.gbIntervals.Size = new System.Drawing.Size(624, 209);
            this.gbIntervals.TabIndex = 1;
            this.gbIntervals.TabStop = false;
            this.gbIntervals.Text = "Intervals settings";
            // 
            // lblIntervalResubscription
            // 
            this.lblIntervalResubscription.AutoSize = true;
            this.lblIntervalResubscription.Location = new System.Drawing.Point(206, 130);
            this.lblIntervalResubscription.Margin = new System.Windows.Forms.Padding(6);
            this.lblIntervalResubscription.Name = "lblIntervalResubscription";
            this.lblIntervalResubscription.Size = new System.Drawing.Size(148, 13);
            this.lblIntervalResubscription.TabIndex = 7;
            this.lblIntervalResubscription.Text = "Resubscribtion interval ( ms ) :";
            // 
            // tbIntervalReconnect
            // 
            this.tbIntervalReconnect.Enabled = false;
            this.tbIntervalReconnect.Location = new System.Drawing.Point(209, 92);
            this.tbIntervalReconnect.Name = "tbIntervalReconnect";
            this.tbIntervalReconnect.Size = new System.Drawing.Size(186, 20);
            this.tbIntervalReconnect.TabIndex = 6;
            // 
            // lblIntervalReconnect
            // 
            this.lblIntervalReconnect.AutoSize = true;
            this.lblIntervalReconnect.Location = new System.Drawing.Point(206, 70);
            this.lblIntervalReconnect.Margin = new System.Windows.Forms.Padding(6);
            this.lblIntervalReconnect.Name = "lblIntervalReconnect";
            this.lblIntervalReconnect.Size = new System.Drawing.Size(131, 13);
            this.lblIntervalReconnect.TabIndex = 3;
            this.lblIntervalReconnect.Text = "Reconnect interval ( ms ) :";
            // 
            // cbIntervalsUseDefaults
            // 
            this.cbIntervalsUseDefaults.AutoSize = true;
            this.cbIntervalsUseDefaults.Checked = true;
            this.cbIntervalsUseDefaults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbIntervalsUseDefaults.Location = new System.Drawing.Point(181, 44);
            this.cbIntervalsUseDefaults.Name = "cbIntervalsUseDefaults";
            this.cbIntervalsUseDefaults.Size = new System.Drawing.Size(197, 17);
            this.cbIntervalsUseDefaults.TabIndex = 2;
            this.cbIntervalsUseDefaults.Text = "Use default settings for feed adapter";
            this.cbIntervalsUseDefaults.UseVisualStyleBackColor = true;
            this.cbIntervalsUseDefaults.CheckedChanged += new System.EventHandler(this.CbIntervalsUseDefaults_OnCheckedChanged);
            // 
            // pbIntervals
            // 
            this.pbIntervals.ErrorImage = null;
            this.pbIntervals.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.intervals;
            this.pbIntervals.InitialImage = null;
            this.pbIntervals.Location = new System.Drawing.Point(34, 44);
            this.pbIntervals.Name = "pbIntervals";
            this.pbIntervals.Size = new System.Drawing.Size(128, 128);
            this.pbIntervals.TabIndex = 1;
            this.pbIntervals.TabStop = false;
            // 
            // tbIntervalResubscription
            // 
            this.tbIntervalResubscription.Enabled = false;
            this.tbIntervalResubscription.Location = new System.Drawing.Point(209, 152);
            this.tbIntervalResubscription.Name = "tbIntervalResubscription";
            this.tbIntervalResubscription.Size = new System.Drawing.Size(186, 20);
            this.tbIntervalResubscription.TabIndex = 8;
            // 
            // PageConnection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbIntervals);
            this.Controls.Add(this.gbFeedAdapter);
            this.Name = "PageConnection";
            this.gbFeedAdapter.ResumeLayout(false);
            this.gbFeedAdapter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFeedAdapter)).EndInit();
            this.gbIntervals.ResumeLayout(false);
            this.gbIntervals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbIntervals)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Design - Controls
        private System.Windows.Forms.GroupBox gbFeedAdapter;
        private System.Windows.Forms.PictureBox pbFeedAdapter;
        private System.Windows.Forms.GroupBox gbIntervals;
        private System.Windows.Forms.PictureBox pbIntervals;
        private System.Windows.Forms.Label lblFeedAdapterPath;
        private System.Windows.Forms.TextBox tbFeedAdapterPath;
        private System.Windows.Forms.CheckBox cbFeedUseDefaults;
        private System.Windows.Forms.Label lblFeedAdapterInfo;
        private System.Windows.Forms.Label lblIntervalResubscription;
        private System.Windows.Forms.TextBox tbIntervalReconnect;
        private System.Windows.Forms.Label lblIntervalReconnect;
        private System.Windows.Forms.CheckBox cbIntervalsUseDefaults;
        private System.Windows.Forms.TextBox tbIntervalResubscription;
        #endregion
    }
}
