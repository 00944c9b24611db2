using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace ZMonitor
{
    /// <summary>
    /// Helpers for the KEY=value strings of connections, identifiers and callbacks, numbered names and
    /// register value texts.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Value of key in space-separated KEY=value pairs; a quoted value is kept whole, without its quotes.
        /// </summary>
        public static string GetConfigStringValue(string config, string key, string default_value)
        {
            if (config == null)
                return default_value;
            int i = 0;
            while (i < config.Length)
            {
                while (i < config.Length && config[i] == ' ')
                    i++;
                int eq = config.IndexOf('=', i);
                int sp = config.IndexOf(' ', i);
                if (eq < 0)
                    break;
                if (sp >= 0 && sp < eq)
                {
                    // a word without '=' is skipped
                    i = sp + 1;
                    continue;
                }
                string k = config.Substring(i, eq - i);
                int start = eq + 1, end;
                string value;
                if (start < config.Length && config[start] == '"')
                {
                    end = config.IndexOf('"', start + 1);
                    if (end < 0)
                        end = config.Length;
                    value = config.Substring(start + 1, end - start - 1);
                    end++;
                }
                else
                {
                    end = config.IndexOf(' ', start);
                    if (end < 0)
                        end = config.Length;
                    value = config.Substring(start, end - start);
                }
                if (k == key)
                    return value;
                i = end;
            }
            return default_value;
        }

        public static int GetConfigIntValue(string config, string key, int default_value)
        {
            int v;
            string s = GetConfigStringValue(config, key, null);
            if (s != null && Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return v;
            return default_value;
        }

        /// <summary>
        /// Reads the first number in s and drops s up to its end: "LOG2_TOT3" gives 2, then 3.
        /// </summary>
        public static int GetNextIntValue(ref string s, int default_value)
        {
            if (s == null)
                return default_value;
            int i = 0;
            while (i < s.Length && !Char.IsDigit(s[i]))
                i++;
            int j = i;
            while (j < s.Length && Char.IsDigit(s[j]))
                j++;
            if (j == i)
                return default_value;
            int v = Int32.Parse(s.Substring(i, j - i), CultureInfo.InvariantCulture);
            s = s.Substring(j);
            return v;
        }

        /// <summary>
        /// Increments the last number in a name: COMMAND_PASSWORD1 gives COMMAND_PASSWORD2.
        /// </summary>
        public static string IncrementNumTag(string tag)
        {
            if (string.IsNullOrEmpty(tag))
                return tag;
            int j = tag.Length;
            while (j > 0 && !Char.IsDigit(tag[j - 1]))
                j--;
            int i = j;
            while (i > 0 && Char.IsDigit(tag[i - 1]))
                i--;
            if (i == j)
                return tag;
            long n = Int64.Parse(tag.Substring(i, j - i), CultureInfo.InvariantCulture) + 1;
            return tag.Substring(0, i) + n.ToString(CultureInfo.InvariantCulture) + tag.Substring(j);
        }

        /// <summary>
        /// The display format is a .NET numeric format: empty shows decimal, X4 hexadecimal.
        /// </summary>
        public static string UInt16ValueToString(ushort value, string format)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? "D" : format, CultureInfo.InvariantCulture);
        }

        public static string UInt32ValueToString(uint value, string format)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? "D" : format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a value written in the register's display format; throws when it is not a 16-bit value.
        /// </summary>
        public static ushort StringToUInt16Value(string text, string format)
        {
            string t = text.Trim();
            if (!string.IsNullOrEmpty(format) && (format[0] == 'X' || format[0] == 'x'))
            {
                if (t.StartsWith("0x") || t.StartsWith("0X"))
                    t = t.Substring(2);
                return UInt16.Parse(t, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return UInt16.Parse(t, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives a control and the controls inside it the text of the language key in their Tag.
        /// </summary>
        public static void UpdateTextUI(Control parent)
        {
            if (parent.Tag is string)
                parent.Text = LanguageManager.Get((string)parent.Tag);
            foreach (Control c in parent.Controls)
                UpdateTextUI(c);
        }

        public static string ByteArrayToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }

        public static byte[] StringToByteArray(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return data;
        }
    }
}
