using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Linq;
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
        private readonly QueueContext ctx = QueueContext.Install();
        private readonly ProjectRoot root = new ProjectRoot("test");

        public void Dispose()
        {
            root.ClearProject("");
        }

        private TreeNode<ZBDevice> Add(TreeNode<ZBDevice> parent, string descriptor, byte address)
        {
            string err;
            TreeNode<ZBDevice> node = root.AddNewDeviceToProject(parent, ZMonitor.ConfigManager.FindDeviceDescriptorByname(descriptor), address, ctx.Callback, out err);
            Assert.Equal("", err);
            return node;
        }

        private string ReadAll(ZBDevice dev)
        {
            dev.ReadAllRegisters();
            string end = ctx.RunUntil("END#");
            // the identifier the callback carries finds its device
            Assert.Same(dev, root.GetDeviceByIdentifier(end.Split('#')[1]));
            return end.Split('#')[2];
        }

        private static ushort[] ReadStandIn(ModbusDBTables table, ushort address)
        {
            ModbusMasterTCP m = new ModbusMasterTCP("127.0.0.1", 5020);
            m.Connect();
            ushort[] v = (table == ModbusDBTables.HOLDING_REGISTERS) ? m.ReadHoldingRegisters(1, address, 1)
                         : new ushort[] { (ushort)(m.ReadCoils(1, address, 1)[0] ? 1 : 0) };
            m.Disconnect();
            return v;
        }

        [Theory]
        [InlineData("GW_TCP")]
        [InlineData("GW_RTU_TCP")]
        [InlineData("GW_RTU")]
        public void GatewayAndChildReadAllRegisters(string gateway)
        {
            TreeNode<ZBDevice> gw = Add(null, gateway, 1);
            string end = ReadAll(gw.Value);
            Assert.Equal(Utility.GetConfigIntValue(end, "REG_TOT", -1), Utility.GetConfigIntValue(end, "REG_OK", -2));
            Assert.Equal(100, gw.Value.GetValue("DEVICE_TYPE"));
            Assert.Equal(230, gw.Value.GetValue("LAST_RX_LEVEL"));
            Assert.True(gw.Value.GetRegisterByName("SENSOR_VALID_18").ValueAsBool);
            Assert.False(gw.Value.GetRegisterByName("SENSOR_VALID_19").ValueAsBool);
            Assert.Equal("100000", gw.Value.GetRegisterByName("ENERGY_L").LogValue);
            Assert.True(gw.Value.CommOK);
            Assert.False(gw.Value.WaitUpdate);

            ZBDevice end_device = Add(gw, "END_DEVICE", 18).Value;
            ReadAll(end_device);
            Assert.Equal(112, end_device.GetValue("DEVICE_TYPE"));
        }

        [Fact]
        public void AbsentUnitEndsInTimeout()
        {
            ZBDevice gw = Add(null, "GW_TCP", 99).Value;
            gw.ReadAllRegisters();
            Assert.Contains("ERROR_TEXT=MSG_COMM_ERROR_TIMEOUT", ctx.RunUntil("ERROR#"));
            ctx.RunUntil("END#");
            Assert.Equal((int)ModbusZMonitorError.TIMEOUT, gw.LastCommError);
            Assert.False(gw.CommOK);
        }

        [Fact]
        public void PendingWriteAndCommandReachTheDevice()
        {
            ZBDevice gw = Add(null, "GW_TCP", 1).Value;
            ReadAll(gw);
            DeviceRegister threshold = gw.GetRegisterByName("ALARM_THRESHOLD");
            ushort v = (ushort)((threshold.Value + 1) % 4000);
            threshold.DisplayValue = v.ToString();
            Assert.Equal(v + " [*]", threshold.DisplayValue);
            gw.WritePendingRegisters("WRITE");
            Assert.Contains("REG_OK=1 REG_TOT=1", ctx.RunUntil("END#"));
            Assert.Equal(v, ReadStandIn(ModbusDBTables.HOLDING_REGISTERS, 11)[0]);

            // the command code, its parameter, then the trigger
            Assert.Equal(Result.SUCCESS, ZBCommUtility.CP_OpenNetwork(gw));
            Assert.Contains("MSG=OPEN_NETWORK REG_OK=3 REG_TOT=3", ctx.RunUntil("END#"));
            Assert.Equal((ushort)ConfigurationPassword.OPEN_NET, ReadStandIn(ModbusDBTables.HOLDING_REGISTERS, 0)[0]);
            Assert.Equal(1, ReadStandIn(ModbusDBTables.COIL_REGISTERS, 0)[0]);
        }

        [Fact]
        public void ScanFindsGatewayAndDevicesOverSerial()
        {
            ZBCommDeviceScan scan = new ZBCommDeviceScan(DeviceConnectionType.MODBUS_RTU, null);
            int id = scan.SearchGateway("PORT=/tmp/ttyZMON0 DATA=8 BAUD=19200 PARITY=0 STOP=1 HANDSHAKE=0", 1, 5);
            Assert.Equal(1, id);
            Assert.True(scan.Connect());
            Assert.Equal(new[] { 16, 17, 18 }, scan.SearchValidDevices(id));
            Assert.Equal(111, scan.ReadDeviceType(17));
            Assert.Equal(-1, scan.ReadDeviceType(19));
            scan.Disconnect();
        }

        [Fact]
        public void ProjectFileRestoresDevicesValuesAndMonitorEntries()
        {
            TreeNode<ZBDevice> gw = Add(null, "GW_TCP", 1);
            ReadAll(gw.Value);
            Add(gw, "END_DEVICE", 18);
            DeviceRegister counter = gw.Value.GetRegisterByName("PULSE_COUNTER");
            counter.ExistLogDataEntry = true;
            counter.LogDataEntryName = "Pulses";
            counter.LogDataEntryRangeMax = "5000";
            counter.Logged = true;
            counter.ExistLogDataEntryD = true;
            counter.LogDataEntryDRangeMax = "100";
            string file = Path.GetTempFileName();
            root.ExportToXml(file, null);
            Assert.False(root.ToBeSaved);

            root.ClearProject("other");
            string err;
            root.ImportFromXml(file, ctx.Callback, out err);
            Assert.Equal("", err);
            Assert.Equal("test", root.Name);
            ZBDevice gw2 = root.Children[0].Value;
            Assert.Equal("END_DEVICE", root.Children[0].Children[0].Value.Descriptor.Name);
            Assert.Equal(1234, gw2.GetValue("PULSE_COUNTER"));
            Assert.Equal("100000", gw2.GetRegisterByName("ENERGY_L").LogValue);
            Assert.True(gw2.GetRegisterByName("SENSOR_VALID_16").ValueAsBool);
            DeviceRegister c2 = gw2.GetRegisterByName("PULSE_COUNTER");
            Assert.True(c2.Logged);
            Assert.Equal("Pulses", c2.LogDataEntryName);
            Assert.Equal("5000", c2.LogDataEntryRangeMax);
            Assert.Equal("100", c2.LogDataEntryDRangeMax);
            File.Delete(file);
        }

        [Fact]
        public void MonitorLogsOneRowPerRound()
        {
            ZBDevice gw = Add(null, "GW_TCP", 1).Value;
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
            dm.Start(false, true, file);
            Assert.Contains("MSG=LOG1_TOT1", ctx.RunUntil("END#"));
            dm.Write();
            dm.Write();
            dm.Stop();

            Assert.Equal(new[] { "DATETIME", "temperature", "energy_l" }, dm.DataEntryTable.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, dm.DataEntryTable.Rows.Count);
            Assert.Equal(215.0, dm.DataEntryTable.Rows[1]["temperature"]);
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(dm.DataEntriesTableHeaders, lines[0]);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith(";215;100000", lines[2]);

            // started again with the same entries (a header beyond ASCII), the log keeps its rows
            DataMonitor again = new DataMonitor(root, null);
            again.Start(true, true, file);
            again.Stop();
            ctx.RunUntil("END#");
            Assert.Equal(lines, File.ReadAllLines(file));
        }

        [Fact]
        public void LanguageTableAndConfigurationTexts()
        {
            string saved = LanguageManager.currentLanguage;
            try
            {
                DeviceRegisterDescriptor valid20 = ZMonitor.ConfigManager.GetDeviceRegisters("ZB_GATEWAY").Single(d => d.Name == "SENSOR_VALID_20");
                LanguageManager.currentLanguage = "EN";
                Assert.Equal("Save project", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
                Assert.Equal("Device 20 communicating", LanguageManager.GetAny(valid20.Description));
                LanguageManager.currentLanguage = "IT";
                Assert.Equal("Salva progetto", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
                LanguageManager.currentLanguage = "DE";
                Assert.Equal("Save project", LanguageManager.Get("MSG_MENU_FILE_SAVE"));
            }
            finally
            {
                LanguageManager.currentLanguage = saved;
            }
        }

        [Fact]
        public void KeyValueStringsAndNumberedNames()
        {
            string id = ZBDevice.CreateConnectionIdentifier(5, 1, "Modbus TCP 127.0.0.1 5020");
            Assert.Equal("Modbus TCP 127.0.0.1 5020", Utility.GetConfigStringValue(id, "GWCONN", ""));
            Assert.Equal(5, Utility.GetConfigIntValue(id, "ID", 0));
            Assert.Equal(-1, Utility.GetConfigIntValue("ERROR_NUM=-1 ERROR_TEXT=X", "ERROR_NUM", 0));
            Assert.Equal(7, Utility.GetConfigIntValue("A=1", "B", 7));
            string msg = "LOG2_TOT3";
            Assert.Equal(2, Utility.GetNextIntValue(ref msg, 0));
            Assert.Equal(3, Utility.GetNextIntValue(ref msg, 0));
            Assert.Equal("COMMAND_PASSWORD10", Utility.IncrementNumTag("COMMAND_PASSWORD9"));
            Assert.Equal("0x00FF", "0x" + Utility.UInt16ValueToString(255, "X4"));
            Assert.Equal(0x1A2B, Utility.StringToUInt16Value("0x1A2B", "X4"));
            Assert.Throws<OverflowException>(() => Utility.StringToUInt16Value("70000", ""));
        }

        [Fact]
        public void TcpMasterReachesTheDeviceAgainAfterItDroppedTheConnection()
        {
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/modbus_devices.py"));
            Func<Process> start = () =>
            {
                Process p = Process.Start("/usr/bin/python3", script + " tcp 5030");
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
            ModbusMaster rtu = new ModbusMasterRtuOverTCP("127.0.0.1", 5021);
            rtu.Connect();
            Assert.Equal(new ushort[] { 100 }, rtu.ReadInputRegisters(1, 0, 1));
            Assert.StartsWith("TX: 01 04 00 00 00 01 31 CA RX: 01 04 02 00 64", rtu.QueryDetails);
            Assert.Null(rtu.ReadHoldingRegisters(1, 300, 1));
            Assert.Equal(ModbusZMonitorError.ILLEGAL_DATA_ADDRESS, rtu.Error);
            rtu.Disconnect();

            ModbusMaster tcp = new ModbusMasterTCP("127.0.0.1", 5020);
            tcp.Connect();
            Assert.Equal(new[] { true, false }, tcp.ReadDiscreteInputs(1, 0, 2));
            Assert.Null(tcp.ReadCoils(1, 300, 1));
            Assert.Equal(ModbusZMonitorError.ILLEGAL_DATA_ADDRESS, tcp.Error);
            tcp.Disconnect();
        }
    }
}
