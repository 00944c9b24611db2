/*
 * A legend row for one chart series: a colour button and a check box that carry one GraphObject's
 * colour, name and visibility. User changes go out through the callback as a command string
 * together with the same GraphObject. A new colour is also written into that GraphObject.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// One legend row: a series' colour and name. The check box shows or hides the series
    /// ("SHOW_GRAPH", "HIDE_GRAPH"); the colour button picks a new colour, stores it in the
    /// GraphObject and reports "NEW_COLOR".
    /// </summary>
    public class GraphLegendControl : UserControl
    {
        /// <summary>
        /// Shared with the caller: a colour change is written into this same object.
        /// </summary>
        private GraphObject graph;
        private Action<string, GraphObject> callback;

        private IContainer components = null;
        private Button buttonColor;
        private CheckBox checkBoxShow;

        public GraphLegendControl(GraphObject o, Action<string, GraphObject> callback)
        {
            InitializeComponent();
            graph = o;
            this.callback = callback;
            buttonColor.BackColor = o.color;
            checkBoxShow.Text = o.name;
            // Ticking the box raises SHOW_GRAPH, so a series shown from the start is added to the
            // chart just as one the user ticks.
            checkBoxShow.Checked = o.enabled;
        }

        /// <summary>
        /// Also fires for the Checked set in the constructor. That set only raises a change when
        /// enabled is true, because the box starts unchecked, so a hidden series raises nothing at
        /// start.
        /// </summary>
        private void checkBoxShow_CheckedChanged(object sender, EventArgs e)
        {
            callback(checkBoxShow.Checked ? "SHOW_GRAPH" : "HIDE_GRAPH", graph);
        }

        private void buttonColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = graph.color;
                // Cancel leaves the colour and the button unchanged and raises no callback.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    graph.color = dlg.Color;
                    buttonColor.BackColor = dlg.Color;
                    callback("NEW_COLOR", graph);
                }
            }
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
            this.buttonColor = new System.Windows.Forms.Button();
            this.checkBoxShow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonColor
            // 
            this.buttonColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonColor.Location = new System.Drawing.Point(4, 8);
            this.buttonColor.Name = "buttonColor";
            this.buttonColor.Size = new System.Drawing.Size(24, 24);
            this.buttonColor.TabIndex = 0;
            this.buttonColor.Click += new System.EventHandler(this.buttonColor_Click);
            // 
            // checkBoxShow
            // 
            this.checkBoxShow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxShow.AutoEllipsis = true;
            this.checkBoxShow.Location = new System.Drawing.Point(34, 8);
            this.checkBoxShow.Name = "checkBoxShow";
            this.checkBoxShow.Size = new System.Drawing.Size(162, 24);
            this.checkBoxShow.TabIndex = 1;
            this.checkBoxShow.CheckedChanged += new System.EventHandler(this.checkBoxShow_CheckedChanged);
            // 
            // GraphLegendControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonColor);
            this.Controls.Add(this.checkBoxShow);
            this.Name = "GraphLegendControl";
            this.Size = new System.Drawing.Size(200, 40);
            this.ResumeLayout(false);

        }
    }
}
