/*
 * Defines three typed configuration elements that the .NET configuration system fills from XML
 * attributes: one per register, one per device command and one per device. Each property reads and
 * writes through the base ConfigurationElement indexer, using the same attribute name given in its
 * ConfigurationProperty attribute, so the two strings must be kept identical when either is
 * renamed. Attribute text is converted to the property's int or string type when the configuration
 * is loaded, and an optional attribute left out yields the listed DefaultValue. The device element
 * marks its name as a key, which a keyed element collection uses to tell device entries apart.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace ZMonitor
{
    //*********************************************************
    internal class RegisterDescriptorElement : ConfigurationElement
    {
        /// <summary>
        /// The configuration system creates elements through a parameterless constructor when it
        /// reads them, so this must remain even though it does nothing.
        /// </summary>
        public RegisterDescriptorElement()
        {
        }

        /// <summary>
        /// Optional attributes default to an empty string rather than null, so callers can test the
        /// length or compare against "" without a null check.
        /// </summary>
        [ConfigurationProperty("Name", IsRequired = false, DefaultValue = "")]
        public string Name
        {
            get { return (string)base["Name"]; }
            set { base["Name"] = value; }
        }

        /// <summary>
        /// Address and Type are required, so a register entry without either attribute fails when
        /// the configuration is loaded, and the default of 0 is never used for a missing value.
        /// </summary>
        [ConfigurationProperty("Address", IsRequired = true, DefaultValue = 0)]
        public int Address
        {
            // The cast is to int because the declared property type is int; an attribute whose
            // text is not a valid integer causes a configuration error at load time instead of
            // reaching this getter.
            get { return (int)base["Address"]; }
            set { base["Address"] = value; }
        }

        [ConfigurationProperty("Type", IsRequired = true, DefaultValue = 0)]
        public int Type
        {
            get { return (int)base["Type"]; }
            set { base["Type"] = value; }
        }

        [ConfigurationProperty("ShortDescription", IsRequired = false, DefaultValue = "")]
        public string ShortDescription
        {
            get { return (string)base["ShortDescription"]; }
            set { base["ShortDescription"] = value; }
        }

        [ConfigurationProperty("LongDescription", IsRequired = false, DefaultValue = "")]
        public string LongDescription
        {
            get { return (string)base["LongDescription"]; }
            set { base["LongDescription"] = value; }
        }

        [ConfigurationProperty("Min", IsRequired = false, DefaultValue = 0)]
        public int Min
        {
            get { return (int)base["Min"]; }
            set { base["Min"] = value; }
        }

        /// <summary>
        /// With Min defaulting to 0 and Max to 65535, a register that gives neither bound accepts
        /// the full unsigned 16-bit range.
        /// </summary>
        [ConfigurationProperty("Max", IsRequired = false, DefaultValue = 65535)]
        public int Max
        {
            get { return (int)base["Max"]; }
            set { base["Max"] = value; }
        }

        [ConfigurationProperty("Default", IsRequired = false, DefaultValue = 0)]
        public int Default
        {
            get { return (int)base["Default"]; }
            set { base["Default"] = value; }
        }

        [ConfigurationProperty("RepeatToAddr", IsRequired = false, DefaultValue = 0)]
        public int RepeatToAddr
        {
            get { return (int)base["RepeatToAddr"]; }
            set { base["RepeatToAddr"] = value; }
        }

        /// <summary>
        /// When the attributes are omitted, a bit shows as "1" when set and "0" when clear.
        /// </summary>
        [ConfigurationProperty("BitSetText", IsRequired = false, DefaultValue = "1")]
        public string BitSetText
        {
            get { return (string)base["BitSetText"]; }
            set { base["BitSetText"] = value; }
        }

        [ConfigurationProperty("BitClrText", IsRequired = false, DefaultValue = "0")]
        public string BitClrText
        {
            get { return (string)base["BitClrText"]; }
            set { base["BitClrText"] = value; }
        }

        [ConfigurationProperty("DisplayFormat", IsRequired = false, DefaultValue = "")]
        public string DisplayFormat
        {
            get { return (string)base["DisplayFormat"]; }
            set { base["DisplayFormat"] = value; }
        }

        [ConfigurationProperty("DoubleWordPart", IsRequired = false, DefaultValue = "")]
        public string DoubleWordPart
        {
            get { return (string)base["DoubleWordPart"]; }
            set { base["DoubleWordPart"] = value; }
        }

        /// <summary>
        /// Defaults to -1 when the attribute is absent, unlike the other int properties here, which
        /// default to 0 or higher.
        /// </summary>
        [ConfigurationProperty("DoubleWordSecondRegister", IsRequired = false, DefaultValue = -1)]
        public int DoubleWordSecondRegister
        {
            get { return (int)base["DoubleWordSecondRegister"]; }
            set { base["DoubleWordSecondRegister"] = value; }
        }

        [ConfigurationProperty("CounterMode", IsRequired = false, DefaultValue = 0)]
        public int CounterMode
        {
            get { return (int)base["CounterMode"]; }
            set { base["CounterMode"] = value; }
        }

        /// <summary>
        /// Reports the element as read-only to the configuration system, so assigning through the
        /// setters above raises a configuration error instead of storing a value.
        /// </summary>
        public override bool IsReadOnly()
        {
            return true;
        }
    }

    //*********************************************************
    internal class DeviceCommandPasswordElement : ConfigurationElement
    {
        /// <summary>
        /// Needed for the configuration system to build this element while reading, just like the
        /// register element's empty constructor.
        /// </summary>
        public DeviceCommandPasswordElement()
        {
        }

        /// <summary>
        /// Name is required, so a command entry with no Name attribute makes loading fail; the
        /// empty default is not a fallback for it.
        /// </summary>
        [ConfigurationProperty("Name", IsRequired = true, DefaultValue = "")]
        public string Name
        {
            get { return (string)base["Name"]; }
            set { base["Name"] = value; }
        }

        [ConfigurationProperty("Code", IsRequired = false, DefaultValue = 0)]
        public int Code
        {
            get { return (int)base["Code"]; }
            set { base["Code"] = value; }
        }

        /// <summary>
        /// Defaults to 0; the five ParNText properties below each default to an empty string when
        /// left out.
        /// </summary>
        [ConfigurationProperty("Npar", IsRequired = false, DefaultValue = 0)]
        public int Npar
        {
            get { return (int)base["Npar"]; }
            set { base["Npar"] = value; }
        }

        [ConfigurationProperty("Par1Text", IsRequired = false, DefaultValue = "")]
        public string Par1Text
        {
            get { return (string)base["Par1Text"]; }
            set { base["Par1Text"] = value; }
        }

        [ConfigurationProperty("Par2Text", IsRequired = false, DefaultValue = "")]
        public string Par2Text
        {
            get { return (string)base["Par2Text"]; }
            set { base["Par2Text"] = value; }
        }

        [ConfigurationProperty("Par3Text", IsRequired = false, DefaultValue = "")]
        public string Par3Text
        {
            get { return (string)base["Par3Text"]; }
            set { base["Par3Text"] = value; }
        }

        [ConfigurationProperty("Par4Text", IsRequired = false, DefaultValue = "")]
        public string Par4Text
        {
            get { return (string)base["Par4Text"]; }
            set { base["Par4Text"] = value; }
        }

        [ConfigurationProperty("Par5Text", IsRequired = false, DefaultValue = "")]
        public string Par5Text
        {
            get { return (string)base["Par5Text"]; }
            set { base["Par5Text"] = value; }
        }
    }

    //*********************************************************
    internal class DeviceDescriptorElement : ConfigurationElement
    {
        /// <summary>
        /// Used by the configuration system when it reads entries; the second constructor sets the
        /// key up front when an element is built in code.
        /// </summary>
        public DeviceDescriptorElement()
        {
        }

        /// <summary>
        /// Stores the given name as Name, which is the key attribute of this element.
        /// </summary>
        public DeviceDescriptorElement(string elementName)
        {
            Name = elementName;
        }

        /// <summary>
        /// IsKey makes Name the value that identifies this device entry, so two entries with the
        /// same Name are treated as the same element by a keyed collection.
        /// </summary>
        [ConfigurationProperty("Name", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string Name
        {
            get { return (string)base["Name"]; }
            set { base["Name"] = value; }
        }

        /// <summary>
        /// Required like Name, so a device entry without NetworkFunction fails when loaded,
        /// whatever the default says.
        /// </summary>
        [ConfigurationProperty("NetworkFunction", IsRequired = true, DefaultValue = 0)]
        public int NetworkFunction
        {
            get { return (int)base["NetworkFunction"]; }
            set { base["NetworkFunction"] = value; }
        }

        [ConfigurationProperty("ConnectionType", IsRequired = false, DefaultValue = 0)]
        public int ConnectionType
        {
            get { return (int)base["ConnectionType"]; }
            set { base["ConnectionType"] = value; }
        }

        [ConfigurationProperty("ConnectionConfig", IsRequired = false, DefaultValue = "")]
        public string ConnectionConfig
        {
            get { return (string)base["ConnectionConfig"]; }
            set { base["ConnectionConfig"] = value; }
        }

        [ConfigurationProperty("ShortName", IsRequired = false, DefaultValue = "")]
        public string ShortName
        {
            get { return (string)base["ShortName"]; }
            set { base["ShortName"] = value; }
        }

        [ConfigurationProperty("Description", IsRequired = false, DefaultValue = "")]
        public string Description
        {
            get { return (string)base["Description"]; }
            set { base["Description"] = value; }
        }

        /// <summary>
        /// If neither bound is given, the address range runs from 1 to 127 inclusive, taken from
        /// the two defaults.
        /// </summary>
        [ConfigurationProperty("MinAddress", IsRequired = false, DefaultValue = 1)]
        public int MinAddress
        {
            get { return (int)base["MinAddress"]; }
            set { base["MinAddress"] = value; }
        }

        [ConfigurationProperty("MaxAddress", IsRequired = false, DefaultValue = 127)]
        public int MaxAddress
        {
            get { return (int)base["MaxAddress"]; }
            set { base["MaxAddress"] = value; }
        }

        [ConfigurationProperty("ConfigSection", IsRequired = false, DefaultValue = "")]
        public string ConfigSection
        {
            get { return (string)base["ConfigSection"]; }
            set { base["ConfigSection"] = value; }
        }

        /// <summary>
        /// Defaults to 112 when the DeviceType attribute is not present.
        /// </summary>
        [ConfigurationProperty("DeviceType", IsRequired = false, DefaultValue = 112)]
        public int DeviceType
        {
            get { return (int)base["DeviceType"]; }
            set { base["DeviceType"] = value; }
        }
    }
}
