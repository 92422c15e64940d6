/*
 * A wizard page choosing managed or native locking for a SynchronizationData object. The radio
 * buttons are seeded from the data on first show and written back on finish, only if the page was
 * ever shown.
 */
using System.Windows.Forms;
using ELRARIOFile.Data.Common;

namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
	internal class PageSynchronization : WizardPage
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.PictureBox pbNative;
		private System.Windows.Forms.PictureBox pbManaged;
		private System.Windows.Forms.RadioButton rbLockNative;
		private System.Windows.Forms.Label lblLockType;
		private System.Windows.Forms.RadioButton rbLockManaged;

		private readonly SynchronizationData dataSync;

		/// <summary>
		/// Set on the first OnShow; guards both the one-time seeding and the write in OnFinish.
		/// </summary>
		private bool firstShown = false;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSynchronization));
			this.rbLockNative = new System.Windows.Forms.RadioButton();
			this.lblLockType = new System.Windows.Forms.Label();
			this.rbLockManaged = new System.Windows.Forms.RadioButton();
			this.pbManaged = new System.Windows.Forms.PictureBox();
			this.pbNative = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbManaged)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNative)).BeginInit();
			this.SuspendLayout();
			// 
			// rbLockNative
			// 
			this.rbLockNative.AutoSize = true;
			this.rbLockNative.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rbLockNative.Location = new System.Drawing.Point(181, 292);
			this.rbLockNative.Name = "rbLockNative";
			this.rbLockNative.Size = new System.Drawing.Size(248, 17);
			this.rbLockNative.TabIndex = 5;
			this.rbLockNative.Text = "Using low level synchronization object ( native )";
			this.rbLockNative.UseVisualStyleBackColor = true;
			// 
			// lblLockType
			// 
			this.lblLockType.AutoSize = true;
			this.lblLockType.Location = new System.Drawing.Point(13, 10);
			this.lblLockType.Name = "lblLockType";
			this.lblLockType.Size = new System.Drawing.Size(108, 13);
			this.lblLockType.TabIndex = 4;
			this.lblLockType.Text = "Synchronization type:";
			// 
			// rbLockManaged
			// 
			this.rbLockManaged.AutoSize = true;
			this.rbLockManaged.Checked = true;
			this.rbLockManaged.Location = new System.Drawing.Point(181, 107);
			this.rbLockManaged.Name = "rbLockManaged";
			this.rbLockManaged.Size = new System.Drawing.Size(361, 17);
			this.rbLockManaged.TabIndex = 3;
			this.rbLockManaged.TabStop = true;
			this.rbLockManaged.Text = "Using .Net/managed synchronization object ( standart keyword \"lock\" )";
			this.rbLockManaged.UseVisualStyleBackColor = true;
			// 
			// pbManaged
			// 
			this.pbManaged.ErrorImage = null;
			this.pbManaged.Image = global::ELRARIO.Wizard.WizardManager.Properties.Resources.managed_lock;
			this.pbManaged.InitialImage = null;
			this.pbManaged.Location = new System.Drawing.Point(30, 50);
			this.pbManaged.Margin = new System.Windows.Forms.Padding(20);
			this.pbManaged.Name = "pbManaged";
			this.pbManaged.Size = new System.Drawing.Size(128, 128);
			this.pbManaged.TabIndex = 1;
			this.pbManaged.TabStop = false;
			// 
			// pbNative
			// 
			this.pbNative.ErrorImage = null;
			this.pbNative.Image = ((System.Drawing.Image)(resources.GetObject("pbNative.Image")));
			this.pbNative.InitialImage = null;
			this.pbNative.Location = new System.Drawing.Point(30, 237);
			this.pbNative.Margin = new System.Windows.Forms.Padding(20);
			this.pbNative.Name = "pbNative";
			this.pbNative.Size = new System.Drawing.Size(128, 128);
			this.pbNative.TabIndex = 0;
			this.pbNative.TabStop = false;
			// 
			// PageSynchronization
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.rbLockNative);
			this.Controls.Add(this.lblLockType);
			this.Controls.Add(this.rbLockManaged);
			this.Controls.Add(this.pbManaged);
			this.Controls.Add(this.pbNative);
			this.Name = "PageSynchronization";
			((System.ComponentModel.ISupportInitialize)(this.pbManaged)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbNative)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal PageSynchronization(SynchronizationData data)
		{
			dataSync = data;
			InitializeComponent();
		}

		internal override string GetTitle()
		{
			return "Synchronization Settings";
		}

		internal override void OnInitialize()
		{
			base.OnInitialize();
		}

		internal override void OnShow()
		{
			base.OnShow();

			// Seeding once keeps the user's choice from being reset on returning to the page; the
			// two radio buttons share one container, so checking one unchecks the other.
			if (!firstShown) {
				firstShown = true;
				rbLockNative.Checked = dataSync.IsNative;
			}
		}

		internal override bool OnHide()
		{
			return base.OnHide();
		}

		internal override void OnFinish()
		{
			base.OnFinish();

			// An unshown page would otherwise write the designer default (managed) over dataSync.
			if (!firstShown) {
				return;
			}
			dataSync.SetType(rbLockNative.Checked);
		}
	}
}
