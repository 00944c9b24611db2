using System;

using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using ZMonitor.Core;

namespace ZMonitor.Logger
{
	/// <summary>
	/// Data monitor, storage and send files
	/// </summary>
	public class DataMonitor
	{
		public static string DebugFileName = "DataMonitorDebug.txt ";

		/// <summary>Format for date/time conversion to text</summary>
		public static string DateTimeFormat = "dd/MM/yy HH:mm:ss";

		/// <summary>Maximun number of DataEntry logged in logfile</summary>
		public static int MaxDataEntryCount = 100000;

		private ProjectRoot project;
		ZBCommCallback dbCallback;
		private DataMonitorWriteCallback wrCallback;
		EventsManager dataEventsManager;
		private DataTable dataTable;
		private LogFileManager logFile;
		private Mutex accessMutex;

		/// <summary>True if the monitor is started</summary>
		private bool is_running;

		public bool displayedRealtime = true;
		public DateTime displayedToDate = DateTime.Now;

		public enum DISPLAY_MONITOR_TIME_PERIOD
		{
            HOUR,
            DAY,
            WEEK,
            MONTH,
            YEAR
		};
		public DISPLAY_MONITOR_TIME_PERIOD displayedPeriod = DISPLAY_MONITOR_TIME_PERIOD.DAY;

        /// <summary>Temporary filename in case of timed send</summary>
        private String tmpFile;
        /// <summary>Sends of tmpFile still to reply, and whether one of them succeeded</summary>
        private int tmpSends;
        private bool tmpSent;

		private Int32 interval_sec;

		/// <summary>Constructor</summary>
		public DataMonitor(ProjectRoot p, ZBCommCallback debugCallback)
		{
			dbCallback = debugCallback;
			project = p;
			is_running = false;
			dataEventsManager = null;

			dataTable = new DataTable("DATA");

			wrCallback = null;
			logFile = null;
			tmpFile = null;

			accessMutex = new Mutex(false);
		}

		/// <summary>Reset datalogging</summary>
		private void Reset()
		{
			// The table is replaced, not only cleared, so its columns follow the current data
			// entries: one DATETIME column, then one double column per entry.
			accessMutex.WaitOne();
			dataTable.Clear();
			dataTable = new DataTable("DATA");
			dataTable.Columns.Add("DATETIME", typeof(DateTime));
			foreach (String col in DataEntriesNameList)
			{
                // A duplicate entry name makes Columns.Add throw; that entry then gets a column of a
                // generated name, so a row still has one value per entry.
                try
                {
                    dataTable.Columns.Add(col, typeof(double));
                }
                catch(Exception ex)
                {
                    dataTable.Columns.Add(null, typeof(double));
                }
			}
			accessMutex.ReleaseMutex();
		}

		public bool IsRunning
		{
			get { return is_running; }
		}

		/// <summary>Data logging period [sec]</summary>
		public Int32 TimerInterval_Sec
		{
			get { return interval_sec; }
			set { interval_sec = value; }
		}

		/// <summary>Returns DataEntry list in useful format</summary>
		public IEnumerable<DataEntry> DataEntries
		{
			get
			{
				// Built again from the project on each call, so the entries follow the current
				// project tree.
				var d = project.Flatten();
				return d.SelectMany(x => x.GetLogDataEntryList());
			}
		}

		public String[] DataEntriesNameList
		{
		    get
		    {
		        return DataEntries.Select(x => x.Name).ToArray();
		    }
		}

		private IEnumerable<ZBDevice> UsedDevices
		{
			get
			{
				var d = project.Flatten();
				return d.Where(x => x.GetLoggedRegisters().Length > 0);
			}
		}
		private IEnumerable<DeviceRegister> UsedRegisters
		{
			get
			{
				var d = project.Flatten();
				return d.SelectMany(x => x.GetLogDataEntryRegisterList());
			}
		}

		/// <summary>Data entries table headers.</summary>
		/// <remarks>Used by logfile</remarks>
		public string DataEntriesTableHeaders
		{
			get
			{
				// The log file header stores device, register and entry descriptions;
				// LogFileManager rewrites the file when this text differs from the header already
				// in the file.
				StringBuilder sb = new StringBuilder("DATETIME");
				String str;
				foreach (DataEntry dataEntry in DataEntries)
				{
					str = dataEntry.Register.DeviceOwner.Description + " | " + dataEntry.Register.Description + " | " + dataEntry.Name;
					sb.Append(";");
					sb.Append(str);
				}
				return sb.ToString();
			}
		}

		public DataMonitorWriteCallback WriteCallback
		{
			set { wrCallback = value; }
		}

		public LogFileManager LogFile
		{
			get { return logFile; }
		}

