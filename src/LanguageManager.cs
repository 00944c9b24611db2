/*
 * Resolves "MSG_" message keys to text in the current language, falling back to English. The
 * language starts as the installed UI culture's two-letter code, upper-cased. A LANGUAGE value
 * under HKCU\Software\ZMonitor overrides it, and SetLanguage writes that value back. Lookups parse
 * "KEY_LANG = text" lines from either the embedded ZMonitorLanguages resource (Get) or
 * ConfigManager's TRANSLATIONS text (GetAny, which falls back to Get). A {…} tag in the requested
 * key can be substituted into tagged entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZMonitor.Properties;
using System.Globalization;
using Microsoft.Win32;

namespace ZMonitor
{
    static class LanguageManager
    {
        public static string externalResourceFile = "";

        public static string currentLanguage;

        static LanguageManager()
        {
            currentLanguage = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToUpper();
            GetLanguage();
        }

        public static string CurrentLanguageKey
        {
            get { return currentLanguage; }
        }
        /// <summary>
        /// Returns the first '{' through the first '}' inclusive, so "MSG_CH{3}" gives "{3}". It
        /// returns "" when there is no '{' or the first '}' comes before it.
        /// </summary>
        private static String GetTag(String msg)
        {
            int p1 = msg.IndexOf('{');
            if (p1 >= 0)
            {
                int p2 = msg.IndexOf('}');
                if (p2 > p1)
                {
                    return msg.Substring(p1, p2 - p1 + 1);
                }
            }
            return "";
        }
        /// <summary>
        /// Lets one entry serve any tag value. For tag "{3}", key "MSG_CH{N}" becomes "MSG_CH{3}",
        /// and a placeholder in the value becomes "3", the tag without its braces. Values change
        /// only when the key itself had a tag.
        /// </summary>
        private static void UpdateTags(string tag, ref string key, ref string value)
        {
            string t = GetTag(key);
            if (t != "")
            {
                key = key.Replace(t, tag);
                string s = GetTag(value);
                if (s != "" && tag.Length >= 2)
                {
                    value = value.Replace(s, tag.Substring(1, (tag.Length - 2)));
                }
            }
        }
        /// <summary>
        /// Strings without the MSG_ prefix pass through unchanged, and null or empty input gives
        /// "". Stored keys are upper-cased before comparison but msg is not, so only an upper-case
        /// msg can match.
        /// </summary>
        private static string GetFrom(string msg, string msglist)
        {
            string value = "";
            string valueEn = "";

            if (String.IsNullOrEmpty(msg))
                return "";

            if (!msg.StartsWith("MSG_"))
            {
                return msg;
            }

            if (msglist == null || msglist.Length == 0)
            {
                return "";
            }

            string tag = GetTag(msg);

            foreach (string l in msglist.Split(new string[] { "\r\n"}, StringSplitOptions.RemoveEmptyEntries))
            {
                // Index 0 is safe because RemoveEmptyEntries drops empty lines; '#' marks comment
                // lines.
                if (l[0] != '#')
                {
                    int i = l.IndexOf('=');
                    if (i > 0)
                    {
                        string kv = l.Substring(0, i).Trim().ToUpper();
                        string vv = l.Substring(i + 1).Trim();
                        if (tag != "")
                        {
                            UpdateTags(tag, ref kv, ref vv);
                        }
                        // The English match is remembered as a fallback, but the scan stops only
                        // at a current-language match.
                        if (kv.StartsWith(msg + "_EN"))
                        {
                            valueEn = vv;
                        }
                        if (kv.StartsWith(msg + "_" + currentLanguage))
                        {
                            value = vv;
                            break;
                        }
                    }
                }
            }
            // Returns the current-language text if one was found, otherwise the English text, or
            // "" if neither exists.
            if (value.Length > 0)
            {
                return value;
            }
            return valueEn;
        }
        public static string Get(string msg)
        {
            return GetFrom(msg, ZMonitor.Properties.Resources.ZMonitorLanguages);
        }
        public static string GetAny(string msg)
        {
            // Configuration translations take precedence; an empty result, from no entry or an
            // empty Text, falls through to the embedded resource.
            string value = GetFrom(msg, ConfigManager.Messages);
            if (value == "")
            {
                value = Get(msg);
            }
            return value;
        }
        /// <summary>
        /// Produces one "KEY=xx VALUE=text" string per MSG_LANGUAGE_NAME_xx line in the embedded
        /// resource. The prefix test runs on the raw line, so it is case-sensitive.
        /// </summary>
        public static string[] GetLanguages()
        {
            List<string> vals = new List<string>();
            foreach (string l in ZMonitor.Properties.Resources.ZMonitorLanguages.Split(new string[] { "\r\n"}, StringSplitOptions.RemoveEmptyEntries))
            {
                if (l[0] != '#')
                {
                    int i = l.IndexOf('=');
                    if (i > 0)
                    {
                        string kv = l.Substring(0, i).Trim().ToUpper();
                        string vv = l.Substring(i + 1).Trim();
                        if (l.StartsWith("MSG_LANGUAGE_NAME_"))
                        {
                            // "MSG_LANGUAGE_NAME_" is 18 characters long, so Substring(18, 2)
                            // takes the two-letter code after it.
                            vals.Add("KEY=" + kv.Substring(18, 2).ToUpper() + " VALUE=" + vv);
                        }
                    }
                }
            }
            return vals.ToArray();
        }
        /// <summary>
        /// Recomputes the language from the culture, then lets a non-empty registry string replace
        /// it. A value that is not a string throws on the cast and is ignored by the catch.
        /// </summary>
        public static void GetLanguage()
        {
            currentLanguage = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToUpper();
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\ZMonitor");
            if (rk != null)
            {
                try
                {
                    string c = (string)rk.GetValue("LANGUAGE");
                    if (!String.IsNullOrEmpty(c))
                    {
                        currentLanguage = c;
                    }
                }
                catch (Exception)
                {
                }
                rk.Close();
            }
        }
        /// <summary>
        /// Does nothing for an empty key or the language already in use. The key is stored as
        /// given, while GetFrom matches it against upper-cased keys.
        /// </summary>
        public static void SetLanguage(string langKey)
        {
            if (langKey != "" && currentLanguage != langKey)
            {
                currentLanguage = langKey;
                RegistryKey rk = Registry.CurrentUser.CreateSubKey("Software\\ZMonitor");
                if (rk != null)
                {
                    rk.SetValue("LANGUAGE", currentLanguage);
                    rk.Close();
                }
            }
        }
    }
}
