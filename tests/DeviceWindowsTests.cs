/*
 * Shows the device parameters window, the add-register dialog and the terminal control for real,
 * and works them through controls found by name and through their toolbars. Devices are built
 * directly in a ProjectRoot with QueueContext.Add, which takes the parent node and returns the new
 * one. Each project is cleared in a finally block. Register changes are followed through the
 * grid's display column, the device's log entry list, and the operation names the window passes to
 * its callback. The terminal test draws one list item into a bitmap and checks the colours over
 * its characters.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZMonitor.Core;
using Xunit;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The device windows as MainForm uses them, against the running device stand-in (needs a display).
    /// </summary>
    public class DeviceWindowsTests
    {
        /// <summary>
        /// Fills the add-register dialog and presses OK. The type combo is set from the enum's
        /// numeric value, so its items must follow DeviceRegisterType's order.
        /// </summary>
        private static void Fill(Form f, string address, DeviceRegisterType type, string description)
        {
            f.Controls.Find("textBoxAddress", true)[0].Text = address;
            ((ComboBox)f.Controls.Find("comboBoxType", true)[0]).SelectedIndex = (int)type;
            f.Controls.Find("textBoxDescription", true)[0].Text = description;
            ((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
        }

        private static DataGridView Grid(Form f)
        {
            return (DataGridView)f.Controls.Find("dataGridView1", true)[0];
        }

        [Fact]
        public void RegisterAddedInTheWindowReachesTheOtherDevicesOfItsType()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("p");
            CustomDeviceDescriptor type = DeviceArchiveManager.NewDevice();
            type.AddRegisterDescriptor(0, (int)DeviceRegisterType.RW_WORD, "Setpoint");
            DeviceArchiveManager.SaveDevice();
            // Unit 50 behind two gateways: the same third-party device type twice.
            TreeNode<ZBDevice>[] devs = new[] { "GW_TCP", "GW_RTU_TCP" }.Select(gw =>
                ctx.Add(root, ctx.Add(root, ctx.Add(root, null, ConfigManager.FindDeviceDescriptorByname(gw), 1),
                    ConfigManager.FindDeviceDescriptorByname("BRIDGE"), 16), type, 50)).ToArray();
            try
            {
                // MainForm.DeviceOperation answers REGISTER_LIST_CHANGED so.
                DeviceParametersForm form = new DeviceParametersForm(devs[0], (op, o) =>
                {
                    if (op == "REGISTER_LIST_CHANGED")
                        root.UpdateCustomDevicesRegisterList((ZBDevice)o);
                });
                form.Show();
                // The add-register click below does not return while the dialog is open. This
                // timer, started first, looks for the dialog every 50 ms, stops at the first one
                // it finds so the dialog is filled only once, then fills and confirms it.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    AddRegisterForm dlg = Application.OpenForms.OfType<AddRegisterForm>().FirstOrDefault();
                    if (dlg != null)
                    {
                        timer.Stop();
                        Fill(dlg, "5", DeviceRegisterType.R_WORD, "Level");
                    }
                };
                timer.Start();
                ((ToolStrip)form.Controls.Find("toolStrip1", true)[0]).Items["toolStripButtonAddRegister"].PerformClick();
                // The two rows are Setpoint and the new Level.
                Assert.Equal(2, Grid(form).Rows.Count);
                form.Close();

                // The other device of this type was never shown, yet it now reads both registers.
                // The trace up to END# reports REG_OK=2, and the new address holds a value.
                devs[1].Value.ReadAllRegisters();
                Assert.Contains("REG_OK=2", ctx.RunUntil("END#"));
                Assert.Equal(1005, devs[1].Value.GetRegisterByAddr(DeviceRegisterType.R_WORD, 5).Value);
            }
            finally
            {
                root.ClearProject("");
            }
        }

        [Fact]
        public void AddRegisterDialogRefusesAnEmptyFieldAndARegisterTheTypeHas()
        {
            CustomDeviceDescriptor type = DeviceArchiveManager.NewDevice();
            type.AddRegisterDescriptor(5, (int)DeviceRegisterType.R_WORD, "Level");
            DeviceArchiveManager.SaveDevice();
            using (AddRegisterForm dlg = new AddRegisterForm(type.Name))
            {
                dlg.Show();
                // Three entries are refused, each leaving DialogResult at None. Address 5 as
                // R_WORD is already the type's Level, a one-space description counts as empty, and
                // 65536 does not fit a 16-bit address.
                Fill(dlg, "5", DeviceRegisterType.R_WORD, "Level again");
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Fill(dlg, "6", DeviceRegisterType.R_WORD, " ");
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Fill(dlg, "65536", DeviceRegisterType.R_WORD, "Out of range");
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                // The same address in another Modbus table is another register.
                Fill(dlg, "5", DeviceRegisterType.RW_WORD, "Setpoint");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(5, dlg.RegisterAddress);
            }
        }

        [Fact]
        public void GatewayWindowFollowsReadsMarksEditsAndLogEntries()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = new ProjectRoot("p");
            TreeNode<ZBDevice> gw = ctx.Add(root, null, ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1);
            try
            {
                string ops = "";
                // Every operation the window reports is appended with a semicolon and checked in
                // order at the end.
                DeviceParametersForm form = new DeviceParametersForm(gw, (op, o) => ops += op + ";");
                form.Show();
                DataGridView grid = Grid(form);
                DeviceRegister[] regs = gw.Value.Registers;
                Func<string, int> row = name => Array.FindIndex(regs, r => r.Descriptor.Name == name);

                // A read shows its values through the registers' PropertyChanged.
                gw.Value.ReadAllRegisters();
                // Runs the queued exchange up to the round's END#, so the read has reached the
                // registers.
                ctx.RunUntil("END#");
                Assert.Equal("100", grid["colDisplayValue", row("DEVICE_TYPE")].Value);

                int sp = row("SAMPLE_PERIOD");
                string old = regs[sp].DisplayValue;
                // Editing a cell marks it with " [*]" until it is confirmed or rejected; Reject
                // puts back the value shown before.
                grid["colDisplayValue", sp].Value = "4321";
                Assert.Equal("4321 [*]", grid["colDisplayValue", sp].Value);
                ((ToolStrip)form.Controls.Find("toolStrip1", true)[0]).Items["toolStripButtonReject"].PerformClick();
                Assert.Equal(old, grid["colDisplayValue", sp].Value);

                // A counter register takes hour/day/week/month entries once logged; unmarking drops them all.
                int pc = row("PULSE_COUNTER");
                // The hour entry cell is read-only while the register is not logged.
                Assert.True(grid["colExistLogDataEntryH", pc].ReadOnly);
                grid["colLogged", pc].Value = true;
                grid["colExistLogDataEntryH", pc].Value = true;
                grid["colLogDataEntryHRangeMax", pc].Value = "500";
                // Temperature keeps its hour entry cell read-only.
                Assert.True(grid["colExistLogDataEntryH", row("TEMPERATURE")].ReadOnly);
                // Each entry shows as name[RangeMax]. The logged register itself has an empty
                // maximum, and the hour entry has the 500 entered above.
                Assert.Equal(new[] { "Pulse counter[]", "Pulse counter [H][500]" }, gw.Value.GetLogDataEntryList().Select(e => e.Name + "[" + e.RangeMax + "]"));
                grid["colLogged", pc].Value = false;
                Assert.Empty(gw.Value.GetLogDataEntryList());
                Assert.False(regs[pc].Logged);
                // The four grid edits above map, in order, to these operations. Unlogging reports
                // DATA_MONITOR_ADD again.
                Assert.Equal("DATA_MONITOR_ADD;DATA_MONITOR_SET_RANGES;DATA_MONITOR_SET_RANGES;DATA_MONITOR_ADD;", ops);
                form.Close();
            }
            finally
            {
                root.ClearProject("");
            }
        }

        [Fact]
        public void TerminalRendersColourMarksAndTracesOnlyWhileStarted()
        {
            using (Form host = new Form())
            {
                TerminalControl term = new TerminalControl();
                host.Controls.Add(term);
                host.Show();
                // The control's first child is the list box that holds the traced lines.
                ListBox list = (ListBox)term.Controls[0];
                // Lines traced before Start and after Stop are dropped.
                term.Trace("not started");
                term.Start();
                term.Trace("\\g[ID=1]\\0 -> READ");
                // Tracec continues the last line instead of adding one, so the READ line and 01 04
                // form a single item.
                term.Tracec("\\c01 04\\0");
                // A line traced from another thread still becomes an item; the pump waits until it
                // arrives as the second.
                new Thread(() => term.Trace("worker")).Start();
                UI.Pump(() => list.Items.Count == 2);
                term.Stop();
                term.Trace("stopped");
                Assert.Equal(new object[] { "\\g[ID=1]\\0 -> READ\\c01 04\\0", "worker" }, list.Items.Cast<object>());
                // Drawn, the marks switch the colour and are not printed: "[ID=1]" green, " -> READ" default, "01 04" cyan.
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(200, list.ItemHeight))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    // OnDrawItem is protected, so reflection is used to draw item 0 into a
                    // 200-pixel bitmap one item high.
                    typeof(ListBox).GetMethod("OnDrawItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list,
                        new object[] { new DrawItemEventArgs(g, list.Font, new System.Drawing.Rectangle(0, 0, 200, list.ItemHeight), 0, DrawItemState.None) });
                    // Average character width, measured over ten digits. The character positions
                    // below hold only if every character has this width.
                    float cw = TextRenderer.MeasureText("0123456789", list.Font, System.Drawing.Size.Empty, TextFormatFlags.NoPadding).Width / 10f;
                    // The hues drawn over the characters from..to: g green, d grey (the default), c cyan.
                    Func<int, int, string> hues = (from, to) => string.Concat(Enumerable.Range((int)(from * cw) + 1, (int)((to - from) * cw) - 2)
                        .SelectMany(x => Enumerable.Range(0, bmp.Height).Select(y => bmp.GetPixel(x, y)))
                        .Where(c => c.ToArgb() != System.Drawing.Color.Black.ToArgb())
                        .Select(c => c.R == 0 && c.B == 0 ? 'g' : c.R == c.G && c.G == c.B ? 'd' : c.R == 0 && c.G == c.B ? 'c' : '?').Distinct());
                    // The printed text is [ID=1] -> READ01 04: characters 0 to 5 are [ID=1], 10 to
                    // 13 are READ, and 14 to 18 are 01 04. Each range skips one pixel at either
                    // edge, so with cw at 7, the range 0 to 6 scans x from 1 to 40.
                    Assert.Equal("g", hues(0, 6));
                    Assert.Equal("d", hues(10, 14));
                    Assert.Equal("c", hues(14, 19));
                }
            }
        }
    }
}
