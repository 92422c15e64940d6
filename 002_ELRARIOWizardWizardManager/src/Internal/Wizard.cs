using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ELRARIO.Wizard.WizardManager.Internal
{
    /// <summary>
    /// The dialog that holds the pages and walks them with Back and Next. Each page is initialized
    /// once, before its first show, and shown again on every visit; Next leaves a page only when its
    /// OnHide accepts. Finish checks the current page the same way, then lets every page write its
    /// data and ends with OK. Cancel or closing ends with Cancel and writes nothing.
    /// </summary>
    internal class Wizard : Form
    {
        private readonly List<WizardPage> pages = new List<WizardPage>();
        private readonly HashSet<WizardPage> initializedPages = new HashSet<WizardPage>();
        private int current = -1;

        private Label lblTitle;
        private Panel pnlPage;
        private Button btnBack;
        private Button btnNext;
        private Button btnFinish;
        private Button btnCancel;

        internal Wizard()
        {
            this.InitializeComponent();
        }

        internal void AddPage(WizardPage page)
        {
            this.pages.Add(page);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ShowPage(0);
        }

        private void ShowPage(int index)
        {
            WizardPage page = this.pages[index];
            if (this.initializedPages.Add(page))
            {
                page.OnInitialize();
            }
            this.pnlPage.Controls.Clear();
            this.pnlPage.Controls.Add(page);
            this.current = index;
            this.lblTitle.Text = page.GetTitle();
            this.btnBack.Enabled = index > 0;
            this.btnNext.Enabled = index < this.pages.Count - 1;
            page.OnShow();
        }

        private void BtnBack_OnClick(object sender, EventArgs e)
        {
            this.ShowPage(this.current - 1);
        }

        private void BtnNext_OnClick(object sender, EventArgs e)
        {
            if (this.pages[this.current].OnHide())
            {
                this.ShowPage(this.current + 1);
            }
        }

        private void BtnFinish_OnClick(object sender, EventArgs e)
        {
            if (!this.pages[this.current].OnHide())
            {
                return;
            }
            foreach (WizardPage page in this.pages)
            {
                page.OnFinish();
            }
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.pnlPage = new Panel();
            this.btnBack = new Button();
            this.btnNext = new Button();
            this.btnFinish = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblTitle.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
            this.lblTitle.Location = new Point(10, 10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(650, 25);

            this.pnlPage.Location = new Point(10, 40);
            this.pnlPage.Name = "pnlPage";
            this.pnlPage.Size = new Size(650, 450);

            this.btnBack.Location = new Point(340, 500);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new Size(75, 25);
            this.btnBack.Text = "< Back";
            this.btnBack.Click += new EventHandler(this.BtnBack_OnClick);

            this.btnNext.Location = new Point(420, 500);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 25);
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new EventHandler(this.BtnNext_OnClick);

            this.btnFinish.Location = new Point(505, 500);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 25);
            this.btnFinish.Text = "Finish";
            this.btnFinish.Click += new EventHandler(this.BtnFinish_OnClick);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(585, 500);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Text = "Cancel";

            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(670, 535);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlPage);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Wizard";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ELRARIO Wizard";
            this.ResumeLayout(false);
        }
    }
}
