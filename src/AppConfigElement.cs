/*
 * Maps the "App" configuration element's four attributes onto typed properties that read and write
 * through the ConfigurationElement indexer. Version and ConfigVersion are required strings.
 * ModbusTimeout and ModbusScanTimeout are optional ints. ConfigManager.UpdateConfig copies all
 * four into its static properties on every reload.
 */
using System;
using System.Configuration;

namespace ZMonitor
{
    class AppConfigElement : ConfigurationElement
    {
        public AppConfigElement()
        {
        }
        #region Configuration Properties
        [ConfigurationProperty("Version",
            IsRequired = true, DefaultValue = "")]
        public string Version
        {
            get
            {
                return (string)this["Version"];
            }
            set
            {
                this["Version"] = value;
            }
        }

        [ConfigurationProperty("ConfigVersion",
            IsRequired = true, DefaultValue = "")]
        public string ConfigVersion
        {
            get
            {
                return (string)this["ConfigVersion"];
            }
            set
            {
                this["ConfigVersion"] = value;
            }
        }
        /// <summary>
        /// Optional, so an App element without this attribute yields 3000 from the getter rather
        /// than failing to load.
        /// </summary>
        [ConfigurationProperty("ModbusTimeout",
            IsRequired = false, DefaultValue = 3000)]
        public int ModbusTimeout
        {
            get
            {
                return (int)this["ModbusTimeout"];
            }
            set
            {
                this["ModbusTimeout"] = value;
            }
        }
        /// <summary>
        /// Optional as well; when the attribute is absent the getter returns 1000.
        /// </summary>
        [ConfigurationProperty("ModbusScanTimeout",
            IsRequired = false, DefaultValue = 1000)]
        public int ModbusScanTimeout
        {
            get
            {
                return (int)this["ModbusScanTimeout"];
            }
            set
            {
                this["ModbusScanTimeout"] = value;
            }
        }

        #endregion
    }
}
