/*
 * Holds the data monitor's alert and send settings in static fields shared by the whole program.
 * SaveToXml writes them as attributes of one element: flags as "1" or "0", user lists joined with
 * semicolons. LoadFromXml reads them back and always closes the reader it is given. The caller
 * must therefore hand it a reader whose next node is this element, and must not use that reader
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Alert and send events of the data monitor, kept in the project file as the DataMonitorConfig element.
    /// </summary>
    public static class DataMonitorConfig
    {
        /// <summary>Mail the users of the list when a value leaves its range</summary>
        public static bool send_outofrange = false;
        public static List<string> send_outofrange_users_list = new List<string>();

        /// <summary>Mail the users of the list when a sensor is not valid</summary>
        public static bool send_fault = false;
        public static List<string> send_fault_users_list = new List<string>();

        /// <summary>Timed send of the last period's data as CSV</summary>
        public static bool send_timed_to_ftp = false;
        public static bool send_timed_to_users = false;
        public static List<string> send_timed_users_list = new List<string>();
        public static int send_timed_period_hours = 24;

        /// <summary>Folder of the temporary and debug files</summary>
        public static string tmp_files_folder = Path.GetTempPath();

        public static void SaveToXml(XmlTextWriter xw)
        {
            xw.WriteStartElement("DataMonitorConfig");
            xw.WriteAttributeString("outofrange", send_outofrange ? "1" : "0");
            // A list such as ["a", "b"] is stored as "a;b", so a name containing ';' would come
            // back as two entries.
            xw.WriteAttributeString("outofrange_users", string.Join(";", send_outofrange_users_list));
            xw.WriteAttributeString("fault", send_fault ? "1" : "0");
            xw.WriteAttributeString("fault_users", string.Join(";", send_fault_users_list));
            xw.WriteAttributeString("timed_ftp", send_timed_to_ftp ? "1" : "0");
            xw.WriteAttributeString("timed_users", send_timed_to_users ? "1" : "0");
            xw.WriteAttributeString("timed_users_list", string.Join(";", send_timed_users_list));
            xw.WriteAttributeString("timed_period", send_timed_period_hours.ToString());
            xw.WriteAttributeString("tmp_folder", tmp_files_folder);
            xw.WriteEndElement();
        }

        public static void LoadFromXml(XmlReader reader)
        {
            try
            {
                // Only the next node is looked at. If it is anything else, every field keeps its
                // previous value.
                if (reader.Read() && reader.Name == "DataMonitorConfig")
                {
                    // A missing attribute reads as null, which turns the flag off.
                    send_outofrange = reader.GetAttribute("outofrange") == "1";
                    send_outofrange_users_list = ToList(reader.GetAttribute("outofrange_users"));
                    send_fault = reader.GetAttribute("fault") == "1";
                    send_fault_users_list = ToList(reader.GetAttribute("fault_users"));
                    send_timed_to_ftp = reader.GetAttribute("timed_ftp") == "1";
                    send_timed_to_users = reader.GetAttribute("timed_users") == "1";
                    send_timed_users_list = ToList(reader.GetAttribute("timed_users_list"));
                    // If the attribute is missing or not a number, TryParse still writes 0 to the
                    // period rather than keeping 24.
                    Int32.TryParse(reader.GetAttribute("timed_period"), out send_timed_period_hours);
                    string folder = reader.GetAttribute("tmp_folder");
                    // A missing or empty attribute keeps the current folder, which starts as the
                    // system temp path.
                    if (!string.IsNullOrEmpty(folder))
                        tmp_files_folder = folder;
                }
            }
            finally
            {
                // Exceptions from reading are not caught here, but the reader is closed either
                // way.
                reader.Close();
            }
        }

        private static List<string> ToList(string s)
        {
            // Empty pieces are dropped, so "a;;b;" gives [a, b], and a null attribute gives an
            // empty list.
            return new List<string>((s ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
