/*
 * Keeps the program's mail, FTP, user and message settings in public static fields and moves them
 * to and from a mapped configuration file in the shared application-data folder. The static
 * constructor fills the fields once through UpdateConfig; other code changes them directly and
 * calls Save, which writes them back through SaveConfig. Mail and FTP logins are stored as one
 * credential string: ToCredentialString packs user and password with length bytes, Scramble XORs
 * the bytes, and the result is written in hex, while FromCredentialString reverses these steps.
 * The classes at the end define the CONFIG, USERS and MESSAGES section layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Windows.Forms;
using System.IO;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Моя версия - ухожу от стандартного хранения настроек!
    /// </summary>
    static class ConfigManager
    {
        /// <summary>
        /// Email settings
        /// </summary>
        public static MailConfig EmailConfig;
        /// <summary>
        /// User account data
        /// </summary>
        public static List<ZUser> UsersConfig;
        /// <summary>
        /// Email content
        /// </summary>
        public static MailContent[] EmailContents;
        /// <summary>
        /// FTP settings
        /// </summary>
        public static FtpConfig FtpConfig;

        /// <summary>
        /// Runs before any field is read, so the settings are loaded before first use.
        /// </summary>
        static ConfigManager()
        {
            UpdateConfig();
        }

        /// <summary>
        /// Сохранить изменения
        /// </summary>
        public static void Save()
        {
            SaveConfig();
        }

        /// <summary>
        /// Получить имя файла для конфигурации текущего «проекта» - пользователя
        /// (определено в предположении того, что «проекты» между пользователями в программе не совместимы [experiment.P40])
        /// </summary>
        /// <returns></returns>
        private static System.Configuration.Configuration GetConfig()
        {
            // Each call builds a new Configuration object from the same file, so SaveConfig must
            // make all its changes through the one object it gets.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            
            map.ExeConfigFilename = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + "\\ZMonitor\\ZMonitor.User.config";
            // When the file does not exist yet, the sections are not found, so UpdateConfig keeps
            // the defaults and SaveConfig creates all three sections.
            Configuration c = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            return c;
        }

        /// <summary>
        /// Получить раздел конфигурации
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        private static ConfigurationSection GetConfigSection(string section)
        {
            System.Configuration.Configuration c = GetConfig();
            ConfigurationSection cs=c.GetSection(section);
            return cs;
        }

        /// <summary>
        /// Обновить конфигурацию
        /// </summary>
        private static void UpdateConfig()
        {
            // 1) e m a i l
            //
            EmailConfig = new MailConfig();
            // Both objects exist before the try, so a missing or broken CONFIG section leaves
            // defaults in place instead of null fields.
            FtpConfig = new FtpConfig();
            try
            {
                // A missing section gives null and is skipped silently. A section of another type
                // also gives null through the as cast.
                ConfigSection section = GetConfigSection("CONFIG") as ConfigSection;
                if (section != null)
                {
                    EmailConfig.from = section.MailServer.From;
                    EmailConfig.server = section.MailServer.Server;
                    EmailConfig.port = section.MailServer.Port;
                    EmailConfig.ssl = section.MailServer.Ssl;
                    // The credential strings are decoded into the out fields; an empty string
                    // yields an empty user and password.
                    FromCredentialString(section.MailServer.Credentials, out EmailConfig.user, out EmailConfig.password);

                    FtpConfig.server = section.FtpServer.Server;
                    FtpConfig.port = section.FtpServer.Port;
                    FtpConfig.directory = section.FtpServer.Path;
                    FromCredentialString(section.FtpServer.Credentials, out FtpConfig.user, out FtpConfig.password);
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown to the user, and the next section is still read.
                MessageBox.Show(ex.Message);
            }
            
            // 2) u s e r s
            //
            UsersConfig = new List<ZUser>();
            try
            {
                UsersSection section = GetConfigSection("USERS") as UsersSection;
                if (section != null)
                {
                    // Users are rebuilt in file order, so UsersConfig matches what SaveConfig last
                    // wrote.
                    foreach (UserDescriptorElement ude in section.Users)
                    {
                        ZUser user=new ZUser(ude.Name, ude.Email, ude.Level);
                        UsersConfig.Add(user);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // 3) e m a i l   c o n t e n t
            // 
            EmailContents = new MailContent[3];
            try
            {
                // Exactly three message slots exist, matching the Message1 to Message3 elements of
                // MailSection.
                MailSection section = GetConfigSection("MESSAGES") as MailSection;
                if (section != null)
                {
                    EmailContents[0].name = section.Message1.Name;
                    EmailContents[0].subject = section.Message1.Subject;
                    EmailContents[0].body = section.Message1.Text;

                    EmailContents[1].name = section.Message2.Name;
                    EmailContents[1].subject = section.Message2.Subject;
                    EmailContents[1].body = section.Message2.Text;

                    EmailContents[2].name = section.Message3.Name;
                    EmailContents[2].subject = section.Message3.Subject;
                    EmailContents[2].body = section.Message3.Text;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        private static void SaveConfig()
        {            
            // All three sections are changed on this one object and saved together at the end.
            System.Configuration.Configuration config=GetConfig();
            ConfigurationSection conf_section=null;
            
            bool add;
            
            try{
                conf_section=config.GetSection("CONFIG");
            }
            catch (Exception ex){
                MessageBox.Show(ex.Message);
            }
            
            ConfigSection config_section;
            // When the file has no CONFIG section, a new one is created and registered below; an
            // existing one is edited in place.
            if (conf_section == null)
            {
                config_section=new ConfigSection();
                add = true;
            }
            else
            {
                config_section = conf_section as ConfigSection;
                add = false;
            }
            config_section.MailServer.From = EmailConfig.from;
            config_section.MailServer.Server = EmailConfig.server;
            config_section.MailServer.Port = EmailConfig.port;
            config_section.MailServer.Ssl = EmailConfig.ssl;
            config_section.MailServer.Credentials = ToCredentialString(EmailConfig.user, EmailConfig.password);

            config_section.FtpServer.Server = FtpConfig.server;
            config_section.FtpServer.Port = FtpConfig.port;
            config_section.FtpServer.Path = FtpConfig.directory;
            config_section.FtpServer.Credentials = ToCredentialString(FtpConfig.user, FtpConfig.password);

            // Only a newly created section is added, since an existing one is already part of
            // config.
            if(add) config.Sections.Add("CONFIG", config_section);

            // users
            try
            {
                conf_section = config.GetSection("USERS");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            UsersSection users_section;
            if (conf_section == null)
            {
                add = true;
                users_section = new UsersSection();
            }
            else
            {
                users_section = conf_section as UsersSection;
                add = false;
            }
            // The stored list is emptied and refilled, so removed users disappear from the file
            // and the order follows UsersConfig.
            users_section.Users.Clear();
            foreach (ZUser user in UsersConfig)
            {
                users_section.Users.Add(new UserDescriptorElement(user.Name, user.EMail, user.Level));
            }

            if (add) config.Sections.Add("USERS", users_section);

            // s e n d    m e s s a g e
            //
            try
            {
                conf_section = config.GetSection("MESSAGES");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            MailSection section;
            if (conf_section == null)
            {
                add = true;
                section = new MailSection();
            }
            else
            {
                section = conf_section as MailSection;
                add = false;
            }
            // Copies the three EmailContents entries into the fixed Message1 to Message3 elements,
            // in that order.
            section.Message1.Name = EmailContents[0].name;
            section.Message1.Subject = EmailContents[0].subject;
            section.Message1.Text = EmailContents[0].body;

            section.Message2.Name = EmailContents[1].name;
            section.Message2.Subject = EmailContents[1].subject;
            section.Message2.Text = EmailContents[1].body;

            section.Message3.Name = EmailContents[2].name;
            section.Message3.Subject = EmailContents[2].subject;
            section.Message3.Text = EmailContents[2].body;

            // Saving with ConfigurationSaveMode.Modified then writes only what changed since the
            // file was opened.
            if (add) config.Sections.Add("MESSAGES", section);
            
            //
            // S A V E  T H E   C O N F I G   F I L E
            config.Save(ConfigurationSaveMode.Modified);

        }

        /// <summary>
        /// Convert username and password to credentials string
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string ToCredentialString(string user, string password)
        {
            // Packs the two strings as [user length][user bytes][password length][password bytes],
            // with each length in a single byte. For user "ab" and password "x" the buffer is 2,
            // 'a', 'b', 1, 'x': five bytes that become ten lowercase hex characters after
            // scrambling.
            byte[] buser=Encoding.UTF8.GetBytes(user);
            byte[] bpass=Encoding.UTF8.GetBytes(password);
            byte[] cridentials=new byte[2+buser.Length+bpass.Length];

            cridentials[0]=(byte)buser.Length;
            buser.CopyTo(cridentials, 1);
            cridentials[1+buser.Length]=(byte)bpass.Length;
            bpass.CopyTo(cridentials, 2 + buser.Length);
            //выполнить скремблирование (простейшее обратимое перекодирование)
            Scramble(ref cridentials, 0, cridentials.Length);
            //представить все элементы буфера в 16-ричном виде
            StringBuilder sb=new StringBuilder(cridentials.Length*2);
            foreach (byte b in cridentials)
            {
                // Two hex digits per byte keep the string length even, which FromCredentialString
                // relies on when it splits the string into pairs.
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts Credential string to username and password
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        private static void FromCredentialString(string credentials, out string user, out string password)
        {
            int hex_len = credentials.Length;
            // Two characters or fewer decode to at most one byte, which cannot hold both length
            // bytes, so the result is an empty user and password. This also covers the empty
            // default.
            if (hex_len <=2)
            {
                user="";
                password="";
            }
            else
            {
                byte[] cridentials = new byte[hex_len/2];
                for (int i = 0; i < hex_len; i += 2)
                {
                    // Each pair of hex digits is parsed as one byte, so the decoded buffer is half
                    // the string length.
                    cridentials[i / 2] = System.Convert.ToByte(credentials.Substring(i, 2), 16);
                }
                // The same Scramble call undoes the encoding, because the XOR key depends only on
                // the byte position.
                Scramble(ref cridentials, 0, cridentials.Length);
                // The first byte gives the user length, and the byte right after the user bytes
                // gives the password length, mirroring the layout ToCredentialString builds.
                int user_len = cridentials[0];
                int pass_len = cridentials[1 + user_len];
                byte[] buser = new byte[user_len];
                byte[] bpassword = new byte[pass_len];
                Array.Copy(cridentials, 1, buser, 0, user_len);
                Array.Copy(cridentials, 2+user_len, bpassword, 0, pass_len);
                user=System.Text.Encoding.UTF8.GetString(buser);
                password=System.Text.Encoding.UTF8.GetString(bpassword);
            }
        }

        /// <summary>
        /// Scramble buffer (simple reversible XOR recoding)
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        private static void Scramble(ref byte[] buffer, int offset, int length)
        {
            // The key starts from the same fixed value on every call. Before each byte it shifts
            // left with bit 6 copied into bit 0, and the byte is XORed with the new key. Since the
            // key sequence never depends on the data, running Scramble twice over the same range
            // restores the original bytes.
            byte scrm=(byte)0x4B;
            for (int i = 0; i < length; i++)
            {
                scrm = (byte)(scrm<<1 | ((scrm & 0x40) == 0x40?1:0));
                buffer[i+offset] = (byte)(buffer[i+offset] ^ scrm);
            }
        }

    }

    /// <summary>
    /// Maps the MailServer element's attributes to typed properties through the base indexer. Each
    /// attribute's ConfigurationProperty default applies when it is absent, so Port reads 25 and
    /// Ssl reads true unless set.
    /// </summary>
    class MailServerConfigElement : ConfigurationElement
    {
        public MailServerConfigElement()
        {
        }

        /// <summary>
        /// MAIL FROM параметр «MAIL FROM» по RFC 821 SMTP-сервера
        /// </summary>
        [ConfigurationProperty("From", IsRequired = true, DefaultValue = "")]
        public string From
        {
            // A MailServer element that is present but lacks From is rejected as an error when the
            // section is read.
            get{ return ( (string)base["From"] ); }
            set { base["From"] = value; }
        }

        /// <summary>
        /// SERVER
        /// </summary>
        [ConfigurationProperty("Server", IsRequired = true, DefaultValue = "")]
        public string Server
        {
            get { return ((string)base["Server"]); }
            set { base["Server"] = value; }
        }

        /// <summary>
        /// PORT (по-умолчанию 25)
        /// </summary>
        [ConfigurationProperty("Port", IsRequired = false, DefaultValue = 25)]
        public int Port
        {
            get { return ((int)base["Port"]); }
            set { base["Port"] = value; }
        }
        /// <summary>
        /// CREDENTIALS имя|пароль к Email серверу, закодированное как в взаимодействии с Email сервером
        /// </summary>
        [ConfigurationProperty("Credentials", IsRequired = false, DefaultValue = "")]
        public string Credentials
        {
            // Holds the hex string produced by ToCredentialString, not a readable user name.
            get { return ((string)base["Credentials"]); }
            set { base["Credentials"] = value; }
        }

        /// <summary>
        /// SSL (по-умолчанию использовать шифрование)
        /// </summary>
        [ConfigurationProperty("Ssl", IsRequired = false, DefaultValue = true)]
        public bool Ssl
        {
            get { return ( (bool)base["Ssl"] ); }
            set { base["Ssl"] = value; }
        }
    }

    /// <summary>
    /// Follows the same pattern as MailServerConfigElement, but every attribute is optional and
    /// Port defaults to 21. Path is stored as given and read into FtpConfig.directory.
    /// </summary>
    class FtpServerConfigElement : ConfigurationElement
    {
        public FtpServerConfigElement()
        {
        }

        /// <summary>
        /// SERVER
        /// </summary>
        [ConfigurationProperty("Server", IsRequired = false, DefaultValue = "")]
        public string Server
        {
            get { return ( (string)base["Server"] ); }
            set { base["Server"] = value; }
        }

        /// <summary>
        /// PORT (по-умолчанию 21)
        /// </summary>
        [ConfigurationProperty("Port", IsRequired = false, DefaultValue = 21)]
        public int Port
        {
            get { return ((int)base["Port"]); }
            set { base["Port"] = value; }
        }
        /// <summary>
        /// CREDENTIALS - имя|пароль к FTP серверу, закодированное как в взаимодействии с FTP сервером
        /// </summary>
        [ConfigurationProperty("Credentials", IsRequired = false, DefaultValue = "")]
        public string Credentials
        {
            get { return ((string)base["Credentials"]); }
            set { base["Credentials"] = value; }
        }
        
        /// <summary>
        /// путь (по умолчанию корень не оговорен)
        /// </summary>
        [ConfigurationProperty("Path", IsRequired = false, DefaultValue = "")]
        public string Path
        {
            get { return ((string)base["Path"]); }
            set { base["Path"] = value; }
        }

    }

    /// <summary>
    /// The CONFIG section. Its two elements have getters only because the configuration system
    /// creates them, and SaveConfig writes through them in place.
    /// </summary>
    class ConfigSection : ConfigurationSection
    {
        public ConfigSection()
        {
        }

        [ConfigurationProperty("MailServer", IsRequired = false)]
        public MailServerConfigElement MailServer
        {
            get { return ( (MailServerConfigElement)base["MailServer"] ); }
        }

        [ConfigurationProperty("FtpServer", IsRequired = false)]
        public FtpServerConfigElement FtpServer
        {
            get { return ((FtpServerConfigElement)base["FtpServer"]); }
        }
    }

    /// <summary>
    /// The MESSAGES section, with exactly three fixed message slots matching the three-entry
    /// EmailContents array.
    /// </summary>
    class MailSection : ConfigurationSection
    {
        public MailSection()
        {

        }
        
        [ConfigurationProperty("Message1", IsRequired = false)]
        public MailContentConfigElement Message1
        {
            get { return ( (MailContentConfigElement)base["Message1"] ); }
        }

        [ConfigurationProperty("Message2", IsRequired = false)]
        public MailContentConfigElement Message2
        {
            get { return ( (MailContentConfigElement)base["Message2"] ); }
        }

        [ConfigurationProperty("Message3", IsRequired = false)]
        public MailContentConfigElement Message3
        {
            get { return ((MailContentConfigElement)base["Message3"]); }
        }
    }

    /// <summary>
    /// Name, subject and text of one message; each defaults to an empty string when its attribute
    /// is missing.
    /// </summary>
    class MailContentConfigElement : ConfigurationElement
    {
        public MailContentConfigElement()
        {
        }

        [ConfigurationProperty("Name", IsRequired = false, DefaultValue = "")]
        public string Name
        {
            get { return ((string)base["Name"]); }
            set { base["Name"] = value; }
        }

        [ConfigurationProperty("Subject", IsRequired = false, DefaultValue = "")]
        public string Subject
        {
            get { return ((string)base["Subject"]); }
            set { base["Subject"] = value; }
        }

        [ConfigurationProperty("Text", IsRequired = false, DefaultValue = "")]
        public string Text
        {
            get { return ((string)base["Text"]); }
            set { base["Text"] = value; }
        }
    }
}
