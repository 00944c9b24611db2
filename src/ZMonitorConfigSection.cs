/*
 * Type that ConfigManager expects for the ZMCONFIG section. It holds the Devices collection and
 * the RxLevelLimits and App elements. UpdateConfig reads all three in one pass. If the section is
 * missing or fails to load, the static settings keep whatever they already held.
 */
using System.Configuration;

namespace ZMonitor
{
    class ZMonitorConfigSection : ConfigurationSection
    {
        #region Public Constructors
        public ZMonitorConfigSection()
        {
        }
        #endregion
        #region Configuration Properties
        [ConfigurationProperty("Devices", IsRequired = true, IsDefaultCollection = false)]
        public DeviceDescriptorCollection Devices
        {
            get
            {
                return (DeviceDescriptorCollection)base["Devices"];
            }
        }

        /// <summary>
        /// The XML element is named RxLevelLimits although the property is RxSignalLimits; the
        /// configuration file must use the element name.
        /// </summary>
        [ConfigurationProperty("RxLevelLimits", IsRequired = true)]
        public RxSignalLimitsConfigElement RxSignalLimits
        {
            get
            {
                return (RxSignalLimitsConfigElement)base["RxLevelLimits"];
            }
        }

        [ConfigurationProperty("App", IsRequired = true)]
        public AppConfigElement App
        {
            get
            {
                return (AppConfigElement)base["App"];
            }
        }
        #endregion
    }
}
