/*
 * Plots the rows of the monitor's data table as time series inside a sliding time window, with a
 * legend row per data entry for showing, hiding and recolouring each series. The constructor
 * restores the window (period, end time, follow-latest flag) and each series' settings from the
 * DataMonitor and registers a write callback. OnClosed writes all of these back and unregisters
 * the callback. The end-time picker and period combo define the window; the navigation buttons
 * only move the picker, whose ValueChanged handler re-filters the table and pushes X and Y values
 * into the graph. panelDateTimeFilter.Enabled doubles as a guard: handlers refresh only while it
 * is enabled, so programmatic changes during setup or combo rebinding cause no reloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    public class Monitor3Form : Form
    {
        /// <summary>
        /// Chart control placed in cell (0,0) of tableLayoutPanel2 by the constructor; it receives
        /// X values, per-series Y values and add/remove calls keyed by GraphObject.id.
        /// </summary>
        private GraphControl2 Graph = new GraphControl2();
        /// <summary>
        /// One entry per data entry, in DataEntries order, created by CreateGraphs and shared with
        /// the legend controls, which change enabled/color/axisvisible through
        /// LegendChangeCallback.
        /// </summary>
        public List<GraphObject> GraphObjects = new List<GraphObject>();
        private DataMonitor monitorManager = null;
        /// <summary>
        /// Holds the deferred filtering query, not a snapshot: each enumeration re-reads the table
        /// and the current picker/combo values, so LegendChangeCallback sees the window and rows as
        /// they are when it runs.
        /// </summary>
        private IEnumerable<DataRow> graphDataSource = null;

        /// <summary>
        /// Follow-latest mode: while true, each write callback moves the window end to the
        /// monitor's LastDate; any picker change clears it and btnToLast sets it again.
        /// </summary>
        private bool runtime = false;

        private IContainer components;
        private ToolTip toolTip1;
        private Panel panelDateTimeFilter;
        private ComboBox cbPeriod;
        private Button btnToLast;
        private Button btnNext;
        private Button btnPrev;
        private Button btnToFirst;
        private Label label2;
        private DateTimePicker dtpToTime;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;

        #region Public Methods

        public Monitor3Form(DataMonitor dataM)
        {
            this.InitializeComponent();
            monitorManager = dataM;
            UpdateTextUI(false);
            monitorManager.WriteCallback = NewDataWriteEvent;

            cbPeriod.SelectedValue = monitorManager.displayedPeriod;
            dtpToTime.Value = monitorManager.displayedToDate;
            // Must come after the picker assignment above, because that assignment fires
            // dtpToTimeChanged, which clears runtime even while the panel is disabled.
            runtime = monitorManager.displayedRealtime;

            bool[] graphs_visible = monitorManager.DataEntries.Select(x => x.IsDataVisibleOnGraph).ToArray();
            bool[] axis_visible = monitorManager.DataEntries.Select(x => x.IsAxisVisibleOnGraph).ToArray();
            int[] graphs_id = monitorManager.DataEntries.Select(x => x.UID).ToArray();
            Color[] graphs_color = monitorManager.DataEntries.Select(x => x.DataColorOnGraph).ToArray();

            Graph.Dock = DockStyle.Fill;
            tableLayoutPanel2.Controls.Add(Graph, 0, 0);

            // The four arrays are parallel to DataEntriesNameList and indexed together by
            // CreateGraphs, so each must have at least as many elements as there are names.
            CreateGraphs(monitorManager.DataEntriesNameList, graphs_visible, axis_visible, graphs_id, graphs_color);

            if (runtime == true)
            {
                //display last values
                dtpToTime.Value = monitorManager.LastDate;
                // The panel is still disabled, so the ValueChanged event from the picker
                // assignment did not refresh; the graph is loaded explicitly here.
                UpdateTimeFilter(dtpToTime.Value - GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue), dtpToTime.Value);
                // Restores follow-latest mode, which the picker's ValueChanged handler just
                // cleared.
                runtime = true;
            }
            else
            {
                PopulateGraph();
            }

            // Enabled only after the graph is loaded, so the handlers start refreshing from here
            // on.
            panelDateTimeFilter.Enabled = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregistered first so no write arrives while settings are saved from a closing form.
            monitorManager.WriteCallback = null;

            monitorManager.displayedRealtime = runtime;
            monitorManager.displayedToDate = dtpToTime.Value;
            monitorManager.displayedPeriod = (DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue;

            foreach (DataEntry d in monitorManager.DataEntries)
            {
                //search for object with this id
                GraphObject g = null;

                if (GraphObjects != null)
                {
                    // Matches legend objects to entries by UID; SingleOrDefault throws
                    // InvalidOperationException if two objects share an id, so UIDs must be
                    // unique.
                    g = GraphObjects.SingleOrDefault(x => x.id == d.UID);

                    if (g != null)
                    {
                        d.IsAxisVisibleOnGraph = g.axisvisible;
                        d.IsDataVisibleOnGraph = g.enabled;
                        d.DataColorOnGraph = g.color;
                    }
                }
            }

            base.OnClosed(e);
        }

        #endregion Public Methods

        #region Private Methods

        public void UpdateTextUI(bool recursive)
        {
            UpdatePeriodBarTextUI();
        }

        private void UpdatePeriodBarTextUI()
        {
            CreatePeriodComboBox(ref cbPeriod);
        }

        private void CreatePeriodComboBox(ref ComboBox control)
        {
            bool oEnabled = panelDateTimeFilter.Enabled;
            // Used on the first call from the constructor, when the combo has no items yet to read
            // a selection from.
            DataMonitor.DISPLAY_MONITOR_TIME_PERIOD oldValue = DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.DAY;

            if (control.Items.Count > 0)
            {
                oldValue = (DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)control.SelectedValue;
            }

            DataTable dataSource = new DataTable();
            dataSource.Columns.Add("Text", typeof(string));
            dataSource.Columns.Add("Value", typeof(object)); // Mono stores an enum-typed column as int, which SelectedValue = period then misses.

            dataSource.Rows.Add(LanguageManager.Get("MSG_MONITOR_PERIOD_H"), DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.HOUR);
            dataSource.Rows.Add(LanguageManager.Get("MSG_MONITOR_PERIOD_D"), DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.DAY);
            dataSource.Rows.Add(LanguageManager.Get("MSG_MONITOR_PERIOD_W"), DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.WEEK);
            dataSource.Rows.Add(LanguageManager.Get("MSG_MONITOR_PERIOD_M"), DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.MONTH);
            dataSource.Rows.Add(LanguageManager.Get("MSG_MONITOR_PERIOD_Y"), DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.YEAR);

            // Rebinding raises SelectedIndexChanged; disabling the panel makes cbPeriodChanged
            // skip the refresh until the old selection is restored below.
            panelDateTimeFilter.Enabled = false;

            control.DataSource = null;
            control.Items.Clear();
            control.DataSource = dataSource;
            control.DisplayMember = "Text";
            control.ValueMember = "Value";

            // Reselects by the stored enum value; the constructor then overrides it with the saved
            // period.
            control.SelectedValue = oldValue;

            panelDateTimeFilter.Enabled = oEnabled;
        }

        /// <summary>
        /// Maps a period to a fixed length: MONTH is always 31 days and YEAR 365, whatever the
        /// calendar. A value matching no case gives TimeSpan.Zero, i.e. an empty window.
        /// </summary>
        private TimeSpan GetTimeSpan(DataMonitor.DISPLAY_MONITOR_TIME_PERIOD period)
        {
            TimeSpan rel = TimeSpan.Zero;

            switch (period)
            {
                case DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.HOUR:
                    {
                        rel = TimeSpan.FromHours(1.0);
                        break;
                    }
                case DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.DAY:
                    {
                        rel = TimeSpan.FromDays(1.0);
                        break;
                    }
                case DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.WEEK:
                    {
                        rel = TimeSpan.FromDays(7.0);
                        break;
                    }
                case DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.MONTH:
                    {
                        rel = TimeSpan.FromDays(31.0);
                        break;
                    }
                case DataMonitor.DISPLAY_MONITOR_TIME_PERIOD.YEAR:
                    {
                        rel = TimeSpan.FromDays(365.0);
                        break;
                    }
            }
            return rel;
        }

        /// <summary>
        /// Start of the window ending at end, e.g. end 10:00 with HOUR gives 09:00.
        /// </summary>
        private DateTime GetStartDate(DateTime end, DataMonitor.DISPLAY_MONITOR_TIME_PERIOD period)
        {
            DateTime rel = end.Subtract(GetTimeSpan(period));

            return rel;
        }

        private void cbPeriodChanged(object sender, EventArgs e)
        {
            if (panelDateTimeFilter.Enabled == true)
            {
                UpdateTimeFilter(dtpToTime.Value - GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue), dtpToTime.Value);
            }
        }

        /// <summary>
        /// Any picker change, from the user or from the buttons and write callback, ends
        /// follow-latest mode; callers that want to keep it set runtime again afterwards.
        /// </summary>
        private void dtpToTimeChanged(object sender, EventArgs e)
        {
            runtime = false;
            if (panelDateTimeFilter.Enabled == true)
            {
                UpdateTimeFilter(dtpToTime.Value - GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue), dtpToTime.Value);
            }
        }

        private void btnToFirstClicked(object sender, EventArgs e)
        {
            if (panelDateTimeFilter.Enabled == true)
            {
                // Sets the end to FirstDate plus one period, so the window starts exactly at the
                // first recorded date.
                dtpToTime.Value = monitorManager.FirstDate + GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue);
            }
        }

        private void btnPrevClicked(object sender, EventArgs e)
        {
            if (panelDateTimeFilter.Enabled == true)
            {
                DateTime toTime = (dtpToTime.Value) - GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue);
                // Clamps so the window never starts before FirstDate. Example with DAY, FirstDate
                // 1 Jan 00:00, end 2 Jan 12:00: toTime becomes 1 Jan 12:00, whose start, 31 Dec
                // 12:00, is too early, so toTime becomes 2 Jan 00:00.
                if ((toTime - GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue)) < monitorManager.FirstDate)
                {
                    toTime = monitorManager.FirstDate + GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue);
                }

                dtpToTime.Value = toTime;
            }
        }

        private void btnNextClicked(object sender, EventArgs e)
        {
            if (panelDateTimeFilter.Enabled == true)
            {
                DateTime toTime = dtpToTime.Value + GetTimeSpan((DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue);
                // Caps the end at the newest data; the window still keeps its full period length.
                if (toTime > monitorManager.LastDate)
                {
                    toTime = monitorManager.LastDate;
                }

                dtpToTime.Value = toTime;
            }
        }

        private void btnToLastClicked(object sender, EventArgs e)
        {
            if (panelDateTimeFilter.Enabled == true)
            {
                dtpToTime.Value = monitorManager.LastDate;

                // Set after the picker assignment, whose ValueChanged handler clears runtime.
                runtime = true;
            }
        }

        private DateTime FilteredTimeFrom
        {
            get
            {
                return GetStartDate(dtpToTime.Value, (DataMonitor.DISPLAY_MONITOR_TIME_PERIOD)cbPeriod.SelectedValue);
            }
        }

        private DateTime FilteredTimeTo
        {
            get
            {
                return dtpToTime.Value;
            }
        }

        private void NewDataWriteEvent(object row)
        {
            if (runtime == true)
            {
                //display last values
                dtpToTime.Value = monitorManager.LastDate;
                // Restores the flag cleared by dtpToTimeChanged, which also refreshed the graph
                // for the new end time.
                runtime = true;
            }
        }

        /// <summary>
        /// PopulateGraph takes the window from FilteredTimeFrom and FilteredTimeTo, which read the
        /// same picker and combo as the arguments here.
        /// </summary>
        private void UpdateTimeFilter(DateTime from, DateTime to)
        {
            //Filter the data
            //Populate the graph with the filtered data
            PopulateGraph();
        }

        public void PopulateGraph()
        {
            try
            {
                // Both ends are inclusive. The Where is deferred, so a bad DATETIME cast throws
                // later, inside SetGraphData's try, not here.
                SetGraphData(monitorManager.DataEntryTable.AsEnumerable().Where(row => (DateTime)row["DATETIME"] >= FilteredTimeFrom && (DateTime)row["DATETIME"] <= FilteredTimeTo));
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        private void SetGraphData(IEnumerable<DataRow> rows)
        {
            try
            {
                graphDataSource = rows;

                if (graphDataSource != null)
                {
                    // Treats column 0 as the timestamp; Cast throws if it holds anything other
                    // than DateTime.
                    DateTime[] xv = graphDataSource.Select(row => row[0]).Cast<DateTime>().ToArray();

                    if (xv.Length == 0)
                    {
                        // With no rows in the window, the X axis still spans the window, as two
                        // points.
                        Graph.XValues = new DateTime[] { FilteredTimeFrom, FilteredTimeTo };
                    }
                    else
                    {
                        Graph.XValues = xv;
                    }

                    foreach (GraphObject o in GraphObjects)
                    {
                        if (o.enabled == true)
                        {
                            // Each enabled series reads the column named after the GraphObject as
                            // double; Field<double> throws on a null cell, and the message box
                            // reports it.
                            Graph.SetYValues(o.id, graphDataSource.Select(row => row.Field<double>(o.name)));
                        }
                    }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        private void CreateGraphs(string[] titles, bool[] graphs_visible, bool[] axis_visible, int[] graphs_id, Color[] graphs_colors)
        {
            // Drops the designer's rows so that legend row i holds GraphObjects[i].
            this.tableLayoutPanel1.RowCount = 0;
            this.tableLayoutPanel1.RowStyles.Clear();

            for (int i = 0; i < titles.Length; i++)
            {
                GraphObject go = new GraphObject(graphs_id[i], titles[i], graphs_colors[i], graphs_visible[i]);
                go.axisvisible = axis_visible[i];

                GraphObjects.Add(go);

                this.tableLayoutPanel1.RowCount += 1;
                // Each legend gets a fixed 40-pixel row.
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle( SizeType.Absolute , 40F ));
                GraphLegendControl glc = new GraphLegendControl(go, LegendChangeCallback);

                this.tableLayoutPanel1.Controls.Add(glc, 0, this.tableLayoutPanel1.RowCount - 1);

                glc.Dock = DockStyle.Fill;
            }

            this.tableLayoutPanel1.RowCount += 1;
            // Trailing auto-size row takes the leftover space below the legends.
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }

        /// <summary>
        /// op comes from the legend control; an unknown op is ignored. NEW_COLOR assumes o.color
        /// was already changed and rebuilds the series so the graph picks it up; hidden series are
        /// left alone.
        /// </summary>
        private void LegendChangeCallback(string op, GraphObject o)
        {
            try
            {
                switch (op)
                {
                    case "SHOW_GRAPH":
                        {
                            o.enabled = true;

                            // The series is taken from the current window's query, or null before
                            // any data has been set.
                            Graph.AddGraph(o.id, o.name, o.color, graphDataSource != null ? graphDataSource.Select(row => row.Field<double>(o.name)) : null, o.axisvisible);

                            break;
                        }
                    case "HIDE_GRAPH":
                        {
                            o.enabled = false;

                            Graph.RemoveGraph(o.id);

                            break;
                        }

                    case "NEW_COLOR":
                        {
                            if (o.enabled == true)
                            {
                                Graph.RemoveGraph(o.id);
                                Graph.AddGraph(o.id, o.name, o.color, graphDataSource != null ? graphDataSource.Select(row => row.Field<double>(o.name)) : null, o.axisvisible);
                            }

                            break;
                        }
                }
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        #endregion Private Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The date-time panel starts disabled here; the constructor relies on this to keep event
        /// handlers from refreshing until setup is done.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Monitor3Form));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelDateTimeFilter = new System.Windows.Forms.Panel();
            this.cbPeriod = new System.Windows.Forms.ComboBox();
            this.btnToLast = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnToFirst = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.dtpToTime = new System.Windows.Forms.DateTimePicker();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelDateTimeFilter.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDateTimeFilter
            // 
            this.panelDateTimeFilter.BackColor = System.Drawing.Color.Beige;
            this.panelDateTimeFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDateTimeFilter.Controls.Add(this.cbPeriod);
            this.panelDateTimeFilter.Controls.Add(this.btnToLast);
            this.panelDateTimeFilter.Controls.Add(this.btnNext);
            this.panelDateTimeFilter.Controls.Add(this.btnPrev);
            this.panelDateTimeFilter.Controls.Add(this.btnToFirst);
            this.panelDateTimeFilter.Controls.Add(this.label2);
            this.panelDateTimeFilter.Controls.Add(this.dtpToTime);
            this.panelDateTimeFilter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDateTimeFilter.Enabled = false;
            this.panelDateTimeFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelDateTimeFilter.ForeColor = System.Drawing.Color.Black;
            this.panelDateTimeFilter.Location = new System.Drawing.Point(0, 460);
            this.panelDateTimeFilter.Margin = new System.Windows.Forms.Padding(0);
            this.panelDateTimeFilter.Name = "panelDateTimeFilter";
            this.panelDateTimeFilter.Size = new System.Drawing.Size(735, 33);
            this.panelDateTimeFilter.TabIndex = 1;
            // 
            // cbPeriod
            // 
            this.cbPeriod.BackColor = System.Drawing.Color.Beige;
            this.cbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPeriod.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbPeriod.Location = new System.Drawing.Point(3, 4);
            this.cbPeriod.Name = "cbPeriod";
            this.cbPeriod.Size = new System.Drawing.Size(220, 24);
            this.cbPeriod.TabIndex = 8;
            this.cbPeriod.SelectedIndexChanged += new System.EventHandler(this.cbPeriodChanged);
            // 
            // btnToLast
            // 
            this.btnToLast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnToLast.Location = new System.Drawing.Point(693, 4);
            this.btnToLast.Name = "btnToLast";
            this.btnToLast.Size = new System.Drawing.Size(35, 23);
            this.btnToLast.TabIndex = 7;
            this.btnToLast.Text = ">>";
            this.btnToLast.UseVisualStyleBackColor = true;
            this.btnToLast.Click += new System.EventHandler(this.btnToLastClicked);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.Location = new System.Drawing.Point(652, 4);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(35, 23);
            this.btnNext.TabIndex = 6;
            this.btnNext.Text = ">";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNextClicked);
            // 
            // btnPrev
            // 
            this.btnPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrev.Location = new System.Drawing.Point(611, 4);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(35, 23);
            this.btnPrev.TabIndex = 5;
            this.btnPrev.Text = "<";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPrevClicked);
            // 
            // btnToFirst
            // 
            this.btnToFirst.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnToFirst.Location = new System.Drawing.Point(570, 4);
            this.btnToFirst.Name = "btnToFirst";
            this.btnToFirst.Size = new System.Drawing.Size(35, 23);
            this.btnToFirst.TabIndex = 4;
            this.btnToFirst.Text = "<<";
            this.btnToFirst.UseVisualStyleBackColor = true;
            this.btnToFirst.Click += new System.EventHandler(this.btnToFirstClicked);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Symbol", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.label2.Location = new System.Drawing.Point(229, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 16);
            this.label2.TabIndex = 3;
            this.label2.Text = "--->";
            // 
            // dtpToTime
            // 
            this.dtpToTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dtpToTime.CustomFormat = "dd/MM/yy HH:mm:ss";
            this.dtpToTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpToTime.Location = new System.Drawing.Point(275, 4);
            this.dtpToTime.Name = "dtpToTime";
            this.dtpToTime.Size = new System.Drawing.Size(168, 22);
            this.dtpToTime.TabIndex = 2;
            this.dtpToTime.ValueChanged += new System.EventHandler(this.dtpToTimeChanged);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(735, 460);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoScroll = true;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(518, 4);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(213, 452);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // Monitor3Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(735, 493);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.panelDateTimeFilter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Monitor3Form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Monitor";
            this.panelDateTimeFilter.ResumeLayout(false);
            this.panelDateTimeFilter.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Per-series display state: id matches DataEntry.UID and name is the data-table column read
    /// for Y values; enabled and color are set by the constructor, and axisvisible keeps its
    /// default of true unless changed afterwards.
    /// </summary>
    public class GraphObject
    {
        public int id;
        public string name;
        public bool enabled = true, axisvisible = true;
        public Color color;

        public GraphObject(int id, string name, Color color, bool enabled)
        {
            this.id = id;
            this.name = name;
            this.color = color;

            this.enabled = enabled;
        }
    }
}
