/*
 * Wizard page that shows a message's fields as grid rows and writes the edited rows back to the
 * message when the wizard finishes. The grid is filled from the message's Data array the first
 * time the page is shown. OnHide keeps the page open while any row lacks a property name, field
 * name or type. OnFinish replaces the message's list with the grid rows. Editing one name column
 * fills the other when it is still empty, and the message is never left with no fields, because an
 * "EmptyProperty" string entry is added when nothing else is there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using ELRARIO.Wizard.WizardManager.Properties;
using MessageData = ELRARIOFile.Data.Common.MessageData;

namespace ELRARIO.Wizard.WizardManager.Internal.Common
{
    internal class PageData : WizardPage
    {
        private MessageData dataMessage;

        /// <summary>
        /// Set on the first OnShow so the grid is loaded only once and later visits keep the user's
        /// edits; OnFinish also reads it to tell whether the grid holds the message's fields at
        /// all.
        /// </summary>
        private bool firstShown = false;

        private System.ComponentModel.IContainer components = null;
        private DataGridView dgvData;
        private Label lblInfo;
        private DataGridViewTextBoxColumn PropertyName;
        private DataGridViewTextBoxColumn DataName;
        private DataGridViewComboBoxColumn DataType;
        private DataGridViewCheckBoxColumn IsProperty;
        private PictureBox pbData;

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
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(PageData));
            this.dgvData = new DataGridView();
            this.lblInfo = new Label();
            this.pbData = new PictureBox();
            this.PropertyName = new DataGridViewTextBoxColumn();
            this.DataName = new DataGridViewTextBoxColumn();
            this.DataType = new DataGridViewComboBoxColumn();
            this.IsProperty = new DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbData)).BeginInit();
            this.SuspendLayout();

            // 
            // dgvData
            // 
            this.dgvData.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvData.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvData.Columns.AddRange(
                new DataGridViewColumn[] { this.PropertyName, this.DataName, this.DataType, this.IsProperty });
            this.dgvData.Location = new System.Drawing.Point(13, 155);
            this.dgvData.Name = "dgvData";
            this.dgvData.Size = new System.Drawing.Size(624, 282);
            this.dgvData.TabIndex = 0;
            this.dgvData.CellValueChanged += new DataGridViewCellEventHandler(DgvData_OnCellValueChanged);

            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(161, 21);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(412, 117);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = resources.GetString("lblInfo.Text");

            // 
            // pbData
            // 
            this.pbData.ErrorImage = null;
            this.pbData.Image = Resources.data;
            this.pbData.InitialImage = null;
            this.pbData.Location = new System.Drawing.Point(20, 14);
            this.pbData.Margin = new Padding(10);
            this.pbData.Name = "pbData";
            this.pbData.Size = new System.Drawing.Size(128, 128);
            this.pbData.TabIndex = 2;
            this.pbData.TabStop = false;

            // 
            // PropertyName
            // 
            this.PropertyName.FillWeight = 160F;
            this.PropertyName.HeaderText = "Property Name";
            this.PropertyName.Name = "PropertyName";
            this.PropertyName.SortMode = DataGridViewColumnSortMode.NotSortable;

            // 
            // DataName
            // 
            this.DataName.FillWeight = 160F;
            this.DataName.HeaderText = "Field Name";
            this.DataName.Name = "DataName";
            this.DataName.SortMode = DataGridViewColumnSortMode.NotSortable;
            
            // 
            // DataType
            // 
            this.DataType.FillWeight = 160F;
            this.DataType.HeaderText = "Field Type";
            this.DataType.Items.AddRange(
                new object[]{"bool", "byte", "sbyte", "char", "short", "ushort", "int", "uint", "long",
                "ulong", "float", "double", "DateTime", "string", "byte[]"});
            this.DataType.Name = "DataType";

            // 
            // IsProperty
            // 
            this.IsProperty.HeaderText = "Is Property";
            this.IsProperty.Name = "IsProperty";

            // 
            // PageData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbData);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.dgvData);
            this.Name = "PageData";
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Only stores the message; its fields reach the grid later, in OnShow.
        /// </summary>
        internal PageData(MessageData data)
        {
            this.dataMessage = data;
            InitializeComponent();
        }

        internal override string GetTitle()
        {
            return "Message Settings";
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
                this.firstShown = true;
                var dataList = this.dataMessage.Data;
                // Rows.Add appends above the grid's new-row placeholder, so Rows[i] is the row
                // just added; with an empty Data array no rows are added.
                for (int i = 0; i < dataList.Length; i++)
                {
                    this.dgvData.Rows.Add();
                    var data = dataList[i];
                    DataGridViewRow row = this.dgvData.Rows[i];
                    row.Cells["PropertyName"].Value = data.PropertyName;
                    row.Cells["DataName"].Value = data.DataName;
                    row.Cells["DataType"].Value = data.DataType;
                    row.Cells["IsProperty"].Value = data.IsProperty;
                }
            }
        }

        internal override bool OnHide()
        {
            if (!base.OnHide())
            {
                return false;
            }
            // Count - 1 skips the trailing placeholder row. The first empty cell found stops the
            // check, shows which row it is on (counted from 1) and returns false so the page stays
            // open; the Is Property column is not checked.
            for (int i = 0; i < dgvData.Rows.Count - 1; i++)
            {
                DataGridViewRow row = dgvData.Rows[i];
                object ob = row.Cells["PropertyName"].Value;
                if (ob == null || string.IsNullOrEmpty((string)ob))
                {
                    MessageBox.Show("On row \"" + (i + 1).ToString() + "\" Property Name field is empty.",
                        "Property Name missing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                ob = row.Cells["DataName"].Value;
                if (ob == null || string.IsNullOrEmpty((string)ob))
                {
                    MessageBox.Show("On row \"" + (i + 1).ToString() + "\" Data Name field is empty.",
                        "Data Name missing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                ob = row.Cells["DataType"].Value;
                if (ob == null || string.IsNullOrEmpty((string)ob))
                {
                    MessageBox.Show("On row \"" + (i + 1).ToString() + "\" Data Type is not set.",
                        "Data Type missing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        internal override void OnFinish()
        {
            base.OnFinish();
            if (!this.firstShown)
            {
                // The grid was never loaded, so the message's list is left as it is apart from the
                // empty-list fallback.
                if (this.dataMessage.Data.Length == 0)
                {
                    this.dataMessage.Add("EmptyProperty", "EmptyProperty", "string", true);
                }
                return;
            }
            // The grid holds the loaded rows too, so it replaces the list. Rows are handed to Add
            // in grid order, skipping the placeholder row.
            this.dataMessage.Clear();
            for (int i = 0; i < dgvData.Rows.Count - 1; i++)
            {
                DataGridViewRow row = dgvData.Rows[i];
                string property = (string)row.Cells["PropertyName"].Value;
                string name = (string)row.Cells["DataName"].Value;
                string type = (string)row.Cells["DataType"].Value;
                // A checkbox cell the user never touched holds null, which counts as false.
                bool isProperty = row.Cells["IsProperty"].Value == null ? false : (bool)row.Cells["IsProperty"].Value;

                this.dataMessage.Add(property, name, type, isProperty);
            }

            // Example: when the user has deleted every row, Count - 1 is 0, the cleared list stays
            // empty and the single EmptyProperty entry is added here.
            if (this.dataMessage.Data.Length == 0)
            {
                this.dataMessage.Add("EmptyProperty", "EmptyProperty", "string", true);
            }
        }

        private void DgvData_OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Columns 0 and 1 are Property Name and Field Name. Typing "Speed" as Property
                // Name on a row with no Field Name sets Field Name to "Speed". That assignment
                // raises this handler again for column 1, where Property Name is already set, so
                // it goes no further.
                if (e.ColumnIndex == 0 || e.ColumnIndex == 1)
                {
                    DataGridViewRow row = this.dgvData.Rows[e.RowIndex];
                    string propertyName = (string)row.Cells["PropertyName"].Value;
                    string dataName = (string)row.Cells["DataName"].Value;
                    if ((e.ColumnIndex == 0) && string.IsNullOrEmpty(dataName) && !string.IsNullOrEmpty(propertyName))
                    {
                        row.Cells["DataName"].Value = propertyName;
                        this.dgvData.EndEdit();
                    }
                    else if ((e.ColumnIndex == 1) && string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(dataName))
                    {
                        row.Cells["PropertyName"].Value = dataName;
                        this.dgvData.EndEdit();
                    }
                }
            }
            catch
            { }
        }
    }
}
