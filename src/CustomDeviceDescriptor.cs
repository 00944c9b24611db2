/*
 * Holds a user-defined device as a DeviceDescriptor with fixed base settings plus an editable list
 * of register descriptors. Every method that alters the list also raises the Changed flag, and
 * only an outside caller clears it. Registers are handed out as array copies, but they are looked
 * up and deleted by Identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZMonitor
{
    /// <summary>
    /// User defined device descriptor with registers
    /// </summary>
    public class CustomDeviceDescriptor: DeviceDescriptor
    {
        /// <summary>
        /// List of register descriptors
        /// </summary>
        private List<DeviceRegisterDescriptor> registers;
        /// <summary>
        /// registers has been changed by user (to be saved)
        /// </summary>
        private bool registers_changed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public CustomDeviceDescriptor(string name)
            : base(name, "", "", Config.CommLibrary.USER_MODBUS_RTU, 0, "", 1, 255, "", -1)
        {
            // The list starts empty and unchanged. The base arguments are fixed for every custom
            // device, so only the name varies.
            registers = new List<DeviceRegisterDescriptor>();
            registers_changed = false;
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="d"></param>
        public CustomDeviceDescriptor(CustomDeviceDescriptor d)
            : base(d.Name, "", "", Config.CommLibrary.USER_MODBUS_RTU, 0, "", 1, 255, "", -1)
        {
            // Only the name is taken from d. The list object itself is shared, so registers added
            // or removed through either descriptor appear in both.
            registers = d.registers;
            registers_changed = d.registers_changed;
        }

        /// <summary>
        /// Registers were changed to be saved
        /// </summary>
        public bool Changed { get { return registers_changed; } set { registers_changed = value; } }

        /// <summary>
        /// Register list
        /// </summary>
        public DeviceRegisterDescriptor[] RegistersDescriptors { 
            // Returns a fresh array, so editing it does not alter the stored list. To replace the
            // registers, assign the array back through the setter.
            get { return registers.ToArray(); } 
            set {
                registers.Clear();
                registers.AddRange(value);
                registers_changed = true;
            }
        }

        /// <summary>
        /// Delete all register descriptors
        /// </summary>
        public void RemoveRegistersDescriptors()
        {
            registers.Clear();
            registers_changed = true;
        }

        /// <summary>
        /// Add register descriptor
        /// </summary>
        /// <param name="addr">address</param>
        /// <param name="type">type</param>
        /// <param name="description">description</param>
        /// <returns></returns>
        public DeviceRegisterDescriptor AddRegisterDescriptor(int addr, int type, string description)
        {
            // Each call appends a new entry, even when a register with the same address already
            // exists.
            DeviceRegisterDescriptor reg_desc= new DeviceRegisterDescriptor("", addr, type, description, "", 0,0,"1","0","","",0,0);
            registers.Add(reg_desc);
            registers_changed=true;
            return reg_desc;
        }
        /// <summary>
        /// Delete register descriptor
        /// </summary>
        /// <param name="identifier">identifier</param>
        public void DeleteRegisterDescriptor(string identifier)
        {
            // Walks backwards so RemoveAt never shifts an entry that is still to be checked. Every
            // entry with the identifier is removed, and Changed is set only if one was found.
            for (int i = registers.Count - 1; i >= 0; i--)
            {
                if (registers[i].Identifier == identifier)
                {
                    registers.RemoveAt(i);
                    registers_changed = true;
                }
            }
        }

        /// <summary>
        /// Get register descriptor by identifier
        /// </summary>
        /// <param name="identifier">identifier</param>
        /// <returns></returns>
        public DeviceRegisterDescriptor GetRegisterDescriptor(string identifier)
        {
            try
            {
                // Returns the first match, or null when no register has this identifier.
                return registers.FirstOrDefault(x => x.Identifier == identifier);
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
