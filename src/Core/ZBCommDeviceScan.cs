/*
 * Probes a serial Modbus RTU line for the gateway, then asks that gateway which slave IDs are
 * usable. SearchGateway creates the master that Connect, Disconnect, ReadDeviceType and
 * SearchValidDevices all use, so it must run first. It also closes the connection before
 * returning, so a caller must call Connect again before SearchValidDevices. Failures are reported
 * through return values and the public error text, and progress goes to the optional callback,
 * which is invoked directly on the calling thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Modbus;

namespace ZMonitor.Core
{
    public class ZBCommDeviceScan
    {
        private DeviceConnectionType connection_type;
        private ModbusMaster modbus_master;
        private SendOrPostCallback callback;

        public string error;

        public ZBCommDeviceScan(DeviceConnectionType conn_type, SendOrPostCallback cb)
        {
            error = "";

            connection_type = conn_type;
            modbus_master   = null;
            callback        = cb;
        }

        public void Dispose()
        {
            // Without a master (SearchGateway not run, or it failed) there is nothing to close.
            if (modbus_master != null)
                Disconnect();
        }

        public bool Connect()
        {
            try
            {
                modbus_master.Connect();
                return true;
            }
            catch (Exception e)
            {
                error = "Unable to open comunication!\r\n" + e.Message;
                return false;
            }
        }

        public void Disconnect()
        {
            modbus_master.Disconnect();
        }

        /// <summary>
        /// Reads input register 0 of slave id and returns its value as the device type, or -1 when
        /// the read returns null.
        /// </summary>
        public int ReadDeviceType(int id)
        {
            // --- Read Input ZBUS.DEVICE.ID -------------------------------  
            ushort[] device_id = modbus_master.ReadInputRegisters((byte)id, 0x0000, 1);
            // -------------------------------------------------------------
            if (device_id != null)
            {
                return device_id[0];
            }
            return -1;
        }
        
        /// <summary>
        /// Only MODBUS_RTU is scanned; other connection types return -1 without creating a master.
        /// IDs are probed in ascending order and the scan stops at the first that reports
        /// GATEWAY_INDUSTRIAL_RTU, so with start_id 1 a gateway at 5 is found after five reads. A
        /// stop_id below start_id probes nothing.
        /// </summary>
        public int SearchGateway(string conn_config, int start_id, int stop_id)
        {
            int gateway_id = -1;
            SerialCommConfig jcfg = new SerialCommConfig(conn_config);

            if (connection_type == DeviceConnectionType.MODBUS_RTU)
            {
                // --- Create Modbus Master ----------------------------------------------------------------
                try
                {
                    modbus_master = new ModbusMasterSerial(jcfg.PortName, jcfg.Baudrate, jcfg.Databits, jcfg.Parity, jcfg.Stopbits, jcfg.Handshake);
                    modbus_master.RxTimeout = ConfigManager.ModbusScanTimeout;
                }
                catch(Exception ex)
                {
                    error = "Unable to open comunication!\r\n" + ex.Message;
                    return -1;
                }
                // -----------------------------------------------------------------------------------------

                // --- Connecting to device ---------------------------------
                if (Connect())
                {
                    for (int id = start_id; id <= stop_id; id++)
                    {
						if (callback != null)
						{
							callback(string.Format("DEBUG#Trying ID={0} ({1}bps)...", id, jcfg.Baudrate));
						}

					    int device_type = ReadDeviceType(id);
						if (device_type == (int)DeviceType.GATEWAY_INDUSTRIAL_RTU)
						{
							if (callback != null)
							{
								callback(string.Format("DEBUG#RTU Gateway found: ID={0} ({1}bps)", id, jcfg.Baudrate));
							}
							gateway_id = id;
							break;
						}
                    }
                    Disconnect();
                }
            }
            return gateway_id;
        }

        /// <summary>
        /// Requires a connected master. Input 0x0010+k and input 0x0080+k both describe slave id
        /// 0x10+k, so id 0x10 uses index 0 and id 0x7F uses index 111. An id is returned only when
        /// both bits are set, and a null read of either block yields an empty array.
        /// </summary>
        public int[] SearchValidDevices(int gw_id)
        {
            List<int> valid_devices = new List<int>();

            if (modbus_master.Connected)
            {
                bool[] ready_to_communicate = modbus_master.ReadDiscreteInputs((byte)gw_id, 0x0010, 112);                      // Discrete Inputs: from 16 to 127
                bool[] communication_ok     = modbus_master.ReadDiscreteInputs((byte)gw_id, 0x0080, 112);		               // Discrete Inputs: from 128 to 239

                if ((ready_to_communicate != null) && (communication_ok != null))
                {
                    for (int id = 0x10; id <= 0x7F; id++)
                    {
                        if (ready_to_communicate[id-16] && communication_ok[id-16])
                        {
                            valid_devices.Add(id);
                        }
                    }
				}
			}
			return valid_devices.ToArray();
        }
    }
}
