using System;
using System.Net.Sockets;

namespace Modbus
{
    public class ModbusMasterTCP : ModbusMaster
    {
        string _remote_host;
        int _port;
        private Socket tcp;
        private bool reconnect_on_send;
        /*
            This is the TCP implementation of the master exposing methods to Connect to and Disconnect from slaves.
        */
        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusMasterTCP"/> class.
        /// </summary>
        /// <param name="remote_host">Slave's IP address</param>
        /// <param name="port">Slave's port</param>
        public ModbusMasterTCP(string remote_host, int port)
        {
            tcp = null;
            connection_type = ConnectionType.TCP_IP;
            this._remote_host = remote_host;
            this._port = port;

        }

        /// <summary>
        /// Establishes TCP connection with slave.
        /// </summary>
        public override void Connect()
        {
            // A socket is only created when none exists; Disconnect nulls it, so a later Connect
            // gets a fresh one.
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
            // Precondition: Connect must have run first, otherwise tcp is still null here.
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
                // The socket is closed and the flag set so that the next Send builds a new socket
                // and connects again before writing.
                reconnect_on_send = true;
                throw new Exception(exc.Message, exc);
            }
        }

        protected override int ReceiveByte()
        {
            byte[] buffer = new byte[1];
            // Checking Available first means Receive is only called when bytes are already
            // buffered, so this never blocks; -1 means no byte is waiting right now.
            if (tcp.Available > 0 && 1 == tcp.Receive(buffer, 1, SocketFlags.None))
            {
                return buffer[0];
            }
            return -1;
        }

        protected override void PrepareToReceive()
        {
            // The 3000 ms timeout only affects blocking Receive calls; ReceiveByte reads only when
            // Available is above zero.
            // After a failed Send the socket stays closed until the next Send connects again.
            if (!reconnect_on_send)
                tcp.ReceiveTimeout = 3000;
        }

    }
}
