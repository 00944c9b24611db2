using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;

namespace ZMonitor.Tests
{
    /// <summary>
    /// Start and the addition of a gateway, run through the main window's own handlers.
    /// </summary>
    public class MainFormTests : MainWindowTest
    {
        [Fact]
        public void StartShowsProjectNodeMenusAndDataMonitorTab()
        {
            Assert.Equal("New project", tree.Nodes["root"].Text);
            Assert.Equal("File", UI.Get<MenuStrip>(form, "menuStrip1").Items[0].Text);
            TabControl tabs = UI.Get<TabControl>(form, "tabControl1");
            Assert.Equal(new[] { "Devices", "Data monitor" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.IsType<ZMonitor.Logger.DataEntryTreeView>(tabs.TabPages[1].Controls[0]);
            Assert.Equal("New device", Tool("toolStripButtonAdd").ToolTipText);
        }

        [Fact]
        public void AddGatewayShowsItsParametersAndRefusesADuplicate()
        {
            ZBDevice gw = AddDevice("GW_TCP", "1");
            Assert.True(gw.CommOK);
            DeviceParametersForm parameters = (DeviceParametersForm)form.MdiChildren.Single();
            Assert.Same(gw, parameters.DeviceNode.Value);
            Assert.Equal("Modbus TCP 127.0.0.1 5020", Tool("toolStripStatusLabelConnectionStatus").Text);
            Assert.True(Tool("toolStripButtonCmdSetNet").Visible);

            tree.SelectedNode = tree.Nodes["root"];
            List<string> messages = new List<string>();
            ExpectNewDevice("GW_TCP", "1");
            UI.AnswerMessageBox("OK", messages);
            form.DeviceAddNewEvent();
            Assert.Equal(new[] { LanguageManager.Get("MSG_ERROR_EXISTING_DEVICE") }, messages);
            Assert.Single(root.Children);
        }
    }
}
