/*
 * Works third-party registers and the data monitor through the main window's handlers. Log marks a
 * register for logging, Start opens the start dialog from the Monitor menu and answers it, and
 * WaitRows waits for the monitor's DataEntryTable to reach a row count and stay there. Each round
 * adds one row: the first comes when logging starts, and one more with each call of the log
 * timer's Tick handler. When a file is set, rows are written to it under a header line, with
 * semicolons between the values. Tests that change the shared configuration keep the old values
 * and put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;
using ZMonitor.Logger;

namespace ZMonitor.Tests
{
    /// <summary>
    /// Third-party registers and the data monitor run from the main window: its menu and toolbar handlers, the
    /// log timer's Tick and the round's END callbacks, against the device stand-in, the SMTP and the FTP server.
    /// </summary>
    public class MonitorJobsTests : MainWindowTest
    {
        /// <summary>
        /// The monitor is the main window's private dataMonitorManager field.
        /// </summary>
        private DataMonitor Monitor { get { return UI.Get<DataMonitor>(form, "dataMonitorManager"); } }

        /// <summary>
        /// Marks a register for logging under log_name with an optional range maximum, the same
        /// properties the parameters window's columns set. Returns the register.
        /// </summary>
        private static DeviceRegister Log(ZBDevice dev, string name, string log_name, string max = "")
        {
            DeviceRegister r = dev.GetRegisterByName(name);
            r.ExistLogDataEntry = true;
            r.LogDataEntryName = log_name;
            r.LogDataEntryRangeMax = max;
            r.Logged = true;
            return r;
        }

        /// <summary>Monitor > Start logging, the start dialog answered with this file (none: not saved) and interval.</summary>
        private void Start(string file, int interval_s = 3600, Action<LogSettingsForm> more = null)
        {
            // The answer is queued before the menu click that opens the dialog. SaveToFile is set
            // by whether a file is given, and more may change the dialog before OK is pressed.
            UI.Expect("LogSettingsForm", f =>
            {
                LogSettingsForm ls = (LogSettingsForm)f;
                ls.SaveToFile = file != null;
                ls.LogFile = file ?? "";
                ls.LogInterval = interval_s;
                if (more != null)
                    more(ls);
                UI.Click(ls, "btnOK_Click");
            });
            UI.Click(form, "mSGTOOLLOGSTARTToolStripMenuItem_Click_1");
            Assert.True(UI.AllAnswered);
        }

        /// <summary>Waits for the round's row, then a little longer for any further row.</summary>
        private void WaitRows(int rows)
        {
            UI.Pump(() => Monitor.DataEntryTable.Rows.Count >= rows);
            // Waiting half a second longer lets a surplus row appear, so the exact count below
            // also fails on too many rows.
            DateTime end = DateTime.Now.AddMilliseconds(500);
            UI.Pump(() => DateTime.Now > end);
            Assert.Equal(rows, Monitor.DataEntryTable.Rows.Count);
        }

        private DataGridView Grid(Form f, string name)
        {
            return (DataGridView)f.Controls.Find(name, true)[0];
        }

        private static string TempFile(string ext)
        {
            // The N format gives 32 hex digits with no hyphens, so every call names a new path; an
            // empty ext gives a folder name.
            return Path.Combine(Path.GetTempPath(), "zmon-jobs-" + Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void RegisterRemovedInAThirdPartyWindowLeavesTheOtherDeviceOfItsType()
        {
            CustomDeviceDescriptor type = DeviceArchiveManager.NewDevice();
            type.AddRegisterDescriptor(3, (int)DeviceRegisterType.RW_WORD, "Level");
            type.AddRegisterDescriptor(5, (int)DeviceRegisterType.R_WORD, "Input");
            DeviceArchiveManager.SaveDevice();
            // Unit 50 behind two gateways: the same third-party device type twice.
            AddDevice("GW_TCP", "1");
            AddDevice("BRIDGE", "16");
            ZBDevice first = AddDevice(type.Name, "50");
            tree.SelectedNode = tree.Nodes["root"];
            AddDevice("GW_RTU_TCP", "1");
            AddDevice("BRIDGE", "16");
            ZBDevice other = AddDevice(type.Name, "50");

            tree.SelectedNode = NodeOf(first);
            DeviceParametersForm window = (DeviceParametersForm)form.MdiChildren.Single();
            Assert.Same(first, window.DeviceNode.Value);
            DataGridView grid = Grid(window, "dataGridView1");
            // Selects the Level row; the remove button removes the register of the current cell.
            grid.CurrentCell = grid[1, Array.FindIndex(first.Registers, r => r.Description == "Level")];
            ((ToolStrip)window.Controls.Find("toolStrip1", true)[0]).Items["toolStripButtonRemoveRegister"].PerformClick();

            // Removing a register in one window changes the archive type, so both devices keep
            // only Input. The other device's copy belongs to that device.
            Assert.Equal(new[] { "Input" }, first.Registers.Select(r => r.Description));
            Assert.Equal(new[] { "Input" }, other.Registers.Select(r => r.Description));
            Assert.Same(other, other.Registers.Single().DeviceOwner);
            // selected, the other device is read again and shows the device's value
            tree.SelectedNode = NodeOf(other);
            grid = Grid(form.MdiChildren.Single(), "dataGridView1");
            // Row 0 is now Input; the wait ends on the value the device reports for it.
            UI.Pump(() => "1005".Equals(grid["colDisplayValue", 0].Value));
        }

        [Fact]
        public void RegistersLoggedInTheParametersWindowAndTheStartDialogBecomeTheEntries()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            DataGridView grid = Grid(form.MdiChildren.Single(), "dataGridView1");
            int t = Array.FindIndex(gw.Registers, r => r.Descriptor.Name == "TEMPERATURE");
            // The temperature is marked for logging in the parameters grid before the start dialog
            // opens.
            grid["colLogged", t].Value = true;
            grid["colLogDataEntryName", t].Value = "Temp";
            grid["colLogDataEntryRangeMax", t].Value = "100";

            object[] shown = null;
            Start(null, 3600, ls =>
            {
                DataGridViewRow[] rows = Grid(ls, "gridRegisters").Rows.Cast<DataGridViewRow>().ToArray();
                // Rows carry their register in Tag. Cells 2 to 5 of the temperature row are read
                // while the dialog is still open.
                shown = rows.Single(r => r.Tag == gw.Registers[t]).Cells.Cast<DataGridViewCell>().Skip(2).Take(4).Select(c => c.Value).ToArray();
                DataGridViewRow pulses = rows.Single(r => ((DeviceRegister)r.Tag).Descriptor.Name == "PULSE_COUNTER");
                // Three cells of the pulse counter row are ticked in the dialog itself.
                pulses.Cells[3].Value = true;
                pulses.Cells[6].Value = true;
                pulses.Cells[15].Value = true;
            });

            // The name and maximum entered in the parameters grid reach the temperature's row in
            // the dialog.
            Assert.Equal(new object[] { "Temp", true, "", "100" }, shown);
            Assert.True(Monitor.IsRunning);
            // The entries are the temperature under its log name, then the pulse counter and two
            // further pulse counter entries, in this order.
            Assert.Equal(new[] { "Temp", "Pulse counter", "Pulse counter [H]", "Pulse counter [M]" }, Monitor.DataEntriesNameList);
            Assert.Equal("100", Monitor.DataEntries.First().RangeMax);
        }

        [Fact]
        public void LoggingWritesOneRowPerRoundUntilStopped()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            ZBDevice end = AddDevice("END_DEVICE", "18");
            Log(gw, "TEMPERATURE", "gw");
            // two entries of one name still get a value each
            Log(end, "ANALOG_INPUT1", "gw");
            string file = TempFile(".csv");
            try
            {
                Start(file, 3600);
                // The interval is given in seconds and the timer counts milliseconds: 3600 s gives
                // 3600000.
                Assert.True(UI.Get<System.Windows.Forms.Timer>(form, "timerLog").Enabled);
                Assert.Equal(3600000, UI.Get<System.Windows.Forms.Timer>(form, "timerLog").Interval);
                // While logging runs, the play button is disabled.
                Assert.False(Tool("toolStripButtonMonitorPlay").Enabled);
                WaitRows(1);
                UI.Click(form, "timerLog_Tick");
                // The first row came with the start; a Tick call adds the second.
                WaitRows(2);
                UI.Click(form, "toolStripButtonMonitorStop_Click");

                Assert.False(Monitor.IsRunning);
                Assert.False(UI.Get<System.Windows.Forms.Timer>(form, "timerLog").Enabled);
                Assert.True(Tool("toolStripButtonMonitorPlay").Enabled);
                Assert.Equal("Start logging", UI.Get<ToolStripMenuItem>(form, "mSGTOOLLOGSTARTToolStripMenuItem").Text);
                string[] lines = File.ReadAllLines(file);
                Assert.Equal(Monitor.DataEntriesTableHeaders, lines[0]);
                // The file holds the header and two rows. The last row ends with one value per
                // entry, although both entries share one name.
                Assert.Equal(3, lines.Length);
                Assert.EndsWith(";215;410", lines[2]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EntriesChangedBetweenRunsRewriteTheLogAndLoggingGoesOn()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            Log(gw, "TEMPERATURE", "temp");
            string file = TempFile(".csv");
            try
            {
                Start(file);
                WaitRows(1);
                UI.Click(form, "toolStripButtonMonitorStop_Click");

                DataGridView grid = Grid(form.MdiChildren.Single(), "dataGridView1");
                // Logging one more register while the monitor is stopped changes the entry list.
                grid["colLogged", Array.FindIndex(gw.Registers, r => r.Descriptor.Name == "ANALOG_INPUT1")].Value = true;
                // Started again on the same file, the monitor writes a header for the new list,
                // and only the new run's row follows it.
                Start(file);
                WaitRows(1);

                string[] lines = File.ReadAllLines(file);
                Assert.Equal(Monitor.DataEntriesTableHeaders, lines[0]);
                Assert.Equal(2, lines.Length);
                Assert.EndsWith(";410;215", lines[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void StartDialogKeepsTheMonitorStoppedOnAZeroInterval()
        {
            Log(AddDevice("GW_TCP", "1"), "TEMPERATURE", "temp");
            List<string> messages = new List<string>();
            UI.Expect("LogSettingsForm", f =>
            {
                ((LogSettingsForm)f).LogInterval = 0;
                // BeginInvoke runs the OK click once the dialog is showing. The refusal's message
                // box is answered first, then the dialog's state is recorded and the dialog is
                // closed.
                f.BeginInvoke((Action)delegate
                {
                    UI.Click(f, "btnOK_Click");
                    messages.Add(f.Visible + " " + f.DialogResult);
                    f.Close();
                });
            });
            UI.AnswerMessageBox("OK", messages);
            UI.Click(form, "toolStripButtonMonitorPlay_Click");

            // The message came first, and the dialog was still visible with no DialogResult, so no
            // run started.
            Assert.Equal(new[] { LanguageManager.Get("MSG_LOGSET_BAD_INTERVAL"), "True None" }, messages);
            Assert.False(Monitor.IsRunning);
            Assert.False(UI.Get<System.Windows.Forms.Timer>(form, "timerLog").Enabled);
        }

        [Fact]
        public void DataMonitorTabOpensEachViewAndTheHistoryFollowsTheRounds()
        {
            Log(AddDevice("GW_TCP", "1"), "TEMPERATURE", "temp");
            Start(null);
            WaitRows(1);
            // Switching to the data monitor tab leaves no MDI child; each view selected below then
            // opens as the single child.
            UI.Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
            Assert.Empty(form.MdiChildren);
            TreeView views = UI.Get<TreeView>(UI.Get<DataEntryTreeView>(form, "dataTreeView"), "treeView1");

            foreach (KeyValuePair<string, Type> view in new Dictionary<string, Type> {
                { "SHOW_INSTANT", typeof(Monitor1Form) }, { "SHOW_GRAPH", typeof(Monitor3Form) }, { "SHOW_HISTORY", typeof(Monitor2Form) } })
            {
                views.SelectedNode = views.Nodes[view.Key];
                Assert.IsType(view.Value, form.MdiChildren.Single());
            }
            // The selected-device label stays hidden while a monitor view is shown.
            Assert.False(Tool("toolStripLabelSelectedDevice").Visible);
            ListView history = (ListView)form.MdiChildren.Single().Controls.Find("listView1", true)[0];
            // The history list is virtual, and its size follows the table: one row after start,
            // two after a Tick.
            Assert.Equal(1, history.VirtualListSize);
            UI.Click(form, "timerLog_Tick");
            WaitRows(2);
            Assert.Equal(2, history.VirtualListSize);
        }

        [Fact]
        public void ConfigureSavesServersAndUsersAndTakesTheEvents()
        {
            // The user config file is read first so that it can be written back, and reloaded, in
            // finally.
            string config = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/ZMonitor/ZMonitor.User.config";
            string saved = File.Exists(config) ? File.ReadAllText(config) : null;
            List<string> messages = new List<string>();
            try
            {
                UI.Expect("MonitorSettingsForm", f =>
                {
                    // A non-numeric port makes the first OK fail with a message that names the
                    // field, and the dialog stays visible. The second OK, with 8025, saves.
                    UI.Get<TextBox>(f, "txtMailPort").Text = "port";
                    DataGridView users = UI.Get<DataGridView>(f, "gridUsers");
                    users.Rows.Clear();
                    users.Rows.Add("op", "op@localhost", "1");
                    // On the fifth tab, the fault send is enabled for the first listed user.
                    UI.Get<TabControl>(f, "tabControl").SelectedIndex = 4;
                    UI.Get<CheckBox>(f, "chkFault").Checked = true;
                    UI.Get<CheckedListBox>(f, "clbFault").SetItemChecked(0, true);
                    f.BeginInvoke((Action)delegate
                    {
                        UI.Click(f, "btnOK_Click");
                        messages.Add(f.Visible.ToString());
                        UI.Get<TextBox>(f, "txtMailPort").Text = "8025";
                        UI.Click(f, "btnOK_Click");
                    });
                });
                UI.AnswerMessageBox("OK", messages);
                UI.Click(form, "mSGMENUCONFIGUREToolStripMenuItem_Click");

                // The message box text comes before the visibility recorded after the first OK.
                Assert.Equal(new[] { LanguageManager.Get("MSG_MONSET_BAD_NUMBER") + " Mail server: Port", "True" }, messages);
                Assert.True(DataMonitorConfig.send_fault);
                Assert.Equal(new[] { "op" }, DataMonitorConfig.send_fault_users_list);
                Assert.Equal(8025, ZMonitor.Logger.ConfigManager.EmailConfig.port);
                Assert.Contains("Name=\"op\" Email=\"op@localhost\" Level=\"1\"", File.ReadAllText(config));
            }
            finally
            {
                if (saved != null)
                    File.WriteAllText(config, saved);
                // UpdateConfig is non-public and static, so reflection is used to call it and
                // reload the restored file. The event flag and its user list are reset by hand.
                typeof(ZMonitor.Logger.ConfigManager).GetMethod("UpdateConfig", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                DataMonitorConfig.send_fault = false;
                DataMonitorConfig.send_fault_users_list = new List<string>();
            }
        }

        [Fact]
        public void AlertsAndTimedSendsReachTheDebugPanel()
        {
            MailConfig mail = ZMonitor.Logger.ConfigManager.EmailConfig;
            FtpConfig ftp = ZMonitor.Logger.ConfigManager.FtpConfig;
            List<ZUser> users = ZMonitor.Logger.ConfigManager.UsersConfig;
            // A new temporary folder for the monitor's files; it must be empty again at the end.
            string folder = Directory.CreateDirectory(TempFile("")).FullName;
            // A unique entry name, so the SMTP log lines checked below belong to this run.
            string name = "Temp-" + Guid.NewGuid().ToString("N");
            try
            {
                ZMonitor.Logger.ConfigManager.EmailConfig = new MailConfig { from = "zmonitor@localhost", server = "127.0.0.1", port = 8025 };
                ZMonitor.Logger.ConfigManager.FtpConfig = new FtpConfig { server = "127.0.0.1", port = 2121, user = "zmonitor", password = "zmonitor" };
                ZMonitor.Logger.ConfigManager.UsersConfig = new List<ZUser> { new ZUser("op", "op@localhost", 1) };
                List<string> op = new List<string> { "op" };
                DataMonitorConfig.send_outofrange = DataMonitorConfig.send_fault = DataMonitorConfig.send_timed_to_ftp = DataMonitorConfig.send_timed_to_users = true;
                DataMonitorConfig.send_outofrange_users_list = DataMonitorConfig.send_fault_users_list = DataMonitorConfig.send_timed_users_list = op;
                DataMonitorConfig.tmp_files_folder = folder;
                ZBDevice gw = AddDevice("GW_TCP", "1");
                ZBDevice end = AddDevice("END_DEVICE", "18");
                // The gateway's temperature has a maximum of 100, so its value of 215 is out of
                // range on the first round.
                Log(gw, "TEMPERATURE", name, "100");
                Log(end, "TEMPERATURE", "end");
                UI.Click(form, "MENU_DEBUG_ToolStripMenuItem_Click");
                ListBox debug = UI.Get<ListBox>(UI.Get<TerminalControl>(form, "debug"), "listBox1");
                // Returns the first debug line that starts with the given text, or null.
                Func<string, string> line = text => debug.Items.Cast<string>().FirstOrDefault(l => l.StartsWith(text));

                Start(null);
                UI.Pump(() => line("E-mail OutOfRange") != null);
                // The end device, valid so far, moves to an address the gateway marks not valid (it marks 16, 17, 18).
                end.Address = 19;
                UI.Click(form, "timerLog_Tick");
                // The next round, run by a Tick call, finds the end device at 19 and sends the
                // fault e-mail.
                UI.Pump(() => line("E-mail Sensor Fault") != null);
                // The timed send, every hour at the least, comes here after two seconds.
                DateTimeEvents.CustomPeriod = TimeSpan.FromSeconds(2);
                UI.Pump(() => line("FTP ") != null && line("E-mail Timed") != null);
                // With the FTP server refusing, the file that the e-mail sent is still deleted.
                ZMonitor.Logger.ConfigManager.FtpConfig = new FtpConfig { server = "127.0.0.1", port = 2122 };
                UI.Pump(() => debug.Items.Cast<string>().Any(l => l.StartsWith("FTP ") && l.Contains(": ERROR"))
                    && Directory.GetFiles(folder, "*.csv").Length == 0);
                UI.Click(form, "toolStripButtonMonitorStop_Click");

                Assert.Contains(": OK", line("E-mail OutOfRange"));
                Assert.Contains(": OK", line("E-mail Sensor Fault"));
                Assert.Contains(": OK", line("E-mail Timed"));
                // The first FTP line comes from the upload made before the server was changed.
                string upload = line("FTP ");
                Assert.Contains(": OK", upload);
                string smtp = File.ReadAllText("/tmp/zmonitor-smtp.log");
                Assert.Contains(name + ": 215 [ - 100]", smtp);
                Assert.Contains("DEVICE " + end.Description, smtp);
                // Upload lines read FTP, a space, the file, a colon and the result. The path
                // starts after those four characters and ends before ": ", so "FTP /x/a.csv: OK"
                // gives /x/a.csv, and its file name is looked up in the FTP server's folder.
                string uploaded = Path.Combine("/tmp/zmonitor-ftp", Path.GetFileName(upload.Substring(4, upload.IndexOf(": ") - 4)));
                // The uploaded file starts with its header: DATETIME, then both entries in order.
                Assert.StartsWith("DATETIME;" + name + ";end", File.ReadAllText(uploaded));
                File.Delete(uploaded);
                UI.Pump(() => Directory.GetFiles(folder, "*.csv").Length == 0);
            }
            finally
            {
                // Puts back the saved configuration and resets the shared flags, lists and folder,
                // so other tests start from the defaults.
                ZMonitor.Logger.ConfigManager.EmailConfig = mail;
                ZMonitor.Logger.ConfigManager.FtpConfig = ftp;
                ZMonitor.Logger.ConfigManager.UsersConfig = users;
                DataMonitorConfig.send_outofrange = DataMonitorConfig.send_fault = DataMonitorConfig.send_timed_to_ftp = DataMonitorConfig.send_timed_to_users = false;
                DataMonitorConfig.send_outofrange_users_list = DataMonitorConfig.send_fault_users_list = DataMonitorConfig.send_timed_users_list = new List<string>();
                DataMonitorConfig.tmp_files_folder = Path.GetTempPath();
                Directory.Delete(folder, true);
            }
        }
    }
}
