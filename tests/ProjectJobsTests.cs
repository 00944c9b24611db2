/*
 * Checks the main window's project jobs. Each job runs by calling its menu or timer handler by
 * name on a MainForm, with dialogs answered in advance through UI.AnswerDialog, AnswerFileDialog,
 * AnswerMessageBox or Expect. The form, root, tree and devices members and AddDevice come from
 * MainWindowTest. StartWith builds a second window from a project file, and every such window is
 * closed with CloseWithoutSaving. Files written to the temp folder or the shared ZMonitor folder
 * get unique names and are deleted right after use. Saved projects are checked as XML: nested node
 * elements per device, then CustomDevices, DataMonitorConfig and DataMonitorStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The project jobs of the main window: new, save, open (menu and command line), exit, rename, reload
    /// of the shared device types, language and about box, run through its own handlers.
    /// </summary>
    public class ProjectJobsTests : MainWindowTest
    {
        /// <summary>The README's example project, saved by the program (monitor running, log in /tmp).</summary>
        private static readonly string Example = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../examples/plant.zmx"));

        private static string TempProject()
        {
            // The Guid gives every call its own file, so tests never read or delete each other's
            // projects.
            return Path.Combine(Path.GetTempPath(), "zmon-project-" + Guid.NewGuid() + ".zmx");
        }

        /// <summary>A main window started as src/Program.cs starts it with a project file argument.</summary>
        private static MainForm StartWith(string file)
        {
            MainForm f = new MainForm(file);
            f.Show();
            return f;
        }

        private static TreeView TreeOf(MainForm f)
        {
            // The TreeView sits inside the DevicesTreeView control as its own field, so it is
            // fetched in two steps.
            return UI.Get<TreeView>(UI.Get<DevicesTreeView>(f, "treeView"), "treeView1");
        }

        [Fact]
        public void NewProjectOffersToSaveTheChangedOneThenEmptiesTheTree()
        {
            AddDevice("GW_TCP", "1");
            string file = TempProject();
            // Answers are queued before the click: Yes to saving, then the path for the save
            // dialog.
            UI.AnswerDialog("ZMessageBox", DialogResult.Yes);
            UI.AnswerFileDialog(file);
            UI.Click(form, "mSGMENUNEWToolStripMenuItem_Click");
            // The gateway found in the file shows the changed project was saved before the tree
            // was emptied.
            Assert.Contains("device=\"GW_TCP\"", File.ReadAllText(file));
            File.Delete(file);
            Assert.Empty(root.Children);
            Assert.Empty(tree.Nodes["root"].Nodes);
            Assert.Empty(form.MdiChildren);
            // A new project clears the connection status and hides the set-net button.
            Assert.Equal("", Tool("toolStripStatusLabelConnectionStatus").Text);
            Assert.False(Tool("toolStripButtonCmdSetNet").Visible);
        }

        [Fact]
        public void SaveWritesTreeValuesMonitorEntriesCustomTypesAndMonitorStatus()
        {
            MainForm plant = StartWith(Example);
            string file = TempProject();
            UI.AnswerFileDialog(file);
            UI.Click(plant, "mSGMENUSAVEToolStripMenuItem_Click");
            // The window is closed before the file is read, so only its own save handler wrote it.
            CloseWithoutSaving(plant);
            XElement p = XElement.Load(file);
            File.Delete(file);

            XElement gw = p.Element("node");
            // The gateway's children must come back in tree order, and the meter is the first
            // child of the bridge.
            Assert.Equal(new[] { "BRIDGE", "ROUTER", "END_DEVICE" }, gw.Elements("node").Select(n => (string)n.Attribute("device")));
            XElement meter = gw.Element("node").Element("node");
            Assert.Equal("Flowmeter", (string)meter.Attribute("name"));
            Assert.Equal("E803", (string)meter.Elements("registers").Single(r => (string)r.Attribute("type") == "2").Attribute("values"));
            // This takes the last monitor element of the gateway's last child and checks its id
            // and its h flag.
            XElement counter = gw.Elements("node").Last().Elements("monitor").Last();
            Assert.Equal(new[] { "2_15", "1" }, new[] { (string)counter.Attribute("id"), (string)counter.Attribute("h") });
            XElement type = p.Element("CustomDevices").Elements("device").Single(d => (string)d.Attribute("name") == "CUSTOM_DEV1");
            Assert.Equal(5, type.Elements("register").Count());
            Assert.NotNull(p.Element("DataMonitorConfig"));
            XElement status = p.Element("DataMonitorStatus");
            // The running state, the 5-second interval and the log path of the monitor are all
            // saved.
            Assert.Equal(new[] { "1", "5", "/tmp/zmonitor-plant.csv" }, new[] { "run", "interval", "file" }.Select(a => (string)status.Attribute(a)));
        }

        [Fact]
        public void ProjectGivenOnTheCommandLineIsConnectedAndResumesItsMonitor()
        {
            MainForm plant = StartWith(Example);
            try
            {
                // Below lists the nodes under root depth first, so each child directly follows its
                // parent.
                Assert.Equal(new[] { "Gateway TCP", "Bridge", "Flowmeter", "Router", "End device" }, Below(TreeOf(plant).Nodes["root"]).Select(n => n.Text));
                ProjectRoot project = UI.Get<ProjectRoot>(plant, "treeRoot");
                Assert.True(project.Children[0].Value.CommOK);
                Assert.True(UI.Get<ZMonitor.Logger.DataMonitor>(plant, "dataMonitorManager").IsRunning);
                Timer log = UI.Get<Timer>(plant, "timerLog");
                Assert.True(log.Enabled);
                // The saved interval of 5 seconds times 1000 gives the timer's 5000 ms.
                Assert.Equal(5000, log.Interval);
                // While the monitor runs, Play is disabled and Stop is enabled.
                Assert.False(UI.Get<ToolStripItem>(plant, "toolStripButtonMonitorPlay").Enabled);
                Assert.True(UI.Get<ToolStripItem>(plant, "toolStripButtonMonitorStop").Enabled);

                int rows = File.ReadLines("/tmp/zmonitor-plant.csv").Count();
                // The tick handler is called directly, and the pump waits until the CSV has grown
                // past its earlier row count.
                UI.Click(plant, "timerLog_Tick");
                UI.Pump(() => File.ReadLines("/tmp/zmonitor-plant.csv").Count() > rows);
            }
            finally
            {
                // The window is closed in finally so a failed assert cannot leave a running
                // monitor behind.
                CloseWithoutSaving(plant);
            }
        }

        [Fact]
        public void OpenRebuildsEveryGatewayEvenAfterADeepBranch()
        {
            string file = TempProject();
            // Two gateways with a node of an unknown type between them check that loading
            // continues past a deep branch and a bad node.
            File.WriteAllText(file, @"<project name=""Two gateways"">
  <node device=""GW_TCP"" name=""North"" address=""1"" connection=""HOST=127.0.0.1 PORT=5020 "">
    <node device=""BRIDGE"" name=""Bridge"" address=""16"">
      <node device=""METER"" name=""Meter"" address=""50""><registers type=""2"" start=""0"" num=""1"" values=""2A00"" /></node>
    </node>
  </node>
  <node device=""NO_SUCH_TYPE"" name=""Ghost"" address=""9""><registers type=""2"" start=""0"" num=""1"" values=""0100"" /></node>
  <node device=""GW_RTU_TCP"" name=""South"" address=""1"" connection=""HOST=127.0.0.1 PORT=5021 "">
    <monitor id=""2_14"" name=""South temperature"" min="""" max="""" />
  </node>
  <CustomDevices><device name=""METER""><register address=""0"" type=""2"" description=""Flow"" /></device></CustomDevices>
</project>");
            UI.AnswerFileDialog(file);
            List<string> messages = new List<string>();
            // Each message box is answered OK and its text is collected.
            UI.AnswerMessageBox("OK", messages);
            UI.Click(form, "mSGMENUOPENToolStripMenuItem_Click");
            File.Delete(file);

            // The node of an unknown type is reported and skipped; the gateway after it still loads.
            Assert.StartsWith("ERROR device=NO_SUCH_TYPE, address=9", messages.Single());
            // The node of unknown type is absent, and both gateways with their branch are present.
            Assert.Equal(new[] { "North", "Bridge", "Meter", "South" }, Below(tree.Nodes["root"]).Select(n => n.Text));
            Assert.True(root.Children.All(g => g.Value.CommOK));
            Assert.Equal(42, root.Children[0].Children[0].Children[0].Value.GetRegisterByID("2_0").Value);
            Assert.Equal("South temperature", root.Children[1].Value.GetRegisterByName("TEMPERATURE").LogDataEntryName);
            // A freshly opened project has nothing left to save.
            Assert.False(root.ToBeSaved);
        }

        [Fact]
        public void ExitAsksToSaveThenStopsMonitorAndConnections()
        {
            MainForm plant = StartWith(Example);
            ProjectRoot project = UI.Get<ProjectRoot>(plant, "treeRoot");
            // The driver is taken before exit so its connection can still be checked after the
            // project has been emptied.
            ZBCommGateway driver = project.Children[0].Value.Comm.Driver;
            // Adding a device changes the project, so exit has something to ask about.
            ExpectNewDevice("GW_RTU_TCP", "1");
            plant.DeviceAddNewEvent();
            ZMonitor.Logger.DataMonitor monitor = UI.Get<ZMonitor.Logger.DataMonitor>(plant, "dataMonitorManager");

            // Closing the question box keeps the window.
            UI.Expect("ZMessageBox", f => f.Close());
            UI.Click(plant, "mSGMENUFILEEXITToolStripMenuItem_Click");
            Assert.True(plant.Visible);
            Assert.True(monitor.IsRunning);

            // Answering No exits without saving: the window hides, the monitor stops, the driver
            // disconnects and the project is emptied.
            UI.AnswerDialog("ZMessageBox", DialogResult.No);
            UI.Click(plant, "mSGMENUFILEEXITToolStripMenuItem_Click");
            Assert.False(plant.Visible);
            Assert.False(monitor.IsRunning);
            Assert.False(driver.Connected);
            Assert.Empty(project.Children);
        }

        /// <summary>Renames a node as the user does: menu, new text in the edit box, Enter.</summary>
        private void Rename(TreeNode n, string label)
        {
            tree.SelectedNode = n;
            UI.Click(devices, "mSGTOOLRENAMEToolStripMenuItem1_Click");
            // The edit box is the visible TextBox among the tree's controls, and EndEdit(false)
            // commits the text as Enter would.
            UI.All(tree).OfType<TextBox>().First(t => t.Visible).Text = label;
            n.EndEdit(false);
        }

        [Fact]
        public void RenameNamesOnlyThatDeviceAndRefusesBadLabels()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            TreeNode node = tree.SelectedNode;
            Rename(tree.Nodes["root"], "Plant");
            Rename(node, "North");
            List<string> messages = new List<string>();
            UI.AnswerMessageBox("OK", messages);
            // "North.2" must be refused with exactly one message.
            Rename(node, "North.2");
            // EndEdit(true) cancels the edit that is still open after the refusal.
            node.EndEdit(true);

            Assert.Equal("Plant", root.Name);
            // The new name lands on this device's descriptor only, while the shared GW_TCP
            // descriptor keeps its short name.
            Assert.Equal("North", gw.Descriptor.ShortName);
            Assert.Equal("Gateway TCP", ConfigManager.FindDeviceDescriptorByname("GW_TCP").ShortName);
            Assert.Single(messages);
        }

        [Fact]
        public void ReloadTakesDeviceTypesFromTheSharedFolderSkippingABrokenFile()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZMonitor");
            string good = Path.Combine(dir, "zmon-test-types.config"), bad = Path.Combine(dir, "zmon-test-broken.config");
            // A broken file sits next to the good one, and the reload must skip it and still load
            // the other.
            File.WriteAllText(bad, "not xml <");
            File.WriteAllText(good, "<configuration><CustomDevices><device name=\"TANK_LEVEL\">"
                + "<register address=\"0\" type=\"2\" description=\"Level\" /></device></CustomDevices></configuration>");
            // The finally block deletes both files even if the reload throws, because they live in
            // the shared folder every run reads.
            try
            {
                UI.Click(form, "mSGTOOLUPDATECONFFILEToolStripMenuItem_Click");
            }
            finally
            {
                File.Delete(good);
                File.Delete(bad);
            }
            Assert.Equal(new[] { "Level" }, DeviceArchiveManager.OpenDevice("TANK_LEVEL").RegistersDescriptors.Select(r => r.Description));
        }

        private static void Language(MainForm f, string key)
        {
            // The submenu item whose Name equals the key is passed as the sender to the shared
            // language handler.
            ToolStripMenuItem item = UI.Get<ToolStripMenuItem>(f, "mSGMENULANGUAGEToolStripMenuItem").DropDownItems.Cast<ToolStripMenuItem>().Single(i => i.Name == key);
            UI.Call(f, "mSGMENULANGUAGEToolStripMenuItem_Click", item, EventArgs.Empty);
        }

        [Fact]
        public void LanguageReachesMenusTreeOpenWindowAndNextStart()
        {
            MainForm plant = StartWith(Example);
            TreeView t = TreeOf(plant);
            t.SelectedNode = Below(t.Nodes["root"]).Last();
            try
            {
                Language(plant, "IT");
                Assert.Equal("Dispositivi", UI.Get<TabControl>(plant, "tabControl1").TabPages[0].Text);
                Assert.Equal("Ferma registrazione", UI.Get<ToolStripItem>(plant, "mSGTOOLLOGSTARTToolStripMenuItem").Text);
                Assert.Equal("Rimuovi dispositivo", UI.Get<ToolStripItem>(UI.Get<DevicesTreeView>(plant, "treeView"), "mSGTOOLREMOVEToolStripMenuItem").Text);
                Assert.Equal("Descrizione", UI.Get<DataGridView>(plant.MdiChildren.Single(), "dataGridView1").Columns[1].HeaderText);
                // GetLanguage reads the stored choice back, as the next start would.
                LanguageManager.GetLanguage();
                Assert.Equal("IT", LanguageManager.CurrentLanguageKey);
            }
            finally
            {
                // Switching back to EN in finally leaves the registry and the later tests in
                // English, and the last assert checks the registry value.
                Language(plant, "EN");
                CloseWithoutSaving(plant);
            }
            Assert.Equal("EN", Registry.CurrentUser.OpenSubKey("Software\\ZMonitor").GetValue("LANGUAGE"));
        }

        [Fact]
        public void AboutBoxShowsProgramAndConfigurationVersions()
        {
            List<string> texts = null;
            // The handler records every label's text and then closes the box so the click can
            // return.
            UI.Expect("AboutBox", f => { texts = UI.All(f).OfType<Label>().Select(l => l.Text).ToList(); f.Close(); });
            UI.Click(form, "mSGMENUINFOToolStripMenuItem_Click");
            Assert.Contains("Program version: " + typeof(MainForm).Assembly.GetName().Version, texts);
            Assert.Contains("Configuration file version: " + ConfigManager.ConfigFileVersion, texts);
            Assert.Contains("Configuration content version: " + ConfigManager.ConfigContentVersion, texts);
        }
    }
}
