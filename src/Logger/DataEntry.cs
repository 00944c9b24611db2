using System;
using System.Drawing;
using System.Globalization;
using ZMonitor.Core;

namespace ZMonitor.Logger
{
    /// <summary>
    /// What a logged entry gives: the register's value, or a counter register's increase over the
    /// current hour, day, week or month.
    /// </summary>
    public enum DataCounterMode
    {
        VALUE,
        HOUR,
        DAY,
        WEEK,
        MONTH
    }

    public delegate void TreeViewNodeOperationCallback(string operation, object param);

    public delegate void DataMonitorWriteCallback(object row);

    /// <summary>
    /// One logged quantity: a register and a counter mode, with its name, range and graph settings.
    /// </summary>
    public class DataEntry
    {
        private static int next_uid = 1;
        private static readonly Color[] palette = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown, Color.Teal, Color.Magenta };
        private static readonly string[] mode_suffix = { "", " [H]", " [D]", " [W]", " [M]" };

        private string name;
        private DateTime period_start;
        private double period_base;

        public DataEntry(DeviceRegister register, DataCounterMode mode, string name)
        {
            Register = register;
            CounterMode = mode;
            this.name = name;
            RangeMin = "";
            RangeMax = "";
            CanCheckRanges = true;
            UID = next_uid++;
            DataColorOnGraph = palette[UID % palette.Length];
            // As the graph's series: a shown series has its value axis.
            IsAxisVisibleOnGraph = true;
            period_start = DateTime.MinValue;
        }

        public DeviceRegister Register { get; private set; }

        public DataCounterMode CounterMode { get; private set; }

        public int UID { get; private set; }

        /// <summary>
        /// Column name; a counter entry carries its period after the register's log name.
        /// </summary>
        public string Name
        {
            get { return name + mode_suffix[(int)CounterMode]; }
            set { name = value; }
        }

        /// <summary>Lower limit as text; empty for none.</summary>
        public string RangeMin { get; set; }

        /// <summary>Upper limit as text; empty for none.</summary>
        public string RangeMax { get; set; }

        /// <summary>False while an out-of-range value has already been reported.</summary>
        public bool CanCheckRanges { get; set; }

        public bool IsDataVisibleOnGraph { get; set; }

        public bool IsAxisVisibleOnGraph { get; set; }

        public Color DataColorOnGraph { get; set; }

        /// <summary>
        /// Value for the data table.
        /// </summary>
        public double Value
        {
            get
            {
                if (CounterMode == DataCounterMode.VALUE)
                    return Register.FormattedValue;
                double now_value = Register.FormattedValue;
                DateTime start = PeriodStart(DateTime.Now);
                if (start != period_start)
                {
                    period_start = start;
                    period_base = now_value;
                }
                return now_value - period_base;
            }
        }

        /// <summary>
        /// Value for the log file.
        /// </summary>
        public string ValueStr
        {
            get
            {
                if (CounterMode == DataCounterMode.VALUE)
                    return Register.LogValue;
                return Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// -1 below RangeMin, 1 above RangeMax, 0 inside the range or without limits.
        /// </summary>
        public int CheckRanges()
        {
            double v = Value, limit;
            if (Double.TryParse(RangeMin, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && v < limit)
                return -1;
            if (Double.TryParse(RangeMax, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && v > limit)
                return 1;
            return 0;
        }

        private DateTime PeriodStart(DateTime t)
        {
            switch (CounterMode)
            {
                case DataCounterMode.HOUR:
                    return t.Date.AddHours(t.Hour);
                case DataCounterMode.DAY:
                    return t.Date;
                case DataCounterMode.WEEK:
                    return t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7));
                default:
                    return new DateTime(t.Year, t.Month, 1);
            }
        }
    }
}
