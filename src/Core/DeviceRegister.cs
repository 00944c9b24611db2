/*
 * Models one device register as a 16-bit value plus a separate pending value, so that user edits
 * are kept apart from values read from the device until they are confirmed. SetValue writes
 * readings into both fields only when no edit is pending. SetStr writes edits into the pending
 * field alone, and AcceptPendingData or RejectPendingData then settle the difference. Display text
 * is built from the pending field and marked " [*]" while the two differ. A register can be one
 * half of a 32-bit pair: the owning device finds the partner by the descriptor's second address,
 * the low half combines both halves for log text, and the high half forwards its logging entries
 * to the low half.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using ZMonitor.Logger;

namespace ZMonitor.Core
{
    /// <summary>
    /// 寄存器类
    /// </summary>
    public class DeviceRegister : INotifyPropertyChanged, IComparable<DeviceRegister>
    {
        /// <summary>
        /// 数据名称描述符
        /// </summary>
        private DeviceRegisterDescriptor descriptor;

        /// <summary>
        /// 寄存器当前值
        /// </summary>
        private ushort data;

        /// <summary>
        /// 修改后的待确认值
        /// </summary>
        private ushort pending_data;

        /// <summary>
        /// 数据是否被记录
        /// </summary>
        private bool logged;

        /// <summary>
        /// 记录数据条目
        /// </summary>
        private List<DataEntry> logEntries;

        /// <summary>
        /// Lock object for data and pending_data, taken only in SetValue and SetStr;
        /// AcceptPendingData, RejectPendingData and the property accessors read or write those
        /// fields without it.
        /// </summary>
        private  readonly object syncRoot;

        /// <summary>
        /// 类所有者
        /// </summary>
        private ZBDevice owner_device;
        /// <summary>
        /// 属性改变时的事件通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知绑定对象进行绑定(界面刷新)
        /// </summary>
        /// <param name="info">要在客户端调用的属性值</param>
        private void NotifyPropertyChanged(String info)
        {
            // Handlers are attached from outside; with none attached the event field is null, and
            // raising it would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="d">寄存器描述符</param>
        /// <param name="owner">设备</param>
        public DeviceRegister(DeviceRegisterDescriptor d, ZBDevice owner)
        {
            descriptor = d;
            // Both values start equal at 0, so a new register has no pending edit and
            // WaitPendingConfirm is false.
            data = pending_data = 0;
            syncRoot = new Object();
            logged = false;
            logEntries = new List<DataEntry>();
            owner_device = owner;
        }
        /// <summary>
        /// 比较方法
        /// </summary>
        /// <param name="obj">要比较的对象</param>
        /// <returns></returns>
        public int CompareTo(DeviceRegister obj)
        {
            // A null argument sorts before any register; otherwise ordering follows the descriptor
            // identifiers alone, so two registers with the same identifier compare as equal.
            if (obj == null)
                return 1;
            return this.Descriptor.Identifier.CompareTo(obj.Descriptor.Identifier);
        }
        /// <summary>
        /// 得到数据项描述符
        /// </summary>
        public DeviceRegisterDescriptor Descriptor
        {
            get
            {
                return descriptor;
            }
        }
        /// <summary>
        /// 得到数据项类型
        /// </summary>
        public DeviceRegisterType Type
        {
            get
            {
                return descriptor.Type;
            }
        }
        /// <summary>
        /// 设置或获得数据值
        /// </summary>
        public ushort Value
        {
            get
            {
                return data;
            }
            set
            {
                SetValue(value);
            }
        }
        /// <summary>
        /// 设置或获得布尔型数据
        /// </summary>
        public bool ValueAsBool
        {
            get
            {
                // Any nonzero word counts as true, e.g. 2 reads as true; this reads the confirmed
                // value, not the pending one.
                return (data != 0);
            }
            set
            {
                SetValue(value);
            }
        }
        /// <summary>
        /// 待确认数据
        /// </summary>
        public ushort PendingData
        {
            get
            {
                return pending_data;
            }
            set
            {
                // Sets the pending value directly, without the lock and without raising
                // PropertyChanged; WaitPendingConfirm becomes true as soon as it differs from the
                // current value.
                pending_data = value;
            }
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return GetStr();
            }
            set
            {
                SetStr(value);
            }
        }
        /// <summary>
        /// 显示数据,去掉待确认标志
        /// </summary>
        public string DisplayValueWithoutPendingFlag
        {
            get 
            {
                // Strips the marker that GetStr appends while an edit is pending, leaving only the
                // formatted value.
                return GetStr().Replace(" [*]","");
            }
        }
        /// <summary>
        /// 待确认标志
        /// </summary>
        public bool WaitPendingConfirm
        {
            get
            {
                // True while an edit made through SetStr or PendingData has been neither accepted
                // nor rejected; during that time SetValue no longer overwrites the register.
                return data != pending_data;
            }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public String Description
        {
            get
            {
                return LanguageManager.GetAny(descriptor.Description);
            }
        }
        /// <summary>
        /// 地址
        /// </summary>
        public string AddressStr
        {
            get
            {
                return descriptor.Address.ToString();
            }
        }
        /// <summary>
        /// 类型
        /// </summary>
        public string TypeStr
        {
            get
            {
                // Gives the numeric value of the type enum rather than its name.
                return ((int)descriptor.Type).ToString();
            }
        }
        /// <summary>
        /// 只读
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                // Only the two R_ types are read-only; RW_BOOL and RW_WORD are writable.
                return (descriptor.Type == DeviceRegisterType.R_BOOL || descriptor.Type == DeviceRegisterType.R_WORD);
            }
        }
        /// <summary>
        /// 是否布尔型
        /// </summary>
        public bool IsBoolean
        {
            get
            {
                return (descriptor.Type == DeviceRegisterType.R_BOOL || descriptor.Type == DeviceRegisterType.RW_BOOL);
            }
        }
        /// <summary>
        /// modbus出错时使用
        /// </summary>
        public Modbus.ModbusDBTables ModbusRegisterType
        {
            get
            {
                // Maps each register type to its Modbus table; any type other than the first three
                // falls through to holding registers.
                if (descriptor.Type == DeviceRegisterType.R_BOOL)
                    return Modbus.ModbusDBTables.DISCRETE_INPUTS_REGISTERS;
                else if (descriptor.Type == DeviceRegisterType.R_WORD)
                    return Modbus.ModbusDBTables.INPUT_REGISTERS;
                else if (descriptor.Type == DeviceRegisterType.RW_BOOL)
                    return Modbus.ModbusDBTables.COIL_REGISTERS;
                else//DeviceRegisterType.RW_WORD
                    return Modbus.ModbusDBTables.HOLDING_REGISTERS;
            }
        }
        /// <summary>
        /// 获取归属对象设备
        /// </summary>
        public ZBDevice DeviceOwner
        {
            get
            {
                return owner_device;
            }
        }


        /// <summary>
        /// 将当前值转换字符串表示
        /// 根据寄存器类型执行值的转换
        /// </summary>
        /// <returns>转换完成字符串</returns>
        public string LogValue
        {
            get
            {
                return GetStrForLog();
            }
        }
        /// <summary>
        /// 得到格式化后的数据
        /// 同上，不过转换为Double
        /// </summary>
        public Double FormattedValue
        {
            get
            {
                // Starts at 0, which is also what callers get for a type not listed in the switch.
                Double result=0;
                switch (descriptor.Type)
                {
                    case DeviceRegisterType.R_BOOL:
                    case DeviceRegisterType.RW_BOOL:
                        // Boolean registers give 1 or 0 from the pending value, so an unconfirmed
                        // edit already shows here.
                        result = (pending_data!=0)?1:0;
                        break;
                    case DeviceRegisterType.R_WORD:
                    case DeviceRegisterType.RW_WORD:
                            // Parses the log text, so the low half of a pair yields the combined
                            // 32-bit number; when the text does not parse, TryParse leaves result
                            // at 0.
                            Double.TryParse(GetStrForLog(), out result);
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// 获得数据数据
        /// </summary>
        public List<DataEntry> LogDataEntries
        {
            get
            {
                // The high half of a 32-bit pair returns the low half's list, so both halves share
                // one set of log entries; if the partner cannot be found, the high half returns
                // its own list instead.
                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    // The partner is looked up with this register's own type, so it is found only
                    // when both halves share the same register type.
                    DeviceRegister LowRegister = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                    if (LowRegister != null)
                        return LowRegister.LogDataEntries;
                }
                return logEntries;                
            }
        }

        /// <summary>
        /// 获得当前数据计数模式的数据
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private DataEntry GetLogDataEntry(DataCounterMode type)
        {
            try
            {
                // SingleOrDefault returns null when no entry has the mode and throws when more
                // than one does; the catch turns that case into null as well, so callers see a
                // duplicated mode as absent.
                return LogDataEntries.SingleOrDefault(x => x.CounterMode == type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 获得或设置 记录数据的名称
        /// </summary>
        public string LogDataEntryName
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t == null)
                    return "";
                else
                    return t.Name;
            }
            set
            {
                // Renames the existing entry of each of the five counter modes, so they all carry
                // one name; modes without an entry are skipped.
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t != null)
                    t.Name = value;

                t = GetLogDataEntry(DataCounterMode.HOUR);
                if (t != null)
                    t.Name = value;

                t = GetLogDataEntry(DataCounterMode.DAY);
                if (t != null)
                    t.Name = value;

                t = GetLogDataEntry(DataCounterMode.WEEK);
                if (t != null)
                    t.Name = value;

                t = GetLogDataEntry(DataCounterMode.MONTH);
                if (t != null)
                    t.Name = value;
            }
        }

        /// <summary>
        /// 获得或设置 记录数据的最低值，无值返回空串
        /// </summary>
        public string LogDataEntryRangeMin
        {
            get
            {
                // Range accessors return an empty string when their mode has no entry, and their
                // setters then do nothing, so a range can be stored only after the matching
                // ExistLogDataEntry property has created the entry.
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t == null)
                    return "";
                else
                    return t.RangeMin;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t != null)
                    t.RangeMin = value;
            }
        }
        /// <summary>
        /// 获得或设置 记录数据的最高值，无值返回空串
        /// </summary>
        public string LogDataEntryRangeMax
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t == null)
                    return "";
                else
                    return t.RangeMax;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.VALUE);
                if (t != null)
                    t.RangeMax = value;
            }
        }

        /// <summary>
        /// 小时计数－获得或设置 记录数据的最低值，无值返回空串
        /// </summary>
        public string LogDataEntryHRangeMin
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.HOUR);
                if (t == null)
                    return "";
                else
                    return t.RangeMin;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.HOUR);
                if (t != null)
                    t.RangeMin = value;
            }
        }
        /// <summary>
        /// 小时计数－获得或设置 记录数据的最高值，无值返回空串
        /// </summary>
        public string LogDataEntryHRangeMax
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.HOUR);
                if (t == null)
                    return "";
                else
                    return t.RangeMax;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.HOUR);
                if (t != null)
                    t.RangeMax = value;
            }
        }

        /// <summary>
        /// 日计数－获得或设置 记录数据的最低值，无值返回空串
        /// </summary>
        public string LogDataEntryDRangeMin
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.DAY);
                if (t == null)
                    return "";
                else
                    return t.RangeMin;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.DAY);
                if (t != null)
                    t.RangeMin = value;
            }
        }
        /// <summary>
        /// 日计数－获得或设置 记录数据的最高值，无值返回空串
        /// </summary>
        public string LogDataEntryDRangeMax
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.DAY);
                if (t == null)
                    return "";
                else
                    return t.RangeMax;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.DAY);
                if (t != null)
                    t.RangeMax = value;
            }
        }

        /// <summary>
        /// 周计数－获得或设置 记录数据的最低值，无值返回空串
        /// </summary>
        public string LogDataEntryWRangeMin
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.WEEK);
                if (t == null)
                    return "";
                else
                    return t.RangeMin;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.WEEK);
                if (t != null)
                    t.RangeMin = value;
            }
        }
        /// <summary>
        /// 周计数－获得或设置 记录数据的最高值，无值返回空串
        /// </summary>
        public string LogDataEntryWRangeMax
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.WEEK);
                if (t == null)
                    return "";
                else
                    return t.RangeMax;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.WEEK);
                if (t != null)
                    t.RangeMax = value;
            }
        }

        /// <summary>
        /// 月计数－获得或设置 记录数据的最低值，无值返回空串
        /// </summary>
        public string LogDataEntryMRangeMin
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.MONTH);
                if (t == null)
                    return "";
                else
                    return t.RangeMin;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.MONTH);
                if (t != null)
                    t.RangeMin = value;
            }
        }
        /// <summary>
        /// 月计数－获得或设置 记录数据的最高值，无值返回空串
        /// </summary>
        public string LogDataEntryMRangeMax
        {
            get
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.MONTH);
                if (t == null)
                    return "";
                else
                    return t.RangeMax;
            }
            set
            {
                DataEntry t = GetLogDataEntry(DataCounterMode.MONTH);
                if (t != null)
                    t.RangeMax = value;
            }
        }



        /// <summary>
        /// 获得或设置 是否存在值数据数据
        /// </summary>
        public bool ExistLogDataEntry
        {
            get
            {
                // Reads through LogDataEntries, so for the high half of a pair this reports the
                // low half's entries.
                return LogDataEntries.Count(x => x.CounterMode == DataCounterMode.VALUE) > 0;
            }
            set
            {
                DeviceRegister LDR = this;

                // For the high half of a pair, the entry is looked up on the low half.
                // LogDataEntries below resolves to that same low-half list, so the add and remove
                // act on the list the lookup searched.
                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    LDR = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                }

                // If the partner cannot be found, LDR is null and the setter changes nothing.
                if (LDR != null)
                {
                    DataEntry T = LDR.GetLogDataEntry(DataCounterMode.VALUE);

                    // Adds only when no entry exists, so setting true twice still leaves one
                    // entry; the new entry is named after the register's description.
                    if ((value == true) && (T == null))
                        LogDataEntries.Add(new DataEntry(LDR, DataCounterMode.VALUE, LDR.Description));

                    // Removing the VALUE entry leaves any hour, day, week or month entries in
                    // place.
                    if ((value == false) && (T != null))
                        LogDataEntries.Remove(T);
                }
            }
        }

        /// <summary>
        /// 获得或设置 是否存在小时计数数据
        /// </summary>
        public bool ExistLogDataEntryH
        {
            get
            {
                return LogDataEntries.Count(x => x.CounterMode == DataCounterMode.HOUR) > 0;
            }
            set
            {
                DeviceRegister LDR = this;

                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    LDR = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                }

                if (LDR != null)
                {
                    DataEntry V = LDR.GetLogDataEntry(DataCounterMode.VALUE);
                    // The VALUE entry is read only to copy its name. An hour entry created after
                    // the value entry was named starts with that name, or with an empty name when
                    // there is no value entry; the day, week and month setters below follow the
                    // same pattern.
                    DataEntry T = LDR.GetLogDataEntry(DataCounterMode.HOUR);

                    if ((value == true) && (T == null))
                        LogDataEntries.Add(new DataEntry(LDR, DataCounterMode.HOUR, (V != null) ? V.Name : ""));

                    if ((value == false) && (T != null))
                        LogDataEntries.Remove(T);
                }
            }
        }

        /// <summary>
        /// 获得或设置 是否存在日计数数据
        /// </summary>
        public bool ExistLogDataEntryD
        {
            get
            {
                return LogDataEntries.Count(x => x.CounterMode == DataCounterMode.DAY) > 0;
            }
            set
            {
                DeviceRegister LDR = this;

                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    LDR = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                }

                if (LDR != null)
                {
                    DataEntry V = LDR.GetLogDataEntry(DataCounterMode.VALUE);
                    DataEntry T = LDR.GetLogDataEntry(DataCounterMode.DAY);

                    if ((value == true) && (T == null))
                        LogDataEntries.Add(new DataEntry(LDR, DataCounterMode.DAY, (V != null) ? V.Name : ""));

                    if ((value == false) && (T != null))
                        LogDataEntries.Remove(T);
                }
            }
        }

        /// <summary>
        /// 获得或设置 是否存在周计数数据
        /// </summary>
        public bool ExistLogDataEntryW
        {
            get
            {
                return LogDataEntries.Count(x => x.CounterMode == DataCounterMode.WEEK) > 0;
            }
            set
            {
                DeviceRegister LDR = this;

                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    LDR = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                }

                if (LDR != null)
                {
                    DataEntry V = LDR.GetLogDataEntry(DataCounterMode.VALUE);
                    DataEntry T = LDR.GetLogDataEntry(DataCounterMode.WEEK);

                    if ((value == true) && (T == null))
                        LogDataEntries.Add(new DataEntry(LDR, DataCounterMode.WEEK, (V != null) ? V.Name : ""));

                    if ((value == false) && (T != null))
                        LogDataEntries.Remove(T);
                }
            }
        }

        /// <summary>
        /// 获得或设置 是否存在月计数数据
        /// </summary>
        public bool ExistLogDataEntryM
        {
            get
            {
                return LogDataEntries.Count(x => x.CounterMode == DataCounterMode.MONTH) > 0;
            }
            set
            {
                DeviceRegister LDR = this;

                if ((Descriptor.IsDoubledRegister) && (Descriptor.IsHighPartOfDoubledRegister))
                {
                    LDR = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                }

                if (LDR != null)
                {
                    DataEntry V = LDR.GetLogDataEntry(DataCounterMode.VALUE);
                    DataEntry T = LDR.GetLogDataEntry(DataCounterMode.MONTH);

                    if ((value == true) && (T == null))
                        LogDataEntries.Add(new DataEntry(LDR, DataCounterMode.MONTH, (V != null) ? V.Name : ""));

                    if ((value == false) && (T != null))
                        LogDataEntries.Remove(T);
                }
            }
        }


        /// <summary>
        /// 日志标题
        /// </summary>
        public String LogHeader
        {
            get
            {
                return Description;
            }
        }
        /// <summary>
        /// 数据记录标志
        /// </summary>
        public bool Logged
        {
            get
            {
                return logged;
            }
            set
            {
                // The change test makes the setter do nothing when the value is unchanged. It also
                // ends the mutual update between the two halves of a pair: when the partner sets
                // this register back, changed is false and the chain stops.
                bool changed = (value != logged);
                logged = value;
                if (changed == true)
                {                    
                    NotifyPropertyChanged ("Logged");

                    // Unlike LogDataEntries, this applies to either half, so marking one half of a
                    // pair as logged also marks the other.
                    if (descriptor.IsDoubledRegister)
                    {
                        DeviceRegister PartnerRegister = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                        if (PartnerRegister != null)
                            PartnerRegister.Logged = value;
                    }
                }                
            }
        }
        /// <summary>
        /// 设置数据值
        /// 保证数值的线程安全的同时，通知绑定
        /// 对象进行数值修改
        /// </summary>
        /// <param name="val">要设置的值</param>
        public void SetValue(object val)
        {
            ushort new_data;
            
            // A boolean register accepts either a boxed bool or a boxed ushort: the bool cast is
            // tried first, and the ushort cast is used when val is not a bool. Unboxing needs the
            // exact type, so a boxed int or other numeric type throws InvalidCastException from
            // the ushort cast.
            if (IsBoolean == true)
            {
                try
                {
                    new_data = (bool)val ? (ushort)1 : (ushort)0;
                }
                catch(Exception)
                {
                    new_data = (ushort)val;
                }
            }
            else
            {
                // Word registers accept only a boxed ushort, as passed by the Value setter.
                new_data = (ushort)val;
            }

            lock (syncRoot)
            {
                // changed compares the new value with the confirmed value before any update, so
                // notifications fire whenever the reading differs from it, even when a pending
                // edit blocks the update below.
                bool changed = (new_data != data);
                //是否待确认值
                if (data == pending_data)
                {
                    // While an edit is pending, data differs from pending_data and the reading is
                    // dropped so the user's value is not overwritten; otherwise both fields take
                    // it, e.g. data = pending = 3 and a reading of 7 leaves both at 7.
                    pending_data = data = new_data;
                }
                //数据改变时尝试通知显示改变
                if (changed == true)
                {
                    
                    // Notifications are raised while the lock is held, so handlers run on the
                    // calling thread inside it.
                    NotifyPropertyChanged("DisplayValue");
                    NotifyPropertyChanged("LogValue");
                    // The partner is told its LogValue changed because the low half's log text
                    // combines both halves; the notice goes to the partner whichever half this is.
                    if (descriptor.IsDoubledRegister)
                    {
                        DeviceRegister PartnerRegister = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                        if (PartnerRegister != null)
                            PartnerRegister.NotifyPropertyChanged ("LogValue");
                    }
                }
            }
        }

        /// <summary>
        /// 修改值
        /// 将传入的字符转换成对应的类型数值
        /// </summary>
        /// <param name="d">要转换的字符串</param>
        /// <returns></returns>
        private Result SetStr(String d)
        {
            lock (syncRoot)
            {
                // descriptor comes only from the constructor argument, so this check covers a
                // register that was built with a null descriptor.
                if (d == null || descriptor == null)
                {
                    return Result.ERROR;
                }
                switch (descriptor.Type)
                {
                    case DeviceRegisterType.RW_BOOL:
                        // Accepts either the digit or the localized text for each state; a string
                        // matching neither leaves pending_data unchanged, yet the method still
                        // returns SUCCESS.
                        if (d.Equals("0") || d.Equals(LanguageManager.GetAny(descriptor.BoolText[0])))
                        {
                            pending_data = 0;
                        }
                        else if (d.Equals("1") || d.Equals(LanguageManager.GetAny(descriptor.BoolText[1])))
                        {
                            pending_data = 1;
                        }
                        break;
                    case DeviceRegisterType.RW_WORD:
                        try
                        {
                            // Parsing uses the same display format that GetStr uses for output;
                            // any exception becomes ERROR, and pending_data keeps its old value.
                            pending_data = Utility.StringToUInt16Value(d, descriptor.DisplayFormat);
                        }
                        catch (Exception)
                        {
                            return Result.ERROR;
                        }
                        break;
                    // Read-only types fall here, so edits to R_BOOL and R_WORD registers are
                    // refused; the DisplayValue setter discards this result.
                    default:
                        return Result.ERROR;
                }
                return Result.SUCCESS;
            }
        }
        /// <summary>
        /// 得到格式化后的数据
        /// </summary>
        /// <returns></returns>
        private string GetStr()
        {
            if (descriptor == null)
            {
                return null;
            }
            String str = "";
            switch (descriptor.Type)
            {
                case DeviceRegisterType.R_BOOL:
                case DeviceRegisterType.RW_BOOL:
                    // Text comes from the pending value, using BoolText[1] for any nonzero value
                    // and BoolText[0] for zero.
                    str = (pending_data != 0) ? LanguageManager.GetAny(descriptor.BoolText[1]) : LanguageManager.GetAny(descriptor.BoolText[0]);
                    break;
                case DeviceRegisterType.R_WORD:
                case DeviceRegisterType.RW_WORD:
                    str = Utility.UInt16ValueToString(pending_data, descriptor.DisplayFormat);
                    break;
                default:
                    return null;
            }
            // While an edit is pending, the formatted text is followed by " [*]";
            // DisplayValueWithoutPendingFlag removes it again.
            switch (WaitPendingConfirm)
            {
                case true:
                    str = str + " [*]";
                    break;
            }
            return str;
        }

        /// <summary>
        /// 得到格式化后的数据
        /// 考虑双寄存器的情况 
        /// </summary>
        /// <returns></returns>
        private string GetStrForLog()
        {
            if (descriptor == null)
            {
                return null;
            }
            String str = "";
            switch (descriptor.Type)
            {
                case DeviceRegisterType.R_BOOL:
                case DeviceRegisterType.RW_BOOL:
                    str = (pending_data != 0) ? LanguageManager.GetAny(descriptor.BoolText[1]) : LanguageManager.GetAny(descriptor.BoolText[0]);
                    break;
                case DeviceRegisterType.R_WORD:
                case DeviceRegisterType.RW_WORD:
                    //考虑到双寄存器的情况
                    if (descriptor.IsLowPartOfDoubledRegister == true)
                    {
                        // Only the low half builds a 32-bit value; the high half and ordinary
                        // registers format their own 16 bits.
                        DeviceRegister HighRegister = owner_device.GetRegisterByAddr(Descriptor.Type, Descriptor.LongDataSecondRegisterAddress);
                        if (HighRegister != null)
                        {
                            uint RegistersValue=pending_data;
                            // The partner's pending word fills the upper 16 bits, e.g. low 0x0001
                            // and high 0x0002 give 0x00020001, which is 131073; without the
                            // partner, the low half formats its own 16 bits.
                            RegistersValue |= ((uint)HighRegister.PendingData) << 16;                              
                            str = Utility.UInt32ValueToString(RegistersValue, descriptor.DisplayFormat);
                        }
                        else
                            str = Utility.UInt16ValueToString(pending_data, descriptor.DisplayFormat);
                    }
                    else
                        str = Utility.UInt16ValueToString(pending_data, descriptor.DisplayFormat);
                    break;
                default:
                    return null;
            }
            // Unlike GetStr, this text never carries the pending marker.
            return str;
        }

        /// <summary>
        /// 确认接受待确认数据
        /// </summary>
        public void AcceptPendingData()
        {
            // Runs without taking syncRoot and raises the notification even when the two values
            // were already equal.
            data = pending_data;

            NotifyPropertyChanged("DisplayValue");
        }

        /// <summary>
        /// 确认拒绝待确认数据
        /// </summary>
        public void RejectPendingData()
        {
            // Notifies only when there was an edit to drop; afterwards data and pending_data
            // match, so SetValue updates the register again.
            if (data != pending_data)
            {
                pending_data = data;

                NotifyPropertyChanged("DisplayValue");
            }
        }
    }
}
