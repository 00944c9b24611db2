/*
 * Builds and sends device command sequences and gathers network settings through named device
 * registers. ZBNetworkSettings packs a channel, a PID and a 64-bit ExtPID into six 16-bit words.
 * Each public CP_ method passes a command code, optional parameters and a UI message to
 * SendCommand. SendCommand fills consecutively named command registers and hands them to the
 * device's Comm object as one write. GetNetworkSettings collects seven named registers into a
 * ZBNetworkSettings, taking whatever values those register objects currently hold; it starts no
 * communication itself.
 */
using System;
using System.Collections.Generic;

namespace ZMonitor.Core
{
    /// <summary>
    /// Wraps one 16-bit command parameter with no setter; SendCommand writes its Value into one
    /// command register.
    /// </summary>
    public class ZBParameter
    {
        private ushort  value;

        public ZBParameter(ushort v)
        {
            value = v;
        }

        public ushort Value
        {
            get
            {
                return value;
            }
        }
    }

    public class ZBNetworkSettings
    {
        /// <summary>
        /// False after the default constructor, which makes Parameters return null so SendCommand
        /// sends no settings words.
        /// </summary>
        private bool associated_to_network;
        /// <summary>
        /// Word order: [0] channel, [1] PID, [2..5] ExtPID from the lowest 16 bits to the highest.
        /// The register constructor and SendCommand's numbered register sequence both rely on this
        /// order.
        /// </summary>
        private ushort[] parameters = new ushort[6];
        
        public ZBNetworkSettings()
        {
            associated_to_network = false;
        }

        /// <summary>
        /// Splits extpID low word first: 0x0011223344556677 gives [2]=0x6677, [3]=0x4455,
        /// [4]=0x2233, [5]=0x0011, and ExtPID rebuilds the same value.
        /// </summary>
        public ZBNetworkSettings(ushort channel, ushort pID, ulong extpID)
        {
            associated_to_network = true;
            parameters[0] = channel;
            parameters[1] = pID;
            parameters[2] = (ushort)(extpID      );
            parameters[3] = (ushort)(extpID >> 16);
            parameters[4] = (ushort)(extpID >> 32);
            parameters[5] = (ushort)(extpID >> 48);
        }

        /// <summary>
        /// Expects at least seven registers in the order GetNetworkSettings builds them: status,
        /// channel, PAN ID, then the four ExtPID words from low to high.
        /// </summary>
        public ZBNetworkSettings(DeviceRegister[] reg_list)
        {
            associated_to_network = reg_list[0].ValueAsBool;
            parameters[0] = reg_list[1].Value;
            parameters[1] = reg_list[2].Value;
            parameters[2] = reg_list[3].Value;
            parameters[3] = reg_list[4].Value;
            parameters[4] = reg_list[5].Value;
            parameters[5] = reg_list[6].Value;
        }

        /// <summary>
        /// Builds a new array of six wrappers on each call, or returns null when not associated; a
        /// null here makes SendCommand take its no-parameter path.
        /// </summary>
        public ZBParameter[] Parameters
        {
            get
            {
                if (associated_to_network)
                {
                    ZBParameter[] i_param = new ZBParameter[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        i_param[i] = new ZBParameter(parameters[i]);
                    }
                    return i_param;
                }
                return null;
            }
        }

        public ushort Channel
        {
            get
            {
                return parameters[0];
            }
        }

        public ushort PID
        {
            get
            {
                return parameters[1];
            }
        }

        /// <summary>
        /// Each word is cast to ulong before shifting, because a shift done in 32-bit int
        /// arithmetic would lose the upper words.
        /// </summary>
        public ulong ExtPID
        {
            get
            {
                ulong extpid = parameters[2];
                extpid |= (ulong)parameters[3] << 16;
                extpid |= (ulong)parameters[4] << 32;
                extpid |= (ulong)parameters[5] << 48;
                return extpid;
            }
        }

    }

    public static class ZBCommUtility
    {
        static ZBCommUtility()
        {
        }

