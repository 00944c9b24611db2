/*
 * Dialog that scans a serial bus for a gateway within a user-given ID range, then for the devices
 * behind it, and turns what it finds into project XML. The constructor picks the serial gateway
 * descriptor and fills port, baud and range from its stored configuration. buttonScan_Click checks
 * the fields, frees the port from any project gateway holding it, and starts Scan on a background
 * thread. Scan reports progress through ScanMessage and hands its result back to the UI thread
 * through UI, which enables OK only when XML was produced. The caller reads XmlConfiguration after
 * the dialog returns OK.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using ZMonitor.Core;

namespace ZMonitor
{
    /// <summary>
    /// Searches a gateway on a serial port over an ID range, then its valid devices, and gives the
    /// result as a project (XmlConfiguration) for ProjectRoot.ImportFromXmlString.
    /// </summary>
    public class AutoAddDevicesForm : Form
    {
        private DeviceDescriptor[] devices;
        private DeviceDescriptor gateway_desc;
        private string project_name;
        private ProjectRoot root;
        private string xml_configuration;

        public AutoAddDevicesForm(DeviceDescriptor[] devices, ProjectRoot root)
        {
            InitializeComponent();
            // A null array becomes empty, so the FirstOrDefault below and the type lookup in Scan
            // never see null.
            this.devices = devices ?? new DeviceDescriptor[0];
            project_name = root.Name;
            this.root = root;
            // The gateway searched is the serial one; its configuration gives the port settings.
            gateway_desc = this.devices.FirstOrDefault(x => x.DeviceType == (int)DeviceType.GATEWAY_INDUSTRIAL_RTU
                                                            && x.ConnectionType == DeviceConnectionType.MODBUS_RTU);

            // Lists the ports present when the dialog opens; the combo text can still be typed
            // freely.
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxBaud.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            if (gateway_desc != null)
            {
                SerialCommConfig s = new SerialCommConfig(gateway_desc.ConnectionConfig);
                comboBoxPort.Text = s.PortName;
                comboBoxBaud.Text = s.Baudrate.ToString();
                // The descriptor's first two AddressRange entries become the default lower and
                // upper scan IDs.
                textBoxFrom.Text = gateway_desc.AddressRange[0].ToString();
                textBoxTo.Text = gateway_desc.AddressRange[1].ToString();
            }
            Utility.UpdateTextUI(this);
        }

        /// <summary>
        /// The scanned project: the gateway node with its connection and the found devices as its
        /// children; null until a scan found a gateway.
        /// </summary>
        public string XmlConfiguration { get { return xml_configuration; } }

        private void buttonScan_Click(object sender, EventArgs e)
        {
            // Fields are checked in screen order and only the first bad one is named. IDs must lie
            // in 1..247 with From not above To, so From 10 and To 5 flags labelTo. A missing
            // gateway descriptor is reported against the port label, since there is then no
            // connection template to scan with.
            int baud, from, to;
            string port = comboBoxPort.Text.Trim();
            Label wrong = null;
            if (port == "" || port.Contains(" "))
                wrong = labelPort;
            else if (!int.TryParse(comboBoxBaud.Text.Trim(), out baud) || baud <= 0)
                wrong = labelBaud;
            else if (!int.TryParse(textBoxFrom.Text.Trim(), out from) || from < 1 || from > 247)
                wrong = labelFrom;
            else if (!int.TryParse(textBoxTo.Text.Trim(), out to) || to < from || to > 247)
                wrong = labelTo;
            else if (gateway_desc == null)
                wrong = labelPort;
            else
            {
                // The settings are rebuilt from the gateway's stored string with only port and
                // baud replaced, so the other serial parameters come from the descriptor.
                SerialCommConfig cfg = new SerialCommConfig(gateway_desc.ConnectionConfig);
                cfg.PortName = port;
                cfg.Baudrate = baud;
                string conn = cfg.ConfigString;

                // Clears any earlier result and locks both buttons, so OK cannot return stale XML
                // and no second scan can start while this one runs.
                xml_configuration = null;
                buttonOK.Enabled = false;
                buttonScan.Enabled = false;
                textBoxLog.Clear();
                // A serial port has one user: the project's gateways on it let it go for the scan and
                // take it back after.
                ZBCommGateway[] held = root.Flatten().Where(d => d.Comm != null && d.Comm.DriverOwner && d.Comm.Driver.Connected
                    && d.Comm.Driver.ConnectionConfig is SerialCommConfig && ((SerialCommConfig)d.Comm.Driver.ConnectionConfig).PortName == port)
                    .Select(d => d.Comm.Driver).ToArray();
                // These gateways are connected again only after Scan has finished with the port.
                foreach (ZBCommGateway g in held)
                    g.Disconnect();
                // Captured here on the UI thread; the worker thread does not carry the form's
                // context.
                SynchronizationContext ui = SynchronizationContext.Current;
                Thread t = new Thread(() =>
                {
                    Scan(conn, from, to);
                    // Connect runs on the UI thread, whose context the gateway's worker posts to.
                    if (held.Length > 0)
                        ui.Post(x => { foreach (ZBCommGateway g in held) g.Connect(); }, null);
                });
                // Background, so an unfinished scan does not keep the process alive after the
                // application exits.
                t.IsBackground = true;
                t.Start();
                return;
            }
            // Reached only when a check failed, so wrong is always set here.
            MessageBox.Show(LanguageManager.Get("MSG_DLG_WRONG_VALUE") + ": " + wrong.Text, LanguageManager.Get("MSG_ERROR"));
        }

        /// <summary>
        /// Runs on the scan thread.
        /// </summary>
        private void Scan(string conn, int from, int to)
        {
            // result stays null on every failure path, which leaves OK disabled.
            string result = null;
            ZBCommDeviceScan scan = new ZBCommDeviceScan(DeviceConnectionType.MODBUS_RTU, new SendOrPostCallback(ScanMessage));
            // A negative ID means no gateway answered in the range; scan.error then holds the
            // reason.
            int gw_id = scan.SearchGateway(conn, from, to);
            if (gw_id < 0)
                ScanMessage("DEBUG#" + LanguageManager.Get("MSG_SCAN_NO_GATEWAY") + " " + scan.error);
            else if (!scan.Connect())
                ScanMessage("DEBUG#" + scan.error);
            else
            {
                // Builds the XML in memory: a project element holding one gateway node, whose
                // children are the devices found.
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings ws = new XmlWriterSettings();
                // ImportFromXmlString reads the text as UTF-8 bytes: no encoding declaration.
                ws.OmitXmlDeclaration = true;
                // Disposing the writer flushes it into sb, which is why sb is read only after the
                // using block.
                using (XmlWriter xw = XmlWriter.Create(sb, ws))
                {
                    xw.WriteStartElement("project");
                    xw.WriteAttributeString("name", project_name);
                    xw.WriteStartElement("node");
                    xw.WriteAttributeString("device", gateway_desc.Name);
                    xw.WriteAttributeString("name", gateway_desc.ShortName);
                    xw.WriteAttributeString("address", gw_id.ToString());
                    xw.WriteAttributeString("connection", conn);
                    // Each ID that answers is asked for its type code. A code with no matching
                    // descriptor is logged and left out of the project, so the device is skipped
                    // rather than failing the scan.
                    foreach (int id in scan.SearchValidDevices(gw_id))
                    {
                        int type = scan.ReadDeviceType(id);
                        // The first descriptor with that type code wins if several share it.
                        DeviceDescriptor d = devices.FirstOrDefault(x => x.DeviceType == type);
                        if (d == null)
                        {
                            ScanMessage(string.Format("DEBUG#ID={0}: {1} {2}", id, LanguageManager.Get("MSG_SCAN_UNKNOWN_TYPE"), type));
                            continue;
                        }
                        ScanMessage(string.Format("DEBUG#ID={0}: {1}", id, d.ShortName));
                        xw.WriteStartElement("node");
                        xw.WriteAttributeString("device", d.Name);
                        xw.WriteAttributeString("name", d.ShortName);
                        xw.WriteAttributeString("address", id.ToString());
                        xw.WriteEndElement();
                    }
                    // Closes the gateway node, then the project element.
                    xw.WriteEndElement();
                    xw.WriteEndElement();
                }
                // The scan connection is closed before the result is published.
                scan.Disconnect();
                result = sb.ToString();
                ScanMessage("DEBUG#" + LanguageManager.Get("MSG_SCAN_END"));
            }
            // Runs on success and failure alike, so the Scan button is always re-enabled.
            UI(() =>
            {
                xml_configuration = result;
                buttonOK.Enabled = result != null;
                buttonScan.Enabled = true;
            });
        }

        /// <summary>
        /// The scan's "DEBUG#text" messages, shown as they come.
        /// </summary>
        private void ScanMessage(object state)
        {
            // Also passed to ZBCommDeviceScan as its callback, so it can run on the scan thread
            // with any state. Only strings with the "DEBUG#" prefix are shown, with those six
            // characters cut off.
            string text = state as string;
            if (text != null && text.StartsWith("DEBUG#"))
                UI(() => textBoxLog.AppendText(text.Substring(6) + "\r\n"));
        }

        private void UI(Action a)
        {
            try
            {
                // BeginInvoke queues the action on the form's thread without making the scan wait.
                // It throws InvalidOperationException once the window handle is gone.
                BeginInvoke(a);
            }
            catch (InvalidOperationException)
            {
                // the dialog was closed during the scan
            }
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Label labelPort;
        private ComboBox comboBoxPort;
        private Label labelBaud;
        private ComboBox comboBoxBaud;
        private Label labelFrom;
        private TextBox textBoxFrom;
        private Label labelTo;
        private TextBox textBoxTo;
        private Button buttonScan;
        private TextBox textBoxLog;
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
            this.labelPort = new System.Windows.Forms.Label();
            this.comboBoxPort = new System.Windows.Forms.ComboBox();
            this.labelBaud = new System.Windows.Forms.Label();
            this.comboBoxBaud = new System.Windows.Forms.ComboBox();
            this.labelFrom = new System.Windows.Forms.Label();
            this.textBoxFrom = new System.Windows.Forms.TextBox();
            this.labelTo = new System.Windows.Forms.Label();
            this.textBoxTo = new System.Windows.Forms.TextBox();
            this.buttonScan = new System.Windows.Forms.Button();
            this.textBoxLog = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(12, 15);
            this.labelPort.Size = new System.Drawing.Size(130, 18);
            this.labelPort.Tag = "MSG_NEWDEV_PORT";
            this.labelPort.Text = "MSG_NEWDEV_PORT";
            // 
            // comboBoxPort
            // 
            this.comboBoxPort.Location = new System.Drawing.Point(145, 12);
            this.comboBoxPort.Size = new System.Drawing.Size(160, 21);
            // 
            // labelBaud
            // 
            this.labelBaud.Location = new System.Drawing.Point(12, 43);
            this.labelBaud.Size = new System.Drawing.Size(130, 18);
            this.labelBaud.Tag = "MSG_NEWDEV_BAUD";
            this.labelBaud.Text = "MSG_NEWDEV_BAUD";
            // 
            // comboBoxBaud
            // 
            this.comboBoxBaud.Location = new System.Drawing.Point(145, 40);
            this.comboBoxBaud.Size = new System.Drawing.Size(160, 21);
            // 
            // labelFrom
            // 
            this.labelFrom.Location = new System.Drawing.Point(12, 71);
            this.labelFrom.Size = new System.Drawing.Size(130, 18);
            this.labelFrom.Tag = "MSG_SCAN_ID_FROM";
            this.labelFrom.Text = "MSG_SCAN_ID_FROM";
            // 
            // textBoxFrom
            // 
            this.textBoxFrom.Location = new System.Drawing.Point(145, 68);
            this.textBoxFrom.Size = new System.Drawing.Size(60, 21);
            // 
            // labelTo
            // 
            this.labelTo.Location = new System.Drawing.Point(12, 99);
            this.labelTo.Size = new System.Drawing.Size(130, 18);
            this.labelTo.Tag = "MSG_SCAN_ID_TO";
            this.labelTo.Text = "MSG_SCAN_ID_TO";
            // 
            // textBoxTo
            // 
            this.textBoxTo.Location = new System.Drawing.Point(145, 96);
            this.textBoxTo.Size = new System.Drawing.Size(60, 21);
            // 
            // buttonScan
            // 
            this.buttonScan.Location = new System.Drawing.Point(330, 94);
            this.buttonScan.Size = new System.Drawing.Size(130, 25);
            this.buttonScan.Tag = "MSG_SCAN_START";
            this.buttonScan.Text = "MSG_SCAN_START";
            this.buttonScan.Click += new System.EventHandler(this.buttonScan_Click);
            // 
            // textBoxLog
            // 
            this.textBoxLog.Location = new System.Drawing.Point(12, 130);
            this.textBoxLog.Multiline = true;
            this.textBoxLog.ReadOnly = true;
            this.textBoxLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxLog.Size = new System.Drawing.Size(448, 200);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(284, 340);
            this.buttonOK.Size = new System.Drawing.Size(85, 25);
            this.buttonOK.Tag = "MSG_OK";
            this.buttonOK.Text = "MSG_OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(375, 340);
            this.buttonCancel.Size = new System.Drawing.Size(85, 25);
            this.buttonCancel.Tag = "MSG_BUTTON_CANCEL";
            this.buttonCancel.Text = "MSG_BUTTON_CANCEL";
            // 
            // AutoAddDevicesForm
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(472, 377);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.comboBoxPort);
            this.Controls.Add(this.labelBaud);
            this.Controls.Add(this.comboBoxBaud);
            this.Controls.Add(this.labelFrom);
            this.Controls.Add(this.textBoxFrom);
            this.Controls.Add(this.labelTo);
            this.Controls.Add(this.textBoxTo);
            this.Controls.Add(this.buttonScan);
            this.Controls.Add(this.textBoxLog);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoAddDevicesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_TOOL_AUTO_DEVICE_SCAN";
            this.Text = "MSG_TOOL_AUTO_DEVICE_SCAN";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
