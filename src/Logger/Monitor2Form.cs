/*
 * A borderless form that shows the monitor's DataEntryTable as a virtual list, newest row on top.
 * On each write it rebuilds the headers when the column count differs from the table's. It then
 * sets VirtualListSize to the row count and repaints. RetrieveVirtualItem builds each visible row
 * from the table on demand. Column 0 must hold a DateTime, which is formatted with
 * DataMonitor.DateTimeFormat.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// History: the rows of the monitor's data table, newest first, refreshed on each monitor
    /// write. The list is virtual, so a long history costs only the visible rows.
    /// </summary>
    public class Monitor2Form : Form
    {
        private DataMonitor monitorManager = null;

        private IContainer components = null;
        private ListView listView1;

        public Monitor2Form(DataMonitor dataM)
        {
            InitializeComponent();
            monitorManager = dataM;
            NewDataWriteEvent(null);
            // Attached after the first fill, so the list starts with the existing history.
            monitorManager.WriteCallback = NewDataWriteEvent;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detached first, so writes after closing no longer touch this form.
            monitorManager.WriteCallback = null;
            base.OnClosed(e);
        }

        /// <summary>Only the date column has a fixed text; the others carry the entry names.</summary>
        public void UpdateTextUI(bool recursive)
        {
            if (listView1.Columns.Count > 0)
            {
                listView1.Columns[0].Text = LanguageManager.Get((string)listView1.Columns[0].Tag);
            }
        }

        private void NewDataWriteEvent(object row)
        {
            DataTable table = monitorManager.DataEntryTable;

            // The columns follow the table's: DATETIME, then one per data entry.
            if (listView1.Columns.Count != table.Columns.Count)
            {
                listView1.Columns.Clear();
                foreach (DataColumn c in table.Columns)
                {
                    // Headers are the table's column names, with width 120 for the entry columns.
                    listView1.Columns.Add(c.ColumnName, 120);
                }
                if (listView1.Columns.Count > 0)
                {
                    // This Tag gives UpdateTextUI the key for translating the date header.
                    listView1.Columns[0].Tag = "MSG_DATAVIEW_COL_DATETIME";
                    listView1.Columns[0].Width = 140;
                }
                UpdateTextUI(false);
            }
            // The virtual list asks only for items below this count, so rows added since the last
            // write appear now.
            listView1.VirtualListSize = table.Rows.Count;
            listView1.Invalidate();
        }

        private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            // The table is read again for each item. With 5 rows, item 0 reads row 4 and item 4
            // reads row 0.
            DataTable table = monitorManager.DataEntryTable;
            // Item 0 is the newest row.
            DataRow row = table.Rows[table.Rows.Count - 1 - e.ItemIndex];
            ListViewItem item = new ListViewItem(((DateTime)row[0]).ToString(DataMonitor.DateTimeFormat));
            // Each remaining cell uses its value's ToString, one subitem per column in table
            // order.
            for (int i = 1; i < table.Columns.Count; i++)
            {
                item.SubItems.Add(row[i].ToString());
            }
            e.Item = item;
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
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(735, 493);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.VirtualMode = true;
            this.listView1.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
            // 
            // Monitor2Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(735, 493);
            this.ControlBox = false;
            this.Controls.Add(this.listView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Monitor2Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Monitor";
            this.ResumeLayout(false);

        }
    }
}