        /// <summary>
        /// Builds the register list in write order: the command code in COMMAND_PASSWORD1, each
        /// parameter in the next numbered register, then 1 in COMMAND_PASSWORD_ON as the last
        /// entry. Returns ERROR without sending if a required register is missing, though registers
        /// assigned before that point keep their new values. SUCCESS only means the list was handed
        /// to StartWrite.
        /// </summary>
        private static Result SendCommand(ZBDevice dev, ushort cmd, ZBParameter[] parameters, string ui_msg)
        {
            string                      reg_name;
            DeviceRegister              reg;
            List<DeviceRegister> reg_list = new List<DeviceRegister>();

            // --- Pass-password 1 ------------------------------------------------
            reg_name = "COMMAND_PASSWORD1";
            reg = dev.GetRegisterByName(reg_name);
            if (reg == null)
            {
                return Result.ERROR;
            }
            reg.AcceptPendingData();
            reg.Value = cmd;
            reg_list.Add(reg);
            //-------------------------------------------------------------------
            if ((parameters != null) && (parameters.Length > 0))
            {
                // --- Parameters ------------------------------------------------
                foreach (ZBParameter p in parameters)
                {
                    // The name advances for every slot, null or not, so a null parameter leaves
                    // its register untouched while later parameters keep their positions.
                    reg_name = Utility.IncrementNumTag(reg_name);
                    if (p != null)
                    {
                        reg = dev.GetRegisterByName(reg_name);
                        if (reg == null)
                        {
                            return Result.ERROR;
                        }
                        reg.AcceptPendingData();
                        reg.Value = p.Value;
                        reg_list.Add(reg);
                    }
                }
            }
            else
            {
                // With no parameters, the first parameter register is cleared to 0 if the device
                // has one; its absence is not an error.
                reg_name = Utility.IncrementNumTag(reg_name);
                reg = dev.GetRegisterByName(reg_name);
                if (reg != null)
                {
                    reg.AcceptPendingData();
                    reg.Value = 0;
                    reg_list.Add(reg);
                }
            }
            //-------------------------------------------------------------------

            // --- Pass-password On ------------------------------------------------
            reg = dev.GetRegisterByName("COMMAND_PASSWORD_ON");
            if (reg == null)
            {
                return Result.ERROR;
            }
            reg.AcceptPendingData();
            reg.Value = 1;
            reg_list.Add(reg);
            //-------------------------------------------------------------------

            // --- Send command and parameters ------------------------------------------------
            dev.Comm.StartWrite(reg_list.ToArray(), ui_msg);
            //-------------------------------------------------------------------

            return Result.SUCCESS;
        }

        public static Result CP_ResetDevice(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.RESET, null, "WRITE_COMMAND");
        }

        public static Result CP_OpenNetwork(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.OPEN_NET, null, PasswordCommands.OPEN_NETWORK.ToString());
        }
        
        public static Result CP_CloseNetwork(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.CLOSE_NET, null, PasswordCommands.CLOSE_NETWORK.ToString());
        }

        public static Result CP_Disassociation(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.DISASSOC, null, "WRITE_COMMAND");
        }

        public static Result CP_ChoseNetwork(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.START_NETWORK, null, "WRITE_COMMAND");
        }

        public static Result CP_SetNetwork(ZBDevice dev, ZBNetworkSettings netconfig)
        {
            // netconfig must not be null; an unassociated netconfig yields null Parameters and so
            // takes SendCommand's no-parameter path.
            return SendCommand(dev, (int)ConfigurationPassword.SET_NETWORK, netconfig.Parameters, "WRITE_COMMAND");
        }

        public static Result CP_BroadcastRouterDisassociation(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.ROUTER_DISASSOC, null, "WRITE_COMMAND");
        }

        public static Result CP_BroadcastRouterPing(ZBDevice dev)
        {
            return SendCommand(dev, (int)ConfigurationPassword.ROUTER_PING, null, "WRITE_COMMAND");
        }

        public static Result CP_GenericCommand(ZBDevice dev, ushort code, ZBParameter[] parameters)
        {
            // For the slave-address code, parameters and its first element must be non-null,
            // because the new address is put into the UI message.
            if (code  == (int)ConfigurationPassword.SET_SLAVE_ADDR)
            {
                return SendCommand(dev, code, parameters, "SET_MODBUS_ADDRESS:" + parameters[0].Value.ToString());
            }
            else
            {
                return SendCommand(dev, code, parameters, "WRITE_COMMAND");
            }
        }

        /// <summary>
        /// Only looks up the seven registers and copies their current values. settings stays null
        /// on any ERROR, including an exception thrown during a lookup.
        /// </summary>
        public static Result GetNetworkSettings(ZBDevice dev, out ZBNetworkSettings settings)
        {
            settings = null;

            DeviceRegister[] reg_read_list = new DeviceRegister[7];
            try
            {
                reg_read_list[0] = dev.GetRegisterByName("NETWORK_STATUS");
                if (reg_read_list[0] == null) { return Result.ERROR; }
                reg_read_list[1] = dev.GetRegisterByName("NETWORK_CHANNEL");
                if (reg_read_list[1] == null) { return Result.ERROR; }
                reg_read_list[2] = dev.GetRegisterByName("NETWORK_PANID");
                if (reg_read_list[2] == null) { return Result.ERROR; }
                reg_read_list[3] = dev.GetRegisterByName("NETWORK_EXTPANID1");
                if (reg_read_list[3] == null) { return Result.ERROR; }
                reg_read_list[4] = dev.GetRegisterByName("NETWORK_EXTPANID2");
                if (reg_read_list[4] == null) { return Result.ERROR; }
                reg_read_list[5] = dev.GetRegisterByName("NETWORK_EXTPANID3");
                if (reg_read_list[5] == null) { return Result.ERROR; }
                reg_read_list[6] = dev.GetRegisterByName("NETWORK_EXTPANID4");
                if (reg_read_list[6] == null) { return Result.ERROR; }
            }
            catch(Exception)
            {
                return Result.ERROR;
            }
            
            settings = new ZBNetworkSettings(reg_read_list);

            return Result.SUCCESS;
        }
    }
}
