/*
 * Holds a device section's Registers entries as an AddRemoveClearMap collection, so add, remove
 * and clear directives apply. Entries are keyed by Type and Address, giving one entry per address
 * per register type. GetDeviceRegisters reads them by position and expands RepeatToAddr ranges
 * itself, so the repeated addresses never become keys here.
 */
using System;
using System.Configuration;

namespace ZMonitor
{
    class RegisterDescriptorCollection : ConfigurationElementCollection
    {
        #region Public Constructors
        public RegisterDescriptorCollection()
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

        public RegisterDescriptorElement this[int index]
        {
            get { return (RegisterDescriptorElement)BaseGet(index); }
        }
        #endregion
        #region Public Method

        protected override ConfigurationElement CreateNewElement()
        {
            return new RegisterDescriptorElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Built from Type's string form, an underscore, then Address, so two entries differing
            // only in Type do not collide.
            return ((RegisterDescriptorElement)element).Type.ToString() + "_" + ((RegisterDescriptorElement)element).Address.ToString();
        }

        #endregion

    }
}
