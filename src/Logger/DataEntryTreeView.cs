/*
 * Shows a fixed list of three monitor views whose labels come from language keys. Each node's Name
 * is handed to the callback when the node is selected, and UpdateTextUI relabels the nodes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZMonitor.Logger
{
    /// <summary>
    /// Content of the Data monitor tab: one node per monitor view. Selecting a node raises its
    /// operation (the node's Name) and the node's Tag holds its language key.
    /// </summary>
    public class DataEntryTreeView : UserControl
    {
        private TreeViewNodeOperationCallback callback;

        private IContainer components = null;
        private TreeView treeView1;

        public DataEntryTreeView(TreeViewNodeOperationCallback callback)
        {
            InitializeComponent();
            this.callback = callback;
            // Runs after InitializeComponent so the designer's English labels are swapped for
            // localized text right away.
            UpdateTextUI();
        }

        public void UpdateTextUI()
        {
            // Only top-level nodes are walked, so child nodes would keep their text.
            foreach (TreeNode n in treeView1.Nodes)
            {
                // A failing lookup leaves that node's current label and moves on to the next node.
                try
                {
                    n.Text = LanguageManager.Get((string)n.Tag);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Raises the selected view's operation again, so its window is opened anew. Nothing is
        /// raised while no view is selected.
        /// </summary>
        public void UpdateSelected()
        {
            if (treeView1.SelectedNode != null && callback != null)
            {
                callback(treeView1.SelectedNode.Name, null);
            }
        }

        /// <summary>
        /// AfterSelect also fires when the selection is set from code, so the callback runs then
        /// too.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateSelected();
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
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Instant values");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("History");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Graph");
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            treeNode1.Name = "SHOW_INSTANT";
            treeNode1.Tag = "MSG_DATAVIEW_INSTANT";
            treeNode2.Name = "SHOW_HISTORY";
            treeNode2.Tag = "MSG_DATAVIEW_HISTORY";
            treeNode3.Name = "SHOW_GRAPH";
            treeNode3.Tag = "MSG_DATAVIEW_GRAPH";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
            this.treeView1.ShowRootLines = false;
            this.treeView1.Size = new System.Drawing.Size(200, 300);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // DataEntryTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Name = "DataEntryTreeView";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);

        }
    }
}
