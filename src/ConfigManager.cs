/*
 * Loads the program's settings from a config file and exposes them through static members. The
 * static constructor calls Update, which clears the device list and message text. It then rebuilds
 * the translation text from the TRANSLATIONS section and the devices, signal limits and App values
 * from the ZMCONFIG section. GetDeviceRegisters and GetCommands read a caller-named device section
 * anew on every call. LanguageManager.GetAny consumes the Messages text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Windows.Forms;

namespace ZMonitor
{
    static class ConfigManager
    {
        #region Private Fields

        /// <summary>
        /// Stays null until UpdateConfig finds a ZMCONFIG section, so Devices can return null and
        /// FindDeviceDescriptorByname then returns null for every name.
        /// </summary>
        private static DeviceDescriptor[] device_list = null;
        /// <summary>
        /// Allocated once and refilled in place, so a caller holding the array sees later reloads;
        /// a reload that finds no ZMCONFIG section leaves the previous values (initially all zero).
        /// </summary>
        private static int[] rx_level_limits = new int[4];

        /// <summary>
        /// One "KEY_LANG = Text" line per TRANSLATIONS entry, joined with CRLF; empty when the
        /// section is absent or fails to load.
        /// </summary>
        private static string translation_messages;
        #endregion
        #region Public Properties
        /// <summary>
        /// Set only by UpdateConfig; stays 0 until a ZMCONFIG section has been read.
        /// </summary>
        public static int ModbusTimeout
        {
            get;
            private set;
        }

        public static int ModbusScanTimeout
        {
            get;
            private set;
        }

        public static string ConfigFileVersion
        {
            get;
            private set;
        }

        public static string ConfigContentVersion
        {
            get;
            private set;
        }

        #endregion


        /// <summary>
        /// Runs on first access to any member, so the settings are loaded before anything reads
        /// them.
        /// </summary>
        static ConfigManager()
        {
            Update();
        }

        /// <summary>
        /// Aggiorna le variabili interne del ConfigManager con i dati presi dal file di configurazione
        /// </summary>
        public static void Update()
        {
            // Clearing first means a reload without a usable ZMCONFIG leaves Devices null rather
            // than stale; the limits, timeouts and versions are not cleared and keep their prior
            // values.
            device_list = null;
            translation_messages = "";
            UpdateMessageList();
            UpdateConfig();
        }
        /// <summary>
        /// Lista delle periferiche da monitorare così come configurato
        /// </summary>
        public static DeviceDescriptor[] Devices
        {
            get { return device_list; }
        }

        public static int[] RxLevelLimits
        {
            get { return rx_level_limits; }
        }

        public static string Messages
        {
            get { return translation_messages; }
        }
        /// <summary>
        /// Returns the one device whose Name matches exactly. Single throws on zero or several
        /// matches, and the query throws when device_list is null; the catch turns all of these
        /// into null.
        /// </summary>
        public static DeviceDescriptor FindDeviceDescriptorByname(string name)
        {
            try
            {
                return (from x in device_list where x.Name == name select x).Single();
            }
            catch(Exception)
            {
                return null;
            }
        }

        #region Private Routines
        private static ConfigurationSection GetConfig(string section)
        {
            ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
            // GetFolderPath returns no trailing separator, hence the leading backslash before the
            // ZMonitor folder.
            configMap.ExeConfigFilename = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ZMonitor\ZMonitor.config";

            System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            ConfigurationSection locConfigSec = config.GetSection(section);

            // When the external file lacks the section, the executable's own .config file is
            // tried; a section found in neither place comes back null.
            if (locConfigSec == null)
            {
                config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                locConfigSec = config.GetSection(section);
            }
            // Callers cast with 'as', so a section of an unexpected type behaves like a missing
            // one.
            return locConfigSec;
        }

        private static void UpdateConfig()
        {
            try
            {
                ZMonitorConfigSection confZmonitor = GetConfig("ZMCONFIG") as ZMonitorConfigSection;
                if (confZmonitor != null)
                {
                    // Sized from the collection so each configured device keeps its position as
                    // its array index.
                    device_list = new DeviceDescriptor[confZmonitor.Devices.Count];
                    for (int j = 0; j < confZmonitor.Devices.Count; j++)
                    {
                        device_list[j] = new DeviceDescriptor(confZmonitor.Devices[j].Name,
                                                              confZmonitor.Devices[j].ShortName,
                                                              confZmonitor.Devices[j].Description,
                                                              confZmonitor.Devices[j].NetworkFunction,
                                                              confZmonitor.Devices[j].ConnectionType,
                                                              confZmonitor.Devices[j].ConnectionConfig,
                                                              confZmonitor.Devices[j].MinAddress,
                                                              confZmonitor.Devices[j].MaxAddress,
                                                              confZmonitor.Devices[j].ConfigSection,
                                                              confZmonitor.Devices[j].DeviceType);
                    }

                    // Copied positionally: SignalRxLevel1 into index 0 through SignalRxLevel4 into
                    // index 3.
                    rx_level_limits[0] = confZmonitor.RxSignalLimits.SignalRxLevel1;
                    rx_level_limits[1] = confZmonitor.RxSignalLimits.SignalRxLevel2;
                    rx_level_limits[2] = confZmonitor.RxSignalLimits.SignalRxLevel3;
                    rx_level_limits[3] = confZmonitor.RxSignalLimits.SignalRxLevel4;

                    ModbusTimeout = confZmonitor.App.ModbusTimeout;
                    ModbusScanTimeout = confZmonitor.App.ModbusScanTimeout;
                    ConfigFileVersion = confZmonitor.App.Version;
                    ConfigContentVersion = confZmonitor.App.ConfigVersion;
                }
            }
            catch (Exception)
            {

            }


        }

        private static void UpdateMessageList()
        {
            try
            {
                MessagesConfigSection confMessages = GetConfig("TRANSLATIONS") as MessagesConfigSection;
                if (confMessages != null)
                {
                    StringBuilder sb = new StringBuilder("");
                    foreach (MessageDescriptorElement d in confMessages.Messages)
                    {
                        // Key and language are upper-cased: Key "Msg_Start", Language "it", Text
                        // "Avvio" gives "MSG_START_IT = Avvio". This is the line format
                        // LanguageManager.GetFrom parses.
                        sb.AppendFormat("{0}_{1} = {2}\r\n", d.Key.ToUpper(), d.Language.ToUpper(), d.Text);
                    }
                    translation_messages = sb.ToString();
                }
            }
            catch (Exception e)
            {
                // Unlike UpdateConfig, a failure here is shown to the user; translation_messages
                // keeps the "" set by Update.
                MessageBox.Show("Eccezione nel caricamento della tabella TRANSLATIONS nel file di configurazione:\n\r" + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Builds the register list for one device section, reading the file on each call. It
        /// returns null when the section is missing or of another type. If an exception is raised
        /// after the list exists, the message is shown and the entries added so far are returned.
        /// </summary>
        public static DeviceRegisterDescriptor[] GetDeviceRegisters(string device_section)
        {
            List<DeviceRegisterDescriptor> lst = null;
            try
            {
                DeviceRegisterSection confDevice = GetConfig(device_section) as DeviceRegisterSection;
                if (confDevice != null)
                {
                    lst = new List<DeviceRegisterDescriptor>();
                    for (int j = 0; j < confDevice.Registers.Count; j++)
                    {
                        lst.Add(new DeviceRegisterDescriptor(confDevice.Registers[j].Name, 
                                                             confDevice.Registers[j].Address,
                                                             confDevice.Registers[j].Type,
                                                             confDevice.Registers[j].ShortDescription,
                                                             confDevice.Registers[j].LongDescription,
                                                             confDevice.Registers[j].Min,
                                                             confDevice.Registers[j].Max,
                                                             confDevice.Registers[j].BitSetText,
                                                             confDevice.Registers[j].BitClrText,
                                                             confDevice.Registers[j].DisplayFormat,
                                                             confDevice.Registers[j].DoubleWordPart,
                                                             confDevice.Registers[j].DoubleWordSecondRegister,
                                                             confDevice.Registers[j].CounterMode));
                        // A positive RepeatToAddr expands one entry into consecutive addresses.
                        // Address 10 with RepeatToAddr 12 adds the entry at 10 plus copies at 11
                        // and 12. If RepeatToAddr is not above Address, no copies are added.
                        if (confDevice.Registers[j].RepeatToAddr > 0)
                        {
                            string actual_name = confDevice.Registers[j].Name;
                            string actual_descr = confDevice.Registers[j].ShortDescription;
                            int actual_addr = confDevice.Registers[j].Address;
                            // Pre-increment skips the original address, which was already added
                            // above.
                            while (++actual_addr <= confDevice.Registers[j].RepeatToAddr)
                            {
                                // Each copy advances the previous copy's name and short
                                // description, so the tags step once per address.
                                actual_name = Utility.IncrementNumTag(actual_name);
                                actual_descr = Utility.IncrementNumTag(actual_descr);
                                lst.Add(new DeviceRegisterDescriptor(actual_name, actual_addr, confDevice.Registers[j].Type,
                                                                     actual_descr, confDevice.Registers[j].LongDescription,
                                                                     confDevice.Registers[j].Min, confDevice.Registers[j].Max,
                                                                     confDevice.Registers[j].BitSetText, confDevice.Registers[j].BitClrText,
                                                                     confDevice.Registers[j].DisplayFormat, confDevice.Registers[j].DoubleWordPart, 
                                                                     confDevice.Registers[j].DoubleWordSecondRegister,
                                                                     confDevice.Registers[j].CounterMode));
                            }
                        }

                    }
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return (lst == null ? null : lst.ToArray());
        }

        /// <summary>
        /// Creates one CommandDescriptor per Commands entry, in configuration order. It returns
        /// null when the section is missing or of another type. On an exception the message is
        /// shown and the array is returned as filled so far.
        /// </summary>
        public static CommandDescriptor[] GetCommands(string device_section)
        {
            CommandDescriptor[] comm = null;
            try
            {
                DeviceRegisterSection confDevice = GetConfig(device_section) as DeviceRegisterSection;
                if (confDevice != null)
                {
                    comm = new CommandDescriptor[confDevice.Commands.Count];
                    for (int j = 0; j < confDevice.Commands.Count; j++)
                    {
                        comm[j] = new CommandDescriptor(confDevice.Commands[j].Name,
                                                        confDevice.Commands[j].Code,
                                                        confDevice.Commands[j].Par1Text, 
                                                        confDevice.Commands[j].Par2Text,
                                                        confDevice.Commands[j].Par3Text,
                                                        confDevice.Commands[j].Par4Text,
                                                        confDevice.Commands[j].Par5Text);
                    }
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return comm;

        }
    }
}
