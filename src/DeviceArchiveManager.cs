/*
 * Keeps the in-memory catalogue of user-defined devices and moves it to and from XML. The static
 * constructor fills the catalogue from every matching file in the shared application-data folder
 * the first time the class is used. Editing goes through opened_device: NewDevice or OpenDevice
 * makes a descriptor current, callers add registers to it, and SaveDevice puts it in device_list
 * if its name is new. LoadFromXml drives the same sequence for each device element, and SaveToXml
 * writes the list back as CustomDevices/device/register elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.IO;

namespace ZMonitor
{
    /// <summary>
    /// Manager of user defined device descriptors
    /// </summary>
    static class DeviceArchiveManager
    {
        /// <summary>
        /// Next numeric suffix for generated CUSTOM_DEV names. It only grows, and only through
        /// UpdateProgressNumber.
        /// </summary>
        private static int progress_number=1;

        /// <summary>
        /// Device descriptors list
        /// </summary>
        private static List<CustomDeviceDescriptor> device_list=new List<CustomDeviceDescriptor>(32);
        /// <summary>
        /// Descriptor of recently opened or saved device
        /// </summary>
        private static CustomDeviceDescriptor opened_device=null;

        /// <summary>
        /// Runs before the first member access, so Devices already holds whatever the configuration
        /// files describe.
        /// </summary>
        static DeviceArchiveManager()
        {
            LoadFromConfigurationFiles();
        }

        /// <summary>
        /// Device array
        /// </summary>
        public static CustomDeviceDescriptor[] Devices
        {
            get { return device_list.ToArray(); }
        }

        /// <summary>
        /// Update number for appropriate generating new device names
        /// </summary>
        /// <param name="name">device name</param>
        public static void UpdateProgressNumber(string name)
        {
            if (name.StartsWith("CUSTOM_DEV"))
            {
                try
                {
                    // The text after the ten-character prefix must be an integer. For CUSTOM_DEV12
                    // the number is 12, and progress_number becomes 13 unless it is already
                    // larger. A suffix that is empty or not a number throws and leaves the counter
                    // unchanged.
                    int n = Convert.ToInt32(name.Substring(10));
                    if (n >= progress_number)
                    {
                        progress_number = n + 1;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Create and open new device descriptor
        /// </summary>
        /// <returns></returns>
        public static CustomDeviceDescriptor NewDevice()
        {
            // The counter is not advanced here, so calling NewDevice twice without SaveDevice
            // yields the same name. The device is not in device_list until SaveDevice runs.
            opened_device = new CustomDeviceDescriptor("CUSTOM_DEV" + progress_number);
            return opened_device;
        }
        /// <summary>
        /// Get exist descriptor with the name or generate new.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static CustomDeviceDescriptor NewDevice(string name)
        {
            // OpenDevice sets opened_device to the listed descriptor or to null, and that decides
            // the branch below.
            OpenDevice(name);

            if (opened_device == null)
            {
                opened_device = new CustomDeviceDescriptor(name);
            }
            else 
            { 
                // The listed descriptor is cleared in place, so a device loaded again replaces its
                // old registers instead of gaining duplicates. Clearing also sets its Changed
                // flag.
                opened_device.RemoveRegistersDescriptors(); 
            }
            return opened_device;
        }
        /// <summary>
        /// Save recently opened device descriptor
        /// </summary>
        /// <returns></returns>
        public static void SaveDevice()
        {
            if (opened_device == null) return;

            // An opened existing device is already in the list and was edited in place, so only a
            // new name is added. Adding it also moves the counter past any CUSTOM_DEV number in
            // that name.
            if (!DeviceNameExist(opened_device.Name))
            {
                device_list.Add(opened_device);
                UpdateProgressNumber(opened_device.Name);
            }
        }
        /// <summary>
        /// Check existence of device descriptor
        /// </summary>
        /// <param name="name">name of device descriptor</param>
        /// <returns></returns>
        public static bool DeviceNameExist(string name)
        {
            CustomDeviceDescriptor d=null;
            try
            {
                // Single throws both when no device has the name and when several do, so true
                // means exactly one match.
                d = device_list.Single(x => x.Name == name);
            }
            catch (Exception)
            {

            }
            return (d != null );
        }

        /// <summary>
        /// Проверить, существует ли параметр с заданным адресом для заданного устройства.
        /// </summary>
        /// <param name="device_name"></param>
        /// <param name="register_identifier"></param>
        /// <returns></returns>
        public static bool DeviceRegisterExist(string device_name, string register_identifier)
        {
            // Looked up without OpenDevice, so the opened device stays the one being edited.
            CustomDeviceDescriptor desc=device_list.SingleOrDefault(x => x.Name == device_name);
            if (desc==null) return false;
            DeviceRegisterDescriptor reg_desc = desc.GetRegisterDescriptor(register_identifier);
            
            return (reg_desc !=null );
        }

        /// <summary>
        /// Open device descriptor with the key
        /// </summary>
        /// <param name="name">name of device descriptor</param>
        /// <returns></returns>
        public static CustomDeviceDescriptor OpenDevice(string name)
        {
            try
            {
                // A failed lookup sets opened_device to null, so the previously opened device is
                // no longer current.
                opened_device = device_list.Single(x => x.Name == name);
            }
            catch (Exception)
            {
                opened_device = null;
            }
            return opened_device;
        }
        /// <summary>
        /// Get registers list of the device by its name
        /// </summary>
        /// <param name="name">name of the device</param>
        /// <returns></returns>
        public static DeviceRegisterDescriptor[] GetDeviceRegisters(string name)
        {
            // Goes through OpenDevice, so this query also changes the current device. The result
            // is a copy array, or null for an unknown name.
            CustomDeviceDescriptor d = OpenDevice(name);
            if (d != null) 
                return d.RegistersDescriptors;
            return null;
        }
        /// <summary>
        /// Save all device descriptors to Xml
        /// </summary>
        /// <param name="xw"></param>
        public static void SaveToXml(XmlTextWriter xw)
        {
            // With no devices, the CustomDevices element is not written at all, and
            // LoadFromConfigurationFiles then finds nothing to load.
            if (device_list.Count == 0) return;
            
            xw.WriteStartElement("CustomDevices");
            foreach (CustomDeviceDescriptor dev_desc in device_list)
            {
                xw.WriteStartElement("device");
                xw.WriteAttributeString("name", dev_desc.Name);
                foreach (DeviceRegisterDescriptor register_desc in dev_desc.RegistersDescriptors)
                {
                    xw.WriteStartElement("register");

                    xw.WriteAttributeString("address", register_desc.Address.ToString());
                    // Only address, type as an integer, and description are stored per register.
                    // These are the three attributes LoadFromXml reads back.
                    xw.WriteAttributeString("type", ((int)register_desc.Type).ToString());
                    xw.WriteAttributeString("description", register_desc.Description);
                    
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
           
        }

        /// <summary>
        /// Load all device descriptors from Xml
        /// </summary>
        /// <param name="reader"></param>
        public static void LoadFromXml(XmlReader reader)
        {
            try
            {
                CustomDeviceDescriptor device_desc=null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "device")
                        {
                            // An empty device element has no matching end element, so it must be
                            // saved here instead of in the EndElement branch.
                            bool empty=reader.IsEmptyElement;
                            string name = reader.GetAttribute("name");
                            if (name != null)
                            {
                                // NewDevice reuses and clears a device that already exists with
                                // this name. Device elements without a name are ignored.
                                device_desc=NewDevice(name);
                                if (empty) SaveDevice();
                            }
                        }
                        // Registers attach to the device most recently opened in this read. Any
                        // register before the first device element is dropped.
                        if (reader.Name == "register" && device_desc != null)
                        {
                            string str_addr = reader.GetAttribute("address");
                            string str_type = reader.GetAttribute("type");
                            string str_desc = reader.GetAttribute("description");
                            try
                            {
                                // A missing attribute converts to 0, while text that is not an
                                // integer throws and skips just this register. Adding registers
                                // marks the device Changed, so freshly loaded devices report
                                // changes.
                                int addr=Convert.ToInt32(str_addr);
                                int type=Convert.ToInt32(str_type);
                                if (str_desc == null) str_desc = "";
                                device_desc.AddRegisterDescriptor(addr, type, str_desc);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                         // Saving on the device end element adds the device with all registers
                         // read so far.
                         if (reader.Name == "device" && device_desc != null) SaveDevice();
                        }
                        else
                            if (reader.NodeType == XmlNodeType.None) 
                                break; // None - если reader не из файла!
                }
            }
            finally
            {
                // The reader is closed even when reading throws, so the caller must not use it
                // afterwards.
                reader.Close();
            }
        }

        /// <summary>
        /// Get the list of configuration files and ZMonitor Exchange files
        /// in C:\Documents and Settings\All Users\Application Data\ZMonitor directory
        /// </summary>
        /// <returns></returns>
        private static string[] GetCustomDevicesConfigFileList()
        {
            try
            {
                string file_dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ZMonitor\\";
                string[] files=Directory.GetFiles(file_dir, "*", SearchOption.TopDirectoryOnly);
                // Keeps .config and .zmx files but excludes ZMonitor.config and every name ending
                // in User.config, which includes the file ConfigManager writes. The comparison is
                // case-sensitive.
                IEnumerable<string> list = files.Where(x => 
                    (x.EndsWith(".config") || x.EndsWith(".zmx")) && 
                    !x.EndsWith("\\ZMonitor.config") && !x.EndsWith("User.config")
                    );
                return list.ToArray();
            }
            catch (Exception)
            {
            	// A missing or unreadable folder gives an empty list, so startup continues with no
            	// custom devices.
            	return new string[0];
            }
        }

        /// <summary>
        /// Load custom devices descriptors from all possible config files
        /// </summary>
        public static void LoadFromConfigurationFiles()
        {
            string[] files = GetCustomDevicesConfigFileList();
            foreach (string file in files)
            {
                XmlReader reader = null;
                try
                {
                    reader = XmlReader.Create(file);
                    // Only the first CustomDevices element of each file is read. Files are
                    // processed in the order Directory.GetFiles returns them, so a device named in
                    // several files ends up with the registers of the last one.
                    if (reader.ReadToFollowing("CustomDevices")) LoadFromXml(reader.ReadSubtree());
                    reader.Close();
                }
                catch (Exception)
                {
                    // A file that cannot be read or is not well-formed XML is skipped.
                }
                finally
                {
                    // Covers the exception path; on success the reader has already been closed
                    // above.
                    if (reader != null) reader.Close();
                }
            }
        }
    }
}
