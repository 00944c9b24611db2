/*
 * Holds the Devices entries of the ZMCONFIG section, keyed by Name. ConfigManager.UpdateConfig
 * reads them by position through the indexer to build its DeviceDescriptor array.
 */
using System.Configuration;

namespace ZMonitor
{
    class DeviceDescriptorCollection : ConfigurationElementCollection
    {
        #region Public Constructors
        public DeviceDescriptorCollection()
        {
        }
        #endregion
        #region Indexer
        public DeviceDescriptorElement this[int index]
        {
            get { return (DeviceDescriptorElement)BaseGet(index); }
        }
        #endregion
        #region Public Method

        protected override ConfigurationElement CreateNewElement()
        {
            return new DeviceDescriptorElement();
        }
        /// <summary>
        /// Overload for elements created from a given element name; the name is handed to
        /// DeviceDescriptorElement's constructor.
        /// </summary>
        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            return new DeviceDescriptorElement(elementName);
        }

        /// <summary>
        /// The same Name field that ConfigManager.FindDeviceDescriptorByname compares against.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DeviceDescriptorElement)element).Name;
        }
        #endregion

    }
}
