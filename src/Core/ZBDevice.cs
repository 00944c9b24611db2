/*
 * Models a device reached over a ZBComm link and keeps the device's register list, its
 * read/write/refresh state and its last communication error. ZBDevice builds DeviceRegister
 * objects from descriptors and starts reads and writes through comm. Completion and error messages
 * come back through ForwardCommCallback, which updates the error fields, refreshing and
 * wait_update before passing the message on to the user callback tagged with the device's
 * Identifier. ZBConnectionDevice opens its own link when its descriptor marks it as a gateway, and
 * otherwise shares the link of its parent gateway. GenericModbusDevice always shares the parent
 * link and lets registers be added, removed or rebuilt at run time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZMonitor.Logger;
using System.Linq;

namespace ZMonitor.Core
{
    /**********************************************************************
     *                              ZBDevice                              *
     **********************************************************************/
    public abstract class ZBDevice
    {
        protected byte address;
        protected List<DeviceRegister> registers;
        protected ZBDevice parentGateway;

        /// <summary>
        /// Stays null until a subclass constructor creates it, so every member that uses it checks
        /// for null or assumes the device was built with a link.
        /// </summary>
        protected ZBComm comm;
        /// <summary>
        /// User callback; ForwardCommCallback calls it after it has updated this object's own
        /// state.
        /// </summary>
        protected ZBCommCallback comm_callback;

        /// <summary>
        /// True while a READALL read is in progress; ForwardCommCallback clears it when an END#
        /// message with MSG=READALL arrives.
        /// </summary>
        protected bool refreshing;
        /// <summary>
        /// Starts true and is cleared only after a READALL in which every register succeeded, so it
        /// marks a device whose values have not yet been fully read.
        /// </summary>
        protected bool wait_update;

        /// <summary>
        /// 0 means no error; ForwardCommCallback takes it from ERROR_NUM, the subclass constructors
        /// set 1 when the link could not be set up, and CommOK treats -1 as a lost link.
        /// </summary>
        protected int last_comm_error;
        protected string last_error_string;

        public ZBDevice( byte addr, DeviceRegisterDescriptor[] regsdesc, ZBDevice parent_gateway )
        {
            address = addr;
            comm_callback = null;
            parentGateway = parent_gateway;

            registers = new List<DeviceRegister>(128);

            // A null descriptor array leaves the device with no registers, and ReadAllRegisters
            // then does nothing.
            if( regsdesc != null )
                for( int i=0; i < regsdesc.Length; i++ )
                    registers.Add( new DeviceRegister( regsdesc[i], this ) );

            wait_update = true;
            refreshing = false;

            comm = null;
        }
        public abstract string Description { get; }
        public abstract string CustomDescription { get; }
        public abstract DeviceClassEnum DeviceClass { get; }
        public abstract byte AllowedChildren { get; }
        public abstract DeviceDescriptor Descriptor { get; set; }

        public byte Address
        {
            get { return address; }
            set 
            { 
                address = value;
                // Keeps the link's target address equal to the device address, so later reads and
                // writes go to the new address.
                if( comm != null ) comm.Address = value;
            }
        }

        public List<DeviceRegister> RegistersList { get { return registers; } }
        public DeviceRegister[] Registers { get { return registers.ToArray(); } }

        public ZBComm Comm { get { return comm; } }

        public bool WaitUpdate { get { return wait_update; } set { wait_update = value; } }
        /// <summary>
        /// True only when a link exists, its driver is connected and the last error was not -1;
        /// other non-zero error codes still count as OK.
        /// </summary>
        public bool CommOK { get { return (comm != null) && comm.Driver.Connected && (last_comm_error != -1); } }
        public int LastCommError { get { return last_comm_error; } }
        public string LastErrorText { get { return last_error_string; } }

        public ZBCommCallback CommCallback
        {
            get { return comm_callback; }
            set
            {
                comm_callback = value;
                // The link always calls ForwardCommCallback, so error and refresh state are
                // updated before the user callback runs; with no link yet, the callback is stored
                // but not hooked up.
                if( comm != null )
                    comm.Callback = new ZBCommCallback( ForwardCommCallback );
            }
        }

        public string Identifier
        {
            get
            {
                // Without a link, gateway ID 0 and connection text NULL are used, so an
                // unconnected device still has an identifier.
                if( (comm != null)&&(comm.Driver != null) )
                    return CreateConnectionIdentifier( Address, comm.Driver.ID, comm.Driver.ConnectionConfig.ConnectionDescription );
                else
                    return CreateConnectionIdentifier( Address, 0, "NULL" );
            }
        }
        public static string CreateConnectionIdentifier( byte address, byte gwID, string conn_desc )
        {
            // For example address 5, gateway ID 2 and connection text X give: ID=5 GWID=2
            // GWCONN="X".
            return "ID=" + address + " GWID=" + gwID + " GWCONN=\"" + conn_desc +"\"";
        }
        public static string CreateConnectionIdentifier(byte address, DeviceDescriptor desc, ZBDevice parent_gateway)
        {
            // A device with no parent gateway is its own gateway, so its address is also used as
            // the gateway ID and the connection text comes from its descriptor; otherwise the
            // parent's driver ID and connection text are used.
            if( parent_gateway == null ) 
                return CreateConnectionIdentifier( address, address, CommConfig.GetConnectionDescription( desc.ConnectionType, desc.ConnectionConfig) );
            else
                return CreateConnectionIdentifier( address, parent_gateway.Comm.Driver.ID, parent_gateway.Comm.Driver.ConnectionConfig.ConnectionDescription );
        }

        public ZBDevice ParentGateway { get { return parentGateway; } }

        public void ReadAllRegisters()
        {
            if( (comm != null) && comm.Driver.Connected )
            {
                // A READALL already in progress, or an empty register list, means no new read is
                // started.
                if( refreshing || (registers == null) || (registers.Count == 0) )
                    return;
                last_comm_error = 0;
                last_error_string = "";
                refreshing = true;
                // The READALL tag is matched in ForwardCommCallback to clear refreshing and
                // wait_update.
                comm.StartRead( Registers, "READALL" );
            }
        }

        public void WritePendingRegisters( string ui_msg )
        {
            if( ((comm != null)) && (comm.Driver.Connected) )
            {
                if( registers == null )
                    return;

                // Only registers holding data that has not yet been confirmed are sent; StartWrite
                // is called even when none are pending.
                List<DeviceRegister> regs = new List<DeviceRegister>();
                foreach( DeviceRegister r in registers )
                    if (r.WaitPendingConfirm)
                        regs.Add(r);
                comm.StartWrite(regs.ToArray(), ui_msg);
            }        
        }

        public void ConfirmPendingRegisters()
        {
            if( registers != null )
                foreach( DeviceRegister r in registers )
                    r.AcceptPendingData();
        }

        public void RejectPendingRegisters()
        {
            if( registers != null )
                foreach( DeviceRegister r in registers )
                    r.RejectPendingData();
        }

        public DeviceRegister GetRegisterByAddr( DeviceRegisterType type, ushort address )
        {
            // Type and address are joined into the same identifier form the descriptors use, so
            // this is a lookup by identifier.
            return GetRegisterByID( DeviceRegisterDescriptor.CreateIdentifier((int)type, address) );
        }

        public DeviceRegister GetRegisterByID( string identifier )
        {
            try
            {
                // Single throws when no register matches or when more than one does; both cases
                // return null here.
                return registers.Single(x => x.Descriptor.Identifier == identifier);
            }
            catch
            {
                return null;
            }
        }

        public DeviceRegister GetRegisterByName(string nome)
        {
            if (string.IsNullOrEmpty(nome))
                return null;
            try
            {
                // As with identifiers, a missing or duplicated name yields null instead of an
                // exception.
                return registers.Single(x => x.Descriptor.Name == nome);
            }
            catch
            {
                return null;
            }
        }

        public int GetValue(string register_name)
        {
            DeviceRegister r = GetRegisterByName( register_name );
            // -1 is returned for an empty name or a register that is missing or duplicated.
            if( r != null )
                return r.Value;
            else
                return -1;
        }

        // --------- commm callback ------------
        private void ForwardCommCallback( Object state )
        {
            string state_string = "";
            try
            {
                // A state that is not a string becomes null, so StartsWith throws and the catch
                // below skips all parsing.
                state_string = state as string;

                if( state_string.StartsWith( "ERROR#" ) )
                {
                    // The part after the first '#' is a key/value text read with the Utility
                    // config helpers.
                    string error_string = state_string.Substring( state_string.IndexOf( '#' ) + 1 );
                    last_comm_error = Utility.GetConfigIntValue( error_string, "ERROR_NUM", 0 );
                    last_error_string = Utility.GetConfigStringValue( error_string, "ERROR_TEXT", "" );
                }
                if( state_string.StartsWith( "END#" ) )
                {
                    string end_string = state_string.Substring( state_string.IndexOf( '#' ) + 1 );
                    
                    string msg_id = Utility.GetConfigStringValue( end_string, "MSG", "" );
                    int regOK = Utility.GetConfigIntValue( end_string, "REG_OK", 0 );
                    int regTOT = Utility.GetConfigIntValue( end_string, "REG_TOT", 0 );

                    // refreshing is cleared on every READALL end, even one with failed registers,
                    // so a new full read can be started later.
                    if( msg_id == "READALL" )
                        refreshing = false;

                    // Only a fully successful transfer clears the error fields, and only a fully
                    // successful READALL clears wait_update; a partial result keeps any error set
                    // by an earlier ERROR# message.
                    if( regOK == regTOT )
                    {
                        if( (wait_update == true) && (msg_id == "READALL") )
                            wait_update = false;

                        last_comm_error = 0;
                        last_error_string = "";
                    }
                }

            }
            catch( Exception )
            {
            }

            if( comm_callback != null )
            {
                try
                {
                    // The identifier is put before the first '#': END#MSG=READALL... becomes
                    // END#ID=5 GWID=2 GWCONN="X"#MSG=READALL....
                    string changed_state = state_string.Insert( state_string.IndexOf('#'), "#" + Identifier  );
                    comm_callback.Invoke( changed_state );
                }
                catch( Exception )
                {
                    // When the state cannot be tagged (not a string, or no '#', so Insert gets
                    // index -1), the original state object is passed on unchanged.
                    comm_callback.Invoke( state );
                }
            }
        }

        // --------- bin functions ------------------
        public DeviceRegister[] GetContiguosRegisters( int from_index )
        {
            if( (registers != null) && (from_index < registers.Count) )
            {
                DeviceRegisterType type;
                int from_addr, num_regs;
                int i;
     
                // Counts a run that starts at from_index. It grows while each next register has
                // the next address and the same type: with addresses 10, 11, 12, 15 from index 0
                // the run is 3. The run depends on the list order, and an out-of-range from_index
                // gives an empty array.
                from_addr = Registers[from_index].Descriptor.Address;
                num_regs = 1;
                type = Registers[from_index].Type;

                for( i = from_index + 1; i < Registers.Length; i ++ )
                { 
                    if( (Registers[i].Descriptor.Address == (from_addr+num_regs)) && (Registers[i].Type == type) )
                        num_regs ++;
                    else
                        break;
                }

                // The run is copied from the list in its current order, so the result starts with
                // the register at from_index.
                DeviceRegister[] ret = new DeviceRegister[num_regs];

                for( i = 0; i < num_regs; i++ )
                    ret[i] = Registers[i + from_index];

                return ret;
            }
            return new DeviceRegister[0];
        }

        public static byte[] GetRegistersValuesAsBin( DeviceRegister[] regs )
        {
            List <byte> buff = new List<byte>();
            int bitOff = 0;
            byte boolByte = 0;
            foreach( DeviceRegister r in regs )
            {
                // Boolean registers are packed eight to a byte, the first one in the most
                // significant bit: true, false, true gives 0xA0.
                if( r.IsBoolean )
                {
                    if( r.ValueAsBool ) 
                        boolByte |= (byte) (1 << (7-bitOff));
                    bitOff ++;
                    if( bitOff == 8 )
                    {
                        buff.Add( boolByte );
                        boolByte = 0;
                        bitOff = 0;
                    }
                }
                else
                {
                    // A value register closes the pending partial bool byte, so a later bool
                    // group starts from a fresh byte.
                    if( bitOff > 0 )
                    {
                        buff.Add( boolByte );
                        boolByte = 0;
                        bitOff = 0;
                    }
                    // Value is a ushort: two bytes in machine byte order, as
                    // SetRegistersValuesAsBin reads them back.
                    buff.AddRange( BitConverter.GetBytes( r.Value ) );
                }
            }
            // A bool group that does not fill a byte is still written, with its unused low bits
            // set to zero.
            if( bitOff > 0 ) buff.Add( boolByte );
            return buff.ToArray();
        } 

        public int SetRegistersValuesAsBin( byte[] buffer, DeviceRegisterType type, ushort from_address, int num_registes )
        {
            int byteOff = 0;
            int bitOff = 0;
            ushort byteAddr = from_address;
            int cReg = 0;
            int cRegOk = 0;

            // Stops when either the buffer or the requested count runs out. Addresses advance by
            // one per register whether or not a register exists there, so gaps in the list still
            // use their share of the buffer.
            while( (byteOff < buffer.Length) && (cReg < num_registes) )
            {
                DeviceRegister r = GetRegisterByAddr( type, byteAddr );
                // The requested type decides the layout for the whole buffer: one bit per register
                // for bool types, two bytes per register for all others.
                if( (type == DeviceRegisterType.R_BOOL)||(type == DeviceRegisterType.RW_BOOL) )
                {
                    if( r != null )
                    {
                        // Reads bits from most to least significant, the reverse of
                        // GetRegistersValuesAsBin's packing order: from_address 100 with byte 0xA0
                        // sets 100 true, 101 false and 102 true.
                        if( (buffer[byteOff] & (1 << (7-bitOff))) != 0 )
                            r.SetValue( true );
                        else
                            r.SetValue( false );
                        cRegOk ++;
                    }
                    cReg ++;
                    bitOff ++;
                    byteAddr ++;
                    if( bitOff == 8 )
                    {
                        byteOff ++;
                        bitOff = 0;
                    }
                }
                else
                {
                    // BitConverter reads in machine byte order, the same order
                    // GetRegistersValuesAsBin writes.
                    ushort val = BitConverter.ToUInt16( buffer, byteOff );
                    if( r != null )
                    {
                        r.SetValue( val );
                        cRegOk ++;
                    }
                    byteOff += 2;
                    cReg ++;
                    byteAddr ++;
                }
            }
            // The count covers only registers that were found and set, so it can be lower than the
            // number of slots read.
            return cRegOk;
        }

        // ---------- logger support ----------
        public DeviceRegister[] GetLoggedRegisters()
        {
            var logged = from r in registers where r.Logged == true select r;
            return logged.ToArray();
        }

        public void ReadLoggedRegisters( string ui_msg)
        {
            // Uses comm without a null check, so it needs a device that has a link.
            comm.StartRead( GetLoggedRegisters(), ui_msg);
        }

        public void ReadSensorsValidityRegisters( )
        {
            // Registers are picked by name prefix, and the read is tagged READ, so refreshing and
            // wait_update are not changed when it ends.
            comm.StartRead( registers.Where( d => d.Descriptor.Name.StartsWith("SENSOR_VALID_") ).ToArray(), "READ" );
        }

        public void ReadSensorsPresenceRegisters()
        {
            comm.StartRead(registers.Where(d => d.Descriptor.Name.StartsWith("SENSOR_PRESENCE_")).ToArray(), "READ");
        }

        public IEnumerable<DataEntry> GetLogDataEntryList()
        {
            // For a doubled register only the low part is kept, so each pair adds its log entries
            // once; the query is run each time the result is enumerated.
            return from r in registers
                   where r.Descriptor.IsDoubledRegister == false || r.Descriptor.IsLowPartOfDoubledRegister
                   from e in r.LogDataEntries
                   select e;
        }

        public IEnumerable<DeviceRegister> GetLogDataEntryRegisterList()
        {
            // Same filter as GetLogDataEntryList, limited to logged registers and returning the
            // registers instead of their entries.
            return from r in registers
                   where r.Logged && (r.Descriptor.IsDoubledRegister == false || r.Descriptor.IsLowPartOfDoubledRegister) 
                   select r;
        }
    }

    /**********************************************************************
                             ZBConnectionDevice
     **********************************************************************/
    public class ZBConnectionDevice : ZBDevice
    {
        private DeviceDescriptor descriptor;
        private CommandDescriptor[] additional_commands;
        private bool canCheckValidity;

        public ZBConnectionDevice( DeviceDescriptor desc, byte addr, DeviceRegisterDescriptor[] regsdesc, ZBDevice parent_gateway )
            : base( addr, regsdesc, parent_gateway)
        {
            // descriptor must be set before OpenComm, because OpenComm reads DeviceClass, which
            // reads descriptor.NetFunction.
            descriptor = desc;
            additional_commands = ConfigManager.GetCommands( desc.ConfigSection );
            OpenComm( parent_gateway );

            last_error_string = ((comm == null) ? ("Unable to create a comunication driver for the device!") : (comm.error));
            // Any error text from link creation counts as error 1; an empty text means no error.
            last_comm_error = last_error_string == "" ? 0 : 1;
            canCheckValidity = false;
        }

        private void OpenComm( ZBDevice parent_gateway )
        {
            // A gateway opens its own link from its descriptor. Other devices share the parent
            // gateway's link at their own address, and they have no link when the parent or its
            // link is missing.
            if( DeviceClass == DeviceClassEnum.GATEWAY )
                comm = new ZBComm( descriptor.ConnectionType, descriptor.ConnectionConfig, address );
            else
                if( (parent_gateway != null)&&(parent_gateway.Comm != null) ) 
                    comm = new ZBComm( parent_gateway.Comm, address ); 
        }

        public void RestartComm()
        {
            if( comm != null )
            {
                // Resetting also sets wait_update again, so the device counts as not refreshed
                // until the next fully successful READALL.
                comm.Reset( descriptor.ConnectionType, descriptor.ConnectionConfig, address );
                last_error_string = "";
                last_comm_error = 0;
                wait_update = true;
            }
        }

        public override DeviceClassEnum DeviceClass
        {
            // The GATEWAY bit is tested first, so a descriptor with both bits set counts as a
            // gateway; with neither bit set it is a plain device.
            get { return ( (descriptor.NetFunction & (byte)Definitions.NetworkFunction.GATEWAY) == (byte)Definitions.NetworkFunction.GATEWAY ) ? DeviceClassEnum.GATEWAY : ( ( (descriptor.NetFunction & (byte)Definitions.NetworkFunction.BRIDGE) == (byte)Definitions.NetworkFunction.BRIDGE ) ? DeviceClassEnum.ZB_BRIDGE : DeviceClassEnum.ZB_DEVICE ); }
        }

        public override byte AllowedChildren
        {
            // Uses the same bit order as DeviceClass: a gateway returns 14, a bridge returns
            // USER_MODBUS_RTU, and any other device returns 0.
            get { return ( (descriptor.NetFunction & (byte)Definitions.NetworkFunction.GATEWAY) == (byte)Definitions.NetworkFunction.GATEWAY ) ? (byte)14 : ( (descriptor.NetFunction & (byte)Definitions.NetworkFunction.BRIDGE) == (byte)Definitions.NetworkFunction.BRIDGE ) ? Config.CommLibrary.USER_MODBUS_RTU : (byte) 0 ; }
        }

        public override DeviceDescriptor Descriptor
        {
            get { return descriptor; }
            set 
            {
                // The comparison is made before the descriptor is replaced; RestartComm must run
                // after the new one is stored, because it reads the connection settings from
                // descriptor.
                bool ricrea_comm = (value.ConnectionConfig != Descriptor.ConnectionConfig) || (value.ConnectionType != Descriptor.ConnectionType);

                descriptor = value;

                if( ricrea_comm )
                    RestartComm();
            }
        }

        public override string Description
        {
            get { return Descriptor.ShortName + " (" + Descriptor.Name + " ID=" + Address + ")"; }
        }
        public override string CustomDescription
        {
            get { return Descriptor.ShortName + " (" + Address + ")"; }
        }

        public int LastRxSignalLevel
        {
            // Gives -1 when the device has no register with this name.
            get { return GetValue( "LAST_RX_LEVEL" ); }
        }

        public bool NetworkOpen
        {
            get { return (GetValue( "NETWORK_OPEN" ) != 0); }
        }

        public CommandDescriptor[] AdditionalCommands { get { return additional_commands; } }

        public bool CanCheckValidity { get { return canCheckValidity; } set { canCheckValidity = value; } }
    }


    /**********************************************************************
                             GenericModbusDevice
     **********************************************************************/
    public class GenericModbusDevice : ZBDevice
    {
        private CustomDeviceDescriptor descriptor;
        public GenericModbusDevice(CustomDeviceDescriptor desc, byte addr, ZBDevice parent_gateway )
            : base( addr, desc.RegistersDescriptors, parent_gateway )
        {
            descriptor = desc;
            // A generic device never opens its own link; without a parent gateway link it has none
            // and reports the creation error.
            if( (parent_gateway != null) &&(parent_gateway.Comm != null) )
                comm = new ZBComm( parent_gateway.Comm, addr );
            
            last_error_string = ((comm == null)?("Unable to create a comunication driver for the device!"):(comm.error));
            last_comm_error = last_error_string == "" ? 0 : 1;
        }

        public override DeviceClassEnum DeviceClass
        {
            get { return DeviceClassEnum.THIRD_PARTY; }
        }

        public override byte AllowedChildren
        {
            get { return 0; }
        }

        public override DeviceDescriptor Descriptor
        {
            get { return descriptor; }
            // A descriptor that is not a CustomDeviceDescriptor throws InvalidCastException here.
            set { descriptor = (CustomDeviceDescriptor)value; }
        }
        public override string Description
        {
            get { return Descriptor.ShortName + " (" + Descriptor.Name + " ID=" + Address + ")"; }
        }
        public override string CustomDescription
        {
            get { return Descriptor.ShortName + " (" + Address + ")"; }
        }

        public DeviceRegister AddRegisterDescriptor(int addr, int type, string description)
        {
            // The descriptor and the live register list are both updated, so UpdateRegisterList
            // would rebuild the same register later.
            DeviceRegisterDescriptor rdesc = descriptor.AddRegisterDescriptor(addr, type, description);
            DeviceRegister reg = new DeviceRegister( rdesc, this);
            registers.Add(reg);
            // Sorting uses DeviceRegister's own ordering, which GetContiguosRegisters depends on
            // to find runs of adjacent addresses.
            registers.Sort();
            return reg;
        }

        public DeviceRegister RemoveRegisterDescriptor(string identifier)
        {
            // The descriptor entry is deleted first and the live register is looked up afterwards;
            // an unknown identifier returns null, and removing null leaves the list unchanged.
            descriptor.DeleteRegisterDescriptor(identifier);
            DeviceRegister reg = GetRegisterByID(identifier);
            registers.Remove(reg);
            return reg;
        }

        public void UpdateRegisterList()
        {
            if(descriptor.RegistersDescriptors != null )
            { 
                // All existing DeviceRegister objects, and any values they hold, are replaced, so
                // wait_update is set to ask for a fresh full read.
                registers.Clear();
                for (int i = 0; i < descriptor.RegistersDescriptors.Length; i++)
                    registers.Add(new DeviceRegister(descriptor.RegistersDescriptors[i], this));
                wait_update = true;
            }
        }
    }
}
