/*
 * Describes a device type by name, network role flags, connection settings, an address range and a
 * type number. The constructor narrows values from int to byte, enum and ushort, and most of them
 * are exposed read-only. NetworkFunctionName turns the role flags into text.
 */
using System;
using System.Linq;
using System.Text;

namespace ZMonitor
{
    /// <summary>
    /// Descriptor of the device type
    /// </summary>
    public class DeviceDescriptor
    {
        
        private string name;
        private string shortname;
        private string description;
        private byte function;
        private DeviceConnectionType connection_type;
        private string connection_config;
        /// <summary>
        /// min address
        /// </summary> 
        private ushort address_min;
        /// <summary>
        /// max address
        /// </summary>
        private ushort address_max;
        private string config_section;
        private int device_type;

        /// <summary>
        /// net_function, minAddr and maxAddr are cast without range checks, so in the default
        /// unchecked context only their low bits survive: a maxAddr of 70000 becomes 4464.
        /// conn_type is cast to the enum even if it names no defined member.
        /// </summary>
        public DeviceDescriptor(string dev_name, string dev_shortname, string dev_description, int net_function, int conn_type, string conn_config, int minAddr, int maxAddr, string conf_section, int type)
        {
            name = dev_name;
            shortname = dev_shortname;
            description = dev_description;
            function = (byte)net_function;
            connection_type = (DeviceConnectionType)conn_type;
            connection_config = conn_config;
            address_min = (ushort) minAddr;
            address_max = (ushort) maxAddr;
            config_section = conf_section;
            // type is stored as given; CustomDeviceDescriptor passes -1.
            device_type = type;
        }

        /// <summary>
        /// Copies every field through the public properties. AddressRange is read twice because
        /// each call builds a new two-element array of min then max, and writing to that array does
        /// not change the descriptor.
        /// </summary>
        public DeviceDescriptor(DeviceDescriptor desc)
        {
            name=desc.Name;
            shortname = desc.ShortName;
            description = desc.Description;
            function = desc.NetFunction;
            connection_type=desc.ConnectionType;
            connection_config=desc.ConnectionConfig;
            address_min = desc.AddressRange[0];
            address_max = desc.AddressRange[1];
            config_section = desc.ConfigSection;
            device_type = desc.DeviceType;
        }
        /// <summary>
        /// Type name
        /// </summary>
        public string Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Type shortname
        /// </summary>
        public string ShortName { get { return shortname; } set { shortname = value; } }
        /// <summary>
        /// Type description
        /// </summary>
        public string Description { get { return description; } }
        /// <summary>
        /// Network function bit mask
        /// </summary>
        public byte NetFunction { get { return function; } }

        /// <summary>
        /// Connection type
        /// </summary>
        public DeviceConnectionType ConnectionType { get { return connection_type; } }

         /// <summary>
        /// Connection configuration ident
        /// </summary>
        public string ConnectionConfig { 
            // ConnectionConfig, Name and ShortName are the only values that can change after
            // construction.
            get { return connection_config; } 
            set { connection_config = value; } 
        }
        /// <summary>
        /// Address range min and max
        /// </summary>
        public ushort[] AddressRange { get { return new ushort[] { address_min, address_max }; } }
        /// <summary>
        /// Configuration section (name from SharedMem.cs file)
        /// </summary>
        public string ConfigSection { get { return config_section; } }
        /// <summary>
        /// Textual network function description
        /// </summary>
        public string NetworkFunctionName
        {
            get
            {
                // Appends a word for each flag whose bits are all set in function, always in the
                // order GATEWAY, BRIDGE, ROUTER, END-DEVICE, each followed by a space. With
                // GATEWAY and ROUTER set the result is "GATEWAY ROUTER ", and with no flags set it
                // is empty.
                StringBuilder sb = new StringBuilder("");
                if ((function & (byte)Definitions.NetworkFunction.GATEWAY) == (byte)Definitions.NetworkFunction.GATEWAY) sb.AppendFormat("GATEWAY ");
                if ((function & (byte)Definitions.NetworkFunction.BRIDGE) == (byte)Definitions.NetworkFunction.BRIDGE) sb.AppendFormat("BRIDGE ");
                if ((function & (byte)Definitions.NetworkFunction.ROUTER) == (byte)Definitions.NetworkFunction.ROUTER) sb.AppendFormat("ROUTER ");
                if ((function & (byte)Definitions.NetworkFunction.END_DEVICE) == (byte)Definitions.NetworkFunction.END_DEVICE) sb.AppendFormat("END-DEVICE ");
                return sb.ToString();
                }
        }

        /// <summary>
        /// Type of device
        /// </summary>
        public int DeviceType { get { return device_type;} }
    }
}
