using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Modbus;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// Gateway commands, additional commands, RX levels, the automatic scan and the debug trace, run through
    /// the main window's own handlers against the stand-in.
    /// </summary>
    public class CommandJobsTests : MainWindowTest
    {
        private readonly List<string> ends = new List<string>();

        /// <summary>Records the END# messages that the device's callbacks carry to the main window.</summary>
        private void Record(ZBDevice dev)
        {
            ZBCommCallback to = dev.CommCallback;
            dev.CommCallback = s => { if (((string)s).StartsWith("END#")) ends.Add((string)s); to(s); };
        }

        /// <summary>Runs act, then the message loop until the next END# reached the main window; returns it.</summary>
        private string Run(Action act)
        {
            int n = ends.Count;
            act();
            UI.Pump(() => ends.Count > n);
            return ends[n];
        }

        private static ushort[] Holding(byte unit, ushort count)
        {
            ModbusMasterTCP m = new ModbusMasterTCP("127.0.0.1", 5020);
            m.Connect();
            try { return m.ReadHoldingRegisters(unit, 0, count); }
            finally { m.Disconnect(); }
        }

        [Fact]
        public void OpenNetworkSchedulesTheReReadAndTheButtonFollowsNetworkOpen()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            Record(gw);
            ToolStripButton openClose = (ToolStripButton)Tool("toolStripButtonCmdOpenClose");
            Assert.False(openClose.Checked);
            Assert.Contains("MSG=OPEN_NETWORK REG_OK=3 REG_TOT=3", Run(() => UI.Click(form, "toolStripButtonCmdOpenClose_Click")));
            // COMMAND_PASSWORD1 = OPEN_NET, COMMAND_PASSWORD2 = 0, then COMMAND_PASSWORD_ON
            Assert.Equal(new ushort[] { 2, 0 }, Holding(1, 2));
            Timer refresh = UI.Get<Timer>(form, "timerRefresh");
            Assert.True(refresh.Enabled);
            Assert.Equal(2000, refresh.Interval);
            // In manual refresh the re-read is one tick: a value changed here comes back from the device.
            gw.GetRegisterByName("LAST_RX_LEVEL").SetValue((ushort)0);
            UI.Pump(() => !refresh.Enabled && gw.GetValue("LAST_RX_LEVEL") == 230);

            // The gateway reports its network open: the next END# of the shown device checks the button,
            // whose click then closes the network.
            gw.GetRegisterByName("NETWORK_OPEN").SetValue(true);
            Run(() => UI.Click(form, "toolStripButtonCmdDisassociate_Click"));
            Assert.Equal((ushort)ConfigurationPassword.DISASSOC, Holding(1, 1)[0]);
            Assert.True(openClose.Checked);
            Assert.Equal(LanguageManager.Get("MSG_CMD_CLOSE_NETWORK"), openClose.ToolTipText);
            Assert.Contains("MSG=CLOSE_NETWORK", Run(() => UI.Click(form, "toolStripButtonCmdOpenClose_Click")));
            Assert.Equal((ushort)ConfigurationPassword.CLOSE_NET, Holding(1, 1)[0]);
        }

        [Fact]
        public void SetNetworkSendsTheEditedOrAutomaticChoiceAndViewShowsTheSettings()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            Record(gw);
            List<string> messages = new List<string>();
            string shown = null;
            UI.Expect("DeviceNetworkSetForm", f =>
            {
                TextBox channel = UI.Get<TextBox>(f, "textBoxChannel");
                shown = channel.Text;
                channel.Text = "zz";
                // run from the dialog's loop, not this answer's, so that the refusal's message box is answered
                f.BeginInvoke((Action)(() =>
                {
                    UI.Click(f, "buttonOK_Click");
                    channel.Text = "20";
                    UI.Click(f, "buttonOK_Click");
                }));
            });
            UI.AnswerMessageBox("OK", messages);
            Run(() => UI.Click(form, "toolStripButtonCmdSetNet_Click"));
            Assert.Equal("15", shown);
            Assert.Equal(new[] { LanguageManager.Get("MSG_DLG_WRONG_VALUE") + ": " + LanguageManager.Get("MSG_NETSET_CHANNEL") }, messages);
            // SET_NETWORK, channel, PAN id, extended PAN id low word first
            Assert.Equal(new ushort[] { 6, 20, 0x1A2B, 0x7788, 0x5566, 0x3344, 0x1122 }, Holding(1, 7));

            UI.Expect("DeviceNetworkSetForm", f =>
            {
                UI.Get<CheckBox>(f, "checkBoxAutomatic").Checked = true;
                UI.Click(f, "buttonOK_Click");
            });
            Run(() => UI.Click(form, "toolStripButtonCmdSetNet_Click"));
            Assert.Equal(new ushort[] { (ushort)ConfigurationPassword.START_NETWORK, 0 }, Holding(1, 2));

            // The parameters window's network button shows the settings read, not to be edited.
            bool readOnly = false;
            UI.Expect("DeviceNetworkSetForm", f =>
            {
                readOnly = UI.Get<TextBox>(f, "textBoxChannel").ReadOnly && !UI.Get<CheckBox>(f, "checkBoxAutomatic").Visible;
                shown = UI.Get<TextBox>(f, "textBoxExtPanId").Text;
                UI.Click(f, "buttonOK_Click");
            });
            UI.Click(form.MdiChildren.Single(), "toolStripButtonNetwork_Click");
            Assert.True(readOnly && UI.AllAnswered);
            Assert.Equal("1122334455667788", shown);
        }

        [Fact]
        public void AdditionalCommandsAndANewSlaveAddressTakenOverByTheGateway()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            Record(gw);
            ToolStripDropDownButton more = (ToolStripDropDownButton)Tool("toolStripDropDownButton1");
            Assert.True(more.Visible);
            Assert.Equal(new[] { "Start network (automatic)", "Disassociate all routers", "Ping all routers", "Set Modbus address" },
                         more.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            Func<int, string> command = i => Run(() => UI.Call(form, "toolStripDropDownButton1_DropDownItemClicked", null, new ToolStripItemClickedEventArgs(more.DropDownItems[i])));
            // a command without parameters goes without a dialog
            command(2);
            Assert.Equal((ushort)ConfigurationPassword.ROUTER_PING, Holding(1, 1)[0]);

            // a value over 65535 is refused with a message
            List<string> messages = new List<string>();
            UI.Expect("DeviceGenericCommandForm", f =>
            {
                TextBox field = UI.Get<TextBox[]>(f, "fields")[0];
                field.Text = "70000";
                // run from the dialog's loop, not this answer's, so that the refusal's message box is answered
                f.BeginInvoke((Action)(() =>
                {
                    UI.Click(f, "buttonOK_Click");
                    field.Text = "16";
                    UI.Click(f, "buttonOK_Click");
                }));
            });
            UI.AnswerMessageBox("OK", messages);
            Assert.Contains("MSG=SET_MODBUS_ADDRESS:16", command(3));
            Assert.StartsWith(LanguageManager.Get("MSG_DLG_WRONG_VALUE"), messages.Single());
            Assert.Equal(new ushort[] { 9, 16 }, Holding(1, 2));
            Assert.Equal(16, gw.Address);
            Assert.Equal("Gateway TCP (16)", form.MdiChildren.Single().Text);
            Assert.Equal("Gateway TCP (16):", Tool("toolStripLabelSelectedDevice").Text);

            // Back to 1: the stand-in does not move, so this reaches unit 16, the gateway's address now.
            UI.Expect("DeviceGenericCommandForm", f => { UI.Get<TextBox[]>(f, "fields")[0].Text = "1"; UI.Click(f, "buttonOK_Click"); });
            command(3);
            Assert.Equal(new ushort[] { 9, 1 }, Holding(16, 2));
            Assert.Equal(1, gw.Address);
        }

        [Fact]
        public void RxLevelBarsFollowTheLimitsAndOnlyTheToolbarReadsTheLevels()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            TreeNode gwNode = tree.Nodes["root"].Nodes[0];
            ZBDevice end = null;
            foreach (string[] child in new[] { new[] { "BRIDGE", "16" }, new[] { "ROUTER", "17" }, new[] { "END_DEVICE", "18" } })
            {
                tree.SelectedNode = gwNode;
                end = AddDevice(child[0], child[1]);
            }
            Func<int[]> bars = () => new[] { gwNode, gwNode.Nodes[0], gwNode.Nodes[1], gwNode.Nodes[2] }
                .Select(n => (int)UI.Call(devices, "GetNodeRxLevel", n)).ToArray();
            Assert.Equal(new[] { 0, 0, 0, 0 }, bars());

            end.GetRegisterByName("LAST_RX_LEVEL").SetValue((ushort)0);
            UI.Click(form, "mSGTOOLSHOWRXLEVELSToolStripMenuItem_Click");
            DateTime until = DateTime.Now.AddMilliseconds(500);
            UI.Pump(() => DateTime.Now > until);
            // 230, 180, 120 against the limits 50/100/150/200; the end device's 0 was not read again
            Assert.Equal(new[] { 5, 4, 3, 1 }, bars());
            Assert.True(((ToolStripButton)Tool("toolStripButtonShowRxLevels")).Checked);

            UI.Click(form, "toolStripButtonShowRxLevels_Click");
            Assert.False(devices.ShowLastRxLevels);
            UI.Click(form, "toolStripButtonShowRxLevels_Click");
            UI.Pump(() => end.GetValue("LAST_RX_LEVEL") == 70);
            Assert.Equal(new[] { 5, 4, 3, 2 }, bars());
        }

        [Fact]
        public void ScanWhileTheProjectsSerialGatewayHoldsThePortReplacesTheProject()
        {
            ZBDevice old = AddDevice("GW_RTU", "1");
            Assert.True(old.CommOK);
            bool heldDuringScan = true;
            UI.Expect("AutoAddDevicesForm", f =>
            {
                UI.Get<TextBox>(f, "textBoxTo").Text = "3";
                UI.Click(f, "buttonScan_Click");
                heldDuringScan = old.Comm.Driver.Connected;
                Button ok = UI.Get<Button>(f, "buttonOK");
                // found, and the port given back to the project's gateway
                UI.Pump(() => ok.Enabled && old.Comm.Driver.Connected, 20000);
                ok.PerformClick();
            });
            UI.AnswerDialog("ZMessageBox", DialogResult.No);
            UI.Click(form, "mSGTOOLAUTODEVICESCANToolStripMenuItem_Click");
            Assert.False(heldDuringScan);
            Assert.False(old.Comm.Driver.Connected);
            Assert.Equal(new[] { "GW_RTU 1", "BRIDGE 16", "ROUTER 17", "END_DEVICE 18" }, root.Flatten().Select(d => d.Descriptor.Name + " " + d.Address));

            // the new gateway communicates on the port the scan used
            ZBDevice gw = root.Children.Single().Value;
            tree.SelectedNode = tree.Nodes["root"].Nodes[0];
            UI.Pump(() => !gw.WaitUpdate || gw.LastCommError != 0);
            Assert.True(gw.CommOK);
            Assert.Equal(100, gw.GetValue("DEVICE_TYPE"));
        }

        [Fact]
        public void DebugPanelTracesTheTrafficWithItsMarksOnlyWhileShown()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            TerminalControl term = UI.Get<TerminalControl>(form, "debug");
            ListBox lines = UI.Get<ListBox>(term, "listBox1");
            Assert.False(term.Visible);
            UI.Click(form, "MENU_DEBUG_ToolStripMenuItem_Click");
            Assert.True(term.Visible);

            UI.Click(form, "toolStripButtonReadAll_Click");
            UI.Pump(() => !gw.WaitUpdate && lines.Items.Count > 0 && ((string)lines.Items[lines.Items.Count - 1]).Contains("HoldingRegister[10-11]"));
            string[] text = lines.Items.Cast<string>().ToArray();
            Assert.StartsWith("\\g[ID=1]\\0 -> \\b-----", text[0]);
            // a request and its reply continue the line of the read, marked cyan, then its outcome
            Assert.Matches(@"^\\g\[ID=1\]\\0 -> Reading InputRegister\[0-8\]\.\.\.\\cTX: .. .. 00 00 00 06 01 04 00 00 00 09 RX: .*\\0OK$",
                           text.Single(l => l.Contains("InputRegister[0-8]")));

            // a device that does not answer
            tree.SelectedNode = tree.Nodes["root"].Nodes[0];
            AddDevice("ROUTER", "19");
            Assert.EndsWith("RX: \\0MODBUS ERROR -1 (TIMEOUT)", (string)lines.Items[lines.Items.Count - 1]);

            UI.Click(form, "MENU_DEBUG_ToolStripMenuItem_Click");
            Assert.False(term.Visible);
            int count = lines.Items.Count;
            Record(gw);
            Run(() => gw.ReadAllRegisters());
            Assert.Equal(count, lines.Items.Count);
        }
    }
}
