/*
 * Type that ConfigManager expects for the TRANSLATIONS section; its required Messages collection
 * is the source of the configured message table.
 */
using System.Configuration;

namespace ZMonitor
{
    class MessagesConfigSection : ConfigurationSection
    {
        #region Public Constructors
        public MessagesConfigSection()
        {
        }
        #endregion
        #region Configuration Properties
        [ConfigurationProperty("Messages", IsRequired = true, IsDefaultCollection = false)]
        public MessageDescriptorCollection Messages
        {
            get
            {
                return (MessageDescriptorCollection)base["Messages"];
            }
        }
        #endregion
    }
}
