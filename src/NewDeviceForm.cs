/*
 * A dialog that returns a device descriptor and bus address, either for a new device under a
 * parent node or, in change mode, for an existing gateway. The constructor gathers the offered
 * types and the addresses already taken. Selecting a type fills the address with the first free
 * one and, for gateways, shows the serial or TCP connection fields. OK checks the address against
 * the type's range and the taken addresses, copies the descriptor, adds the connection string for
 * gateways, and exposes the result through SelectedDeviceDescriptor and SelectedDeviceID.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

using ZMonitor.Core;

namespace ZMonitor
{
    /// <summary>
    /// Chooses the type, address and (for a gateway) connection of a device to add, or in change
    /// mode the connection and address of an existing gateway.
    /// </summary>
    public class NewDeviceForm : Form
    {
        /// <summary>
        /// Offered types, index-matched with listBoxType's items; every add to one is mirrored in
        /// the other.
        /// </summary>
        private List<DeviceDescriptor> types = new List<DeviceDescriptor>();
        private TreeNode<ZBDevice> parent;
        private bool change;
        /// <summary>
        /// Addresses already used under parent. OK refuses any of them except, in change mode, the
        /// gateway's own address.
        /// </summary>
        private byte[] busy_ids;
        private DeviceDescriptor selected_descriptor;
        private byte selected_id;

        /// <summary>
        /// devices whose NetFunction shares a bit with allowed_class are offered; when it holds
        /// USER_MODBUS_RTU the custom device types too. In change mode parent is the gateway node
        /// being changed.
        /// </summary>
        public NewDeviceForm(DeviceDescriptor[] devices, byte allowed_class, TreeNode<ZBDevice> parent, bool change)
        {
            InitializeComponent();
            this.parent = parent;
            this.change = change;
            this.Tag = change ? "MSG_TOOL_CHANGE_CONFIG" : "MSG_TOOL_NEW_DEVICE";
            // A null result becomes an empty array, so the later Contains calls need no null
            // check.
            busy_ids = ProjectRoot.GetBusyIDs(parent) ?? new byte[0];

            // Lists the serial ports present on this machine. The port combo keeps its editable
            // style, so a name can also be typed.
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxBaud.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            // Items are int and enum values so that SelectedItem can be matched to a
            // SerialCommConfig's values; a value not among them leaves no item selected.
            comboBoxDataBits.Items.AddRange(new object[] { 7, 8 });
            comboBoxParity.Items.AddRange(new object[] { Parity.None, Parity.Odd, Parity.Even, Parity.Mark, Parity.Space });
            comboBoxStopBits.Items.AddRange(new object[] { StopBits.One, StopBits.Two, StopBits.OnePointFive });
            comboBoxHandshake.Items.AddRange(new object[] { Handshake.None, Handshake.XOnXOff, Handshake.RequestToSend, Handshake.RequestToSendXOnXOff });

            if (devices != null)
                types.AddRange(devices.Where(x => (x.NetFunction & allowed_class) != 0));
            bool custom = (allowed_class & Config.CommLibrary.USER_MODBUS_RTU) != 0;
            if (custom)
                types.AddRange(DeviceArchiveManager.Devices);
            buttonNewType.Visible = custom;
            foreach (DeviceDescriptor d in types)
                listBoxType.Items.Add(TypeText(d));

            if (change)
            {
                // Filled before SelectedIndex is set, so the selection handler finds the box
                // non-empty and keeps the gateway's address.
                textBoxAddress.Text = parent.Value.Address.ToString();
                // If the node's type is not in the list, FindIndex gives -1 and nothing is
                // selected.
                listBoxType.SelectedIndex = types.FindIndex(x => x.Name == parent.Value.Descriptor.Name);
            }
            else if (types.Count > 0)
                listBoxType.SelectedIndex = 0;

            Utility.UpdateTextUI(this);
        }

        public DeviceDescriptor SelectedDeviceDescriptor { get { return selected_descriptor; } }

        public byte SelectedDeviceID { get { return selected_id; } }

        private static string TypeText(DeviceDescriptor d)
        {
            return d.ShortName == "" ? d.Name : d.ShortName + " - " + d.Description;
        }

        private static bool IsGateway(DeviceDescriptor d)
        {
            return (d.NetFunction & (byte)Definitions.NetworkFunction.GATEWAY) != 0;
        }

        /// <summary>
        /// The node's own descriptor in change mode when the type is kept, so its name and
        /// connection are the starting point.
        /// </summary>
        private DeviceDescriptor BaseDescriptor(DeviceDescriptor d)
        {
            // Matched by name, so switching to a different type starts from that type's own
            // descriptor.
            if (change && parent.Value.Descriptor.Name == d.Name)
                return parent.Value.Descriptor;
            return d;
        }

        private void listBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBoxType.SelectedIndex < 0)
                return;
            DeviceDescriptor d = types[listBoxType.SelectedIndex];
            ushort[] range = d.AddressRange;
            // Shown as, for example, (1-247); buttonOK_Click repeats this text in its range error.
            labelRange.Text = string.Format("({0}-{1})", range[0], range[1]);
            // Only an empty box is filled, so an address the user typed survives a change of type.
            if (textBoxAddress.Text == "")
            {
                // Takes the lowest address in range that is not yet used: range 1-247 with 1 and 2
                // taken gives 3. If every address is taken, the box stays empty.
                for (int a = range[0]; a <= range[1]; a++)
                {
                    if (!busy_ids.Contains((byte)a))
                    {
                        textBoxAddress.Text = a.ToString();
                        break;
                    }
                }
            }

            // Devices that are not gateways have no connection of their own, so the group is
            // hidden and left untouched.
            groupBoxConnection.Visible = IsGateway(d);
            if (!IsGateway(d))
                return;
            // In change mode with an unchanged type the gateway's current connection is shown;
            // otherwise the type's default is shown.
            string conf = BaseDescriptor(d).ConnectionConfig;
            // Only MODBUS_RTU uses the serial panel. Both panels occupy the same place, so exactly
            // one is shown.
            bool serial = d.ConnectionType == DeviceConnectionType.MODBUS_RTU;
            panelSerial.Visible = serial;
            panelTcp.Visible = !serial;
            if (serial)
            {
                SerialCommConfig s = new SerialCommConfig(conf);
                comboBoxPort.Text = s.PortName;
                comboBoxBaud.Text = s.Baudrate.ToString();
                comboBoxDataBits.SelectedItem = s.Databits;
                comboBoxParity.SelectedItem = s.Parity;
                comboBoxStopBits.SelectedItem = s.Stopbits;
                comboBoxHandshake.SelectedItem = s.Handshake;
            }
            else
            {
                // Both TCP forms use the same keys.
                TcpCommConfig t = new TcpCommConfig(conf);
                textBoxHost.Text = t.Host;
                textBoxTcpPort.Text = t.TcpPort.ToString();
            }
        }

        private void buttonNewType_Click(object sender, EventArgs e)
        {
            // SaveDevice runs at once, before OK or Cancel is chosen.
            CustomDeviceDescriptor d = DeviceArchiveManager.NewDevice();
            DeviceArchiveManager.SaveDevice();
            types.Add(d);
            listBoxType.Items.Add(TypeText(d));
            // Selecting the new type runs listBoxType_SelectedIndexChanged, which updates the
            // range and connection fields.
            listBoxType.SelectedIndex = types.Count - 1;
        }

        private static void ShowError(string text)
        {
            MessageBox.Show(text, LanguageManager.Get("MSG_ERROR"));
        }

        /// <summary>
        /// Returns null so that string-returning callers can report the error and fail in one
        /// statement.
        /// </summary>
        private static string WrongValue(Label field)
        {
            ShowError(LanguageManager.Get("MSG_DLG_WRONG_VALUE") + ": " + field.Text);
            return null;
        }

        /// <summary>
        /// The connection fields as the ConfigString of the connection type's CommConfig class;
        /// null (after a message) when a field is empty or wrong.
        /// </summary>
        private string ConnectionString(DeviceConnectionType type)
        {
            if (type == DeviceConnectionType.MODBUS_RTU)
            {
                int baud;
                string port = comboBoxPort.Text.Trim();
                // An empty port or host, or one containing a space, is refused; the config text
                // built here separates its KEY=value pairs with spaces.
                if (port == "" || port.Contains(" "))
                    return WrongValue(labelPort);
                if (!int.TryParse(comboBoxBaud.Text.Trim(), out baud) || baud <= 0)
                    return WrongValue(labelBaud);
                // Any missing choice is reported under the data bits label.
                if (comboBoxDataBits.SelectedItem == null || comboBoxParity.SelectedItem == null ||
                    comboBoxStopBits.SelectedItem == null || comboBoxHandshake.SelectedItem == null)
                    return WrongValue(labelDataBits);
                // Enums are written as their numbers, so 8 data bits, no parity, one stop bit and
                // no handshake give DATA=8 PARITY=0 STOP=1 HANDSHAKE=0. Port and baud are then set
                // through properties.
                SerialCommConfig s = new SerialCommConfig(string.Format("DATA={0} PARITY={1} STOP={2} HANDSHAKE={3}",
                    comboBoxDataBits.SelectedItem, (int)(Parity)comboBoxParity.SelectedItem,
                    (int)(StopBits)comboBoxStopBits.SelectedItem, (int)(Handshake)comboBoxHandshake.SelectedItem));
                s.PortName = port;
                s.Baudrate = baud;
                return s.ConfigString;
            }

            int tcp_port;
            string host = textBoxHost.Text.Trim();
            if (host == "" || host.Contains(" "))
                return WrongValue(labelHost);
            if (!int.TryParse(textBoxTcpPort.Text.Trim(), out tcp_port) || tcp_port < 1 || tcp_port > 65535)
                return WrongValue(labelTcpPort);
            // MODBUS_TCP uses TcpCommConfig; any other type that is not serial is written as
            // RtuOverTcpCommConfig.
            if (type == DeviceConnectionType.MODBUS_TCP)
            {
                TcpCommConfig t = new TcpCommConfig("");
                t.Host = host;
                t.TcpPort = tcp_port;
                return t.ConfigString;
            }
            RtuOverTcpCommConfig r = new RtuOverTcpCommConfig("");
            r.Host = host;
            r.TcpPort = tcp_port;
            return r.ConfigString;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (listBoxType.SelectedIndex < 0)
            {
                ShowError(LanguageManager.Get("MSG_NEWDEV_ERR_NO_TYPE"));
                return;
            }
            DeviceDescriptor d = types[listBoxType.SelectedIndex];
            ushort[] range = d.AddressRange;
            int address;
            if (!int.TryParse(textBoxAddress.Text.Trim(), out address))
            {
                WrongValue(labelAddress);
                return;
            }
            // Both bounds are inclusive and come from the same AddressRange the label shows.
            if (address < range[0] || address > range[1])
            {
                ShowError(LanguageManager.Get("MSG_NEWDEV_ERR_RANGE") + " " + labelRange.Text);
                return;
            }
            // In change mode the gateway keeps its own address.
            if (busy_ids.Contains((byte)address) && !(change && address == parent.Value.Address))
            {
                ShowError(LanguageManager.Get("MSG_NEWDEV_ERR_BUSY"));
                return;
            }

            DeviceDescriptor result;
            // Archive types are copied through their own constructor. Other types are copied from
            // BaseDescriptor, so in change mode an unchanged type keeps the node's own settings.
            if (d is CustomDeviceDescriptor)
            {
                // The copy shares the archive type's register list; its label is the type name.
                result = new CustomDeviceDescriptor((CustomDeviceDescriptor)d);
                result.ShortName = d.Name;
            }
            else
                result = new DeviceDescriptor(BaseDescriptor(d));

            // Only gateways get a connection. A wrong field shows a message and leaves the dialog
            // open with no result set.
            if (IsGateway(d))
            {
                string conn = ConnectionString(d.ConnectionType);
                if (conn == null)
                    return;
                result.ConnectionConfig = conn;
            }

            // The results are set only here, after every check has passed; until then they are
            // null and 0.
            selected_descriptor = result;
            selected_id = (byte)address;
            // Closes the modal dialog. buttonOK has no DialogResult of its own and, as
            // AcceptButton, Enter also runs these checks.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Label labelType;
        private ListBox listBoxType;
        private Button buttonNewType;
        private Label labelAddress;
        private TextBox textBoxAddress;
        private Label labelRange;
        private GroupBox groupBoxConnection;
        private Panel panelSerial;
        private Label labelPort;
        private ComboBox comboBoxPort;
        private Label labelBaud;
        private ComboBox comboBoxBaud;
        private Label labelDataBits;
        private ComboBox comboBoxDataBits;
        private Label labelParity;
        private ComboBox comboBoxParity;
        private Label labelStopBits;
        private ComboBox comboBoxStopBits;
        private Label labelHandshake;
        private ComboBox comboBoxHandshake;
        private Panel panelTcp;
        private Label labelHost;
        private TextBox textBoxHost;
        private Label labelTcpPort;
        private TextBox textBoxTcpPort;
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

        /// <summary>
        /// Places a label and its field on one row at x 8 and x 150, with the label 3 pixels lower
        /// to line up with the field. The label's text starts as its language key.
        /// </summary>
        private static void Row(Control parent, Label label, Control field, int y, string tag)
        {
            label.Location = new System.Drawing.Point(8, y + 3);
            label.Size = new System.Drawing.Size(140, 20);
            label.Tag = tag;
            label.Text = tag;
            field.Location = new System.Drawing.Point(150, y);
            field.Size = new System.Drawing.Size(200, 21);
            parent.Controls.Add(label);
            parent.Controls.Add(field);
        }

        /// <summary>
        /// panelSerial and panelTcp share one position in the connection group, and only one is
        /// shown at a time. The port and baud combos stay editable, while the other four accept
        /// list items only.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelType = new System.Windows.Forms.Label();
            this.listBoxType = new System.Windows.Forms.ListBox();
            this.buttonNewType = new System.Windows.Forms.Button();
            this.labelAddress = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.labelRange = new System.Windows.Forms.Label();
            this.groupBoxConnection = new System.Windows.Forms.GroupBox();
            this.panelSerial = new System.Windows.Forms.Panel();
            this.labelPort = new System.Windows.Forms.Label();
            this.comboBoxPort = new System.Windows.Forms.ComboBox();
            this.labelBaud = new System.Windows.Forms.Label();
            this.comboBoxBaud = new System.Windows.Forms.ComboBox();
            this.labelDataBits = new System.Windows.Forms.Label();
            this.comboBoxDataBits = new System.Windows.Forms.ComboBox();
            this.labelParity = new System.Windows.Forms.Label();
            this.comboBoxParity = new System.Windows.Forms.ComboBox();
            this.labelStopBits = new System.Windows.Forms.Label();
            this.comboBoxStopBits = new System.Windows.Forms.ComboBox();
            this.labelHandshake = new System.Windows.Forms.Label();
            this.comboBoxHandshake = new System.Windows.Forms.ComboBox();
            this.panelTcp = new System.Windows.Forms.Panel();
            this.labelHost = new System.Windows.Forms.Label();
            this.textBoxHost = new System.Windows.Forms.TextBox();
            this.labelTcpPort = new System.Windows.Forms.Label();
            this.textBoxTcpPort = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxConnection.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelType
            // 
            this.labelType.Location = new System.Drawing.Point(12, 9);
            this.labelType.Size = new System.Drawing.Size(250, 18);
            this.labelType.Tag = "MSG_NEWDEV_TYPE";
            this.labelType.Text = "MSG_NEWDEV_TYPE";
            // 
            // listBoxType
            // 
            this.listBoxType.Location = new System.Drawing.Point(12, 28);
            this.listBoxType.HorizontalScrollbar = true;
            this.listBoxType.Size = new System.Drawing.Size(370, 95);
            this.listBoxType.SelectedIndexChanged += new System.EventHandler(this.listBoxType_SelectedIndexChanged);
            // 
            // buttonNewType
            // 
            this.buttonNewType.Location = new System.Drawing.Point(12, 127);
            this.buttonNewType.Size = new System.Drawing.Size(180, 24);
            this.buttonNewType.Tag = "MSG_NEWDEV_NEW_TYPE";
            this.buttonNewType.Text = "MSG_NEWDEV_NEW_TYPE";
            this.buttonNewType.Click += new System.EventHandler(this.buttonNewType_Click);
            // 
            // labelAddress
            // 
            this.labelAddress.Location = new System.Drawing.Point(12, 163);
            this.labelAddress.Size = new System.Drawing.Size(146, 18);
            this.labelAddress.Tag = "MSG_NEWDEV_ADDRESS";
            this.labelAddress.Text = "MSG_NEWDEV_ADDRESS";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new System.Drawing.Point(162, 160);
            this.textBoxAddress.Size = new System.Drawing.Size(60, 21);
            // 
            // labelRange
            // 
            this.labelRange.Location = new System.Drawing.Point(230, 163);
            this.labelRange.Size = new System.Drawing.Size(150, 18);
            // 
            // groupBoxConnection
            // 
            this.groupBoxConnection.Controls.Add(this.panelSerial);
            this.groupBoxConnection.Controls.Add(this.panelTcp);
            this.groupBoxConnection.Location = new System.Drawing.Point(12, 192);
            this.groupBoxConnection.Size = new System.Drawing.Size(370, 190);
            this.groupBoxConnection.Tag = "MSG_NEWDEV_CONNECTION";
            this.groupBoxConnection.Text = "MSG_NEWDEV_CONNECTION";
            // 
            // panelSerial
            // 
            this.panelSerial.Location = new System.Drawing.Point(6, 18);
            this.panelSerial.Size = new System.Drawing.Size(358, 166);
            Row(this.panelSerial, this.labelPort, this.comboBoxPort, 4, "MSG_NEWDEV_PORT");
            Row(this.panelSerial, this.labelBaud, this.comboBoxBaud, 32, "MSG_NEWDEV_BAUD");
            Row(this.panelSerial, this.labelDataBits, this.comboBoxDataBits, 60, "MSG_NEWDEV_DATABITS");
            Row(this.panelSerial, this.labelParity, this.comboBoxParity, 88, "MSG_NEWDEV_PARITY");
            Row(this.panelSerial, this.labelStopBits, this.comboBoxStopBits, 116, "MSG_NEWDEV_STOPBITS");
            Row(this.panelSerial, this.labelHandshake, this.comboBoxHandshake, 144, "MSG_NEWDEV_HANDSHAKE");
            this.comboBoxDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHandshake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // panelTcp
            // 
            this.panelTcp.Location = new System.Drawing.Point(6, 18);
            this.panelTcp.Size = new System.Drawing.Size(358, 166);
            Row(this.panelTcp, this.labelHost, this.textBoxHost, 4, "MSG_NEWDEV_HOST");
            Row(this.panelTcp, this.labelTcpPort, this.textBoxTcpPort, 32, "MSG_NEWDEV_TCP_PORT");
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(206, 392);
            this.buttonOK.Size = new System.Drawing.Size(85, 25);
            this.buttonOK.Tag = "MSG_OK";
            this.buttonOK.Text = "MSG_OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 392);
            this.buttonCancel.Size = new System.Drawing.Size(85, 25);
            this.buttonCancel.Tag = "MSG_BUTTON_CANCEL";
            this.buttonCancel.Text = "MSG_BUTTON_CANCEL";
            // 
            // NewDeviceForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(394, 429);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.listBoxType);
            this.Controls.Add(this.buttonNewType);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.labelRange);
            this.Controls.Add(this.groupBoxConnection);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewDeviceForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.groupBoxConnection.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