		/// <summary>
		/// Start realtime datalogging
		/// </summary>
		public void Start(bool append, bool savetofile, string filename)
		{
			WriteDebugFile("-----------------------------------------------------------------");
			WriteDebugFile("Start data logger [append = " + (append ? "true" : "false") + ", file=" + filename + "]");
			
			// Appending keeps the samples already in memory; the table is rebuilt only for a fresh
			// start, before any column exists or when the columns no longer follow the entries
			// (changed in a parameters window before the start dialog).
			if (!append || dataTable.Columns.Count == 0 || !dataTable.Columns.Cast<DataColumn>().Skip(1).Select(c => c.ColumnName).SequenceEqual(DataEntriesNameList))
			{
                Reset();

                if (DataEntries.Count() > 0)
                {
                    // If no entry is visible on the graph, the first one is shown with its axis,
                    // so the graph is never empty after a start.
                    if (DataEntries.Count(x => x.IsDataVisibleOnGraph) == 0)
                    {
                        DataEntries.ElementAt(0).IsDataVisibleOnGraph = true;
                        DataEntries.ElementAt(0).IsAxisVisibleOnGraph = true;
                    }


                }
            }
            

			WriteDebugFile("Set timed send period = " + DataMonitorConfig.send_timed_period_hours.ToString() + " hours");
			DateTimeEvents.TimerEvent += new DateTimeEvents.DateTimeEventHandler(TimedDataSend);
			// The send period in hours also sets how far back TimedDataSend reaches in the table,
			// e.g. 24 hours sends the last 24 hours of samples.
			DateTimeEvents.CustomPeriod = TimeSpan.FromHours(DataMonitorConfig.send_timed_period_hours);

			dataEventsManager = new EventsManager(this.dbCallback);

			if (savetofile)
			{
				logFile = new LogFileManager(filename, DataEntriesTableHeaders);
				// The file is loaded only into an empty table, so a restart with append does not
				// add the same rows twice.
				if (dataTable.Rows.Count == 0 && logFile.LogsInfo != null && logFile.LogsInfo.valid_info)
				{
					logFile.Read(ref dataTable, logFile.LogsInfo.firstDate, logFile.LogsInfo.lastDate, MaxDataEntryCount);
				}
			}

			is_running = true;
			RefreshTick();
		}

		/// <summary>
		/// Stop realtime datalogging
		/// </summary>
		public void Stop()
		{
			if (is_running)
			{
				WriteDebugFile("Stop data logger");
				// A new delegate over the same method matches the one added in Start, so the
				// handler really is removed.
				DateTimeEvents.TimerEvent -= new DateTimeEvents.DateTimeEventHandler(TimedDataSend);
				DateTimeEvents.CustomPeriod = TimeSpan.Zero;
				dataEventsManager.Stop();
				is_running = false;
			}
		}

		/// <summary>
		/// Check if a data is out of range and send (if selected) an mail with the list of data
		/// </summary>
		private void CheckDataRanges()
		{
			if (DataMonitorConfig.send_outofrange)
			{
				StringBuilder sb = new StringBuilder();
				String dt = DateTime.Now.ToString(DateTimeFormat);
				sb.AppendLine(dt);
				bool found = false;
				// Mail goes out once when an entry leaves its range; CanCheckRanges stays false
				// until the value is back in range, so a lasting fault does not mail on every
				// write.
				foreach (DataEntry d in DataEntries)
				{
					if (d.CheckRanges() != 0)
					{
						sb.AppendFormat("{0}: {1} [{2} - {3}]\r\n", d.Name, d.ValueStr, d.RangeMin, d.RangeMax);
						if (d.CanCheckRanges)
						{
							d.CanCheckRanges = false;
							found = true;
						}
					}
					else
					{
						if (!d.CanCheckRanges)
							d.CanCheckRanges = true;
					}
				}
				if (found)
				{
					dataEventsManager.SendEmail(DataMonitorConfig.send_outofrange_users_list, "OutOfRange", sb.ToString(),null,null);
				}
			}
		}

		/// <summary>
		/// Check if a sensor is not valid and send (if selected) an mail with the list of devices
		/// </summary>
		private void CheckSensorValid()
		{
			if (DataMonitorConfig.send_fault)
			{
				StringBuilder sb = new StringBuilder();
				String dt = DateTime.Now.ToString(DateTimeFormat);
				sb.AppendLine(dt);
				Boolean found = false;
				
				foreach (ZBDevice zbd in UsedDevices)
				{
					if (zbd.ParentGateway != null && zbd.DeviceClass!= DeviceClassEnum.THIRD_PARTY)
					{
						// Sensor validity for each device comes from its gateway's
						// SENSOR_VALID_<address> register, which RefreshTick reads once per
						// gateway.
						DeviceRegister sensorValid = zbd.ParentGateway.GetRegisterByName("SENSOR_VALID_" + zbd.Address.ToString());
						if (sensorValid.ValueAsBool == false)
						{
							sb.AppendFormat("\r\nDEVICE {0}", zbd.Description);
							if (((ZBConnectionDevice)zbd).CanCheckValidity)
							{
								((ZBConnectionDevice)zbd).CanCheckValidity = false;
								found = true;
							}
						}
						else
						{
							if (!((ZBConnectionDevice)zbd).CanCheckValidity)
								((ZBConnectionDevice)zbd).CanCheckValidity = true;
						}
					}
				}
				if (found)
				{
					dataEventsManager.SendEmail(DataMonitorConfig.send_fault_users_list, "Sensor Fault", sb.ToString(), null, null);
				}
			}
		}

