namespace ZMonitor
{
    /// <summary>
    /// Outcome of a project or communication operation; SUCCESS is 0.
    /// </summary>
    public enum Result
    {
        SUCCESS = 0,
        ERROR = 1
    }

    /// <summary>
    /// How a gateway is reached; the value is the ConnectionType of the configuration file.
    /// </summary>
    public enum DeviceConnectionType
    {
        MODBUS_RTU = 0,
        MODBUS_TCP = 1,
        MODBUS_RTU_OVER_TCP = 2
    }

    /// <summary>
    /// Register kinds; the value is the Type of the configuration and project files.
    /// </summary>
    public enum DeviceRegisterType
    {
        R_BOOL = 0,
        RW_BOOL = 1,
        R_WORD = 2,
        RW_WORD = 3
    }

    /// <summary>
    /// Device classes; the value is the image index of the tree icon.
    /// </summary>
    public enum DeviceClassEnum
    {
        GATEWAY = 1,
        ZB_BRIDGE = 2,
        ZB_DEVICE = 3,
        THIRD_PARTY = 4
    }

    /// <summary>
    /// Device type held in input register 0 of a device.
    /// </summary>
    public enum DeviceType
    {
        GATEWAY_INDUSTRIAL_RTU = 100
    }

    /// <summary>
    /// Command codes written to COMMAND_PASSWORD1.
    /// </summary>
    public enum ConfigurationPassword
    {
        RESET = 1,
        OPEN_NET = 2,
        CLOSE_NET = 3,
        DISASSOC = 4,
        START_NETWORK = 5,
        SET_NETWORK = 6,
        ROUTER_DISASSOC = 7,
        ROUTER_PING = 8,
        SET_SLAVE_ADDR = 9
    }

    /// <summary>
    /// Names of the commands whose completion the main window waits for.
    /// </summary>
    public enum PasswordCommands
    {
        OPEN_NETWORK,
        CLOSE_NETWORK
    }

    public static class Definitions
    {
        /// <summary>
        /// Network function bits of a device descriptor.
        /// </summary>
        public enum NetworkFunction : byte
        {
            GATEWAY = 1,
            BRIDGE = 2,
            ROUTER = 4,
            END_DEVICE = 8
        }
    }

    public static class Config
    {
        public static class CommLibrary
        {
            /// <summary>
            /// Network function of a third-party Modbus RTU device, and the children a bridge allows.
            /// </summary>
            public const byte USER_MODBUS_RTU = 0x80;
        }
    }

    public delegate void TreeViewNodeOperationCallback(string operation, object node_object);

    public delegate void DataGridOperationCallback(string operation, object o);

    public delegate void TreeNodeAction<T>(TreeNode<T> node, int level);
}

namespace ZMonitor.Core
{
    /// <summary>
    /// Progress of a communication: "TYPE#TEXT", the device identifier inserted after TYPE by ZBDevice.
    /// </summary>
    public delegate void ZBCommCallback(object state);
}
