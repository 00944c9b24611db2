using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Modbus;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The device dialogs driven as a user would: fields filled, then their OK handler.
    /// </summary>
    public class DeviceDialogsTests
    {
        /// <summary>Clicks OK; true when a message box was shown and the dialog stayed open.</summary>
        private static bool Refused(Form form)
        {
            bool shown = false;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 100;
            t.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => x != form).ToArray())
                {
                    shown = true;
                    box.Close();
                }
            };
            t.Start();
            UI.Click(form, "buttonOK_Click");
            t.Dispose();
            return shown && form.DialogResult == DialogResult.None;
        }

        private static TreeNode<ZBDevice> AddDevice(ProjectRoot root, TreeNode<ZBDevice> parent, string name, byte address, QueueContext ctx)
        {
            string err;
            return root.AddNewDeviceToProject(parent, new DeviceDescriptor(ConfigManager.FindDeviceDescriptorByname(name)), address, ctx.Callback, out err);
        }

        private static void SelectType(NewDeviceForm form, string name)
        {
            UI.Get<ListBox>(form, "listBoxType").SelectedIndex = UI.Get<List<DeviceDescriptor>>(form, "types").FindIndex(x => x.Name == name);
        }

        [Fact]
        public void NewDeviceForm_RefusesBusyAndOutOfRangeAddresses()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("t");
            TreeNode<ZBDevice> gw = AddDevice(root, null, "GW_TCP", 1, ctx);
            AddDevice(root, gw, "ROUTER", 17, ctx);
            try
            {
                NewDeviceForm form = new NewDeviceForm(ConfigManager.Devices, gw.Value.AllowedChildren, gw, false);
                SelectType(form, "ROUTER");
                TextBox address = UI.Get<TextBox>(form, "textBoxAddress");
                address.Text = "17";
                Assert.True(Refused(form));
                address.Text = "200";
                Assert.True(Refused(form));

                address.Text = "19";
                UI.Click(form, "buttonOK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(19, form.SelectedDeviceID);
                Assert.Equal("ROUTER", form.SelectedDeviceDescriptor.Name);
            }
            finally
            {
                root.ClearProject("");
            }
        }

        [Fact]
        public void NewDeviceForm_ConnectionStringReadsBackThroughCommConfig()
        {
            // a new serial gateway
            NewDeviceForm form = new NewDeviceForm(ConfigManager.Devices, (byte)DeviceClassEnum.GATEWAY, null, false);
            SelectType(form, "GW_RTU");
            UI.Get<ComboBox>(form, "comboBoxPort").Text = "/tmp/ttyTEST";
            UI.Get<ComboBox>(form, "comboBoxBaud").Text = "38400";
            UI.Get<ComboBox>(form, "comboBoxDataBits").SelectedItem = 7;
            UI.Get<ComboBox>(form, "comboBoxParity").SelectedItem = Parity.Even;
            UI.Get<ComboBox>(form, "comboBoxStopBits").SelectedItem = StopBits.Two;
            UI.Get<ComboBox>(form, "comboBoxHandshake").SelectedItem = Handshake.XOnXOff;
            UI.Get<TextBox>(form, "textBoxAddress").Text = "5";
            UI.Click(form, "buttonOK_Click");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            SerialCommConfig s = (SerialCommConfig)CommConfig.Instance(form.SelectedDeviceDescriptor.ConnectionType, form.SelectedDeviceDescriptor.ConnectionConfig);
            Assert.Equal(new object[] { "/tmp/ttyTEST", 38400, 7, Parity.Even, StopBits.Two, Handshake.XOnXOff },
                         new object[] { s.PortName, s.Baudrate, s.Databits, s.Parity, s.Stopbits, s.Handshake });

            // a TCP gateway changed: it starts from its own connection and keeps its address
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("t");
            TreeNode<ZBDevice> gw = AddDevice(root, null, "GW_TCP", 1, ctx);
            AddDevice(root, gw, "ROUTER", 17, ctx);
            try
            {
                form = new NewDeviceForm(ConfigManager.Devices, (byte)DeviceClassEnum.GATEWAY, gw, true);
                UI.Get<TextBox>(form, "textBoxTcpPort").Text = "5021";
                UI.Click(form, "buttonOK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(1, form.SelectedDeviceID);
                TcpCommConfig t = (TcpCommConfig)CommConfig.Instance(form.SelectedDeviceDescriptor.ConnectionType, form.SelectedDeviceDescriptor.ConnectionConfig);
                Assert.Equal("127.0.0.1", t.Host);
                Assert.Equal(5021, t.TcpPort);
            }
            finally
            {
                root.ClearProject("");
            }
        }

        [Fact]
        public void GenericCommandForm_ParametersSentByCP_GenericCommand()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("t");
            TreeNode<ZBDevice> gw = AddDevice(root, null, "GW_TCP", 1, ctx);
            try
            {
                ZBConnectionDevice dev = (ZBConnectionDevice)gw.Value;
                CommandDescriptor cmd = dev.AdditionalCommands.Single(c => c.Code == (ushort)ConfigurationPassword.SET_SLAVE_ADDR);
                DeviceGenericCommandForm form = new DeviceGenericCommandForm(cmd);
                Assert.Equal(1, form.Parameters.Count(x => x != null));
                TextBox field = UI.Get<TextBox[]>(form, "fields")[0];
                field.Text = "70000";
                Assert.True(Refused(form));

                // the gateway's own address: the stand-in keeps answering as unit 1
                field.Text = "1";
                UI.Click(form, "buttonOK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(Result.SUCCESS, ZBCommUtility.CP_GenericCommand(dev, cmd.Code, form.Parameters));
                Assert.Contains("SET_MODBUS_ADDRESS:1", ctx.RunUntil("END#"));

                ModbusMasterTCP master = new ModbusMasterTCP("127.0.0.1", 5020);
                master.Connect();
                ushort[] regs = master.ReadHoldingRegisters(1, 0, 2);
                master.Disconnect();
                Assert.Equal(new ushort[] { (ushort)ConfigurationPassword.SET_SLAVE_ADDR, 1 }, regs);
            }
            finally
            {
                root.ClearProject("");
            }
        }

        [Fact]
        public void AutoAddDevicesForm_ScanGivesTheProjectTree()
        {
            QueueContext ctx = QueueContext.Install();
            AutoAddDevicesForm form = new AutoAddDevicesForm(ConfigManager.Devices, new ProjectRoot("scan"));
            UI.Get<TextBox>(form, "textBoxTo").Text = "3";
            IntPtr handle = form.Handle;
            Button scan = UI.Get<Button>(form, "buttonScan");
            UI.Click(form, "buttonScan_Click");
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!scan.Enabled && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            Assert.True(UI.Get<Button>(form, "buttonOK").Enabled, UI.Get<TextBox>(form, "textBoxLog").Text);

            ProjectRoot root = new ProjectRoot("old");
            string err;
            root.ImportFromXmlString(form.XmlConfiguration, ctx.Callback, out err);
            try
            {
                Assert.Equal("", err);
                Assert.Equal("scan", root.Name);
                TreeNode<ZBDevice> gw = root.Children.Single();
                Assert.Equal("GW_RTU 1", gw.Value.Descriptor.Name + " " + gw.Value.Address);
                Assert.Equal("Modbus RTU /tmp/ttyZMON0 19200bps", gw.Value.Comm.Driver.ConnectionConfig.ConnectionDescription);
                Assert.True(gw.Value.Comm.Driver.Connected);
                Assert.Equal(new[] { "BRIDGE 16", "ROUTER 17", "END_DEVICE 18" },
                             gw.Children.Select(x => x.Value.Descriptor.Name + " " + x.Value.Address).ToArray());
            }
            finally
            {
                root.ClearProject("");
            }
        }
    }
}
