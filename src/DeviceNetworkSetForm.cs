/*
 * Dialog that shows a gateway's channel, PAN id and extended PAN id, the two ids in hexadecimal.
 * It either only displays them or lets them be edited or replaced by the automatic network choice.
 * On OK in edit mode the three fields are parsed and a new ZBNetworkSettings replaces the one
 * given. In view-only or automatic mode the original settings come back unchanged. The caller
 * reads AutomaticMode and Settings after OK.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using ZMonitor.Core;

namespace ZMonitor
{
    /// <summary>
    /// Shows a gateway's network settings (channel, PAN id, extended PAN id) and, unless
    /// view_only, lets them be edited or the automatic choice of the network be asked for.
    /// </summary>
    public class DeviceNetworkSetForm : Form
    {
        private bool view_only;
        private ZBNetworkSettings settings;

        public DeviceNetworkSetForm(bool view_only, ZBNetworkSettings settings)
        {
            InitializeComponent();
            this.view_only = view_only;
            this.settings = settings;
            textBoxChannel.Text = settings.Channel.ToString();
            // X4 and X16 pad to the full width of a 16-bit and a 64-bit id, so PID 0x1A shows as
            // 001A; OK parses them back as hex.
            textBoxPanId.Text = settings.PID.ToString("X4");
            textBoxExtPanId.Text = settings.ExtPID.ToString("X16");
            if (view_only)
            {
                // The title key in Tag is changed before the language texts are applied below.
                this.Tag = "MSG_NETSET_VIEW_TITLE";
                checkBoxAutomatic.Visible = false;
                // With the automatic box and Cancel hidden, OK only closes the dialog and returns
                // the settings as passed in.
                buttonCancel.Visible = false;
                textBoxChannel.ReadOnly = textBoxPanId.ReadOnly = textBoxExtPanId.ReadOnly = true;
            }
            Utility.UpdateTextUI(this);
        }

        /// <summary>
        /// The device is to choose the network itself.
        /// </summary>
        public bool AutomaticMode { get { return checkBoxAutomatic.Checked; } }

        /// <summary>
        /// The settings of the fields, after OK.
        /// </summary>
        public ZBNetworkSettings Settings { get { return settings; } }

        private void checkBoxAutomatic_CheckedChanged(object sender, EventArgs e)
        {
            // The fields are disabled, not cleared, so unchecking the box brings back the shown
            // values.
            textBoxChannel.Enabled = textBoxPanId.Enabled = textBoxExtPanId.Enabled = !checkBoxAutomatic.Checked;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The fields are parsed only when they count; otherwise settings keep the values
            // passed to the constructor.
            if (!view_only && !AutomaticMode)
            {
                ushort channel, pid;
                ulong extpid;
                Label wrong = null;
                // Channel is decimal. Both ids are hex without a 0x prefix and are read with the
                // invariant culture, so "001A" gives 26.
                if (!ushort.TryParse(textBoxChannel.Text.Trim(), out channel))
                    wrong = labelChannel;
                else if (!ushort.TryParse(textBoxPanId.Text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out pid))
                    wrong = labelPanId;
                else if (!ulong.TryParse(textBoxExtPanId.Text.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out extpid))
                    wrong = labelExtPanId;
                else
                    settings = new ZBNetworkSettings(channel, pid, extpid);
                // Settings are replaced only when all three fields parse, so a bad field leaves
                // the earlier settings in place.
                if (wrong != null)
                {
                    MessageBox.Show(LanguageManager.Get("MSG_DLG_WRONG_VALUE") + ": " + wrong.Text, LanguageManager.Get("MSG_ERROR"));
                    return;
                }
            }
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private CheckBox checkBoxAutomatic;
        private Label labelChannel;
        private TextBox textBoxChannel;
        private Label labelPanId;
        private TextBox textBoxPanId;
        private Label labelExtPanId;
        private TextBox textBoxExtPanId;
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
            this.checkBoxAutomatic = new System.Windows.Forms.CheckBox();
            this.labelChannel = new System.Windows.Forms.Label();
            this.textBoxChannel = new System.Windows.Forms.TextBox();
            this.labelPanId = new System.Windows.Forms.Label();
            this.textBoxPanId = new System.Windows.Forms.TextBox();
            this.labelExtPanId = new System.Windows.Forms.Label();
            this.textBoxExtPanId = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBoxAutomatic
            // 
            this.checkBoxAutomatic.Location = new System.Drawing.Point(12, 10);
            this.checkBoxAutomatic.Size = new System.Drawing.Size(330, 22);
            this.checkBoxAutomatic.Tag = "MSG_NETSET_AUTOMATIC";
            this.checkBoxAutomatic.Text = "MSG_NETSET_AUTOMATIC";
            this.checkBoxAutomatic.CheckedChanged += new System.EventHandler(this.checkBoxAutomatic_CheckedChanged);
            // 
            // labelChannel
            // 
            this.labelChannel.Location = new System.Drawing.Point(12, 45);
            this.labelChannel.Size = new System.Drawing.Size(160, 18);
            this.labelChannel.Tag = "MSG_NETSET_CHANNEL";
            this.labelChannel.Text = "MSG_NETSET_CHANNEL";
            // 
            // textBoxChannel
            // 
            this.textBoxChannel.Location = new System.Drawing.Point(175, 42);
            this.textBoxChannel.Size = new System.Drawing.Size(60, 21);
            // 
            // labelPanId
            // 
            this.labelPanId.Location = new System.Drawing.Point(12, 73);
            this.labelPanId.Size = new System.Drawing.Size(160, 18);
            this.labelPanId.Tag = "MSG_NETSET_PANID";
            this.labelPanId.Text = "MSG_NETSET_PANID";
            // 
            // textBoxPanId
            // 
            this.textBoxPanId.Location = new System.Drawing.Point(175, 70);
            this.textBoxPanId.Size = new System.Drawing.Size(60, 21);
            // 
            // labelExtPanId
            // 
            this.labelExtPanId.Location = new System.Drawing.Point(12, 101);
            this.labelExtPanId.Size = new System.Drawing.Size(160, 18);
            this.labelExtPanId.Tag = "MSG_NETSET_EXTPANID";
            this.labelExtPanId.Text = "MSG_NETSET_EXTPANID";
            // 
            // textBoxExtPanId
            // 
            this.textBoxExtPanId.Location = new System.Drawing.Point(175, 98);
            this.textBoxExtPanId.Size = new System.Drawing.Size(160, 21);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(159, 135);
            this.buttonOK.Size = new System.Drawing.Size(85, 25);
            this.buttonOK.Tag = "MSG_OK";
            this.buttonOK.Text = "MSG_OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(250, 135);
            this.buttonCancel.Size = new System.Drawing.Size(85, 25);
            this.buttonCancel.Tag = "MSG_BUTTON_CANCEL";
            this.buttonCancel.Text = "MSG_BUTTON_CANCEL";
            // 
            // DeviceNetworkSetForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(347, 172);
            this.Controls.Add(this.checkBoxAutomatic);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.textBoxChannel);
            this.Controls.Add(this.labelPanId);
            this.Controls.Add(this.textBoxPanId);
            this.Controls.Add(this.labelExtPanId);
            this.Controls.Add(this.textBoxExtPanId);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceNetworkSetForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_CMD_SET_NETWORK";
            this.Text = "MSG_CMD_SET_NETWORK";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
