/*
 * Describes a per-device section with optional Registers and Commands collections. ConfigManager
 * reads it by a caller-supplied section name on each GetDeviceRegisters or GetCommands call.
 */
using System.Configuration;

namespace ZMonitor
{
    class DeviceRegisterSection : ConfigurationSection
    {
        #region Public Constructors
        public DeviceRegisterSection()
        {
        }
        #endregion
        #region Configuration Properties
        /// <summary>
        /// Optional: when the element is absent the framework supplies an empty collection, so
        /// GetDeviceRegisters returns an empty array rather than null.
        /// </summary>
        [ConfigurationProperty("Registers", IsRequired = false, IsDefaultCollection = false)]
        public RegisterDescriptorCollection Registers
        {
            get
            {
                return (RegisterDescriptorCollection)base["Registers"];
            }
        }

        [ConfigurationProperty("Commands", IsRequired = false, IsDefaultCollection = false)]
        public DeviceCommandPasswordCollection Commands
        {
            get
            {
                return ((DeviceCommandPasswordCollection)(base["Commands"]));
            }
        }
        #endregion


    }
}
