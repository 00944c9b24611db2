/*
 * Builds a fixed Yes/No/Cancel dialog whose label, buttons and caption store language keys in
 * their Tag properties. Utility.UpdateTextUI is called once every key is in place, and each button
 * closes the box with its own DialogResult.
 */
using System;
using System.Windows.Forms;

namespace ZMonitor
{
    /// <summary>
    /// Question box whose texts are language keys: Yes, No and, only when its key is given, Cancel.
    /// Closing the box answers Cancel.
    /// </summary>
    public class ZMessageBox : Form
    {
        public ZMessageBox(string text, string caption, string yes, string no, string cancel)
        {
            InitializeComponent();
            labelText.Tag = text;
            buttonYes.Tag = yes;
            buttonNo.Tag = no;
            buttonCancel.Tag = cancel;
            // A null or empty cancel key hides the Cancel button.
            buttonCancel.Visible = !string.IsNullOrEmpty(cancel);
            Tag = caption;
            Utility.UpdateTextUI(this);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelText = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelText.Name = "labelText";
            this.labelText.Padding = new System.Windows.Forms.Padding(12);
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel1: right to left, so the first button added is the rightmost
            // 
            this.flowLayoutPanel1.Controls.Add(this.buttonCancel);
            this.flowLayoutPanel1.Controls.Add(this.buttonNo);
            this.flowLayoutPanel1.Controls.Add(this.buttonYes);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(6);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(360, 42);
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(80, 25);
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(80, 25);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 25);
            // 
            // ZMessageBox
            // 
            this.AcceptButton = this.buttonYes;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 130);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelText;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }
}
