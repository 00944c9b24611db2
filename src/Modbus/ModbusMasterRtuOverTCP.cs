using System;
using System.Net.Sockets;

namespace Modbus
{
    /// <summary>
    /// Same socket handling as the TCP master; only connection_type differs, so the framing chosen
    /// from it decides what goes on the wire.
    /// </summary>
    public class ModbusMasterRtuOverTCP : ModbusMaster
    {
        string _remote_host;
        int _port;
        private Socket tcp;
        private bool reconnect_on_send;
        /*
            This is the RTU over TCP implementation of the master exposing methods to Connect to and Disconnect from slaves.
        */
        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusMasterRtuOverTCP"/> class.
        /// </summary>
        /// <param name="remote_host">Slave's IP address</param>
        /// <param name="port">Slave's port</param>
        public ModbusMasterRtuOverTCP(string remote_host, int port)
        {
            tcp = null;
            connection_type = ConnectionType.RTU_OVER_TCP;
            this._remote_host = remote_host;
            this._port = port;

        }

        /// <summary>
        /// Establishes TCP connection with slave.
        /// </summary>
        public override void Connect()
        {
            // A socket is only created when none exists; Disconnect sets it to null, so
            // reconnecting builds a new one.
            if (tcp == null)
            {
                tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }

            tcp.Connect(this._remote_host, this._port);
            if (tcp.Connected)
            {
                connected = true;
                reconnect_on_send = false;
            }
        }

        /// <summary>
        /// Drops TCP connection with slave.
        /// </summary>
        public override void Disconnect()
        {
            // Precondition: Connect must have been called, otherwise tcp is null.
            tcp.Close();
            tcp = null;
            connected = false;
            reconnect_on_send = false;
        }

        protected override void Send()
        {
            try
            {
                //If reconnect_on_send is on we'll try to reconnect in order to get rid of problems of broken pipes.
                if (reconnect_on_send)
                {
                    //We create a brand new socket
                    tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    //And connect
                    tcp.Connect(this._remote_host, this._port);
                    //If it worked like a charm we mark that we don't need to reconnect anymore ans send the data over there
                    if (tcp.Connected)
                    {
                        reconnect_on_send = false;
                    }
                }
                //This sends the data over the wire
                tcp.Send(send_buffer.ToArray());
            }
            catch (Exception exc) when (exc is System.IO.IOException || exc is SocketException)
            {
                tcp.Close();
                // The socket stays closed and the flag is set, so the following Send reconnects
                // with a brand new socket before sending.
                reconnect_on_send = true;
                throw new Exception(exc.Message, exc);
            }
        }

        protected override int ReceiveByte()
        {
            byte[] buffer = new byte[1];
            // Available is checked before Receive so a read never blocks on an idle socket; -1
            // signals that nothing is buffered yet.
            if (tcp.Available > 0 && 1 == tcp.Receive(buffer, 1, SocketFlags.None))
            {
                return buffer[0];
            }
            return -1;
        }

        protected override void PrepareToReceive()
        {
            // After a failed Send the socket stays closed until the next Send connects again.
            if (!reconnect_on_send)
                tcp.ReceiveTimeout = 3000;
        }

    }
}
