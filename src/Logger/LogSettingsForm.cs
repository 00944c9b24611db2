/*
 * A dialog that edits which registers of a project are logged, with their names and ranges. The
 * constructor adds one grid row per register and keeps the DeviceRegister in the row's Tag. OK
 * writes every row back into its register, and Cancel writes nothing. Columns are fixed by
 * InitializeComponent: 0 device, 1 register, 2 name, 3 log, 4–5 min/max, then check/min/max
 * triples for H, D, W and M starting at 6, 9, 12 and 15. The file, save flag and interval are
 * properties the caller sets and reads around the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZMonitor.Core;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Start logging: log file, interval and the project's registers to log, with their log names, ranges
    /// and, for counter registers, the hour/day/week/month entries.
    /// </summary>
    public class LogSettingsForm : Form
    {
        private CheckBox chkSaveToFile;
        private Label lblLogFile;
        private TextBox txtLogFile;
        private Button btnBrowse;
        private Label lblInterval;
        private TextBox txtInterval;
        private DataGridView gridRegisters;
        private Button btnOK;
        private Button btnCancel;

        public LogSettingsForm(ProjectRoot root)
        {
            InitializeComponent();
            Utility.UpdateTextUI(this);

            // One row per register holding log entries: the high part of a doubled register shares
            // the entries of its low part.
            foreach (ZBDevice dev in root.Flatten())
            {
                foreach (DeviceRegister r in dev.Registers)
                {
                    if (r.Descriptor.IsDoubledRegister && !r.Descriptor.IsLowPartOfDoubledRegister)
                        continue;
                    // Values go in column order. A register without a log entry offers its
                    // description as the proposed log name.
                    int i = gridRegisters.Rows.Add(dev.Description, r.Description,
                        r.ExistLogDataEntry ? r.LogDataEntryName : r.Description,
                        r.Logged, r.LogDataEntryRangeMin, r.LogDataEntryRangeMax,
                        r.ExistLogDataEntryH, r.LogDataEntryHRangeMin, r.LogDataEntryHRangeMax,
                        r.ExistLogDataEntryD, r.LogDataEntryDRangeMin, r.LogDataEntryDRangeMax,
                        r.ExistLogDataEntryW, r.LogDataEntryWRangeMin, r.LogDataEntryWRangeMax,
                        r.ExistLogDataEntryM, r.LogDataEntryMRangeMin, r.LogDataEntryMRangeMax);
                    DataGridViewRow row = gridRegisters.Rows[i];
                    // btnOK_Click reads the register back from this Tag.
                    row.Tag = r;
                    // Only counter registers have hour/day/week/month entries.
                    if (r.Descriptor.CounterMode == 0)
                    {
                        // This locks all four period triples, columns 6 to 17, and greys them.
                        for (int c = 6; c < row.Cells.Count; c++)
                        {
                            row.Cells[c].ReadOnly = true;
                            row.Cells[c].Style.BackColor = SystemColors.Control;
                        }
                    }
                }
            }
        }

        public bool SaveToFile
        {
            get { return chkSaveToFile.Checked; }
            set { chkSaveToFile.Checked = value; }
        }

        public string LogFile
        {
            // Trimmed of surrounding blanks.
            get { return txtLogFile.Text.Trim(); }
            set { txtLogFile.Text = value; }
        }

        /// <summary>Logging interval [s]</summary>
        public int LogInterval
        {
            get
            {
                // Text that is not a whole number, such as "10s" or "1.5", leaves v at 0, which
                // btnOK_Click rejects.
                int v;
                Int32.TryParse(txtInterval.Text.Trim(), out v);
                return v;
            }
            set { txtInterval.Text = value.ToString(); }
        }

        internal static string CellText(DataGridViewRow row, int c)
        {
            // A null cell value becomes an empty string through Convert.ToString, and surrounding
            // blanks are then trimmed.
            return Convert.ToString(row.Cells[c].Value).Trim();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CSV (*.csv)|*.csv|*.*|*.*";
            dlg.DefaultExt = "csv";
            // An existing log is appended to, so choosing it asks nothing.
            dlg.OverwritePrompt = false;
            dlg.FileName = txtLogFile.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                txtLogFile.Text = dlg.FileName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Checked before anything is written, so a bad interval leaves every register
            // unchanged and the dialog open.
            if (LogInterval <= 0)
            {
                MessageBox.Show(this, LanguageManager.Get("MSG_LOGSET_BAD_INTERVAL"), LanguageManager.Get("MSG_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Commits the cell being edited, so a value that was typed but not yet left is read
            // too.
            gridRegisters.EndEdit();
            foreach (DataGridViewRow row in gridRegisters.Rows)
            {
                DeviceRegister r = (DeviceRegister)row.Tag;
                // true.Equals is false for null, so a box that was never touched counts as
                // unticked.
                bool log = true.Equals(row.Cells[3].Value);
                // Entries are created or removed first, so that the name and ranges reach each of them.
                r.ExistLogDataEntry = log;
                // A period entry exists only with the main entry, so unticking Log removes all
                // five even if period boxes stay ticked.
                r.ExistLogDataEntryH = log && true.Equals(row.Cells[6].Value);
                r.ExistLogDataEntryD = log && true.Equals(row.Cells[9].Value);
                r.ExistLogDataEntryW = log && true.Equals(row.Cells[12].Value);
                r.ExistLogDataEntryM = log && true.Equals(row.Cells[15].Value);
                // When a register is not logged, its name and ranges are not written and keep
                // their previous values.
                if (log)
                {
                    r.LogDataEntryName = CellText(row, 2);
                    r.LogDataEntryRangeMin = CellText(row, 4);
                    r.LogDataEntryRangeMax = CellText(row, 5);
                    r.LogDataEntryHRangeMin = CellText(row, 7);
                    r.LogDataEntryHRangeMax = CellText(row, 8);
                    r.LogDataEntryDRangeMin = CellText(row, 10);
                    r.LogDataEntryDRangeMax = CellText(row, 11);
                    r.LogDataEntryWRangeMin = CellText(row, 13);
                    r.LogDataEntryWRangeMax = CellText(row, 14);
                    r.LogDataEntryMRangeMin = CellText(row, 16);
                    r.LogDataEntryMRangeMax = CellText(row, 17);
                }
                r.Logged = log;
            }
            // Setting DialogResult closes the modal dialog.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// key is kept in Tag and translated at once. Columns cannot be sorted, so rows stay in the
        /// device and register order built in the constructor.
        /// </summary>
        private void AddColumn(DataGridViewColumn col, string key, int width, bool read_only)
        {
            col.Tag = key;
            col.HeaderText = LanguageManager.Get(key);
            col.Width = width;
            col.ReadOnly = read_only;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.gridRegisters.Columns.Add(col);
        }

        private void InitializeComponent()
        {
            this.chkSaveToFile = new System.Windows.Forms.CheckBox();
            this.lblLogFile = new System.Windows.Forms.Label();
            this.txtLogFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblInterval = new System.Windows.Forms.Label();
            this.txtInterval = new System.Windows.Forms.TextBox();
            this.gridRegisters = new System.Windows.Forms.DataGridView();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridRegisters)).BeginInit();
            this.SuspendLayout();
            // 
            // chkSaveToFile
            // 
            this.chkSaveToFile.AutoSize = true;
            this.chkSaveToFile.Location = new System.Drawing.Point(12, 14);
            this.chkSaveToFile.Name = "chkSaveToFile";
            this.chkSaveToFile.Tag = "MSG_LOGSET_SAVE_TO_FILE";
            // 
            // lblLogFile
            // 
            this.lblLogFile.AutoSize = true;
            this.lblLogFile.Location = new System.Drawing.Point(200, 16);
            this.lblLogFile.Name = "lblLogFile";
            this.lblLogFile.Tag = "MSG_LOGSET_FILE";
            // 
            // txtLogFile
            // 
            this.txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLogFile.Location = new System.Drawing.Point(300, 12);
            this.txtLogFile.Name = "txtLogFile";
            this.txtLogFile.Size = new System.Drawing.Size(540, 20);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBrowse.Location = new System.Drawing.Point(846, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(30, 24);
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblInterval
            // 
            this.lblInterval.AutoSize = true;
            this.lblInterval.Location = new System.Drawing.Point(12, 46);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Tag = "MSG_LOGSET_INTERVAL";
            // 
            // txtInterval
            // 
            this.txtInterval.Location = new System.Drawing.Point(200, 42);
            this.txtInterval.Name = "txtInterval";
            this.txtInterval.Size = new System.Drawing.Size(80, 20);
            // 
            // gridRegisters
            // 
            this.gridRegisters.AllowUserToAddRows = false;
            this.gridRegisters.AllowUserToDeleteRows = false;
            this.gridRegisters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gridRegisters.Location = new System.Drawing.Point(12, 74);
            this.gridRegisters.Name = "gridRegisters";
            this.gridRegisters.RowHeadersVisible = false;
            this.gridRegisters.Size = new System.Drawing.Size(864, 400);
            AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_DEVICE", 150, true);
            AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_REGISTER", 150, true);
            AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_NAME", 120, false);
            AddColumn(new DataGridViewCheckBoxColumn(), "MSG_LOGSET_COL_LOG", 50, false);
            AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_MIN", 50, false);
            AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_MAX", 50, false);
            foreach (string period in new string[] { "H", "D", "W", "M" })
            {
                AddColumn(new DataGridViewCheckBoxColumn(), "MSG_MONITOR_PERIOD_" + period, 60, false);
                AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_MIN", 50, false);
                AddColumn(new DataGridViewTextBoxColumn(), "MSG_LOGSET_COL_MAX", 50, false);
            }
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(700, 484);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(85, 26);
            this.btnOK.Tag = "MSG_OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(791, 484);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(85, 26);
            this.btnCancel.Tag = "MSG_BUTTON_CANCEL";
            // 
            // LogSettingsForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(888, 522);
            this.Controls.Add(this.chkSaveToFile);
            this.Controls.Add(this.lblLogFile);
            this.Controls.Add(this.txtLogFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblInterval);
            this.Controls.Add(this.txtInterval);
            this.Controls.Add(this.gridRegisters);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_LOGSET_TITLE";
            ((System.ComponentModel.ISupportInitialize)(this.gridRegisters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