		private void SendTimedCallback(string msg)
		{
			lock (this)
			{
				// The temporary file is deleted after the last reply of its sends if one of them
				// started with "OK"; when every send failed it stays on disk.
				tmpSent |= msg.StartsWith("OK");
				if (--tmpSends > 0)
					return;
				if (tmpFile != null && tmpSent)
				{
					WriteDebugFile("Delete file " + tmpFile);
					File.Delete(tmpFile);
				}
				tmpFile = null;
			}
		}

		/// <summary>
		/// Send file obtained from current log with previous timespan period
		/// </summary>
		private void TimedDataSend()
		{
			if (DataMonitorConfig.send_timed_to_ftp || DataMonitorConfig.send_timed_to_users)
			{
				// Writes a file with the rows from the last period before the newest sample, not
				// before the current time.
				String file = WriteToFile(DateTimeEvents.CustomPeriod);
				lock (this)
				{
					tmpSends = (DataMonitorConfig.send_timed_to_ftp ? 1 : 0) + (DataMonitorConfig.send_timed_to_users ? 1 : 0);
					tmpSent = false;
				}
				if (DataMonitorConfig.send_timed_to_ftp && File.Exists(file))
				{
					WriteDebugFile("File created [" + file + "]: send via ftp");
					// When both FTP and e-mail are on, both callbacks share tmpFile, and the last
					// reply deletes the file.
					tmpFile = file;
					dataEventsManager.SendFtp(file,SendTimedCallback);
				}
				if (DataMonitorConfig.send_timed_to_users && File.Exists(file))
				{
					WriteDebugFile("File created [" + file + "]: send via email");
					tmpFile = file;
					dataEventsManager.SendEmail(DataMonitorConfig.send_timed_users_list, "Timed",  "", file,SendTimedCallback);
				}
			}
		}

		/// <summary>
		/// Refresh values reading from devices with a ReadRegister and add to log
		/// </summary>
		public bool RefreshTick()
		{
			if (is_running)
			{
				ZBDevice[] l_devices = UsedDevices.ToArray();
				if (l_devices.Length == 0) return false;
				int tc = 1;
				int tot = l_devices.Length;
				foreach (ZBDevice zb in l_devices)
				{
					// The tag gives the device's place in the read round, e.g. the second of three
					// devices gets "LOG2_TOT3".
					zb.ReadLoggedRegisters("LOG" + tc.ToString() + "_TOT" + tot.ToString());
					tc++;
				}
				
				if (DataMonitorConfig.send_fault)
				{
					// Several devices can share one gateway; the set makes sure each gateway's
					// validity registers are read only once per tick.
					HashSet<String> usedGat = new HashSet<String>();
					foreach (ZBDevice zb in l_devices)
					{
						if (zb.ParentGateway != null && zb.DeviceClass != DeviceClassEnum.THIRD_PARTY)
						{
							if (usedGat.Add(zb.ParentGateway.Identifier))
							{
								zb.ParentGateway.ReadSensorsValidityRegisters();
							}
						}
					}
				}

				return true;
			}
			return false;
		}

