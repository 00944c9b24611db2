/*
 * Drives NewDeviceForm without showing it. Each test picks a type in the form's private list box,
 * fills the address and connection fields, and calls the OK handler directly. It then reads
 * DialogResult, the selected address and the selected descriptor. The first test builds a gateway
 * at 1 with a router at 17 and checks that a taken or out-of-range address is refused before a
 * free one is accepted. The second parses the descriptor's connection string back through
 * CommConfig.Instance and checks that every field set in the form comes back, for a new serial
 * gateway and for an existing TCP gateway opened for change.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The device dialogs driven as a user would: fields filled, then their OK handler.
    /// </summary>
    public class DeviceDialogsTests
    {
        private static void SelectType(NewDeviceForm form, string name)
        {
            // Takes the position of the named type in the form's own "types" list as the list box
            // index, so it relies on the list box showing the types in that order. An unknown name
            // gives FindIndex's -1, which leaves no type selected.
            UI.Get<ListBox>(form, "listBoxType").SelectedIndex = UI.Get<List<DeviceDescriptor>>(form, "types").FindIndex(x => x.Name == name);
        }

        [Fact]
        public void NewDeviceForm_RefusesBusyAndOutOfRangeAddresses()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("t");
            TreeNode<ZBDevice> gw = ctx.Add(root, null, ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1);
            ctx.Add(root, gw, ConfigManager.FindDeviceDescriptorByname("ROUTER"), 17);
            try
            {
                // Passing the gateway's AllowedChildren limits the offered types to those that may
                // sit under it. False opens the dialog for a new device; the change case below
                // passes true with an existing node.
                NewDeviceForm form = new NewDeviceForm(ConfigManager.Devices, gw.Value.AllowedChildren, gw, false);
                SelectType(form, "ROUTER");
                TextBox address = UI.Get<TextBox>(form, "textBoxAddress");
                List<string> messages = new List<string>();
                // 17 is already the router's address under this gateway, and 200 lies outside the
                // accepted range. Each refusal must add one message and leave DialogResult at
                // None.
                foreach (string refused in new[] { "17", "200" })
                {
                    address.Text = refused;
                    UI.AnswerMessageBox("OK", messages);
                    UI.Click(form, "buttonOK_Click");
                }
                Assert.Equal(2, messages.Count);
                Assert.Equal(DialogResult.None, form.DialogResult);

                // 19 is free and in range, so the same form, still on ROUTER, now closes with OK.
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
            // All six values are compared as one array, so a field lost or reordered in the
            // connection string fails the test.
            SerialCommConfig s = (SerialCommConfig)CommConfig.Instance(form.SelectedDeviceDescriptor.ConnectionType, form.SelectedDeviceDescriptor.ConnectionConfig);
            Assert.Equal(new object[] { "/tmp/ttyTEST", 38400, 7, Parity.Even, StopBits.Two, Handshake.XOnXOff },
                         new object[] { s.PortName, s.Baudrate, s.Databits, s.Parity, s.Stopbits, s.Handshake });

            // a TCP gateway changed: it starts from its own connection and keeps its address
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("t");
            TreeNode<ZBDevice> gw = ctx.Add(root, null, ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1);
            ctx.Add(root, gw, ConfigManager.FindDeviceDescriptorByname("ROUTER"), 17);
            try
            {
                // Opened on the gateway node with true, the form starts from the gateway's own
                // type and connection. Only the TCP port is edited, so the host and the device
                // address 1 must come back as they were.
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

    }
}
