/*
 * Wizard page for the SOA event topic, with a text box for the topic name and a check box that
 * chooses whether the name is stored as a property. Both controls are loaded from the SOA data
 * only on the first OnShow, so later visits keep the user's input, and OnFinish writes them back
 * through SetEventTopic.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ELRARIO.Wizard.WizardManager.Properties;
using SOAData = ELRARIOFile.Data.SOA.SOAData;

namespace ELRARIO.Wizard.WizardManager.Internal.SOA
{
    internal class PageTopic : WizardPage
    {
        private SOAData dataSOA;

        /// <summary>
        /// Guards the one-time load in OnShow and tells OnFinish whether the controls hold loaded
        /// values.
        /// </summary>
        private bool firstShown = false;

        internal PageTopic(SOAData data)
        {
            InitializeComponent();
            this.dataSOA = data;
        }

        internal override string GetTitle()
        {
            return "Topic Settings";
        }

        internal override void OnInitialize()
        {
            base.OnInitialize();
        }

        internal override void OnShow()
        {
            base.OnShow();

            if (!this.firstShown)
            {
                firstShown = true;
                this.tbEventTopic.Text = dataSOA.TopicName.Value;
                this.cbEventTopicIsProperty.Checked = dataSOA.TopicName.IsProperty;
            }
        }

        internal override bool OnHide()
        {
            // Adds no check of its own, so the page can be left unless the base class refuses.
            return base.OnHide();
        }

        internal override void OnFinish()
        {
            base.OnFinish();

            // If the page was never shown, there is nothing to save.
            if (!this.firstShown)
            {
                return;
            }
            // An empty text box falls back to the name "Topic", so this page never passes an empty
            // topic to SetEventTopic.
            string eventTopic = "Topic";
            if (!string.IsNullOrEmpty(this.tbEventTopic.Text))
            {
                eventTopic = this.tbEventTopic.Text;
            }
            this.dataSOA.SetEventTopic(eventTopic, this.cbEventTopicIsProperty.Checked);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private PictureBox pbEventTopic;
        private Label lblEventTopic;
        private Label lblEventTopicInfo;
        private TextBox tbEventTopic;
        private CheckBox cbEventTopicIsProperty;
        private Label lblIsPropertyInfo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pbEventTopic = new System.Windows.Forms.PictureBox();
            this.lblEventTopic = new System.Windows.Forms.Label();
            this.lblEventTopicInfo = new System.Windows.Forms.Label();
            this.tbEventTopic = new System.Windows.Forms.TextBox();
            this.cbEventTopicIsProperty = new System.Windows.Forms.CheckBox();
            this.lblIsPropertyInfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbEventTopic)).BeginInit();
            this.SuspendLayout();
            // 
            // pbEventTopic
            // 
            this.pbEventTopic.ErrorImage = null;
            this.pbEventTopic.Image = Resources.event_topic;
            this.pbEventTopic.InitialImage = null;
            this.pbEventTopic.Location = new System.Drawing.Point(43, 128);
            this.pbEventTopic.Name = "pbEventTopic";
            this.pbEventTopic.Size = new System.Drawing.Size(128, 128);
            this.pbEventTopic.TabIndex = 0;
            this.pbEventTopic.TabStop = false;
            // 
            // lblEventTopic
            // 
            this.lblEventTopic.AutoSize = true;
            this.lblEventTopic.Location = new System.Drawing.Point(43, 40);
            this.lblEventTopic.Name = "lblEventTopic";
            this.lblEventTopic.Size = new System.Drawing.Size(93, 13);
            this.lblEventTopic.TabIndex = 1;
            this.lblEventTopic.Text = "Event topic name:";
            // 
            // lblEventTopicInfo
            // 
            this.lblEventTopicInfo.AutoSize = true;
            this.lblEventTopicInfo.Location = new System.Drawing.Point(184, 128);
            this.lblEventTopicInfo.Margin = new System.Windows.Forms.Padding(10);
            this.lblEventTopicInfo.Name = "lblEventTopicInfo";
            this.lblEventTopicInfo.Size = new System.Drawing.Size(324, 13);
            this.lblEventTopicInfo.TabIndex = 2;
            this.lblEventTopicInfo.Text = "Event topic names in provider and consumer have to match exacly.\r\n";
            // 
            // tbEventTopic
            // 
            this.tbEventTopic.Location = new System.Drawing.Point(187, 155);
            this.tbEventTopic.Name = "tbEventTopic";
            this.tbEventTopic.Size = new System.Drawing.Size(160, 20);
            this.tbEventTopic.TabIndex = 3;
            // 
            // cbEventTopicIsProperty
            // 
            this.cbEventTopicIsProperty.AutoSize = true;
            this.cbEventTopicIsProperty.Location = new System.Drawing.Point(353, 157);
            this.cbEventTopicIsProperty.Name = "cbEventTopicIsProperty";
            this.cbEventTopicIsProperty.Size = new System.Drawing.Size(157, 17);
            this.cbEventTopicIsProperty.TabIndex = 4;
            this.cbEventTopicIsProperty.Text = "Use property for event topic";
            this.cbEventTopicIsProperty.UseVisualStyleBackColor = true;
            // 
            // lblIsPropertyInfo
            // 
            this.lblIsPropertyInfo.AutoSize = true;
            this.lblIsPropertyInfo.Location = new System.Drawing.Point(50, 387);
            this.lblIsPropertyInfo.Margin = new System.Windows.Forms.Padding(10);
            this.lblIsPropertyInfo.Name = "lblIsPropertyInfo";
            this.lblIsPropertyInfo.Size = new System.Drawing.Size(361, 13);
            this.lblIsPropertyInfo.TabIndex = 49;
            this.lblIsPropertyInfo.Text = "If \"Use property\" is not checked then the value will be stored in an atribute.";
            // 
            // PageTopic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblIsPropertyInfo);
            this.Controls.Add(this.cbEventTopicIsProperty);
            this.Controls.Add(this.tbEventTopic);
            this.Controls.Add(this.lblEventTopicInfo);
            this.Controls.Add(this.lblEventTopic);
            this.Controls.Add(this.pbEventTopic);
            this.Name = "PageTopic";
            this.Padding = new System.Windows.Forms.Padding(40);
            ((System.ComponentModel.ISupportInitialize)(this.pbEventTopic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
