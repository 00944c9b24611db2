/*
 * Keeps a semicolon-separated text log on disk: a header line of column names, then one line per
 * sample that starts with a timestamp in DateTimeFormat. The constructor makes sure the file
 * exists with the expected header, then reads the first and last timestamps into a LogFileInfo.
 * WriteRow appends a line and advances those timestamps, and Read loads the rows inside a time
 * window into a caller's DataTable. Header reads, row writes, info reads and Read each hold
 * fileAccessMutex while the file is open.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Data;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;

namespace ZMonitor.Logger
{

/// <summary>Info on the content of an ASCII log file</summary>
public class LogFileInfo
{
    /// <summary>
    /// These default to the current time until a data line is seen; valid_info turns true only once
    /// a first data line has been read or written.
    /// </summary>
    public DateTime firstDate, lastDate;
	public string[] columns;
    public bool valid_info;

    public LogFileInfo()
    {
        firstDate = lastDate = DateTime.Now;
        columns = null;
        valid_info = false;
    }
}

public class LogFileManager
{
	/// <summary>
	/// The layout has fixed-width fields, so every timestamp is 17 characters long, the same as
	/// this string; ReadFileInfo relies on that to cut the timestamp off the start of a line.
	/// </summary>
	public static String DateTimeFormat = "dd/MM/yy HH:mm:ss";
    private char separator_char = ';';
    /// <summary>
    /// Stays null when the filename or the header is empty; every method then returns early, and
    /// LogsInfo stays null.
    /// </summary>
    private FileInfo logFile;
    private Mutex fileAccessMutex;
    private LogFileInfo logFileInfo;

    public LogFileManager(string filename, string header)
    {
        logFile = null;
        logFileInfo = null;

        if (!string.IsNullOrEmpty(filename) && !string.IsNullOrEmpty(header))
        {
			fileAccessMutex = new Mutex(false);
            logFile = new FileInfo(filename);
            if (logFile.Exists)
            {
                string old_header = ReadColumnsHeader();
                // ReadColumnsHeader returns an empty string on failure, so an unreadable header
                // also gets rewritten.
                if (old_header != header)
                {
                    WriteColumnsHeader(header);
                }
            }
            else
            {
                WriteColumnsHeader(header);
                // FileInfo caches Exists, so without Refresh the ReadFileInfo call below would
                // still see the file as missing.
                logFile.Refresh();
            }
			ReadFileInfo();
        }
    }

    public string LogFileName
    {
        get { return logFile == null ? "" : logFile.FullName; }
    }

    public LogFileInfo LogsInfo
    {
        get { return logFileInfo; }
    }
// ----------------------------------------------------------------------------
//      Methods

    /// <summary>Write csv header of the logfile</summary>
    private void WriteColumnsHeader(string header)
    {
        if (logFile == null) return;
        Stream fs = null;
        StreamWriter sw = null;
        try
        {
			DataMonitor.WriteDebugFile("Write log file header");
            // FileMode.Create truncates, so rewriting the header drops every row already in the
            // file.
            fs = logFile.Open(FileMode.Create, FileAccess.Write);
            sw = new StreamWriter(fs);
            sw.WriteLine(header);
        }
        catch (Exception ex)
        {
        }
        finally
        {
            if (sw != null) sw.Close();
        }
    }

    /// <summary>Read csv header of the log file</summary>
    private String ReadColumnsHeader()
    {
        String ret = "";
        if (logFile == null || !logFile.Exists) return ret;

        FileStream fs = null;
        try
        {
            fileAccessMutex.WaitOne();
            fs = logFile.Open(FileMode.Open, FileAccess.Read);
            StreamReader streamReader = new StreamReader(fs, Encoding.UTF8);
            string str = streamReader.ReadLine();
            if (str != null)
            {
                ret = str;
            }
        }
        catch (Exception ex)
        {
        }
        finally
        {
            if (fs != null) fs.Close();
            fileAccessMutex.ReleaseMutex();
        }
        return ret;
    }

    public void WriteRow(Object[] data)
    {
        if (logFile == null) return;
        StreamWriter sw = null;
        try
        {
            fileAccessMutex.WaitOne();
            sw = new StreamWriter(logFile.Open(FileMode.Append, FileAccess.Write), Encoding.ASCII);
			sw.AutoFlush = true;
			StringBuilder sb = new StringBuilder("");
			// Invariant, as ReadLogLineTime parses it: '/' stays a slash whatever the culture.
			String dt = ((DateTime)data[0]).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
			sb.Append(dt);
            for (int i = 1; i < data.Length; i++)
            {
                sb.Append(this.separator_char);
                sb.Append(data[i].ToString());
            }
            sw.WriteLine(sb.ToString());

			// The first row written to a file with no data lines also sets firstDate; every row
			// moves lastDate.
			if (!logFileInfo.valid_info)
			{
				logFileInfo.valid_info = true;
				ReadLogLineTime(dt, out logFileInfo.firstDate);
			}
            ReadLogLineTime(dt, out logFileInfo.lastDate);
        }
        catch (Exception e)
        {
        }
        finally
        {
            if (sw != null) sw.Close();
            fileAccessMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Needs an exact match: "05/03/24 14:07:09" parses, but "5/3/24 14:07:09" gives false and
    /// DateTime.MinValue.
    /// </summary>
    private bool ReadLogLineTime(string txt, out DateTime time)
    {
        try
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            time = DateTime.ParseExact(txt, DateTimeFormat, ci);
            return true;
        }
        catch (Exception ex)
        {
            time = DateTime.MinValue;
            return false;
        }
    }

	public bool ReadFileInfo()
	{
		bool ret = false;
		if (logFile != null && logFile.Exists)
		{
			FileStream fs = null;
			try
			{
				fileAccessMutex.WaitOne();
				fs = logFile.Open(FileMode.Open, FileAccess.Read);
				StreamReader streamReader = new StreamReader(fs, Encoding.ASCII);
				string str = streamReader.ReadLine(); // Read header
				if (str != null)
				{
					ret = true;
					logFileInfo = new LogFileInfo();
					logFileInfo.columns = str.Split(';');
					str = streamReader.ReadLine(); // Read first line
					if (str != null)
					{
						ReadLogLineTime(str.Substring(0, DateTimeFormat.Length), out logFileInfo.firstDate);
						logFileInfo.valid_info = true;

						// Read last line
						fs.Seek(0, SeekOrigin.End);
						// Starts at the end of the file. Each Seek(-2) plus ReadByte moves back
						// one byte, so the first loop skips the trailing CR/LF bytes. The second
						// loop stops just past the newline that ends the line before, which leaves
						// the stream at the start of the last line. The one-byte steps assume
						// ASCII text.
						char c;
						do
						{
							fs.Seek(-2, SeekOrigin.Current);
							c = (char)fs.ReadByte();
						}
						while (c == '\r' || c == '\n');
						do
						{
							fs.Seek(-2, SeekOrigin.Current);
							c = (char)fs.ReadByte();
						}
						while (c != '\n');
						// A new reader is needed because the first one has already buffered data
						// from earlier in the file; this one starts at the position found above.
						streamReader = new StreamReader(fs);
						str = streamReader.ReadLine(); // Read last line
						if (str != null)
						{
							ReadLogLineTime(str.Substring(0, DateTimeFormat.Length), out logFileInfo.lastDate);
						}
					}
				}
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (fs != null) fs.Close();
				fileAccessMutex.ReleaseMutex();
			}
		}
		return ret;
	}

        /// <summary>Retrieve some data from the log file</summary>
        public DataTable Read(ref DataTable dt, DateTime from, DateTime to, int max_rows)
        {
            if (logFile != null && logFile.Exists)
            {
                StreamReader streamReader = null;
                try
                {
                    fileAccessMutex.WaitOne();
                    streamReader = new StreamReader(logFile.Open(FileMode.Open, FileAccess.Read), Encoding.ASCII);
                    string str = streamReader.ReadLine(); // Read header
                    while (str != null)
                    {
                        str = streamReader.ReadLine(); // Read next line
                        if (str == null) break; // end of file
                        string[] values = str.Split(';');
						
						DateTime time;
                        // Lines with an unparsable timestamp, or one before from, are skipped. The
                        // loop stops at the first line after to, which assumes the lines are in
                        // time order.
                        if (ReadLogLineTime(values[0], out time) && time.CompareTo(from) >= 0)
                        {
							if (time.CompareTo(to) > 0) break;
                            List<object> o = new List<object>();
                            o.Add(time);
                            for (int i = 1; i < values.Length; i++)
                            {
                                try
                                {
                                    // double.Parse uses the current culture; a value it can't
                                    // parse is stored as 0, so the row keeps one value per column.
                                    o.Add(double.Parse(values[i]));
                                }
                                catch (Exception ex)
                                {
                                    o.Add(0d);
                                }
                            }
                            dt.Rows.Add(o.ToArray());
                            // Keeps only the newest max_rows rows: with max_rows 3 and five
                            // matching lines, the first two are removed as the fourth and fifth
                            // rows are added.
                            if (dt.Rows.Count > max_rows)
                                dt.Rows.RemoveAt(0);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if (streamReader != null) streamReader.Close();
                    fileAccessMutex.ReleaseMutex();
                }
            }
            return dt;
        }
    }
}
