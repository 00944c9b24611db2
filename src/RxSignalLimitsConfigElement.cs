/*
 * Holds four integer receive-signal thresholds from the RxLevelLimits element. ConfigManager
 * copies them in order into RxLevelLimits indices 0 to 3. Each attribute is marked required but
 * also carries a default of 10, 20, 30 or 40. Nothing here checks that the four values ascend.
 */
using System.Configuration;

namespace ZMonitor
{
    class RxSignalLimitsConfigElement : ConfigurationElement
    {
        public RxSignalLimitsConfigElement()
        {
        }
        #region Configuration Properties
        /// <summary>
        /// Becomes ConfigManager.RxLevelLimits[0].
        /// </summary>
        [ConfigurationProperty("SignalRxLevel1",
            IsRequired = true, DefaultValue = 10)]
        public int SignalRxLevel1
        {
            get
            {
                return (int)this["SignalRxLevel1"];
            }
            set
            {
                this["SignalRxLevel1"] = value;
            }
        }
        [ConfigurationProperty("SignalRxLevel2",
            IsRequired = true, DefaultValue = 20)]
        public int SignalRxLevel2
        {
            get
            {
                return (int)this["SignalRxLevel2"];
            }
            set
            {
                this["SignalRxLevel2"] = value;
            }
        }
        [ConfigurationProperty("SignalRxLevel3",
            IsRequired = true, DefaultValue = 30)]
        public int SignalRxLevel3
        {
            get
            {
                return (int)this["SignalRxLevel3"];
            }
            set
            {
                this["SignalRxLevel3"] = value;
            }
        }
        /// <summary>
        /// Becomes ConfigManager.RxLevelLimits[3], the last slot of that four-element array.
        /// </summary>
        [ConfigurationProperty("SignalRxLevel4",
            IsRequired = true, DefaultValue = 40)]
        public int SignalRxLevel4
        {
            get
            {
                return (int)this["SignalRxLevel4"];
            }
            set
            {
                this["SignalRxLevel4"] = value;
            }
        }

        #endregion
    }
}
