using System;
using System.IO.Ports;

namespace Modbus
{
	public sealed class ModbusMasterSerial : ModbusMaster
	{
		private SerialPort sp;

		/// <summary>
		/// Initializes a new instance of the <see cref="ModbusMasterSerial"/> class.
		/// </summary>
		/// <param name="port">Serial first parameter: Port</param>
		/// <param name="baudrate">Serial second parameter: BaudRate</param>
		/// <param name="databits">Serial third parameter: DataBits</param>
		/// <param name="parity">Serial forth parameter: Parity</param>
		/// <param name="stopbits">Serial fifth parameter: StopBits</param>
		/// <param name="handshake">Serial sixth parameter: Handshake</param>
		public ModbusMasterSerial(string port, int baudrate, int databits, Parity parity, StopBits stopbits, Handshake handshake)
		{
			connection_type = ConnectionType.SERIAL_RTU;

			sp = new SerialPort(port, baudrate, parity, databits, stopbits);
			sp.Handshake = handshake;

			// A 50 ms read timeout keeps each ReceiveByte short; a timeout is turned into -1
			// below, which marks that no further byte arrived.
			sp.ReadTimeout = 50;
			sp.ReadBufferSize = 256; // The read buffer will contain a maximum of 256 bytes allways.

			interframe_delay = GetInterframeDelay(baudrate);
		}

		/// <summary>
		/// Connects to the slave.
		/// </summary>
		public override void Connect()
		{
			sp.Open();

			// Flushing right after opening discards anything queued before the link was up.
			if (sp.IsOpen)
			{
				// Flush both buffers to prepare to send and receive.
				sp.DiscardInBuffer();
				sp.DiscardOutBuffer();

				connected = true;
			}
		}

		/// <summary>
		/// Disconnects the salve.
		/// </summary>
		public override void Disconnect()
		{
			sp.Close();
			connected = false;
		}

		/// <summary>
		/// Writes ADU to the save.
		/// </summary>
		protected override void Send()
		{
			// Send the packet
			sp.Write(send_buffer.ToArray(), 0, send_buffer.Count);
		}

		/// <summary>
		/// Receives an incoming byte.
		/// </summary>
		/// <returns>Byte received or -1</returns>
		protected override int ReceiveByte()
		{
			try
			{
				return sp.ReadByte();
			}
			catch (TimeoutException)
			{
				// Expected timeout because we detect EOF.
				return -1;
			}
		}

		/// <summary>
		/// Prepares the port to receive incoming data.
		/// </summary>
		protected override void PrepareToReceive()
		{
			// The guard is needed because discarding buffers on a closed port throws; dropping
			// stale bytes keeps leftovers from an earlier exchange out of this reply.
			if (sp.IsOpen)
			{
                sp.DiscardInBuffer();
				sp.DiscardOutBuffer();
			}
		}
	}
}
