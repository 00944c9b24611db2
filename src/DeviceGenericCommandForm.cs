/*
 * Dialog that adds one label and one text box for each non-empty parameter text of a command,
 * stacked from the top. On OK it parses each field into a ZBParameter. Parameters keeps the
 * command's slot positions, and unused slots stay null, so the caller can tell which slots were
 * asked for.
 */
using System;
using System.Windows.Forms;

using ZMonitor.Core;

namespace ZMonitor
{
    /// <summary>
    /// Asks the parameters of a device's additional command: one field for each non-empty
    /// parameter text.
    /// </summary>
    public class DeviceGenericCommandForm : Form
    {
        /// <summary>
        /// Five slots, matched by index to the command's parameter texts; fields and labels use the
        /// same index.
        /// </summary>
        private ZBParameter[] parameters = new ZBParameter[5];
        private TextBox[] fields = new TextBox[5];
        private Label[] labels = new Label[5];

        public DeviceGenericCommandForm(CommandDescriptor cmd)
        {
            InitializeComponent();
            this.Text = cmd.Title;
            // Rows start at 12 pixels and advance 28 per shown parameter; the buttons and the
            // client height follow. For example, two parameters give y = 68, buttons at 78 and a
            // height of 113.
            int y = 12;
            for (int i = 0; i < parameters.Length; i++)
            {
                // cmd.Parameters is read at indexes 0 to 4, so it must hold at least five entries.
                if (String.IsNullOrEmpty(cmd.Parameters[i]))
                    continue;
                // A zero placeholder until OK replaces it with the parsed value.
                parameters[i] = new ZBParameter(0);
                labels[i] = new Label();
                labels[i].Location = new System.Drawing.Point(12, y + 3);
                labels[i].Size = new System.Drawing.Size(170, 18);
                labels[i].Text = cmd.Parameters[i];
                fields[i] = new TextBox();
                fields[i].Location = new System.Drawing.Point(185, y);
                fields[i].Size = new System.Drawing.Size(80, 21);
                fields[i].Text = "0";
                this.Controls.Add(labels[i]);
                this.Controls.Add(fields[i]);
                y += 28;
            }
            buttonOK.Top = buttonCancel.Top = y + 10;
            this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, y + 45);
            Utility.UpdateTextUI(this);
        }

        /// <summary>
        /// One entry per command parameter register; null where the command has no parameter.
        /// </summary>
        public ZBParameter[] Parameters { get { return parameters; } }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (fields[i] == null)
                    continue;
                ushort v;
                // A value must fit an unsigned 16-bit number, 0..65535. The first failure is
                // reported by its label and the dialog stays open with earlier slots already
                // updated.
                if (!ushort.TryParse(fields[i].Text.Trim(), out v))
                {
                    MessageBox.Show(LanguageManager.Get("MSG_DLG_WRONG_VALUE") + ": " + labels[i].Text, LanguageManager.Get("MSG_ERROR"));
                    return;
                }
                parameters[i] = new ZBParameter(v);
            }
            // Set only after every field has parsed, since this button has no DialogResult of its
            // own.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Button buttonOK;
        private Button buttonCancel;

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
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(89, 50);
            this.buttonOK.Size = new System.Drawing.Size(85, 25);
            this.buttonOK.Tag = "MSG_OK";
            this.buttonOK.Text = "MSG_OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(180, 50);
            this.buttonCancel.Size = new System.Drawing.Size(85, 25);
            this.buttonCancel.Tag = "MSG_BUTTON_CANCEL";
            this.buttonCancel.Text = "MSG_BUTTON_CANCEL";
            // 
            // DeviceGenericCommandForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(277, 87);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceGenericCommandForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
