/*
 * Base control for wizard pages, fixed at 650 by 450 pixels. Pages override GetTitle and the
 * OnInitialize, OnShow, OnHide and OnFinish hooks. The defaults return an empty title or do
 * nothing, except OnHide, which returns true to allow leaving; a page returns false from OnHide to
 * stay open.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ELRARIO.Wizard.WizardManager.Internal
{
    internal class WizardPage : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        internal WizardPage()
        {
            InitializeComponent();
        }

        internal virtual string GetTitle()
        {
            return string.Empty;
        }

        internal virtual void OnInitialize()
        { }

        internal virtual void OnShow()
        { }

        internal virtual bool OnHide()
        {
            return true;
        }

        internal virtual void OnFinish()
        { }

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
            this.SuspendLayout();
            // 
            // WizardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.MaximumSize = new Size(650, 450);
            this.MinimumSize = new System.Drawing.Size(650, 450);
            this.Name = "WizardPage";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(650, 450);
            this.ResumeLayout(false);
        }
    }
}
