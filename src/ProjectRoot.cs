/*
 * Holds the project's device tree and a flag for unsaved changes. Devices are added either under a
 * node or at the top level. Duplicates are rejected by a connection identifier built from the
 * address, the descriptor and the first-level gateway. Removal disposes a driver only when the
 * device's comm object owns it. Export writes the tree with register values and monitor settings,
 * followed by the custom-device archive, the monitor configuration and, if given, the logger
 * status, as indented UTF-8 XML. Import reads the stream twice: the first pass loads custom
 * devices so their descriptors exist, and the second rebuilds the tree element by element.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZMonitor.Core;
using ZMonitor.Logger;
using System.Xml.Serialization;

namespace ZMonitor
{
    public class ProjectRoot : TreeRoot<ZBDevice>
    {
        /// <summary>
        /// Set false by every successful add and every remove. Set true by ClearProject, by an
        /// export that completes, and by every import, even one that throws.
        /// </summary>
        private bool saved;

        public ProjectRoot(string name) : base(name)
        {
            saved = true;
        }

        public bool ToBeSaved
        {
            get { return !saved; }
        }

        #region ADD_DEVICE_TO_PROJECT

        /// <summary>
        /// Returns the new tree node. It returns null, with error set to MSG_ERROR_EXISTING_DEVICE,
        /// when a device with the same identifier already exists. A null parent adds the device at
        /// the top level with no gateway. On success, error carries the device's last error text,
        /// and the node is added even when that text is not empty.
        /// </summary>
        public TreeNode<ZBDevice> AddNewDeviceToProject(TreeNode<ZBDevice> parent, DeviceDescriptor desc, byte address, ZBCommCallback comm_cb, out string error)
        {
            // The gateway is the first-level node above parent, not parent itself. This way
            // devices nested deeper still get the top-level gateway for both the identifier and
            // the device.
            ZBDevice parent_gw = null;
            if (parent != null)
                parent_gw = parent.GetFirstLevelNode().Value;
            
            // Do not add twice the same device (gateway+slave address) 
            if (DeviceExist(address, desc, parent_gw))
            {
                error = "MSG_ERROR_EXISTING_DEVICE";
                return null;
            }
            
            ZBDevice dev;
            if (desc.NetFunction == Config.CommLibrary.USER_MODBUS_RTU)
            {
                // This cast requires a CustomDeviceDescriptor whenever NetFunction is
                // USER_MODBUS_RTU.
                dev = new GenericModbusDevice((CustomDeviceDescriptor)desc, address, parent_gw);
            }
            else
            {
                dev = new ZBConnectionDevice(desc, address, ConfigManager.GetDeviceRegisters(desc.ConfigSection), parent_gw);
            }
            
            // The callback is set before the device's error text is read. The importer reports any
            // non-empty text as an error for this device.
            dev.CommCallback = comm_cb;
            error = dev.LastErrorText;
            saved = false;
            if (parent != null)
                return parent.AddChild(dev);
            return this.AddChild(dev);
        }

        /// <summary>
        /// Returns false for null. Exceptions from disposing the driver are swallowed so that the
        /// removal still goes ahead. A device whose comm object does not own its driver leaves that
        /// driver open.
        /// </summary>
        public bool RemoveDeviceFromProject(TreeNode<ZBDevice> node)
        {
            if (node != null)
            {
                try
                {
                    // close gateway driver if necessary
                    if (node.Value.Comm != null && node.Value.Comm.DriverOwner)
                        node.Value.Comm.Driver.Dispose();
                }
                catch (Exception)
                {
                }
                
                saved = false;
                return this.RemoveChild(node);
            }
            
            return false;
        }

        public void ClearProject(string new_project_name)
        {
            // A snapshot is taken before removing anything, because removal changes the tree. It
            // is then walked from last to first.
            TreeNode<ZBDevice>[] lst = FlattenNodes().ToArray();
            for (int i = lst.Length - 1; i >= 0; i--)
            {
                RemoveDeviceFromProject(lst[i]);
            }

            Name = new_project_name;
            // A cleared project counts as saved.
            saved = true;
        }

        /// <summary>
        /// Single throws for zero matches and for several matches, so both cases return null, as
        /// does any other exception.
        /// </summary>
        public ZBDevice GetDeviceByIdentifier(string device_identifier)
        {
            try
            {
                var device_list = from dev_node in this.Flatten()
                                  where dev_node.Identifier == device_identifier
                                  select dev_node;
                return device_list.Single();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the Address of each device that Flatten yields from the first-level node above
        /// parent_node, keeping duplicates. Returns null for a null parent or on any exception.
        /// </summary>
        public static byte[] GetBusyIDs(TreeNode<ZBDevice> parent_node)
        {
            List<byte> id_list = new List<byte>();

            if (parent_node == null) return null;

            try
            {
                TreeNode<ZBDevice> gw_node = parent_node.GetFirstLevelNode();
                foreach (var dev in gw_node.Flatten())
                {
                    id_list.Add(dev.Address);
                }
                return id_list.ToArray();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Two devices clash when CreateConnectionIdentifier gives them the same identifier. If two
        /// matches are already present, GetDeviceByIdentifier returns null and this reports false.
        /// </summary>
        public bool DeviceExist(byte address, DeviceDescriptor desc, ZBDevice parent_gateway)
        {
            string dev_identifier = ZBDevice.CreateConnectionIdentifier(address, desc, parent_gateway);
            ZBDevice dev = GetDeviceByIdentifier(dev_identifier);
            return (dev != null);
        }

        #endregion
        
        
        #region XML LOAD / SAVE

        /// <summary>
        /// The project is marked saved only when the whole file was written.
        /// </summary>
        public void ExportToXml(string filename, DataMonitor logManager)
        {
            // An explicit Close happens on success, and the finally closes the writer again on
            // every path. If an exception occurs part way, a partial file is left behind and saved
            // keeps its value.
            XmlTextWriter xw = null;
            try
            {
                xw = new XmlTextWriter(filename, System.Text.Encoding.UTF8);
                xw.Formatting = Formatting.Indented;
                xw.Indentation = 4;
                xw.WriteStartDocument();
                xw.WriteStartElement("project");
                xw.WriteAttributeString("name", this.Name);
                
                // Device nodes come before the custom-device archive in the file. The importer
                // finds the archive in a separate first pass, so it does not need to come first.
                saveNodesToXml(this.Children, xw);
                
                DeviceArchiveManager.SaveToXml(xw);

                DataMonitorConfig.SaveToXml(xw);
                if (logManager != null)
                    logManager.SaveToXml(xw);
                
                xw.WriteEndElement();
                xw.Close();
                saved = true;
            }
            finally
            {
                if (xw != null)
                    xw.Close();
            }
        }

        /// <summary>
        /// Writes each node as a node element containing its registers and monitor elements and,
        /// recursively, its children, so the nesting in the file mirrors the tree. Only gateways
        /// get a connection attribute.
        /// </summary>
        private void saveNodesToXml(ReadOnlyCollection<TreeNode<ZBDevice>> nodes, XmlTextWriter xw)
        {
            foreach (TreeNode<ZBDevice> nd in nodes)
            {
                xw.WriteStartElement("node");
                xw.WriteAttributeString("device", nd.Value.Descriptor.Name);
                xw.WriteAttributeString("name", nd.Value.Descriptor.ShortName);
                xw.WriteAttributeString("address", nd.Value.Address.ToString());
                if (nd.Value.DeviceClass == DeviceClassEnum.GATEWAY)
                    xw.WriteAttributeString("connection", nd.Value.Descriptor.ConnectionConfig);
                saveRegistersToXml(nd.Value, xw);

                if (nd.Children.Count > 0)
                {
                    // descend to children
                    saveNodesToXml(nd.Children, xw);
                }
                xw.WriteEndElement();
            }
        }

        /// <summary>
        /// Splits the registers into contiguous runs starting at index i, and writes each run as
        /// one registers element with the first register's type and address, the run length and the
        /// encoded values. For example, 10 registers split into runs of 4 and 6 move i from 0 to 4
        /// to 10 and write two elements. GetContiguosRegisters must return at least one register
        /// for i to advance.
        /// </summary>
        private void saveRegistersToXml(ZBDevice dev, XmlTextWriter xw)
        {
            int  i = 0;
            while (i < dev.Registers.Length)
            {
                DeviceRegister[] regs = dev.GetContiguosRegisters(i);
                i += regs.Length;
                byte[] regValues = ZBDevice.GetRegistersValuesAsBin(regs);

                xw.WriteStartElement("registers");
                xw.WriteAttributeString("type", regs[0].TypeStr);
                xw.WriteAttributeString("start", regs[0].AddressStr);
                xw.WriteAttributeString("num", regs.Length.ToString());
                xw.WriteAttributeString("values", Utility.ByteArrayToString(regValues));
                xw.WriteEndElement();
            }

            // save monitor data
            ReadOnlyCollection<DeviceRegister> regList = dev.GetLogDataEntryRegisterList().ToList().AsReadOnly();
            // Only registers with at least one log data entry are written. The h, d, w and m
            // attribute groups appear only when that range exists, so their flag is always written
            // as 1.
            foreach(DeviceRegister reg in regList)
            {
                if (reg.LogDataEntries.Count > 0)
                {
                    xw.WriteStartElement("monitor");
                    xw.WriteAttributeString("id", reg.Descriptor.Identifier);
                    xw.WriteAttributeString("name", reg.LogDataEntryName);
                    xw.WriteAttributeString("min", reg.LogDataEntryRangeMin);
                    xw.WriteAttributeString("max", reg.LogDataEntryRangeMax);
                    if (reg.ExistLogDataEntryH)
                    {
                        xw.WriteAttributeString("h", reg.ExistLogDataEntryH ? "1" : "0");
                        xw.WriteAttributeString("hmin", reg.LogDataEntryHRangeMin);
                        xw.WriteAttributeString("hmax", reg.LogDataEntryHRangeMax);
                    }
                    if (reg.ExistLogDataEntryD)
                    {
                        xw.WriteAttributeString("d", reg.ExistLogDataEntryD ? "1" : "0");
                        xw.WriteAttributeString("dmin", reg.LogDataEntryDRangeMin);
                        xw.WriteAttributeString("dmax", reg.LogDataEntryDRangeMax);
                    }
                    if (reg.ExistLogDataEntryW)
                    {
                        xw.WriteAttributeString("w", reg.ExistLogDataEntryW ? "1" : "0");
                        xw.WriteAttributeString("wmin", reg.LogDataEntryWRangeMin);
                        xw.WriteAttributeString("wmax", reg.LogDataEntryWRangeMax);
                    }
                    if (reg.ExistLogDataEntryM)
                    {
                        xw.WriteAttributeString("m", reg.ExistLogDataEntryM ? "1" : "0");
                        xw.WriteAttributeString("mmin", reg.LogDataEntryMRangeMin);
                        xw.WriteAttributeString("mmax", reg.LogDataEntryMRangeMax);
                    }
                    xw.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Passes no log manager, so any DataMonitorStatus element in the text is ignored.
        /// </summary>
        public void ImportFromXmlString(string xmlcontent, ZBCommCallback comm_cb, out string import_error)
        {
            // UTF-8, which the reader takes for a text without an encoding declaration.
            byte[] xmlbytes = Encoding.UTF8.GetBytes(xmlcontent);
            MemoryStream stream = new MemoryStream(xmlbytes);

            ImportFromXmlStream(stream, comm_cb, null, out import_error);
        }

        /// <summary>
        /// Variant without a log manager, so DataMonitorStatus elements are ignored.
        /// </summary>
        public void ImportFromXml(string fileName, ZBCommCallback comm_cb, out string import_error)
        {
            // FileMode.Open requires an existing file. The stream is closed even if the import throws.
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
                ImportFromXmlStream(fs, comm_cb, null, out import_error);
        }

        /// <summary>
        /// Same as above, but restores the logger status into logManager when it is given.
        /// </summary>
        public void ImportFromXml(string fileName, ZBCommCallback comm_cb, ZMonitor.Logger.DataMonitor logManager, out string import_error)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open))
                ImportFromXmlStream(fs, comm_cb, logManager, out import_error);
        }

        /// <summary>
        /// The stream must be seekable, because it is read twice. The first pass only looks for
        /// CustomDevices and loads that archive, so custom descriptors exist before the nodes that
        /// use them are created. The second pass rebuilds the tree. import_error collects one
        /// message per failed device. Exceptions from the reader itself still reach the caller,
        /// after the finally has run.
        /// </summary>
        private void ImportFromXmlStream(Stream stream, ZBCommCallback comm_cb, ZMonitor.Logger.DataMonitor logManager, out string import_error)
        {
            XmlReader xr = null;
            StringBuilder import_error_sb = new StringBuilder("");
            try
            {
                xr = XmlReader.Create(stream);

                // load custom devices, if exist
                if (xr.ReadToFollowing("CustomDevices"))
                {
                    DeviceArchiveManager.LoadFromXml(xr.ReadSubtree());
                }

                xr.Close();
                // Rewinds for the second pass. A new reader is created because XmlReader only
                // moves forward.
                stream.Seek(0, SeekOrigin.Begin);
                xr = XmlReader.Create(stream);

                // The node that following node elements are added under, and that registers and
                // monitor elements apply to. Null means the top level.
                TreeNode<ZBDevice> cur_node = null;
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element)
                    {// handle device node
                        if (xr.Name == "project")
                        {
                            string proj_name = xr.GetAttribute("name");
                            if (proj_name != null)
                                this.Name = proj_name;
                        }

                        if (xr.Name == "node")
                        {
                            // Read first because an empty node element produces no EndElement.
                            // Such a node must therefore never become cur_node.
                            bool is_empty_element = xr.IsEmptyElement;
                            string desc_name = xr.GetAttribute("device");
                            string device_name = xr.GetAttribute("name");
                            string address = xr.GetAttribute("address");
                            string conn_config = xr.GetAttribute("connection");
                            if (desc_name != null && address != null)
                            {
                                try
                                {
                                    string error;
                                    // Returns a copy of the descriptor carrying the file's short
                                    // name and connection, or null when the name is unknown.
                                    DeviceDescriptor desc = GetDeviceDescriptorByName(cur_node, desc_name, device_name, conn_config);
                                    
                                    TreeNode<ZBDevice> new_node = AddNewDeviceToProject(cur_node, desc,
                                        Convert.ToByte(address), comm_cb, out error);
                                    // When the add returns a null node, a non-empty element sets
                                    // cur_node to null. Its registers and monitor elements are
                                    // then skipped, and nested nodes go to the top level.
                                    if (error != "")
                                        import_error_sb.AppendFormat("ERROR device={0}, address={1}:\r\n{2}\r\n", desc_name, address, error);
                                    if (!is_empty_element)
                                        cur_node = new_node;
                                }
                                catch (Exception ex)
                                {
                                    import_error_sb.AppendFormat("ERROR device={0}, address={1}:\r\n{2}\r\n", desc_name, address, ex.Message);
                                }
                            }
                            else
                            {
                                import_error_sb.AppendFormat("ERROR: Null device or address attribute!\r\n");
                            }
                        }
                        // Type is the integer value of DeviceRegisterType and start must fit in
                        // UInt16. Any parse or set failure skips this run without a message.
                        if (xr.Name == "registers" && cur_node != null)
                        {
                            string start_addr = xr.GetAttribute("start");
                            string num_reg = xr.GetAttribute("num");
                            string reg_type_str = xr.GetAttribute("type");
                            string regs_vals = xr.GetAttribute("values");
                            try
                            {
                                DeviceRegisterType reg_type = (DeviceRegisterType)(Convert.ToInt32(reg_type_str));
                                int num = Convert.ToInt32(num_reg);
                                UInt16 start = Convert.ToUInt16(start_addr);
                                byte[] values = Utility.StringToByteArray(regs_vals);
                                cur_node.Value.SetRegistersValuesAsBin(values, reg_type, start, num);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Absent attributes come back as null. An exception from the lookup or
                        // from any assignment skips this entry without a message.
                        if (xr.Name == "monitor" && cur_node != null)
                        {
                            string id = xr.GetAttribute("id");
                            string name = xr.GetAttribute("name");
                            string min = xr.GetAttribute("min");
                            string max = xr.GetAttribute("max");

                            string exist_h = xr.GetAttribute("h");
                            string hmin = xr.GetAttribute("hmin");
                            string hmax = xr.GetAttribute("hmax");
                            string exist_d = xr.GetAttribute("d");
                            string dmin = xr.GetAttribute("dmin");
                            string dmax = xr.GetAttribute("dmax");
                            string exist_w = xr.GetAttribute("w");
                            string wmin = xr.GetAttribute("wmin");
                            string wmax = xr.GetAttribute("wmax");
                            string exist_m = xr.GetAttribute("m");
                            string mmin = xr.GetAttribute("mmin");
                            string mmax = xr.GetAttribute("mmax");

                            try
                            {
                                DeviceRegister logged_reg = cur_node.Value.GetRegisterByID(id);

                                // Create LogDataEntry if new logged register
                                logged_reg.ExistLogDataEntry = true;

                                logged_reg.LogDataEntryName = name;
                                logged_reg.LogDataEntryRangeMin = min;
                                logged_reg.LogDataEntryRangeMax = max;

                                logged_reg.Logged = true;

                                // Only an attribute value of exactly 1 turns on an extra range, so
                                // an absent attribute leaves that range off.
                                if (exist_h == "1")
                                {
                                    logged_reg.ExistLogDataEntryH = true;
                                    logged_reg.LogDataEntryHRangeMin = hmin;
                                    logged_reg.LogDataEntryHRangeMax = hmax;
                                }
                                if (exist_d == "1")
                                {
                                    logged_reg.ExistLogDataEntryD = true;
                                    logged_reg.LogDataEntryDRangeMin = dmin;
                                    logged_reg.LogDataEntryDRangeMax = dmax;
                                }
                                if (exist_w == "1")
                                {
                                    logged_reg.ExistLogDataEntryW = true;
                                    logged_reg.LogDataEntryWRangeMin = wmin;
                                    logged_reg.LogDataEntryWRangeMax = wmax;
                                }
                                if (exist_m == "1")
                                {
                                    logged_reg.ExistLogDataEntryM = true;
                                    logged_reg.LogDataEntryMRangeMin = mmin;
                                    logged_reg.LogDataEntryMRangeMax = mmax;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        ////////////////////////// CUSTOM DEVICELIST

                        if (xr.Name == "CustomDevices")
                        {
                            // Already loaded in the first pass, so Skip moves past its subtree.
                            xr.Skip();
                        }

                        if (xr.Name == "DataMonitorConfig")
                        {
                            // ReadSubtree limits each loader to its own element.
                            DataMonitorConfig.LoadFromXml(xr.ReadSubtree());
                        }

                        // The logger status is restored only when a log manager was passed.
                        if (xr.Name == "DataMonitorStatus" && logManager != null)
                        {
                            logManager.LoadFromXml(xr.ReadSubtree());
                        }
                    }
                    else
                    {
                        if (xr.NodeType == XmlNodeType.EndElement)
                        {
                            if (xr.Name == "node")
                            {
                                // Leaving a top-level node sets cur_node to null, the top level,
                                // as top-level nodes have no parent. A top-level node whose add
                                // failed leaves cur_node null.
                                if (cur_node != null)
                                    cur_node = cur_node.Parent;
                            }
                            if (xr.Name == "root")
                            {
                                // A root end element returns to the top level.
                                cur_node = null;
                            }
                        }
                        else
                        {
                            if (xr.NodeType == XmlNodeType.None)
                            {
                                // None means the reader has nothing more to return.
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (xr != null)
                    xr.Close();
                // Set in the finally, so import_error is assigned on every normal return and saved
                // becomes true even when an exception escapes.
                import_error = import_error_sb.ToString();
                saved = true;
            }
        }

        /// <summary>
        /// Checks the direct parent node. Under a parent whose allowed children are custom Modbus
        /// devices, the descriptor comes from the custom archive; everywhere else, including at the
        /// top level, it comes from the built-in configuration. Either way a new descriptor object
        /// is returned, so setting the short name and connection from the file leaves the looked-up
        /// one untouched. Null attributes keep the original values.
        /// </summary>
        private static DeviceDescriptor GetDeviceDescriptorByName(TreeNode<ZBDevice> parentNode, string desc_name, string short_name, string conn_config)
        {
            // In case of USER_MODBUS, search descriptor in gateway custom device list
            if (parentNode != null && parentNode.Value.AllowedChildren == Config.CommLibrary.USER_MODBUS_RTU)
            {
                CustomDeviceDescriptor desc = DeviceArchiveManager.OpenDevice(desc_name);
                if (desc != null)
                {
                    CustomDeviceDescriptor copy = new CustomDeviceDescriptor(desc);
                    if (short_name != null)
                        copy.ShortName = short_name;
                    if (conn_config != null)
                        copy.ConnectionConfig = conn_config;
                    return copy;
                }
            }
            else
            {
                DeviceDescriptor desc = ConfigManager.FindDeviceDescriptorByname(desc_name);
                if (desc != null)
                {
                    DeviceDescriptor copy = new DeviceDescriptor(desc);
                    if (short_name != null)
                        copy.ShortName = short_name;
                    if (conn_config != null)
                        copy.ConnectionConfig = conn_config;
                    return copy;
                }
            }

            return null;
        }

        /// <summary>
        /// After a custom device's definition changes, this refreshes the register list of every
        /// other third-party device with the same descriptor name. The source device is excluded by
        /// reference. Exceptions are swallowed, including an invalid cast for a third-party device
        /// that is not a GenericModbusDevice.
        /// </summary>
        public void UpdateCustomDevicesRegisterList(ZBDevice change_source_device)
        {
            try
            {
                var qres = from dev_node in this.Flatten()
                            where (dev_node.DeviceClass == DeviceClassEnum.THIRD_PARTY) &&
                            (dev_node.Descriptor.Name == change_source_device.Descriptor.Name) &&
                            (object)dev_node != (object)change_source_device
                            select dev_node;

                foreach (GenericModbusDevice dev in qres)
                {
                    dev.UpdateRegisterList();
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Starts a read of the LAST_RX_LEVEL register on each device that is not third-party and
        /// whose CommOK is true, using READ_RX_LEVEL as the UI message. Devices without that
        /// register are skipped.
        /// </summary>
        public void UpdateAllDevicesSignalLevels()
        {
            var qres = from dev_node in this.Flatten()
                        where(dev_node.DeviceClass != DeviceClassEnum.THIRD_PARTY) && 
                        dev_node.CommOK
                        select dev_node;

            DeviceRegister reg;
            foreach (ZBDevice dev in qres)
            {
                reg = dev.GetRegisterByName("LAST_RX_LEVEL");
                if(reg != null)
                    dev.Comm.StartRead(new DeviceRegister[] { reg }, "READ_RX_LEVEL");
            }
        }
    }
}
