/*
 * Implements the master side of Modbus over a serial RTU link or TCP. The public read and write
 * calls build a five-byte request PDU and frame it for the transport; the abstract Send,
 * ReceiveByte and PrepareToReceive members, which a subclass supplies, move the bytes. Query
 * collects the reply byte by byte, using ExpectedLength to learn how long the frame will be. It
 * then checks the header or CRC and maps Modbus exception replies and link failures to Error.
 * Error and QueryDetails always describe the most recent transaction only.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Modbus
{
    /// <summary>
    /// Modbus data tables.
    /// </summary>
    public enum ModbusDBTables
    {
        DISCRETE_INPUTS_REGISTERS,
        COIL_REGISTERS,
        INPUT_REGISTERS,
        HOLDING_REGISTERS
    }

    /// <summary>
    /// Transport of a master; it decides the framing: MBAP for TCP_IP, address + PDU + CRC-16 for the others.
    /// </summary>
    public enum ConnectionType
    {
        SERIAL_RTU,
        TCP_IP,
        RTU_OVER_TCP
    }

    /// <summary>
    /// Result of the last transaction: the Modbus exception codes, and negative values for failures of
    /// the link; -1 (no reply) marks a device that is not communicating.
    /// </summary>
    public enum ModbusZMonitorError
    {
        NO_ERROR = 0,
        ILLEGAL_FUNCTION = 1,
        ILLEGAL_DATA_ADDRESS = 2,
        ILLEGAL_DATA_VALUE = 3,
        SLAVE_DEVICE_FAILURE = 4,
        ACKNOWLEDGE = 5,
        SLAVE_DEVICE_BUSY = 6,
        MEMORY_PARITY_ERROR = 8,
        GATEWAY_PATH_UNAVAILABLE = 10,
        GATEWAY_TARGET_NO_RESPONSE = 11,
        TIMEOUT = -1,
        CRC_ERROR = -2,
        FRAME_ERROR = -3,
        CONNECTION_ERROR = -4
    }

    /// <summary>
    /// Modbus master: builds the requests, sends them through the subclass's transport and checks the
    /// replies. A failed transaction returns null (reads) with Error set.
    /// </summary>
    public abstract class ModbusMaster
    {
        /// <summary>
        /// Set by the subclass. Only TCP_IP selects MBAP framing; every other value gets RTU
        /// framing with a CRC.
        /// </summary>
        protected ConnectionType connection_type;
        protected bool connected;
        /// <summary>
        /// Query fills this with the complete framed request before calling Send, which transmits
        /// its contents.
        /// </summary>
        protected List<byte> send_buffer = new List<byte>();
        /// <summary>
        /// Pause in ms before each request; 0 or less sends at once. GetInterframeDelay gives a
        /// value suited to a baud rate.
        /// </summary>
        protected int interframe_delay;

        /// <summary>
        /// Incremented on each TCP request, wrapping from 65535 to 0; the reply must echo it.
        /// </summary>
        private ushort transaction_id;
        private ModbusZMonitorError error;
        private string query_details = "";

        public ModbusMaster()
        {
            RxTimeout = 1000;
        }

        /// <summary>
        /// Reply timeout in ms.
        /// </summary>
        public int RxTimeout { get; set; }

        public bool Connected { get { return connected; } }

        public ModbusZMonitorError Error { get { return error; } }

        /// <summary>
        /// Request and reply of the last transaction in hexadecimal.
        /// </summary>
        public string QueryDetails { get { return query_details; } }

        public abstract void Connect();
        public abstract void Disconnect();
        protected abstract void Send();
        protected abstract int ReceiveByte();
        protected abstract void PrepareToReceive();

        /// <summary>
        /// Silent interval between RTU frames in ms: 3.5 characters of 11 bits, 1.75 ms above 19200 bps.
        /// </summary>
        public int GetInterframeDelay(int baudrate)
        {
            if (baudrate > 19200)
                return 2;
            // For example, 9600 bps gives 38500/9600 = 4.01, rounded up to 5 ms, and 19200 bps
            // gives 3 ms.
            return (int)Math.Ceiling(3.5 * 11 * 1000.0 / baudrate);
        }

        public bool[] ReadCoils(byte unit, ushort address, ushort count)
        {
            return ReadBits(unit, 0x01, address, count);
        }

        public bool[] ReadDiscreteInputs(byte unit, ushort address, ushort count)
        {
            return ReadBits(unit, 0x02, address, count);
        }

        public ushort[] ReadHoldingRegisters(byte unit, ushort address, ushort count)
        {
            return ReadWords(unit, 0x03, address, count);
        }

        public ushort[] ReadInputRegisters(byte unit, ushort address, ushort count)
        {
            return ReadWords(unit, 0x04, address, count);
        }

        public void WriteSingleCoil(byte unit, ushort address, bool value)
        {
            // Modbus encodes ON as 0xFF00 and OFF as 0x0000. The outcome of a write is visible
            // only through Error.
            Query(unit, 0x05, address, (ushort)(value ? 0xFF00 : 0x0000));
        }

        public void WriteSingleRegister(byte unit, ushort address, ushort value)
        {
            Query(unit, 0x06, address, value);
        }

        private bool[] ReadBits(byte unit, byte function, ushort address, ushort count)
        {
            byte[] data = Query(unit, function, address, count);
            if (data == null)
                return null;
            // Bits arrive packed eight per byte, so 10 coils need (10+7)/8 = 2 bytes.
            if (data.Length < (count + 7) / 8)
            {
                error = ModbusZMonitorError.FRAME_ERROR;
                return null;
            }
            bool[] bits = new bool[count];
            for (int i = 0; i < count; i++)
                bits[i] = (data[i / 8] & (1 << (i % 8))) != 0;
            return bits;
        }

        private ushort[] ReadWords(byte unit, byte function, ushort address, ushort count)
        {
            byte[] data = Query(unit, function, address, count);
            if (data == null)
                return null;
            // Each register takes exactly two bytes, so 3 registers need 6 data bytes.
            if (data.Length != 2 * count)
            {
                error = ModbusZMonitorError.FRAME_ERROR;
                return null;
            }
            ushort[] words = new ushort[count];
            for (int i = 0; i < count; i++)
                words[i] = (ushort)((data[2 * i] << 8) | data[2 * i + 1]);
            return words;
        }

        /// <summary>
        /// One transaction of a request with an address and a 16-bit value (count or written value).
        /// Returns the reply's data bytes for reads, the echo for writes, or null with Error set.
        /// </summary>
        private byte[] Query(byte unit, byte function, ushort address, ushort value)
        {
            // Function code, then address and value, each high byte first; reading 2 registers at
            // 0x0010 gives 03 00 10 00 02.
            byte[] pdu = { function, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
            bool tcp = (connection_type == ConnectionType.TCP_IP);

            error = ModbusZMonitorError.NO_ERROR;
            send_buffer.Clear();
            if (tcp)
            {
                transaction_id++;
                // MBAP header: transaction id, protocol id 0, and length 6 (the unit byte plus the
                // five-byte PDU), followed by the unit.
                send_buffer.AddRange(new byte[] { (byte)(transaction_id >> 8), (byte)transaction_id, 0, 0, 0, (byte)(pdu.Length + 1), unit });
                send_buffer.AddRange(pdu);
            }
            else
            {
                send_buffer.Add(unit);
                send_buffer.AddRange(pdu);
                // The CRC covers the address and PDU and is appended low byte first.
                ushort crc = Crc16(send_buffer, send_buffer.Count);
                send_buffer.Add((byte)crc);
                send_buffer.Add((byte)(crc >> 8));
            }

            List<byte> reply = new List<byte>();
            try
            {
                if (interframe_delay > 0)
                    Thread.Sleep(interframe_delay);
                PrepareToReceive();
                Send();
                // Starting lengths: 6 reads the MBAP header up to its length field, and 5 is the
                // shortest RTU frame, an exception reply.
                int expected = tcp ? 6 : 5;
                Stopwatch sw = Stopwatch.StartNew();
                // expected is recomputed after every byte, so the loop stops once the length
                // announced by the frame's own header is reached.
                while (reply.Count < expected)
                {
                    int b = ReceiveByte();
                    if (b < 0)
                    {
                        // The timeout counts from the send, not from the last byte. Past
                        // RxTimeout, an empty reply is TIMEOUT and a partial one is FRAME_ERROR.
                        if (sw.ElapsedMilliseconds > RxTimeout)
                        {
                            error = (reply.Count == 0) ? ModbusZMonitorError.TIMEOUT : ModbusZMonitorError.FRAME_ERROR;
                            break;
                        }
                        Thread.Sleep(1);
                        continue;
                    }
                    reply.Add((byte)b);
                    expected = ExpectedLength(reply, tcp);
                }
            }
            catch (Exception)
            {
                // Any exception from the transport members ends the transaction as
                // CONNECTION_ERROR.
                error = ModbusZMonitorError.CONNECTION_ERROR;
            }
            // Written even on failure, so QueryDetails shows what was sent and whatever partial
            // reply came back.
            query_details = "TX: " + ToHex(send_buffer) + " RX: " + ToHex(reply);
            if (error != ModbusZMonitorError.NO_ERROR)
                return null;

            byte[] rpdu;
            if (tcp)
            {
                // The reply must carry the same transaction id and unit as the request.
                if (reply[0] != send_buffer[0] || reply[1] != send_buffer[1] || reply[6] != unit)
                {
                    error = ModbusZMonitorError.FRAME_ERROR;
                    return null;
                }
                // Skips the 7 header bytes (MBAP plus unit) to leave the PDU.
                rpdu = reply.GetRange(7, reply.Count - 7).ToArray();
            }
            else
            {
                // The CRC is checked before the unit address, so a corrupted frame reports
                // CRC_ERROR.
                ushort crc = Crc16(reply, reply.Count - 2);
                if (reply[reply.Count - 2] != (byte)crc || reply[reply.Count - 1] != (byte)(crc >> 8))
                {
                    error = ModbusZMonitorError.CRC_ERROR;
                    return null;
                }
                if (reply[0] != unit)
                {
                    error = ModbusZMonitorError.FRAME_ERROR;
                    return null;
                }
                // Drops the address byte in front and the two CRC bytes at the end.
                rpdu = reply.GetRange(1, reply.Count - 3).ToArray();
            }

            // An exception reply carries the request's function with bit 0x80 set, and its second
            // byte is cast straight to the enum; for example, 02 gives ILLEGAL_DATA_ADDRESS.
            if (rpdu.Length >= 2 && rpdu[0] == (function | 0x80))
            {
                error = (ModbusZMonitorError)rpdu[1];
                return null;
            }
            if (rpdu.Length < 2 || rpdu[0] != function)
            {
                error = ModbusZMonitorError.FRAME_ERROR;
                return null;
            }
            // Functions 1 to 4 are reads: a byte count, then that many data bytes. The PDU length
            // must match, so a count of 4 needs 6 PDU bytes.
            if (function <= 0x04)
            {
                if (rpdu.Length != 2 + rpdu[1])
                {
                    error = ModbusZMonitorError.FRAME_ERROR;
                    return null;
                }
                byte[] data = new byte[rpdu[1]];
                Array.Copy(rpdu, 2, data, 0, data.Length);
                return data;
            }
            // Writes must echo the request PDU byte for byte.
            for (int i = 0; i < pdu.Length; i++)
            {
                if (rpdu.Length != pdu.Length || rpdu[i] != pdu[i])
                {
                    error = ModbusZMonitorError.FRAME_ERROR;
                    return null;
                }
            }
            return rpdu;
        }

        /// <summary>
        /// Length of the whole reply frame, as far as the bytes received tell it.
        /// </summary>
        private static int ExpectedLength(List<byte> r, bool tcp)
        {
            // For TCP the frame is the 6 header bytes plus the MBAP length field once that field
            // has arrived; length 7 gives 13 bytes.
            if (tcp)
                return (r.Count < 6) ? 6 : 6 + ((r[4] << 8) | r[5]);
            // Until the function byte has arrived, and for an exception reply, 5 bytes are
            // expected.
            if (r.Count < 2 || (r[1] & 0x80) != 0)
                return 5;
            if (r[1] <= 0x04)
                return (r.Count < 3) ? 3 : 5 + r[2];
            // Single writes reply with 8 bytes: address, function, address, value and CRC.
            return 8;
        }

        /// <summary>
        /// Modbus CRC-16 (start 0xFFFF, reflected polynomial 0xA001) over the first length bytes
        /// only, so a received frame can be checked without its trailing CRC.
        /// </summary>
        public static ushort Crc16(IList<byte> data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = ((crc & 1) != 0) ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        private static string ToHex(List<byte> data)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
                sb.AppendFormat("{0:X2} ", b);
            return sb.ToString().TrimEnd();
        }
    }
}
