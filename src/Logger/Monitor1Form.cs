/*
 * A borderless form that lists each data entry of a DataMonitor with its current value and range.
 * It fills the list once when built, then installs itself as the monitor's WriteCallback. From
 * then on every write rebuilds the whole list. Closing the form clears the callback.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Instant values: each data entry's name, value and range, refreshed on each monitor write.
    /// An out-of-range value is shown in red.
    /// </summary>
    public class Monitor1Form : Form
    {
        private DataMonitor monitorManager = null;

        private IContainer components = null;
        private ListView listView1;
        private ColumnHeader columnName;
        private ColumnHeader columnValue;
        private ColumnHeader columnMin;
        private ColumnHeader columnMax;

        public Monitor1Form(DataMonitor dataM)
        {
            InitializeComponent();
            monitorManager = dataM;
            UpdateTextUI(false);
            // Filled before the callback is attached, so data shows even before the next write.
            NewDataWriteEvent(null);
            monitorManager.WriteCallback = NewDataWriteEvent;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detached first, so writes after closing no longer touch this form.
            monitorManager.WriteCallback = null;
            base.OnClosed(e);
        }

        public void UpdateTextUI(bool recursive)
        {
            foreach (ColumnHeader c in listView1.Columns)
            {
                // A lookup that throws leaves that column's current text in place.
                try
                {
                    c.Text = LanguageManager.Get((string)c.Tag);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>The list is rebuilt from the entries, so it also follows a changed entry list.</summary>
        private void NewDataWriteEvent(object row)
        {
            listView1.BeginUpdate();
            listView1.Items.Clear();
            foreach (DataEntry d in monitorManager.DataEntries)
            {
                ListViewItem item = new ListViewItem(new string[] { d.Name, d.ValueStr, d.RangeMin, d.RangeMax });
                // Any nonzero result from CheckRanges turns the whole row red. The value and range
                // strings are shown exactly as the entry gives them.
                if (d.CheckRanges() != 0)
                {
                    item.ForeColor = Color.Red;
                }
                listView1.Items.Add(item);
            }
            listView1.EndUpdate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.columnMin = new System.Windows.Forms.ColumnHeader();
            this.columnMax = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnValue,
            this.columnMin,
            this.columnMax});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(735, 493);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnName
            // 
            this.columnName.Tag = "MSG_DATAVIEW_COL_NAME";
            this.columnName.Text = "Name";
            this.columnName.Width = 260;
            // 
            // columnValue
            // 
            this.columnValue.Tag = "MSG_DATAVIEW_COL_VALUE";
            this.columnValue.Text = "Value";
            this.columnValue.Width = 140;
            // 
            // columnMin
            // 
            this.columnMin.Tag = "MSG_DATAVIEW_COL_MIN";
            this.columnMin.Text = "Min";
            this.columnMin.Width = 100;
            // 
            // columnMax
            // 
            this.columnMax.Tag = "MSG_DATAVIEW_COL_MAX";
            this.columnMax.Text = "Max";
            this.columnMax.Width = 100;
            // 
            // Monitor1Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(735, 493);
            this.ControlBox = false;
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Monitor1Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Monitor";
            this.ResumeLayout(false);

        }
    }
}
