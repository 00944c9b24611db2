/*
 * Tests the device tree, register reads, the CSV data log, the language table and the Modbus
 * masters against devices on the local host. Each test gets its own QueueContext and ProjectRoot,
 * and Dispose clears the project afterwards. Device reads are awaited through
 * ctx.RunUntil("END#"), whose '#'-separated text ReadAll checks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Modbus;
using Xunit;
using ZMonitor.Core;
using ZMonitor.Logger;

namespace ZMonitor.Tests
{
    /// <summary>
    /// The project, its devices and the data monitor against the Modbus device stand-in.
    /// </summary>
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test installs its own
        /// context, which ctx.Add and ctx.RunUntil then use.
        /// </summary>
        private readonly QueueContext ctx = QueueContext.Install();
        private readonly ProjectRoot root = new ProjectRoot("test");

        public void Dispose()
        {
            root.ClearProject("");
        }

        /// <summary>
        /// Requests every register of dev and waits for the END# text. The second '#' field must
        /// find dev in root, and the third field is returned. For "END#id#summary", Split gives
        /// END, id and summary, and callers read REG_TOT and REG_OK from the summary.
        /// </summary>
        private string ReadAll(ZBDevice dev)
        {
            dev.ReadAllRegisters();
            string end = ctx.RunUntil("END#");
            // the identifier the callback carries finds its device
            Assert.Same(dev, root.GetDeviceByIdentifier(end.Split('#')[1]));
            return end.Split('#')[2];
        }

        /// <summary>
        /// Runs the same checks for each gateway kind. The defaults -1 and -2 differ, so the test
        /// fails if both REG_TOT and REG_OK are missing. After the gateway, an END_DEVICE added
        /// under it with 18 must also read.
        /// </summary>
        [Theory]
        [InlineData("GW_TCP")]
        [InlineData("GW_RTU_TCP")]
        [InlineData("GW_RTU")]
        public void GatewayAndChildReadAllRegisters(string gateway)
        {
            TreeNode<ZBDevice> gw = ctx.Add(root, null, ZMonitor.ConfigManager.FindDeviceDescriptorByname(gateway), 1);
            string end = ReadAll(gw.Value);
            Assert.Equal(Utility.GetConfigIntValue(end, "REG_TOT", -1), Utility.GetConfigIntValue(end, "REG_OK", -2));
            Assert.Equal(100, gw.Value.GetValue("DEVICE_TYPE"));
            Assert.Equal(230, gw.Value.GetValue("LAST_RX_LEVEL"));
            Assert.True(gw.Value.GetRegisterByName("SENSOR_VALID_18").ValueAsBool);
            Assert.False(gw.Value.GetRegisterByName("SENSOR_VALID_19").ValueAsBool);
            Assert.Equal("100000", gw.Value.GetRegisterByName("ENERGY_L").LogValue);
            Assert.True(gw.Value.CommOK);
            Assert.False(gw.Value.WaitUpdate);

            ZBDevice end_device = ctx.Add(root, gw, ZMonitor.ConfigManager.FindDeviceDescriptorByname("END_DEVICE"), 18).Value;
            ReadAll(end_device);
            Assert.Equal(112, end_device.GetValue("DEVICE_TYPE"));
        }

        [Fact]
        public void MonitorStartedAgainWithTheSameEntriesKeepsTheLogRows()
        {
            // Two registers are marked as logged under lowercase entry names, so each data row
            // ends with their two values.
            ZBDevice gw = ctx.Add(root, null, ZMonitor.ConfigManager.FindDeviceDescriptorByname("GW_TCP"), 1).Value;
            foreach (string name in new[] { "TEMPERATURE", "ENERGY_L" })
            {
                DeviceRegister r = gw.GetRegisterByName(name);
                r.ExistLogDataEntry = true;
                r.LogDataEntryName = name.ToLower();
                r.Logged = true;
            }
            DataMonitor dm = new DataMonitor(root, null);
            string file = Path.Combine(Path.GetTempPath(), "zmonitor-core-test.csv");
            File.Delete(file);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // a culture whose date separator is not a slash
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The culture is restored in finally, so the tests that run later are not affected.
            try
            {
                dm.Start(false, true, file);
                ctx.RunUntil("END#");
                dm.Write();
                dm.Stop();
                string[] lines = File.ReadAllLines(file);
                // lines[1] is the first row after the header, and its last two semicolon-separated
                // fields are the logged values.
                Assert.EndsWith(";215;100000", lines[1]);

                // started again with the same entries (a header beyond ASCII), the log keeps its rows and reads them back
                DataMonitor again = new DataMonitor(root, null);
                again.Start(true, true, file);
                Assert.Equal(1, again.DataEntryTable.Rows.Count);
                again.Stop();
                ctx.RunUntil("END#");
                // Stopping the second monitor and running a further read round must leave the file
                // line for line as the first run wrote it.
                Assert.Equal(lines, File.ReadAllLines(file));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LanguageTableAndConfigurationTexts()
        {
            // currentLanguage is static state, so the test saves it and restores it in finally.
            string saved = LanguageManager.currentLanguage;
            try
            {
                DeviceRegisterDescriptor valid20 = ZMonitor.ConfigManager.GetDeviceRegisters("ZB_GATEWAY").Single(d => d.Name == "SENSOR_VALID_20");
                LanguageManager.currentLanguage = "EN";
                Assert.Equal("Save project", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
                Assert.Equal("Device 20 communicating", LanguageManager.GetAny(valid20.Description));
                LanguageManager.currentLanguage = "IT";
                Assert.Equal("Salva progetto", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
                // For DE the test expects the English text.
                LanguageManager.currentLanguage = "DE";
                Assert.Equal("Save project", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
            }
            finally
            {
                LanguageManager.currentLanguage = saved;
            }
        }

        [Fact]
        public void TcpMasterReachesTheDeviceAgainAfterItDroppedTheConnection()
        {
            // The script path is resolved four directories above the test binary directory.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/modbus_devices.py"));
            Func<Process> start = () =>
            {
                Process p = Process.Start("/usr/bin/python3", script + " tcp 5030");
                // start passes UI.Pump a probe that becomes true once a TCP connect to port 5030
                // succeeds.
                UI.Pump(() => { try { new TcpClient("127.0.0.1", 5030).Close(); return true; } catch (SocketException) { return false; } });
                return p;
            };
            Process device = start();
            ModbusMaster tcp = new ModbusMasterTCP("127.0.0.1", 5030);
            try
            {
                tcp.Connect();
                Assert.Equal(new ushort[] { 100 }, tcp.ReadInputRegisters(1, 0, 1));
                device.Kill();
                device.WaitForExit();
                device = start();
                // the requests on the dropped connection fail; then the master connects again
                ushort[] read = null;
                // A failed read returns null, so the loop stops at the first non-null result,
                // after at most three attempts.
                for (int i = 0; i < 3 && read == null; i++)
                    read = tcp.ReadInputRegisters(1, 0, 1);
                Assert.Equal(new ushort[] { 100 }, read);
            }
            finally
            {
                device.Kill();
                tcp.Disconnect();
            }
        }

        [Fact]
        public void ModbusFramingAndExceptionReplies()
        {
            // Both masters get the same checks: a good read, then a read at address 300 that
            // returns null with Error set to ILLEGAL_DATA_ADDRESS.
            ModbusMaster rtu = new ModbusMasterRtuOverTCP("127.0.0.1", 5021);
            rtu.Connect();
            Assert.Equal(new ushort[] { 100 }, rtu.ReadInputRegisters(1, 0, 1));
            // QueryDetails records the raw frames. The request 01 04 00 00 00 01 is unit 1,
            // function 4, start 0, count 1, followed by the CRC 31 CA. The reply carries 2 bytes,
            // 00 64, which is the value 100.
            Assert.StartsWith("TX: 01 04 00 00 00 01 31 CA RX: 01 04 02 00 64", rtu.QueryDetails);
            Assert.Null(rtu.ReadHoldingRegisters(1, 300, 1));
            Assert.Equal(ModbusZMonitorError.ILLEGAL_DATA_ADDRESS, rtu.Error);
            rtu.Disconnect();

            ModbusMaster tcp = new ModbusMasterTCP("127.0.0.1", 5020);
            tcp.Connect();
            // Discrete inputs 0 and 1 read as on and off.
            Assert.Equal(new[] { true, false }, tcp.ReadDiscreteInputs(1, 0, 2));
            Assert.Null(tcp.ReadCoils(1, 300, 1));
            Assert.Equal(ModbusZMonitorError.ILLEGAL_DATA_ADDRESS, tcp.Error);
            tcp.Disconnect();
        }
    }
}
