/*
 * Holds the Commands entries of a device register section and creates a
 * DeviceCommandPasswordElement for each child. As an AddRemoveClearMap collection it accepts add,
 * remove and clear directives, with entries identified by Name. ConfigManager.GetCommands reads it
 * by position through the int indexer.
 */
using System.Configuration;

namespace ZMonitor
{
    class DeviceCommandPasswordCollection : ConfigurationElementCollection
    {
        #region Public Constructors
        public DeviceCommandPasswordCollection()
        {
        }
        #endregion
        #region Public Properties

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        #endregion
        #region Indexer

        public DeviceCommandPasswordElement this[int index]
        {
            get { return (DeviceCommandPasswordElement)BaseGet(index); }
        }
        #endregion
        #region Public Method

        protected override ConfigurationElement CreateNewElement()
        {
            return new DeviceCommandPasswordElement();
        }

        /// <summary>
        /// Name is the identity that remove directives and key lookups use for this collection.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DeviceCommandPasswordElement)element).Name;
        }

        #endregion

    }
}
