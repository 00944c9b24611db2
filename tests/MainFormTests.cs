/*
 * Checks the main window as it opens: the project node's text, the first menu, the two tab pages
 * with the data entry tree view on the second, and the add button's tooltip, all in their English
 * texts.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The start of the main window.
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
    }
}
