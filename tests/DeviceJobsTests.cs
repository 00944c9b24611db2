/*
 * Runs device jobs through the main window's handlers, inherited from MainWindowTest, the way its
 * menus, toolbar buttons and tree node operations would. Each test adds devices with AddDevice, or
 * queues an ExpectNewDevice answer before the click that opens the new-device dialog. Reads and
 * writes complete later, so the tests wait on a device's WaitUpdate, on register values or on
 * label texts before they assert. Results are checked on the project tree, the device objects, the
 * MDI child windows, and the toolbar and status labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// Adding, removing, changing, selecting, reading and writing devices through the main window's
    /// handlers and the device tree, against the stand-ins.
    /// </summary>
    public class DeviceJobsTests : MainWindowTest
    {
        /// <summary>
        /// Text of the status bar label that shows the selected device's connection.
        /// </summary>
        private string Status { get { return Tool("toolStripStatusLabelConnectionStatus").Text; } }

        [Fact]
        public void ProjectNodeMenuAddsAnRtuOverTcpGateway()
        {
            tree.SelectedNode = tree.Nodes["root"];
            ExpectNewDevice("GW_RTU_TCP", "1");
            UI.Click(devices, "mSGTOOLNEWDEVICEToolStripMenuItem1_Click");
            ZBDevice gw = root.Children.Single().Value;
            // DEVICE_TYPE is only set once the first update after adding has finished.
            UI.Pump(() => !gw.WaitUpdate);
            Assert.Equal(100, gw.GetValue("DEVICE_TYPE"));
            Assert.Equal("Modbus RTU over TCP 127.0.0.1 5021", Status);
            Assert.Equal(1, NodeOf(gw).ImageIndex);
        }

        [Fact]
        public void GatewayOffersOnlyItsAllowedChildrenAndARouterNone()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            List<string> offered = new List<string>();
            ExpectNewDevice("ROUTER", "17", null, offered);
            UI.Click(form, "toolStripButtonAdd_Click");
            // A gateway's dialog lists exactly these three types, in this order.
            Assert.Equal(new[] { "BRIDGE", "ROUTER", "END_DEVICE" }, offered);
            ZBDevice router = devices.SelectedDevice;
            UI.Pump(() => !router.WaitUpdate);
            Assert.Equal(111, router.GetValue("DEVICE_TYPE"));
            Assert.Same(gw, router.ParentGateway);

            // A router takes no children: no dialog opens.
            Assert.Equal(0, (int)router.AllowedChildren);
            // With no allowed children, the ADD operation opens no dialog, so the tree still holds
            // just the gateway and the router.
            form.TreeViewNodeOperation("ADD", NodeOf(router).Tag);
            Assert.Equal(2, root.Flatten().Count());
        }

        [Fact]
        public void BridgeMenuAddsAThirdPartyDeviceOfAnArchiveType()
        {
            // Creates and saves an archive type with a word register at 1 and a flag at 3, so that
            // it is offered under a bridge.
            CustomDeviceDescriptor type = DeviceArchiveManager.NewDevice();
            type.AddRegisterDescriptor(1, (int)DeviceRegisterType.R_WORD, "Level");
            type.AddRegisterDescriptor(3, (int)DeviceRegisterType.R_BOOL, "Alarm");
            DeviceArchiveManager.SaveDevice();
            AddDevice("GW_TCP", "1");
            ZBDevice bridge = AddDevice("BRIDGE", "16");
            List<string> offered = new List<string>();
            ExpectNewDevice(type.Name, "50", null, offered);
            UI.Click(devices, "mSGTOOLNEWDEVICEToolStripMenuItem1_Click");

            // A bridge offers all of the archive's types, in the archive's order.
            Assert.Equal(DeviceArchiveManager.Devices.Select(d => d.Name), offered);
            ZBDevice dev = devices.SelectedDevice;
            Assert.Same(bridge, devices.SelectedDeviceNode.Parent.Value);
            UI.Pump(() => !dev.WaitUpdate);
            Assert.Equal(DeviceClassEnum.THIRD_PARTY, dev.DeviceClass);
            Assert.Equal(1001, dev.GetRegisterByAddr(DeviceRegisterType.R_WORD, 1).Value);
            Assert.True(dev.GetRegisterByAddr(DeviceRegisterType.R_BOOL, 3).ValueAsBool);
            // The reset command stays hidden for a third-party device, while the end device in the
            // selection test shows it.
            Assert.False(Tool("toolStripButtonCmdReset").Visible);
        }

        [Fact]
        public void RemovingAGatewayAsksTwiceAndClosesItsWindowAndDriver()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            AddDevice("ROUTER", "17");
            // A device asks once; the gateway's driver stays open.
            List<string> messages = new List<string>();
            UI.AnswerMessageBox("Yes", messages);
            UI.Click(form, "toolStripButtonRemove_Click");
            Assert.Single(messages);
            Assert.Single(root.Flatten());
            Assert.True(gw.Comm.Driver.Connected);

            // The gateway, now selected, asks twice: No to the second keeps it.
            UI.AnswerMessageBox("Yes");
            UI.AnswerMessageBox("No");
            UI.Click(form, "TOOL_REMOVE_DEVICE_ToolStripMenuItem_Click");
            Assert.Single(root.Children);
            // The gateway's parameters window is still the only MDI child.
            Assert.Single(form.MdiChildren);

            UI.AnswerMessageBox("Yes");
            UI.AnswerMessageBox("Yes");
            // With both questions answered Yes, the gateway goes, its window closes, its driver
            // disconnects, and the selection labels are cleared and hidden.
            form.TreeViewNodeOperation("REMOVE", NodeOf(gw).Tag);
            Assert.Empty(root.Children);
            Assert.Empty(form.MdiChildren);
            Assert.False(gw.Comm.Driver.Connected);
            Assert.Equal("", Status);
            Assert.False(Tool("toolStripLabelSelectedDevice").Visible);
            Assert.False(Tool("toolStripDropDownButton1").Visible);
        }

        [Fact]
        public void ChangingTheGatewayConnectionTakesItsDevicesAlong()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            ZBDevice router = AddDevice("ROUTER", "17");
            tree.SelectedNode = NodeOf(gw);
            ExpectNewDevice("GW_RTU_TCP", "1");
            // CHANGE on the selected gateway opens the dialog, which is answered with the
            // RTU-over-TCP type at the same address.
            form.TreeViewNodeOperation("CHANGE", NodeOf(gw).Tag);
            UI.Pump(() => !gw.WaitUpdate);
            Assert.Equal("Modbus RTU over TCP 127.0.0.1 5021", Status);

            tree.SelectedNode = NodeOf(router);
            // Zeroing DEVICE_TYPE first means the wait below only ends on a value read through the
            // gateway's new connection.
            router.GetRegisterByName("DEVICE_TYPE").SetValue((ushort)0);
            form.DeviceReadAllRegisters();
            UI.Pump(() => router.GetValue("DEVICE_TYPE") == 111);
            Assert.True(router.CommOK);
            Assert.Equal("Modbus RTU over TCP 127.0.0.1 5021", Status);
        }

        [Fact]
        public void ChangeRefusesADuplicateAndRestoresTheOldValuesOnAConnectionError()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            List<string> messages = new List<string>();
            // The change to address 2 cannot open its connection. The message must begin with the
            // error text, and the gateway keeps its address, its TCP description and CommOK.
            ExpectNewDevice("GW_TCP", "2", "1");
            UI.AnswerMessageBox("OK", messages);
            form.TreeViewNodeOperation("CHANGE", NodeOf(gw).Tag);
            Assert.StartsWith("Unable to open comunication!", messages.Single());
            Assert.Equal(1, gw.Address);
            Assert.Equal("Modbus TCP 127.0.0.1 5020", gw.Comm.Driver.ConnectionConfig.ConnectionDescription);
            Assert.True(gw.CommOK);

            // Moved to another address (twice: the second keeps the connection as it is), the gateway
            // is what a new gateway at that address on its connection would duplicate.
            ExpectNewDevice("GW_TCP", "2");
            ExpectNewDevice("GW_TCP", "3");
            form.TreeViewNodeOperation("CHANGE", NodeOf(gw).Tag);
            form.TreeViewNodeOperation("CHANGE", NodeOf(gw).Tag);
            Assert.Equal(3, gw.Address);
            tree.SelectedNode = tree.Nodes["root"];
            ExpectNewDevice("GW_TCP", "3");
            UI.AnswerMessageBox("OK", messages);
            // A second GW_TCP at 3, added from the project node, is refused as an existing device.
            // That adds one more message, two in all with the first change's error, and the
            // project still has one gateway.
            form.DeviceAddNewEvent();
            Assert.Equal(LanguageManager.Get("MSG_ERROR_EXISTING_DEVICE"), messages.Last());
            Assert.Equal(2, messages.Count);
            Assert.Single(root.Children);
        }

        [Fact]
        public void SelectionFollowsEachDeviceAndItsReadsAfterAnAddressChange()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            ZBDevice end = AddDevice("END_DEVICE", "18");
            // Adding the end device leaves a single MDI child: the end device's parameters window.
            DeviceParametersForm window = (DeviceParametersForm)form.MdiChildren.Single();
            Assert.Same(end, window.DeviceNode.Value);
            DataGridView grid = (DataGridView)window.Controls.Find("dataGridView1", true)[0];
            Assert.Equal(end.Registers.Length, grid.Rows.Count);
            // The grid has one row per register in the device's order, so the DEVICE_TYPE row is
            // found by its index in Registers.
            Assert.Equal("112", grid["colDisplayValue", Array.FindIndex(end.Registers, r => r.Descriptor.Name == "DEVICE_TYPE")].Value);
            Assert.Equal("End device (18):", Tool("toolStripLabelSelectedDevice").Text);
            // For an end device the reset command shows and the set-network command does not;
            // selecting the gateway below shows the latter.
            Assert.True(Tool("toolStripButtonCmdReset").Visible);
            Assert.False(Tool("toolStripButtonCmdSetNet").Visible);
            Assert.Equal("", Tool("toolStripStatusLabelConnectionProgress").Text);

            tree.SelectedNode = NodeOf(gw);
            // Selecting the gateway still leaves one window, now bound to the gateway.
            Assert.Same(gw, ((DeviceParametersForm)form.MdiChildren.Single()).DeviceNode.Value);
            Assert.True(Tool("toolStripButtonCmdSetNet").Visible);
            Assert.NotNull(((ToolStripStatusLabel)Tool("toolStripStatusLabelNetworkStatus")).Image);

            // At address 2 the stand-in's gateway is silent: the read's error reaches the gateway's
            // status text, icon and window.
            ExpectNewDevice("GW_TCP", "2");
            form.TreeViewNodeOperation("CHANGE", NodeOf(gw).Tag);
            // The wait ends when the progress label starts with the language manager's
            // communication error text.
            UI.Pump(() => Tool("toolStripStatusLabelConnectionProgress").Text.StartsWith(LanguageManager.Get("MSG_COMM_ERROR")));
            Assert.Equal(5, NodeOf(gw).ImageIndex);
            // The window title follows the gateway's new address.
            Assert.Equal("Gateway TCP (2)", form.MdiChildren.Single().Text);
        }

        [Fact]
        public void ReadNowAndAutomaticRefreshReadTheSelectedDevice()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            DeviceRegister type = gw.GetRegisterByName("DEVICE_TYPE");
            // Zeroing DEVICE_TYPE makes the wait below end only after the read-all click has read
            // the value back.
            type.SetValue((ushort)0);
            UI.Click(form, "toolStripButtonReadAll_Click");
            UI.Pump(() => type.Value == 100);

            ToolStripMenuItem manual = UI.Get<ToolStripMenuItem>(form, "mSGMENUREFRESHMANToolStripMenuItem");
            ToolStripMenuItem every1 = UI.Get<ToolStripMenuItem>(form, "mSGMENUREFRESH1ToolStripMenuItem");
            Timer timer = UI.Get<Timer>(form, "timerRefresh");
            // Picking the one-second refresh unchecks manual refresh and runs the refresh timer at
            // 1000 ms. The second zeroing is then read back by that timer, with no click.
            every1.PerformClick();
            Assert.False(manual.Checked);
            Assert.True(timer.Enabled);
            Assert.Equal(1000, timer.Interval);
            type.SetValue((ushort)0);
            UI.Pump(() => type.Value == 100);

            // Back on manual refresh, the one-second item is unchecked and the timer stops.
            manual.PerformClick();
            Assert.False(every1.Checked);
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void ConfirmWritesTheEditedValueToTheDevice()
        {
            ZBDevice gw = AddDevice("GW_RTU_TCP", "1");
            DeviceParametersForm window = (DeviceParametersForm)form.MdiChildren.Single();
            DataGridView grid = (DataGridView)window.Controls.Find("dataGridView1", true)[0];
            int row = Array.FindIndex(gw.Registers, r => r.Descriptor.Name == "ALARM_THRESHOLD");
            DeviceRegister reg = gw.Registers[row];
            // Gives a value that differs from the current one and stays below 4000: 120 gives 121,
            // and 3999 wraps to 0.
            int v = (reg.Value + 1) % 4000;
            grid["colDisplayValue", row].Value = v.ToString();
            // Until it is confirmed, the edited cell shows the value followed by the pending mark
            // " [*]".
            Assert.Equal(v + " [*]", grid["colDisplayValue", row].Value);
            ((ToolStrip)window.Controls.Find("toolStrip1", true)[0]).Items["toolStripButtonConfirm"].PerformClick();
            // Confirm writes the register; once WaitPendingConfirm clears, the cell shows the
            // plain value again.
            UI.Pump(() => !reg.WaitPendingConfirm);
            Assert.Equal(v.ToString(), grid["colDisplayValue", row].Value);

            // Zeroing the register and reading again shows that the device itself now holds the
            // written value.
            reg.SetValue((ushort)0);
            form.DeviceReadAllRegisters();
            UI.Pump(() => reg.Value == v);
        }
    }
}
