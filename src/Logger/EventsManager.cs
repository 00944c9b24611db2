/*
 * Sends alert e-mails and FTP uploads on thread-pool threads, so callers are not blocked.
 * SendEmail and SendFtp read any file on the caller's thread, then pass a closure to Run. Run
 * queues the closure and turns its return text, or the message of any exception it throws, into a
 * single result. That result goes to the debug file, the debug callback and the caller's callback.
 * Server settings, contents and users are read from ConfigManager only when the queued work runs.
 * Stop sets a volatile flag that each work item checks before it starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;
using ZMonitor.Core;

namespace ZMonitor.Logger
{
    /// <summary>Mail server settings</summary>
    public class MailConfig
    {
        public string from = "";
        public string server = "";
        /// <summary>
        /// 25 is the standard SMTP port; ssl is copied into the client's EnableSsl.
        /// </summary>
        public int port = 25;
        public bool ssl = false;
        /// <summary>
        /// When user is empty, SendEmail sets no credentials and the server is contacted without a
        /// login.
        /// </summary>
        public string user = "";
        public string password = "";
    }

    /// <summary>FTP server settings</summary>
    public class FtpConfig
    {
        public string server = "";
        /// <summary>
        /// 21 is the standard FTP control port, and it is written into every upload URI.
        /// </summary>
        public int port = 21;
        /// <summary>
        /// Slashes at either end are trimmed before use, so "/logs/" and "logs" give the same
        /// remote path.
        /// </summary>
        public string directory = "";
        public string user = "";
        public string password = "";
    }

    /// <summary>A user that alerts and files are mailed to</summary>
    public class ZUser
    {
        public ZUser(string name, string email, int level)
        {
            Name = name;
            EMail = email;
            Level = level;
        }

        /// <summary>
        /// SendEmail matches users by an exact, case-sensitive comparison of Name.
        /// </summary>
        public string Name { get; set; }
        public string EMail { get; set; }
        public int Level { get; set; }
    }

    /// <summary>Subject and text of one kind of message</summary>
    public struct MailContent
    {
        public string name;
        /// <summary>
        /// When this is empty, the message kind itself becomes the subject.
        /// </summary>
        public string subject;
        /// <summary>
        /// Placed before the caller's text with a CRLF between the two; null counts as empty.
        /// </summary>
        public string body;
    }

    /// <summary>Receives "OK..." when a send succeeded, else the error</summary>
    public delegate void EventsManagerCallback(string result);

    /// <summary>
    /// Sends e-mails through the mail server and files to the FTP server of ConfigManager, off the caller's
    /// thread; each result goes to the caller's callback and the debug callback.
    /// </summary>
    public class EventsManager
    {
        /// <summary>Message kinds in the order of ConfigManager.EmailContents</summary>
        private static readonly string[] content_kinds = { "OutOfRange", "Sensor Fault", "Timed" };

        /// <summary>
        /// May be null; when set, it gets every result prefixed with a description of what was
        /// sent.
        /// </summary>
        private ZBCommCallback debug_callback;
        /// <summary>
        /// It is volatile because Stop writes it on the caller's thread while pool threads read it.
        /// </summary>
        private volatile bool stopped;

        public EventsManager(ZBCommCallback debugCallback)
        {
            debug_callback = debugCallback;
            stopped = false;
        }

        /// <summary>Sends that have not started yet are dropped.</summary>
        public void Stop()
        {
            stopped = true;
        }

        /// <summary>
        /// users holds user names, not addresses. kind picks the content by its index in
        /// content_kinds: "Sensor Fault" gives k = 1 and so EmailContents[1]. An unknown kind gets
        /// an empty MailContent, so its subject is the kind itself. attachment is a file path or
        /// null.
        /// </summary>
        public void SendEmail(List<string> users, string kind, string text, string attachment, EventsManagerCallback callback)
        {
            // Files are read when the send is asked for: the caller deletes a file after the last reply of its sends, if one of them succeeded.
            byte[] data = attachment != null ? File.ReadAllBytes(attachment) : null;
            // The delegate runs later on a pool thread and enumerates users there, so the list
            // must stay unchanged until the callback reports.
            Run("E-mail " + kind, callback, delegate
            {
                // Configuration is read now, at send time, so a change made after the request but
                // before this runs is the one used.
                MailConfig mc = ConfigManager.EmailConfig;
                int k = Array.IndexOf(content_kinds, kind);
                MailContent content = (k >= 0 && ConfigManager.EmailContents != null) ? ConfigManager.EmailContents[k] : new MailContent();
                using (MailMessage msg = new MailMessage())
                {
                    msg.From = new MailAddress(mc.from);
                    foreach (string name in users)
                    {
                        // A name with no matching user, or a user whose address is empty, is
                        // skipped without any error.
                        ZUser u = ConfigManager.UsersConfig.Find(x => x.Name == name);
                        if (u != null && !string.IsNullOrEmpty(u.EMail))
                            msg.To.Add(u.EMail);
                    }
                    msg.Subject = string.IsNullOrEmpty(content.subject) ? kind : content.subject;
                    msg.Body = (content.body ?? "") + "\r\n" + text;
                    // The attachment is built from the bytes read at request time and named by the
                    // file's name without its directory. Disposing the message also disposes the
                    // attachment and its stream.
                    if (attachment != null)
                        msg.Attachments.Add(new Attachment(new MemoryStream(data), Path.GetFileName(attachment)));
                    SmtpClient client = new SmtpClient(mc.server, mc.port);
                    client.EnableSsl = mc.ssl;
                    // Credentials are set only when a user name is configured.
                    if (!string.IsNullOrEmpty(mc.user))
                        client.Credentials = new NetworkCredential(mc.user, mc.password);
                    client.Send(msg);
                    // msg.To.ToString() lists the recipients separated by commas.
                    return "OK: e-mail sent to " + msg.To.ToString();
                }
            });
        }

        /// <summary>
        /// Uploads a file under its own name into the configured directory. For example, directory
        /// "/logs/" becomes "logs", so data\a.csv is stored as logs/a.csv on server:port.
        /// </summary>
        public void SendFtp(string file, EventsManagerCallback callback)
        {
            // As in SendEmail, the bytes are taken now, so the caller may change or delete the
            // file as soon as the call returns.
            byte[] data = File.ReadAllBytes(file);
            Run("FTP " + file, callback, delegate
            {
                FtpConfig fc = ConfigManager.FtpConfig;
                string dir = (fc.directory ?? "").Trim('/');
                string uri = "ftp://" + fc.server + ":" + fc.port + "/" + (dir.Length > 0 ? dir + "/" : "") + Path.GetFileName(file);
                FtpWebRequest req = (FtpWebRequest)WebRequest.Create(uri);
                req.Method = WebRequestMethods.Ftp.UploadFile;
                req.Credentials = new NetworkCredential(fc.user, fc.password);
                // Binary mode, so the bytes arrive unchanged.
                req.UseBinary = true;
                // The request stream is closed before GetResponse is called, which completes the
                // upload.
                using (Stream s = req.GetRequestStream())
                    s.Write(data, 0, data.Length);
                // The server's status text, trimmed of its line end, becomes part of the OK
                // result.
                using (FtpWebResponse resp = (FtpWebResponse)req.GetResponse())
                    return "OK: " + uri + " " + resp.StatusDescription.Trim();
            });
        }

        /// <summary>
        /// Unless Stop came first, every send ends in exactly one result: the delegate's OK text,
        /// or "ERROR: " plus the exception message. The debug targets get it prefixed with what,
        /// while the caller's callback gets it bare. Everything runs on the pool thread.
        /// </summary>
        private void Run(string what, EventsManagerCallback callback, Func<string> send)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // The flag is checked only when an item starts, so a send that is already running
                // still completes and reports.
                if (stopped)
                    return;
                string result;
                try
                {
                    result = send();
                }
                catch (Exception ex)
                {
                    result = "ERROR: " + ex.Message;
                }
                // The result is written to the file before either callback runs.
                DataMonitor.WriteDebugFile(what + ": " + result);
                if (debug_callback != null)
                    debug_callback(what + ": " + result);
                if (callback != null)
                    callback(result);
            });
        }
    }
}
