/*
 * Checks that the monitor settings and logging forms fill the shared configuration. Event options
 * chosen in MonitorSettingsForm are written into an exported project and restored when it is
 * imported. Mail, FTP and user settings saved through the OK handler come back after a reload, and
 * the passwords never appear verbatim in the user config file. A logged register above its maximum
 * is marked once and mailed once. The tests share static state on DataMonitorConfig and
 * ConfigManager, so each test resets what it set. QueueContext.Install must come before Project,
 * which adds the gateway through that context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;
using ZMonitor.Logger;

namespace ZMonitor.Tests
{
    public class MonitorSettingsTests
    {
        /// <summary>
        /// The OK handler is run by its name through UI.Click, so the save path runs exactly as a
        /// button press would trigger it.
        /// </summary>
        private static void ClickOK(Form form)
        {
            UI.Click(form, "btnOK_Click");
        }

        /// <summary>A project with the gateway on Modbus TCP, address 1</summary>
        private static ProjectRoot Project(QueueContext ctx)
        {
            ProjectRoot root = new ProjectRoot("test");
            // A null parent puts the gateway directly under the root, and callers must keep using
            // this same context for the reads that follow.
            ctx.Add(root, null, ZMonitor.ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1);
            return root;
        }

        /// <summary>Ticks a register in LogSettingsForm's grid: cells 2 name, 3 log, 5 max, 6 hour, 9 day</summary>
        private static void LogRegister(LogSettingsForm form, string register, string name, string max, bool hour_day)
        {
            // Single throws if the register is missing from the grid or listed twice, so a wrong
            // register name fails the test here instead of silently logging nothing.
            DataGridViewRow row = UI.Get<DataGridView>(form, "gridRegisters").Rows.Cast<DataGridViewRow>()
                .Single(r => ((DeviceRegister)r.Tag).Descriptor.Name == register);
            row.Cells[2].Value = name;
            row.Cells[3].Value = true;
            row.Cells[5].Value = max;
            // The one flag sets both the hour and the day columns.
            row.Cells[6].Value = hour_day;
            row.Cells[9].Value = hour_day;
        }

        [Fact]
        public void EventsKeptInProject()
        {
            // The users are installed before the form is built, so both checked lists show them in
            // this order. Index 1 is the second user and index 0 the first, which the asserts on
            // the two user lists confirm.
            ZMonitor.Logger.ConfigManager.UsersConfig = new List<ZUser> { new ZUser("ann", "ann@localhost", 1), new ZUser("bob", "bob@localhost", 2) };
            MonitorSettingsForm form = new MonitorSettingsForm();
            UI.Get<CheckBox>(form, "chkOutOfRange").Checked = true;
            UI.Get<CheckedListBox>(form, "clbOutOfRange").SetItemChecked(1, true);
            UI.Get<CheckBox>(form, "chkTimedFtp").Checked = true;
            UI.Get<CheckedListBox>(form, "clbTimed").SetItemChecked(0, true);
            UI.Get<TextBox>(form, "txtPeriod").Text = "6";
            UI.Get<TextBox>(form, "txtTmpFolder").Text = "/tmp/zmon-events";
            // This copies the form's choices into the DataMonitorConfig statics, which the export
            // below writes into the project file.
            form.GetEventsValues();

            QueueContext ctx = QueueContext.Install();
            string file = Path.Combine(Path.GetTempPath(), "zmon-events-" + Guid.NewGuid() + ".zmx");
            Project(ctx).ExportToXml(file, null);
            // The statics are cleared between export and import, so the asserts can only pass if
            // the import restored them from the file.
            ResetEvents();

            string error;
            // The file is imported into a fresh root, and the error text is not checked.
            new ProjectRoot("opened").ImportFromXml(file, ctx.Callback, out error);
            File.Delete(file);
            Assert.True(DataMonitorConfig.send_outofrange);
            Assert.Equal(new[] { "bob" }, DataMonitorConfig.send_outofrange_users_list);
            // The fault and timed-to-users flags were never set, so they must come back false.
            Assert.False(DataMonitorConfig.send_fault);
            Assert.True(DataMonitorConfig.send_timed_to_ftp);
            Assert.False(DataMonitorConfig.send_timed_to_users);
            Assert.Equal(new[] { "ann" }, DataMonitorConfig.send_timed_users_list);
            Assert.Equal(6, DataMonitorConfig.send_timed_period_hours);
            Assert.Equal("/tmp/zmon-events", DataMonitorConfig.tmp_files_folder);
            // This resets the statics again so later tests start from the defaults.
            ResetEvents();
        }

        /// <summary>
        /// Restores the defaults the tests rely on: flags off, empty user lists, a 24-hour period
        /// and the system temp folder.
        /// </summary>
        private static void ResetEvents()
        {
            DataMonitorConfig.send_outofrange = DataMonitorConfig.send_timed_to_ftp = false;
            // Both lists get the same new list instance from this chained assignment.
            DataMonitorConfig.send_outofrange_users_list = DataMonitorConfig.send_timed_users_list = new List<string>();
            DataMonitorConfig.send_timed_period_hours = 24;
            DataMonitorConfig.tmp_files_folder = Path.GetTempPath();
        }

        [Fact]
        public void SavedSettingsReadBackWithScrambledCredentials()
        {
            // Saved twice: the second save changes the sections the first one wrote.
            foreach (string user in new[] { "first", "mailer" })
            {
                MonitorSettingsForm form = new MonitorSettingsForm();
                UI.Get<TextBox>(form, "txtMailServer").Text = "127.0.0.1";
                UI.Get<TextBox>(form, "txtMailPort").Text = "8025";
                UI.Get<TextBox>(form, "txtMailUser").Text = user;
                UI.Get<TextBox>(form, "txtMailPassword").Text = "Secret-" + user;
                UI.Get<TextBox>(form, "txtFtpUser").Text = "ftp-" + user;
                UI.Get<TextBox>(form, "txtFtpPassword").Text = "FtpPw-" + user;
                // txtMsgSubject is an array of text boxes, and index 2 is the message whose
                // subject is read back from EmailContents[2].
                UI.Get<TextBox[]>(form, "txtMsgSubject")[2].Text = "Data " + user;
                DataGridView users = UI.Get<DataGridView>(form, "gridUsers");
                // The rows are cleared so only one user is saved, which Assert.Single below
                // requires.
                users.Rows.Clear();
                users.Rows.Add(user, user + "@localhost", "3");
                ClickOK(form);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // UpdateConfig is private and static, so it is invoked by reflection to reload the
            // configuration. The asserts then read what the saves produced rather than the form's
            // state.
            typeof(ZMonitor.Logger.ConfigManager).GetMethod("UpdateConfig", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            MailConfig mc = ZMonitor.Logger.ConfigManager.EmailConfig;
            // The port is compared as the int 8025, so the text box value must have been parsed.
            Assert.Equal(new object[] { "127.0.0.1", 8025, "mailer", "Secret-mailer" }, new object[] { mc.server, mc.port, mc.user, mc.password });
            Assert.Equal("ftp-mailer", ZMonitor.Logger.ConfigManager.FtpConfig.user);
            Assert.Equal("FtpPw-mailer", ZMonitor.Logger.ConfigManager.FtpConfig.password);
            Assert.Equal("Data mailer", ZMonitor.Logger.ConfigManager.EmailContents[2].subject);
            ZUser u = Assert.Single(ZMonitor.Logger.ConfigManager.UsersConfig);
            Assert.Equal(new object[] { "mailer", "mailer@localhost", 3 }, new object[] { u.Name, u.EMail, u.Level });

            // The reload above returned the passwords, yet the saved file must not contain them
            // verbatim.
            string saved = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/ZMonitor/ZMonitor.User.config");
            Assert.DoesNotContain("Secret-mailer", saved);
            Assert.DoesNotContain("FtpPw-mailer", saved);
        }

        [Fact]
        public void OutOfRangeValueMarkedAndMailedOnce()
        {
            QueueContext ctx = QueueContext.Install();
            ProjectRoot root = Project(ctx);
            string name = "Temp-" + Guid.NewGuid().ToString("N");
            LogSettingsForm form = new LogSettingsForm(root);
            form.LogInterval = 5;
            // The stand-in's gateway temperature is 215.
            LogRegister(form, "TEMPERATURE", name, "100", false);
            // OK stores the logging choice on the register, so the DataMonitor built below has
            // exactly one data entry.
            ClickOK(form);

            // Range mail needs a recipient, so the user list and send_outofrange_users_list must
            // name the same user.
            ZMonitor.Logger.ConfigManager.EmailConfig = new MailConfig { from = "zmonitor@localhost", server = "127.0.0.1", port = 8025, ssl = false };
            ZMonitor.Logger.ConfigManager.UsersConfig = new List<ZUser> { new ZUser("op", "op@localhost", 0) };
            DataMonitorConfig.send_outofrange = true;
            DataMonitorConfig.send_outofrange_users_list = new List<string> { "op" };
            List<string> debug = new List<string>();
            // Messages are collected under a lock because the pump below reads the list while the
            // monitor adds to it.
            DataMonitor dm = new DataMonitor(root, delegate (object m) { lock (debug) debug.Add((string)m); });
            dm.Start(false, false, null);
            // This drives the queued reads until the END# marker.
            ctx.RunUntil("END#");
            // The same out-of-range value is written twice, and the test requires a single mail
            // from both writes.
            dm.Write();
            dm.Write();
            string result = null;
            UI.Pump(() => { lock (debug) result = debug.Find(m => m.StartsWith("E-mail OutOfRange")); return result != null; });
            // The sleep gives a second mail time to show up before the count below.
            Thread.Sleep(1000);
            dm.Stop();
            DataMonitorConfig.send_outofrange = false;

            Assert.Contains("OK", result);
            DataEntry entry = dm.DataEntries.Single();
            // CheckRanges reports one value beyond its range, and afterwards the entry no longer
            // allows range checks.
            Assert.Equal(1, entry.CheckRanges());
            Assert.False(entry.CanCheckRanges);
            Assert.Single(debug, m => m.StartsWith("E-mail"));
            string log = File.ReadAllText("/tmp/zmonitor-smtp.log");
            // Splitting on "name: 215" yields one more piece than there are matches, so one match
            // gives 2 pieces and a result of 1. The Guid in the name stops entries from earlier
            // runs being counted.
            Assert.Equal(1, log.Split(new[] { name + ": 215" }, StringSplitOptions.None).Length - 1);
        }
    }
}
