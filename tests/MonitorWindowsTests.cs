/*
 * Checks the monitor windows over a DataMonitor built on a one-gateway project. Monitor1Form
 * colours only the entry above its maximum. Monitor3Form's chart draws a logged series until its
 * legend checkbox is cleared, and hiding the series leaves the entry's axis setting as it was.
 * Each test gets a fresh instance: the constructor adds the gateway through the installed
 * QueueContext, and Dispose stops the monitor and clears the project. Registers are marked with
 * Log before StartAndRead starts the monitor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZMonitor.Core;
using ZMonitor.Logger;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The data monitor windows over a running monitor: a gateway over Modbus TCP (stand-in on
    /// 127.0.0.1:5020, unit 1: ANALOG_INPUT1 = 410, TEMPERATURE = 215) with logged registers.
    /// </summary>
    public class MonitorWindowsTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor, so the context is already installed when
        /// the gateway is added through it.
        /// </summary>
        private readonly QueueContext ctx = QueueContext.Install();
        private readonly ProjectRoot project = new ProjectRoot("monitor");
        private readonly DataMonitor monitor;
        private readonly ZBDevice gateway;

        public MonitorWindowsTests()
        {
            gateway = ctx.Add(project, null, ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1).Value;
            // With a null callback, the monitor's messages are not collected.
            monitor = new DataMonitor(project, null);
        }

        /// <summary>
        /// xUnit calls this after every test, because a new instance is created for each one.
        /// </summary>
        public void Dispose()
        {
            monitor.Stop();
            project.ClearProject("");
        }

        private DeviceRegister Log(string name)
        {
            DeviceRegister r = gateway.GetRegisterByName(name);
            // Both flags are set so the register counts as a logged data entry.
            r.ExistLogDataEntry = true;
            r.Logged = true;
            return r;
        }

        /// <summary>Starts the monitor and runs its first round of reads.</summary>
        private void StartAndRead()
        {
            monitor.Start(false, false, null);
            ctx.RunUntil("END#");
        }

        /// <summary>
        /// Searches depth first and checks each child before that child's descendants. It returns
        /// the first match in control order, or null when none is found.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void InstantValuesMarkOnlyTheOutOfRangeEntry()
        {
            // A maximum of 100 against 215 is out of range, and 1000 against 410 is in range, so
            // only the temperature row should turn red.
            Log("TEMPERATURE").LogDataEntryRangeMax = "100";
            Log("ANALOG_INPUT1").LogDataEntryRangeMax = "1000";
            StartAndRead();
            using (Monitor1Form form = new Monitor1Form(monitor))
            {
                // The write happens after the form exists, so the form receives the new values.
                monitor.Write();

                ListViewItem[] items = Find<ListView>(form).Items.Cast<ListViewItem>().ToArray();
                // Rows are matched to registers by their entry name text.
                Assert.Equal(Color.Red, items.Single(i => i.Text == gateway.GetRegisterByName("TEMPERATURE").LogDataEntryName).ForeColor);
                Assert.NotEqual(Color.Red, items.Single(i => i.Text == gateway.GetRegisterByName("ANALOG_INPUT1").LogDataEntryName).ForeColor);
            }
        }

        /// <summary>Pixels of the colour in the right half of the chart, where only series lines are drawn.</summary>
        private static int SeriesPixels(GraphControl2 graph, Color colour)
        {
            using (Bitmap bmp = new Bitmap(graph.Width, graph.Height))
            {
                graph.DrawToBitmap(bmp, new Rectangle(0, 0, graph.Width, graph.Height));
                int count = 0;
                // The scan covers columns Width/2 to Width-1, so a 400-pixel-wide chart scans
                // columns 200 to 399. Only exact ARGB matches count.
                for (int x = bmp.Width / 2; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                        if (bmp.GetPixel(x, y).ToArgb() == colour.ToArgb())
                            count++;
                return count;
            }
        }

        [Fact]
        public void GraphDrawsTheSeriesShownAtStartUntilTheLegendHidesItAndKeepsItsAxisSetting()
        {
            Log("TEMPERATURE");
            StartAndRead();
            // Two writes 100 ms apart give the series two points, so a line can be drawn.
            monitor.Write();
            Thread.Sleep(100);
            monitor.Write();
            Color colour = monitor.DataEntries.Single().DataColorOnGraph;
            // The axis is hidden before the form opens, and the final assert checks that hiding
            // the series leaves this value false.
            monitor.DataEntries.Single().IsAxisVisibleOnGraph = false;

            using (Monitor3Form form = new Monitor3Form(monitor))
            {
                // The form is shown so the graph is laid out before it is drawn to a bitmap.
                form.Show();
                GraphControl2 graph = Find<GraphControl2>(form);
                Assert.True(SeriesPixels(graph, colour) > 0);

                // The legend holds one checkbox for the single entry, and clearing it must remove
                // the series from the chart.
                Find<GraphLegendControl>(form).Controls.OfType<CheckBox>().Single().Checked = false;

                Assert.Equal(0, SeriesPixels(graph, colour));
                form.Close();
            }
            Assert.False(monitor.DataEntries.Single().IsAxisVisibleOnGraph);
        }
    }
}