		/// <summary>Write value in memory data and logfile</summary>
		public void Write()
		{
			if (is_running && dataTable != null)
			{
				try
				{
					List<object> lObj, lStr;
					try
					{
						accessMutex.WaitOne();
						lObj = new List<object>();
						lStr = new List<object>();
						lObj.Add(DateTime.Now);
						lStr.Add(DateTime.Now);
						foreach (DataEntry de in DataEntries)
						{
							lObj.Add(de.Value);
							lStr.Add(de.ValueStr);
						}
						// Values are added in the same order as the table columns, the DATETIME
						// cell first, so the row lines up with Reset's columns.
						dataTable.Rows.Add(lObj.ToArray());
						// Keeps at most MaxDataEntryCount rows in memory by dropping the oldest
						// row.
						if (dataTable.Rows.Count > MaxDataEntryCount) dataTable.Rows.RemoveAt(0);
						// The log file gets the values as text, while the table gets the raw
						// values.
						if (logFile != null) logFile.WriteRow(lStr.ToArray());
						CheckDataRanges();
						CheckSensorValid();
						if (wrCallback != null) wrCallback(lObj);
					}
					catch (OutOfMemoryException dummyEx)
					{
						// The oldest rows go, still under the mutex that finally releases.
						for (int i = 0; i < 10000 && dataTable.Rows.Count > 0; i++)
							dataTable.Rows.RemoveAt(0);
					}
					catch (Exception e)
					{
						string msg = e.Message;
					}
				}
				finally
				{
					accessMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Write data to a file
		/// </summary>
		/// <param name="lastPeriodToSend">max timespan of date to send</param>
		/// <returns>filename</returns>
		private string WriteToFile(TimeSpan lastPeriodToSend)
		{
			string fileName = Path.Combine(DataMonitorConfig.tmp_files_folder,
                string.Format("ZMONITOR_{0}.csv", DateTime.Now.ToString("ddMMyy_HHmmss")));
			StreamWriter sw = null;
			try
			{
				StringBuilder sb = new StringBuilder();
				accessMutex.WaitOne();
				sw = new StreamWriter(fileName, false);
				sb.Append("DATETIME");
				foreach (String col in DataEntriesNameList)
				{
					sb.Append(";");
					sb.Append(col);
				}
				sw.WriteLine(sb.ToString());

				// The invariant culture format makes the date literal in the filter parse the same
				// way on any system locale.
				DataRow[] rows = dataTable.Select(string.Format(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, "DATETIME >= #{0}#", LastDate - lastPeriodToSend));
				foreach (DataRow dr in rows)
				{
					sb = new StringBuilder();
					sb.Append(((DateTime)dr["DATETIME"]).ToString(DateTimeFormat));
					for (int i = 1; i < dataTable.Columns.Count; i++)
					{
						sb.Append(";");
						// Every column after DATETIME is cast to double, as Reset creates them.
						sb.Append((double)dr[i]);
					}
					sw.WriteLine(sb.ToString());
				}
			}
			finally
			{
				if (sw != null) sw.Close();
				accessMutex.ReleaseMutex();
			}
			return fileName;
		}

		public DateTime FirstDate
		{
			get
			{
				if (dataTable != null && dataTable.Rows.Count > 0)
					return (DateTime)dataTable.Rows[0]["DATETIME"];
				// With no samples yet, the current time stands in.
				return DateTime.Now;
			}
		}

		public DateTime LastDate
		{
			get
			{
				if (dataTable != null && dataTable.Rows.Count > 0)
					return (DateTime)(dataTable.Rows[dataTable.Rows.Count-1]["DATETIME"]);
				return DateTime.Now;
			}
		}

		public DataTable DataEntryTable
		{
			get { return dataTable; }
		}

		/// <summary>Write text to debug file in temporary folder</summary>
		public static void WriteDebugFile(string text)
		{
			StreamWriter sw = null;
			try
			{
				String path = Path.Combine(DataMonitorConfig.tmp_files_folder, DebugFileName);
				sw = new StreamWriter(path, true, Encoding.ASCII);
				// Each debug line starts with a timestamp and the file is opened in append mode,
				// so the text builds up across runs.
				sw.Write(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "     ");
				sw.WriteLine(text);
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (sw != null) sw.Close();
			}
		}

		#region Save and load project status to xml file

		public void SaveToXml(XmlTextWriter xw)
		{
			xw.WriteStartElement("DataMonitorStatus");
			// Interval and log file name are saved only while running, because only a running
			// monitor is started again by LoadFromXml.
			xw.WriteAttributeString("run", IsRunning ? "1" : "0");
			if (IsRunning)
			{
				xw.WriteAttributeString("interval", TimerInterval_Sec.ToString());
				xw.WriteAttributeString("file", LogFile != null ? LogFile.LogFileName : "");
			}
			xw.WriteEndElement();
		}

		public void LoadFromXml(XmlReader reader)
		{
			try
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "DataMonitorStatus")
						{
							String run = reader.GetAttribute("run");
							String attrInterval = reader.GetAttribute("interval");
							String file = reader.GetAttribute("file");
							int inter;
							if (attrInterval != null)
							{
								if (Int32.TryParse(attrInterval, out inter))
									TimerInterval_Sec = inter;
							}
							if (run != null && run == "1")
							{
								// An empty or missing file attribute starts the monitor with no
								// log file; it always starts in append mode.
								bool file_given = (file != null && file.Length > 0);
								Start(true, file_given, file);
							}
						}
					}
					else if (reader.NodeType == XmlNodeType.None) return;
				}
			}
			finally
			{
				reader.Close();
			}
		}
		#endregion Save and load project status to xml file
	}

}
