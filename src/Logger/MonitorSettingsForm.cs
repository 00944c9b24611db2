/*
 * Edits the monitor settings in one tabbed dialog: mail and FTP server fields, a user grid, three
 * message texts, and the alert and timed-send events. The constructor fills every control from
 * ConfigManager and DataMonitorConfig. OK checks every number before it changes anything, then
 * writes the server, user and message values back to ConfigManager, saves them, and only then
 * closes with DialogResult.OK. OK does not write the event settings: the caller must call
 * GetEventsValues afterwards, and that call relies on OK having checked the period.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Monitor settings: mail and FTP servers, users and message texts (ConfigManager, saved on OK), and
    /// the alert and send events that GetEventsValues copies into DataMonitorConfig.
    /// </summary>
    public class MonitorSettingsForm : Form
    {
        private TabControl tabControl;
        private TabPage tabMail, tabFtp, tabUsers, tabMessages, tabEvents;
        private TextBox txtMailFrom, txtMailServer, txtMailPort, txtMailUser, txtMailPassword;
        private CheckBox chkMailSsl;
        private TextBox txtFtpServer, txtFtpPort, txtFtpFolder, txtFtpUser, txtFtpPassword;
        private DataGridView gridUsers;
        private Button btnRemoveUser;
        /// <summary>Name, subject and text of each message of ConfigManager.EmailContents</summary>
        private TextBox[] txtMsgName = new TextBox[3], txtMsgSubject = new TextBox[3], txtMsgBody = new TextBox[3];
        private CheckBox chkOutOfRange, chkFault, chkTimedUsers, chkTimedFtp;
        /// <summary>
        /// Each list offers the user names of the grid, and its checked names are the recipients
        /// that GetEventsValues copies.
        /// </summary>
        private CheckedListBox clbOutOfRange, clbFault, clbTimed;
        private TextBox txtPeriod, txtTmpFolder;
        private Button btnOK, btnCancel;

        public MonitorSettingsForm()
        {
            InitializeComponent();
            // Called only after InitializeComponent has created all the controls.
            Utility.UpdateTextUI(this);

            MailConfig mc = ConfigManager.EmailConfig;
            txtMailFrom.Text = mc.from;
            txtMailServer.Text = mc.server;
            txtMailPort.Text = mc.port.ToString();
            chkMailSsl.Checked = mc.ssl;
            txtMailUser.Text = mc.user;
            txtMailPassword.Text = mc.password;

            FtpConfig fc = ConfigManager.FtpConfig;
            txtFtpServer.Text = fc.server;
            txtFtpPort.Text = fc.port.ToString();
            txtFtpFolder.Text = fc.directory;
            txtFtpUser.Text = fc.user;
            txtFtpPassword.Text = fc.password;

            // Level is shown as text, and btnOK_Click parses it back, treating an empty cell as 0.
            foreach (ZUser u in ConfigManager.UsersConfig)
                gridUsers.Rows.Add(u.Name, u.EMail, u.Level.ToString());

            // Index i matches txtMsgName, txtMsgSubject and txtMsgBody, and also the i-th group of
            // the events tab, which shares the same title key.
            for (int i = 0; i < 3; i++)
            {
                txtMsgName[i].Text = ConfigManager.EmailContents[i].name;
                txtMsgSubject[i].Text = ConfigManager.EmailContents[i].subject;
                txtMsgBody[i].Text = ConfigManager.EmailContents[i].body;
            }

            chkOutOfRange.Checked = DataMonitorConfig.send_outofrange;
            chkFault.Checked = DataMonitorConfig.send_fault;
            chkTimedUsers.Checked = DataMonitorConfig.send_timed_to_users;
            chkTimedFtp.Checked = DataMonitorConfig.send_timed_to_ftp;
            // The saved recipients are added checked before RefreshUserLists runs. That call keeps
            // a checked name only if the grid holds a user of that name, so recipients no longer
            // among the users are dropped here.
            foreach (string name in DataMonitorConfig.send_outofrange_users_list)
                clbOutOfRange.Items.Add(name, true);
            foreach (string name in DataMonitorConfig.send_fault_users_list)
                clbFault.Items.Add(name, true);
            foreach (string name in DataMonitorConfig.send_timed_users_list)
                clbTimed.Items.Add(name, true);
            RefreshUserLists();
            txtPeriod.Text = DataMonitorConfig.send_timed_period_hours.ToString();
            txtTmpFolder.Text = DataMonitorConfig.tmp_files_folder;
        }

        /// <summary>Copies the events into DataMonitorConfig (after OK, which checked the period)</summary>
        public void GetEventsValues()
        {
            DataMonitorConfig.send_outofrange = chkOutOfRange.Checked;
            DataMonitorConfig.send_outofrange_users_list = clbOutOfRange.CheckedItems.Cast<string>().ToList();
            DataMonitorConfig.send_fault = chkFault.Checked;
            DataMonitorConfig.send_fault_users_list = clbFault.CheckedItems.Cast<string>().ToList();
            DataMonitorConfig.send_timed_to_users = chkTimedUsers.Checked;
            DataMonitorConfig.send_timed_to_ftp = chkTimedFtp.Checked;
            DataMonitorConfig.send_timed_users_list = clbTimed.CheckedItems.Cast<string>().ToList();
            // Int32.Parse throws on text that is not a whole number; OK's ReadNumber check of this
            // same box is what lets this call succeed.
            DataMonitorConfig.send_timed_period_hours = Int32.Parse(txtPeriod.Text.Trim());
            DataMonitorConfig.tmp_files_folder = txtTmpFolder.Text.Trim();
        }

        /// <summary>The event user lists offer the users of the grid, keeping the checked ones.</summary>
        private void RefreshUserLists()
        {
            // Names come from column 0 of every committed row. The new-row placeholder and empty
            // names are left out, and a name entered twice is offered twice.
            string[] names = gridUsers.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => LogSettingsForm.CellText(r, 0)).Where(n => n.Length > 0).ToArray();
            foreach (CheckedListBox clb in new CheckedListBox[] { clbOutOfRange, clbFault, clbTimed })
            {
                // Checked state is remembered by name, so a user keeps its tick across the
                // rebuild, while a renamed user loses it.
                List<string> checked_names = clb.CheckedItems.Cast<string>().ToList();
                clb.Items.Clear();
                foreach (string name in names)
                    clb.Items.Add(name, checked_names.Contains(name));
            }
        }

        /// <summary>A whole number from min to max, else a message naming the field and its page</summary>
        private bool ReadNumber(string text, TabPage page, string key, int min, int max, out int value)
        {
            // TryParse leaves value 0 on failure, and the range check covers the rest; for
            // example, a port of 70000 fails the 1 to 65535 bound.
            if (Int32.TryParse(text.Trim(), out value) && value >= min && value <= max)
                return true;
            // Switches to the page of the bad field before the message, so the user sees where to
            // correct it.
            tabControl.SelectedTab = page;
            MessageBox.Show(this, LanguageManager.Get("MSG_MONSET_BAD_NUMBER") + " " + page.Text + ": " + LanguageManager.Get(key),
                LanguageManager.Get("MSG_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilding on entry lets names added, renamed or removed on the users page show up
            // in the event lists.
            if (tabControl.SelectedTab == tabEvents)
                RefreshUserLists();
        }

        private void btnRemoveUser_Click(object sender, EventArgs e)
        {
            // The placeholder row for new entries cannot be removed, so it is skipped.
            foreach (DataGridViewRow row in gridUsers.SelectedRows)
                if (!row.IsNewRow)
                    gridUsers.Rows.Remove(row);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited; otherwise CellText would read the value from before
            // the edit.
            gridUsers.EndEdit();
            int mail_port, ftp_port, period, level;
            // All numbers are checked before anything is written, so a bad field leaves
            // ConfigManager untouched and the dialog open. The || chain stops at the first bad
            // field.
            if (!ReadNumber(txtMailPort.Text, tabMail, "MSG_MONSET_PORT", 1, 65535, out mail_port) ||
                !ReadNumber(txtFtpPort.Text, tabFtp, "MSG_MONSET_PORT", 1, 65535, out ftp_port) ||
                !ReadNumber(txtPeriod.Text, tabEvents, "MSG_MONSET_EV_PERIOD", 1, Int32.MaxValue, out period))
                return;
            List<ZUser> users = new List<ZUser>();
            foreach (DataGridViewRow row in gridUsers.Rows)
            {
                // Rows without a name are skipped rather than rejected.
                if (row.IsNewRow || LogSettingsForm.CellText(row, 0).Length == 0)
                    continue;
                string lv = LogSettingsForm.CellText(row, 2);
                // An empty level cell counts as 0; a level that is not a number, or is negative,
                // aborts OK on the users page.
                if (!ReadNumber(lv.Length > 0 ? lv : "0", tabUsers, "MSG_MONSET_LEVEL", 0, Int32.MaxValue, out level))
                    return;
                users.Add(new ZUser(LogSettingsForm.CellText(row, 0), LogSettingsForm.CellText(row, 1), level));
            }

            MailConfig mc = ConfigManager.EmailConfig;
            mc.from = txtMailFrom.Text.Trim();
            mc.server = txtMailServer.Text.Trim();
            mc.port = mail_port;
            mc.ssl = chkMailSsl.Checked;
            mc.user = txtMailUser.Text.Trim();
            // Passwords are stored untrimmed, unlike the other text fields, so leading or trailing
            // spaces stay part of them.
            mc.password = txtMailPassword.Text;

            FtpConfig fc = ConfigManager.FtpConfig;
            fc.server = txtFtpServer.Text.Trim();
            fc.port = ftp_port;
            fc.directory = txtFtpFolder.Text.Trim();
            fc.user = txtFtpUser.Text.Trim();
            fc.password = txtFtpPassword.Text;

            // The grid's list replaces the stored users as a whole, so users removed in the grid
            // are gone after the save.
            ConfigManager.UsersConfig = users;
            for (int i = 0; i < 3; i++)
            {
                ConfigManager.EmailContents[i].name = txtMsgName[i].Text;
                ConfigManager.EmailContents[i].subject = txtMsgSubject[i].Text;
                ConfigManager.EmailContents[i].body = txtMsgBody[i].Text;
            }
            try
            {
                ConfigManager.Save();
            }
            catch (Exception ex)
            {
                // On a failed save the message shows the exception text, and the dialog stays open
                // to retry or cancel.
                MessageBox.Show(this, ex.Message, LanguageManager.Get("MSG_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Brings the event lists in line with the saved users before GetEventsValues reads
            // their checked items.
            RefreshUserLists();
            // Setting DialogResult closes the modal dialog. btnOK has no DialogResult of its own,
            // so the dialog closes on OK only through this line.
            this.DialogResult = DialogResult.OK;
        }

        private static Label NewLabel(string key, int x, int y)
        {
            Label l = new Label();
            l.AutoSize = true;
            // Moved down 3 pixels so the label text lines up with a text box placed at the same y.
            l.Location = new Point(x, y + 3);
            l.Tag = key;
            return l;
        }

        private static TextBox NewTextBox(int x, int y, int width)
        {
            TextBox t = new TextBox();
            t.Location = new Point(x, y);
            t.Size = new Size(width, 20);
            return t;
        }

        private static CheckBox NewCheckBox(string key, int x, int y)
        {
            CheckBox c = new CheckBox();
            c.AutoSize = true;
            c.Location = new Point(x, y);
            c.Tag = key;
            return c;
        }

        private static CheckedListBox NewUserList(int y, int height)
        {
            CheckedListBox clb = new CheckedListBox();
            // CheckOnClick toggles an entry with a single click.
            clb.CheckOnClick = true;
            // Lists sit at x 300 inside their group, to the right of the check boxes at x 10.
            clb.Location = new Point(300, y);
            clb.Size = new Size(200, height);
            return clb;
        }

        private static GroupBox NewGroup(string key, int y, int height, params Control[] controls)
        {
            GroupBox g = new GroupBox();
            g.Location = new Point(8, y);
            g.Size = new Size(512, height);
            g.Tag = key;
            g.Controls.AddRange(controls);
            return g;
        }

        private static TabPage NewTab(string key, params Control[] controls)
        {
            TabPage p = new TabPage();
            p.Tag = key;
            p.Controls.AddRange(controls);
            return p;
        }

        /// <summary>
        /// Builds every control in code. message_keys titles both the message groups and the event
        /// groups, pairing message i with event group i; each control's Tag holds its language key.
        /// </summary>
        private void InitializeComponent()
        {
            string[] message_keys = { "MSG_MONSET_MSG_OUTOFRANGE", "MSG_MONSET_MSG_FAULT", "MSG_MONSET_MSG_TIMED" };
            this.SuspendLayout();
            // 
            // tabMail
            // 
            this.tabMail = NewTab("MSG_MONSET_TAB_MAIL",
                NewLabel("MSG_MONSET_FROM", 10, 16), this.txtMailFrom = NewTextBox(150, 16, 360),
                NewLabel("MSG_MONSET_SERVER", 10, 44), this.txtMailServer = NewTextBox(150, 44, 360),
                NewLabel("MSG_MONSET_PORT", 10, 72), this.txtMailPort = NewTextBox(150, 72, 80),
                this.chkMailSsl = NewCheckBox("MSG_MONSET_SSL", 150, 100),
                NewLabel("MSG_MONSET_USER", 10, 128), this.txtMailUser = NewTextBox(150, 128, 360),
                NewLabel("MSG_MONSET_PASSWORD", 10, 156), this.txtMailPassword = NewTextBox(150, 156, 360));
            this.txtMailPassword.PasswordChar = '*';
            // 
            // tabFtp
            // 
            this.tabFtp = NewTab("MSG_MONSET_TAB_FTP",
                NewLabel("MSG_MONSET_SERVER", 10, 16), this.txtFtpServer = NewTextBox(150, 16, 360),
                NewLabel("MSG_MONSET_PORT", 10, 44), this.txtFtpPort = NewTextBox(150, 44, 80),
                NewLabel("MSG_MONSET_FOLDER", 10, 72), this.txtFtpFolder = NewTextBox(150, 72, 360),
                NewLabel("MSG_MONSET_USER", 10, 100), this.txtFtpUser = NewTextBox(150, 100, 360),
                NewLabel("MSG_MONSET_PASSWORD", 10, 128), this.txtFtpPassword = NewTextBox(150, 128, 360));
            this.txtFtpPassword.PasswordChar = '*';
            // 
            // gridUsers
            // 
            this.gridUsers = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).BeginInit();
            this.gridUsers.Location = new System.Drawing.Point(8, 8);
            this.gridUsers.Name = "gridUsers";
            this.gridUsers.Size = new System.Drawing.Size(512, 330);
            this.gridUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            foreach (string key in new string[] { "MSG_MONSET_NAME", "MSG_MONSET_EMAIL", "MSG_MONSET_LEVEL" })
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.Tag = key;
                col.HeaderText = LanguageManager.Get(key);
                col.Width = (key == "MSG_MONSET_LEVEL") ? 60 : 200;
                this.gridUsers.Columns.Add(col);
            }
            ((System.ComponentModel.ISupportInitialize)(this.gridUsers)).EndInit();
            // 
            // btnRemoveUser
            // 
            this.btnRemoveUser = new System.Windows.Forms.Button();
            this.btnRemoveUser.Location = new System.Drawing.Point(8, 346);
            this.btnRemoveUser.Size = new System.Drawing.Size(100, 26);
            this.btnRemoveUser.Tag = "MSG_MONSET_REMOVE";
            this.btnRemoveUser.Click += new System.EventHandler(this.btnRemoveUser_Click);
            this.tabUsers = NewTab("MSG_MONSET_TAB_USERS", this.gridUsers, this.btnRemoveUser);
            // 
            // tabMessages: one group per message, in the order of ConfigManager.EmailContents
            // 
            this.tabMessages = NewTab("MSG_MONSET_TAB_MESSAGES");
            for (int i = 0; i < 3; i++)
            {
                this.txtMsgBody[i] = NewTextBox(100, 68, 400);
                this.txtMsgBody[i].Multiline = true;
                this.txtMsgBody[i].ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
                this.txtMsgBody[i].Height = 46;
                this.tabMessages.Controls.Add(NewGroup(message_keys[i], 4 + 124 * i, 120,
                    NewLabel("MSG_MONSET_NAME", 10, 18), this.txtMsgName[i] = NewTextBox(100, 18, 400),
                    NewLabel("MSG_MONSET_SUBJECT", 10, 43), this.txtMsgSubject[i] = NewTextBox(100, 43, 400),
                    NewLabel("MSG_MONSET_BODY", 10, 68), this.txtMsgBody[i]));
            }
            // 
            // tabEvents
            // 
            this.tabEvents = NewTab("MSG_MONSET_TAB_EVENTS",
                NewGroup(message_keys[0], 4, 104,
                    this.chkOutOfRange = NewCheckBox("MSG_MONSET_EV_MAIL", 10, 20),
                    this.clbOutOfRange = NewUserList(16, 80)),
                NewGroup(message_keys[1], 112, 104,
                    this.chkFault = NewCheckBox("MSG_MONSET_EV_MAIL", 10, 20),
                    this.clbFault = NewUserList(16, 80)),
                NewGroup(message_keys[2], 220, 120,
                    this.chkTimedUsers = NewCheckBox("MSG_MONSET_EV_TIMED_USERS", 10, 20),
                    this.chkTimedFtp = NewCheckBox("MSG_MONSET_EV_TIMED_FTP", 10, 46),
                    NewLabel("MSG_MONSET_EV_PERIOD", 10, 76), this.txtPeriod = NewTextBox(200, 76, 60),
                    this.clbTimed = NewUserList(16, 96)),
                NewLabel("MSG_MONSET_EV_TMP_FOLDER", 10, 352), this.txtTmpFolder = NewTextBox(150, 352, 370));
            // 
            // tabControl
            // 
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabControl.Controls.AddRange(new Control[] { this.tabMail, this.tabFtp, this.tabUsers, this.tabMessages, this.tabEvents });
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(540, 410);
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK = new System.Windows.Forms.Button();
            this.btnOK.Location = new System.Drawing.Point(372, 426);
            this.btnOK.Size = new System.Drawing.Size(85, 26);
            this.btnOK.Tag = "MSG_OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(463, 426);
            this.btnCancel.Size = new System.Drawing.Size(85, 26);
            this.btnCancel.Tag = "MSG_BUTTON_CANCEL";
            // 
            // MonitorSettingsForm
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(556, 462);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MonitorSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_MONSET_TITLE";
            this.ResumeLayout(false);
        }
    }
}
