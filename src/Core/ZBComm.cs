/*
 * Gives access to a gateway driver for one slave address. An instance either creates and connects
 * its own driver, or borrows the driver of another instance that acts as gateway. In the borrowing
 * case the Driver property looks up the gateway's current driver on every call, so reads and
 * writes follow it after the gateway's Reset. StartRead and StartWrite pass this instance's slave
 * address and UI callback to whichever driver Driver returns.
 */
using System.Windows.Forms;

namespace ZMonitor.Core
{
    public class ZBComm
    {
        /// <summary>
        /// Holds the driver this instance created when it is the owner. For a borrowing instance it
        /// holds the gateway's driver as it was at construction.
        /// </summary>
        private ZBCommGateway gateway_driver;
        /// <summary>
        /// Set only by the borrowing constructor. When it is non-null, Driver resolves through it
        /// instead of gateway_driver.
        /// </summary>
        private ZBComm gateway_comm;
        private ZBCommCallback ui_callback;
        private byte slave_address;
        /// <summary>
        /// True only when this instance created the driver. It gates both Reset and the driver ID
        /// update in Address.
        /// </summary>
        private bool driver_owner;

        /// <summary>
        /// Copy of the driver's error text, taken only at construction or on Reset.
        /// </summary>
        public string error;

        /// <summary>
        /// Use the driver of an existing gateway connection
        /// </summary>
        /// <param name="gw">Gateway ZBCommD</param>
        /// <param name="slaveaddr">Slave device address</param>
        public ZBComm(ZBComm gw, byte slaveaddr)
        {
            // use gateway driver
            gateway_comm = gw; // Driver follows the gateway's Reset
            gateway_driver = gw.Driver;
            error = gateway_driver.error;
            slave_address = slaveaddr;
            ui_callback = null;
            driver_owner = false;
        }

        /// <summary>
        /// Open a gateway driver interface
        /// </summary>
        /// <param name="conn_type">connection type: RS-232, USB, ETRX</param>
        /// <param name="comm_config">connection config...</param>
        public ZBComm(DeviceConnectionType conn_type, string comm_config, byte slaveaddr)
        {
            // create driver
            gateway_driver = new ZBCommGateway(conn_type, comm_config);
            // The driver's ID is set to the slave address before Connect.
            gateway_driver.ID = slaveaddr;
            gateway_driver.Connect();
            error = gateway_driver.error;
            slave_address = slaveaddr;
            ui_callback = null;
            driver_owner = true;
        }

        /// <summary>
        /// Does nothing for a borrowing instance or when there is no driver. Otherwise it
        /// disconnects the old driver and puts a newly connected one in its place, which borrowers
        /// then reach through Driver.
        /// </summary>
        public void Reset(DeviceConnectionType conn_type, string comm_config, byte slaveaddr)
        {
            if (gateway_driver != null && driver_owner)
            {
                gateway_driver.Disconnect();
                // create driver
                gateway_driver = new ZBCommGateway(conn_type, comm_config);
                gateway_driver.ID = slaveaddr;
                gateway_driver.Connect();
                error = gateway_driver.error;
                slave_address = slaveaddr;
            }
        }
        
        #region PUBLIC_METHODS

        public bool DriverOwner { get { return driver_owner; } }

        public ZBCommCallback Callback
        {
            get { return ui_callback; }
            set 
            {
                ui_callback = value;
                if (ui_callback != null)
                    ui_callback("DEBUG#Created ZBComm callback");
            }
        }

        /// <summary>
        /// A borrower changes only its own address, which is passed with each StartRead or
        /// StartWrite call. The shared driver's ID stays the gateway's.
        /// </summary>
        public byte Address { get { return slave_address; } set { slave_address = value; if (driver_owner) gateway_driver.ID = value; } }

        public ZBCommGateway Driver
        {
            get { return gateway_comm != null ? gateway_comm.Driver : gateway_driver; }
        }

        public Result StartRead(DeviceRegister[] reglist, string ui_msg)
        {
            return Driver.StartRead(reglist, this.slave_address, ui_callback, ui_msg);
        }

        public Result StartWrite(DeviceRegister[] reglist, string ui_msg)
        {
            return Driver.StartWrite(reglist, this.slave_address, ui_callback, ui_msg);
        }
        #endregion
    }
}
