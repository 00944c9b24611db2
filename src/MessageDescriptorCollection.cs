/*
 * Holds the Messages entries of the TRANSLATIONS section, keyed by Key and Language together so
 * one Key can appear once per language. ConfigManager.UpdateMessageList iterates it in order to
 * build its text table.
 */
using System.Configuration;

namespace ZMonitor
{
    internal class MessageDescriptorCollection : ConfigurationElementCollection
    {
        #region Public Constructors
        public MessageDescriptorCollection()
        {
        }
        #endregion
        #region Indexer
        public MessageDescriptorElement this[int index]
        {
            get { return (MessageDescriptorElement)BaseGet(index); }
        }
        #endregion
        #region Public Method

        protected override ConfigurationElement CreateNewElement()
        {
            return new MessageDescriptorElement();
        }
        protected override ConfigurationElement CreateNewElement(string elementName)
        {
            return new MessageDescriptorElement(elementName);
        }

        /// <summary>
        /// Key "MSG_START" with Language "IT" gives "MSG_START_IT", with the case as written in the
        /// file.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((MessageDescriptorElement)element).Key 
                 + "_" + ((MessageDescriptorElement)element).Language;
        }
        #endregion

    }
}
