/*
 * Represents one translation entry with required Key, Language and Text attributes, each
 * defaulting to "". UpdateMessageList upper-cases Key and Language and writes one "KEY_LANG =
 * Text" line per entry. MessageDescriptorCollection combines Key and Language to form the entry's
 * identity.
 */
using System;
using System.Configuration;

namespace ZMonitor
{
    internal class MessageDescriptorElement : ConfigurationElement
    {
        #region Public Constructors
        public MessageDescriptorElement()
        {
        }
        /// <summary>
        /// Used by MessageDescriptorCollection's named CreateNewElement overload; seeds Key with
        /// the element name it receives.
        /// </summary>
        public MessageDescriptorElement(String messageName)
        {
            this.Key = messageName;
        }
        #endregion
        #region Configuration Properties
        [ConfigurationProperty("Key", IsRequired = true, DefaultValue="")]
        public string Key
        {
            get
            {
                return (string)this["Key"];
            }
            set
            {
                this["Key"] = value;
            }
        }

        [ConfigurationProperty("Language", IsRequired = true, DefaultValue = "")]
        public string Language
        {
            get
            {
                return (string)this["Language"];
            }
            set
            {
                this["Language"] = value;
            }
        }

        [ConfigurationProperty("Text", IsRequired = true, DefaultValue = "")]
        public string Text
        {
            get
            {
                return (string)this["Text"];
            }
            set
            {
                this["Text"] = value;
            }
        }
        #endregion
    }
}
