/*
 * A wizard page that can load settings from a chosen file into the CSSA or SOA data object
 * supplied at construction. Ticking the checkbox enables the path box and Browse button. The
 * import itself runs in OnHide when the page is left, and a failed import makes OnHide return
 * false.
 */
using System;
using System.Windows.Forms;
using ELRARIOFile;
using ELRARIOFile.Data.CSSA;
using ELRARIOFile.Data.SOA;

namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
	internal class PageFromFile : WizardPage
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.CheckBox cbUseFromFile;
		private System.Windows.Forms.PictureBox pbFromFile;
		private System.Windows.Forms.TextBox tbFilePath;
		private System.Windows.Forms.Label lblFilePath;
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.Button btnBrowse;

		/// <summary>
		/// If both are set, OnHide imports into dataCSSA only; if neither is, OnHide accepts the
		/// page without reading the file.
		/// </summary>
		private readonly CSSAData dataCSSA = null;
		private readonly SOAData dataSOA = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.cbUseFromFile = new System.Windows.Forms.CheckBox();
			this.pbFromFile = new System.Windows.Forms.PictureBox();
			this.tbFilePath = new System.Windows.Forms.TextBox();
			this.lblFilePath = new System.Windows.Forms.Label();
			this.lbInfo = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pbFromFile)).BeginInit();
			this.SuspendLayout();
			// 
			// cbUseFromFile
			// 
			this.cbUseFromFile.AutoSize = true;
			this.cbUseFromFile.Location = new System.Drawing.Point(40, 40);
			this.cbUseFromFile.Margin = new System.Windows.Forms.Padding(30);
			this.cbUseFromFile.Name = "cbUseFromFile";
			this.cbUseFromFile.Size = new System.Drawing.Size(136, 17);
			this.cbUseFromFile.TabIndex = 0;
			this.cbUseFromFile.Text = "Import settings from file.";
			this.cbUseFromFile.UseVisualStyleBackColor = true;
			this.cbUseFromFile.CheckedChanged += new System.EventHandler(this.CbUseFromFile_CheckedChanged);
			// 
			// pbFromFile
			// 
			this.pbFromFile.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.from_file;
			this.pbFromFile.Location = new System.Drawing.Point(50, 127);
			this.pbFromFile.Margin = new System.Windows.Forms.Padding(40);
			this.pbFromFile.Name = "pbFromFile";
			this.pbFromFile.Size = new System.Drawing.Size(128, 128);
			this.pbFromFile.TabIndex = 1;
			this.pbFromFile.TabStop = false;
			// 
			// tbFilePath
			// 
			this.tbFilePath.Enabled = false;
			this.tbFilePath.Location = new System.Drawing.Point(228, 150);
			this.tbFilePath.Margin = new System.Windows.Forms.Padding(10);
			this.tbFilePath.Name = "tbFilePath";
			this.tbFilePath.Size = new System.Drawing.Size(200, 20);
			this.tbFilePath.TabIndex = 20;
			// 
			// lblFilePath
			// 
			this.lblFilePath.AutoSize = true;
			this.lblFilePath.Location = new System.Drawing.Point(225, 127);
			this.lblFilePath.Name = "lblFilePath";
			this.lblFilePath.Size = new System.Drawing.Size(50, 13);
			this.lblFilePath.TabIndex = 21;
			this.lblFilePath.Text = "File path:";
			// 
			// lbInfo
			// 
			this.lbInfo.AutoSize = true;
			this.lbInfo.Location = new System.Drawing.Point(37, 404);
			this.lbInfo.Margin = new System.Windows.Forms.Padding(10);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(464, 13);
			this.lbInfo.TabIndex = 50;
			this.lbInfo.Text = "If you don\'t want to import from file just leave the checkbox unchecked and/or the t" +
	"extbox empty.";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Enabled = false;
			this.btnBrowse.Location = new System.Drawing.Point(441, 148);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 51;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.BtnBrowse_Click);
			// 
			// PageFromFile
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.lblFilePath);
			this.Controls.Add(this.tbFilePath);
			this.Controls.Add(this.pbFromFile);
			this.Controls.Add(this.cbUseFromFile);
			this.Name = "PageFromFile";
			((System.ComponentModel.ISupportInitialize)(this.pbFromFile)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal PageFromFile(CSSAData cssa, SOAData soa)
		{
			InitializeComponent();
			this.dataCSSA = cssa;
			this.dataSOA = soa;
		}

		internal override void OnInitialize()
		{
			base.OnInitialize();
		}

		internal override void OnShow()
		{
			base.OnShow();
		}

		/// <summary>
		/// Returns true to let the page be left. Base refusal is passed on first, then an unchecked
		/// box or an empty path skips the import entirely.
		/// </summary>
		internal override bool OnHide()
		{
			if (!base.OnHide()) {
				return false;
			}

			if (!cbUseFromFile.Checked) {
				return true;
			}

			if (string.IsNullOrEmpty(tbFilePath.Text)) {
				return true;
			}

			// Import happens here rather than on Browse, so a path typed by hand is read too; an
			// unreadable file shows a message and returns false.
			if (dataCSSA != null) {
				// CSSA File format
				if (!ELRARIOFile.FileManager.GetFromFile(tbFilePath.Text, dataCSSA)) {
					MessageBox.Show("Invalid file format. Could not import the selected file.","Invalid file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}

				return true;
			} else if (dataSOA != null) {
				// SOA File format
				if (!ELRARIOFile.FileManager.GetFromFile(tbFilePath.Text, dataSOA)) {
					MessageBox.Show("Invalid file format. Could not import the selected file.", "Invalid file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}

				return true;
			}

			return true;
		}

		internal override void OnFinish()
		{
			base.OnFinish();
		}

		private void CbUseFromFile_CheckedChanged(object sender, EventArgs e)
		{
			// Unticking does not clear a path already entered, but OnHide ignores it while the box
			// is unchecked.
			btnBrowse.Enabled = tbFilePath.Enabled = cbUseFromFile.Checked;
		}

		private void BtnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				if (dlg.ShowDialog() != DialogResult.OK) {
					return;
				}

				// Only an OK result overwrites the path; cancelling keeps any earlier text.
				tbFilePath.Text = dlg.FileName;
			}
		}
	}
}
