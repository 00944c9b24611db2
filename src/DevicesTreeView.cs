/*
 * Shows a project's device hierarchy in a WinForms tree, draws each device label with its address
 * and an optional receive-level icon, and turns mouse and menu actions into string commands sent
 * through one callback. Setting Root clears the tree and rebuilds it by walking the project with
 * TraversAddNode. Each device node's Tag holds the TreeNode<ZBDevice> it shows, and drawing, icon
 * and lookup code cast it back; the top node, keyed "root", has no Tag. AddDevice and
 * RemoveSelectedDevice change the project first and touch the tree only when that succeeds. The
 * fields node and node_level are shared by the rebuild walk and mouse handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ZMonitor.Core;
using ZMonitor;

namespace ZMonitor
{


    /// <summary>
    /// Keeps treeView1 in step with a ProjectRoot. The tree is only correct while every device
    /// node's Tag is the matching TreeNode&lt;ZBDevice&gt;.
    /// </summary>
    public class DevicesTreeView : UserControl
    {

        #region Fields

        /// <summary>
        /// Receives each request from the tree as a command string plus the selected node's Tag;
        /// when it is null those requests do nothing.
        /// </summary>
        private TreeViewNodeOperationCallback callback;
        private ProjectRoot root;
        /// <summary>
        /// Cursor used while rebuilding: the tree node that new devices are added under. Mouse
        /// clicks also set it to the clicked node, and FillTreeView resets it to the root node when
        /// done.
        /// </summary>
        private TreeNode node;
        /// <summary>
        /// Depth of node, with the root node at 0; TraversAddNode moves it together with node.
        /// </summary>
        private int node_level;
        /// <summary>
        /// When true, DrawNode adds a receive-level icon after each device's address.
        /// </summary>
        private bool show_rx_levels;

        #endregion Fields

        #region Constructor and initializer


        public DevicesTreeView(TreeViewNodeOperationCallback callback)
        {
            
            // Must run first, because it creates treeView1, the menus and the image lists that the
            // following lines configure.
            InitializeComponent();

            this.callback = callback;

            treeView1.ShowPlusMinus = true;  // Show expand and collapse button
            treeView1.ShowRootLines = false;  // Hide connect line
            treeView1.PathSeparator = "/"; // Unix path separator

            // setup icons
            treeView1.ImageList = imageList1;

            // Set events
            treeView1.DrawMode = TreeViewDrawMode.OwnerDrawText;
            // With OwnerDrawText only the label text is drawn by treeView1_DrawNode; the tree
            // still draws lines, plus/minus buttons and node images itself.
            treeView1.DrawNode += new DrawTreeNodeEventHandler(treeView1_DrawNode);
            treeView1.MouseDown += new MouseEventHandler(treeView1_MouseDown);
            treeView1.MouseDoubleClick += new MouseEventHandler(treeView1_MouseDoubleClick);
            treeView1.AfterSelect += new TreeViewEventHandler(treeView1_AfterSelect);
            treeView1.AfterLabelEdit += new NodeLabelEditEventHandler(treeView1_AfterLabelEdit);

            // Rx Levels
            show_rx_levels = false;

            // update text UI
            this.UpdateTextUI();

            // Starts with no project, so the tree stays empty until Root is set.
            NewTreeProject(null);

        }

        /// <summary>
        /// Relabels each context-menu item with the language string whose key is stored in its Tag.
        /// Items whose cast or lookup throws keep their current text.
        /// </summary>
        public void UpdateTextUI()
        {
            foreach (ToolStripItem tmp_menuitem in this.contextMenuStripDevice.Items)
            {
                try
                {
                    tmp_menuitem.Text = LanguageManager.Get((string)tmp_menuitem.Tag);
                }
                catch (Exception)
                {
                }
            }

            foreach (ToolStripItem tmp_menuitem in this.contextMenuStripProject.Items)
            {
                try
                {
                    tmp_menuitem.Text = LanguageManager.Get((string)tmp_menuitem.Tag);
                }
                catch (Exception)
                {
                }
            }
        }


        #endregion Constructor and initializer

        #region Public Properties


        /// <summary>
        /// Setting Root rebuilds the whole tree from the new project; setting null leaves it empty.
        /// </summary>
        public ProjectRoot Root
        {
            get { return root; }
            set { NewTreeProject(value); }
        }


        private void NewTreeProject(ProjectRoot root)
        {
            this.root = root;
            FillTreeView();
        }


        /// <summary>
        /// The device behind the selected tree node. It is null when nothing is selected or the
        /// selected node has no device Tag, as with the root node.
        /// </summary>
        public TreeNode<ZBDevice> SelectedDeviceNode
        {
            get
            {

                if ((treeView1.SelectedNode != null))
                {
                    try
                    {
                        return (TreeNode<ZBDevice>)treeView1.SelectedNode.Tag;
                    }
                    catch (Exception)
                    {
                    }
                }

                return null;
            }
        }


        public ZBDevice SelectedDevice
        {
            get
            {
                if (this.SelectedDeviceNode != null)
                {
                    return this.SelectedDeviceNode.Value;
                }

                return null;
            }
        }


        /// <summary>
        /// The selected node's label followed by its address in parentheses, e.g. a label Pump with
        /// address 12 gives "Pump (12)". Null when nothing or the root node is selected.
        /// </summary>
        public string SelectedNodeTextAndTag
        {
            get
            { 
                 if ((treeView1.SelectedNode != null)&&(treeView1.SelectedNode.Name != "root"))
                {
                    return treeView1.SelectedNode.Text + " " + GetNodeTag(treeView1.SelectedNode);
                }
                 return null;
            }
        }

        /// <summary>
        /// Adds a device under the selected device, or under the root node when no device is
        /// selected. The project decides whether the child is allowed; on refusal its error key is
        /// shown translated and ERROR is returned.
        /// </summary>
        public Result AddDevice(DeviceDescriptor device_descriptor, byte device_id, ZBCommCallback comm_cb)
        {
            TreeNode parent_node;
            TreeNode<ZBDevice> parent;
            TreeNode<ZBDevice> new_child;
            string err_msg;

            parent = this.SelectedDeviceNode;
            if (parent == null)
            {
                parent_node = this.treeView1.Nodes["root"];
            }
            else
            {
                parent_node = treeView1.SelectedNode;
            }


            new_child = root.AddNewDeviceToProject(parent, device_descriptor, device_id, comm_cb, out err_msg);

            if (new_child != null)
            {
                // parent_node now holds the new child node. Its parent is expanded so the child is
                // visible, and selecting it raises AfterSelect, which sends SELECT for the new
                // device.
                parent_node = this.AddNode(parent_node, new_child);
                parent_node.Parent.Expand();
                this.treeView1.SelectedNode = parent_node;

                return Result.SUCCESS;
            }

            MessageBox.Show(LanguageManager.Get(err_msg), LanguageManager.Get("MSG_ERROR"));
            return Result.ERROR;
          
        }


        /// <summary>
        /// Removes the selected device from the project, then its node, and selects the former
        /// parent. Returns false without touching the tree when no device is selected or the
        /// project refuses.
        /// </summary>
        public bool RemoveSelectedDevice()
        {
            if (this.SelectedDeviceNode != null)
            {
                // Parent is read before removal, since a removed node no longer has one.
                TreeNode parent_node = this.treeView1.SelectedNode.Parent;

                if (root.RemoveDeviceFromProject(this.SelectedDeviceNode) == true)
                {
                    // remove node
                    this.treeView1.SelectedNode.Tag = null;
                    // Tag was cleared just before, so any code that still reads this node finds no
                    // device.
                    this.treeView1.SelectedNode.Remove();

                    this.treeView1.SelectedNode = parent_node;

                    return true;
                }
            }

            return false;
        }

        public bool ShowLastRxLevels
        {
            get { return show_rx_levels; }
            // Redraws only when the value actually changes.
            set { if (show_rx_levels != value) { show_rx_levels = value; this.UpdateTreeView(); } }
        }




        /// <summary>
        /// Refreshes the icon of the node showing device. A device not in the tree yields a null
        /// node, which UpdateTreeNode ignores.
        /// </summary>
        public void UpdateDeviceIcon(ZBDevice device)
        {
            TreeNode node = this.FindByDevice(device);
            this.UpdateTreeNode(node);
        }


        public void UpdateSelectedDeviceIcon()
        {
            TreeNode node = treeView1.SelectedNode;
            this.UpdateTreeNode(node);
        }



        #endregion


        #region Private properties



        /// <summary>
        /// Depth-first search from the root node for the node showing dev; returns null for a null
        /// dev or no match.
        /// </summary>
        private TreeNode FindByDevice(ZBDevice dev)
        {
            if (dev != null)
            {
                TreeNode root_node = treeView1.Nodes["root"];

                return FindRecursiveTag(root_node, dev);
            }

            return null;

        }

        private TreeNode FindRecursiveTag(TreeNode node, ZBDevice dev)
        {
            TreeNode<ZBDevice> t;
            TreeNode child_node;


            // A child without a Tag, or whose Tag fails the cast, is skipped together with all its
            // descendants, because the recursive call sits inside the same check and try block.
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Tag != null)
                {
                    try
                    {
                        t = (TreeNode<ZBDevice>)child.Tag;
                        // A parent is tested before its descendants, so the first match in tree
                        // order is returned.
                        if (t.Value == dev)
                        {
                            return child;
                        }

                        child_node = FindRecursiveTag(child, dev);
                        if (child_node != null)
                        {
                            return child_node;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return null;
        }


        /// <summary>
        /// Appends a child under parent, keyed by the descriptor's Name and labelled with its
        /// ShortName, stores d in its Tag, sets its icon and returns it. Returns null when either
        /// argument is null.
        /// </summary>
        private TreeNode AddNode(TreeNode parent, TreeNode<ZBDevice> d)
        {
            if ((parent != null) && (d != null))
            {
                parent.Nodes.Add(d.Value.Descriptor.Name, d.Value.Descriptor.ShortName);
                // Nodes.Add appends, so the last index is always the node just added.
                parent.Nodes[parent.Nodes.Count - 1].Tag = d;
                parent.Nodes[parent.Nodes.Count - 1].NodeFont = this.treeView1.Font;


                this.UpdateTreeNode(parent.Nodes[parent.Nodes.Count - 1]);

                return parent.Nodes[parent.Nodes.Count - 1];
            }

            return null;
        }


        /// <summary>
        /// Picks the icon from the device class and communication state: the class value when
        /// CommOK, the class value plus 4 when not. With imageList1 holding the project icon at 0,
        /// class icons at 1 to 4 and their error variants at 5 to 8, a class value of 2 gives 2 or
        /// 6. Indexes are written only when they differ.
        /// </summary>
        private void UpdateTreeNode(TreeNode n)
        {
            if ((n != null) && (n.Tag != null))
            {
                try
                {
                    TreeNode<ZBDevice> d = (TreeNode<ZBDevice>)n.Tag;

                    // normal node
                    if ((d.Value.CommOK == true)&&(n.ImageIndex != (int) (d.Value.DeviceClass)))
                    {
                        n.SelectedImageIndex = n.ImageIndex = (int)(d.Value.DeviceClass);
                    }

                    // error node
                    if ((d.Value.CommOK == false) && (n.ImageIndex != (int)(d.Value.DeviceClass) + 4))
                    {
                        n.ImageIndex = n.SelectedImageIndex = (int)(d.Value.DeviceClass) + 4;
                    }
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Bold font for the address drawn after each device label; NodeBounds measures with it, so
        /// highlight and click areas cover that text.
        /// </summary>
        private Font tagFont = new Font("Helvetica", 10, FontStyle.Bold);

        /// <summary>
        /// Returns the device address in parentheses, e.g. "(5)" for address 5, or an empty string
        /// for a node without a device Tag.
        /// </summary>
        private string GetNodeTag(TreeNode n)
        {
            StringBuilder sb = new StringBuilder("");

            if ((n != null) && (n.Tag != null))
            {
                try
                {
                    TreeNode<ZBDevice> d = (TreeNode<ZBDevice>)n.Tag;

                    sb.AppendFormat("({0})", d.Value.Address);


                }
                catch (Exception)
                {
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps the device's LAST_RX_LEVEL value to a level from 1 to 5. The first of the four
        /// RxLevelLimits that the value does not exceed decides the level: with limits 10, 20, 30,
        /// 40 a value of 25 fails the first two tests and gives 3, and anything above 40 gives 5.
        /// Returns 0, meaning no icon, when levels are hidden or the lookup throws.
        /// </summary>
        private int GetNodeRxLevel(TreeNode n)
        {

            int level = 0;

            if ((this.show_rx_levels == true) && (n != null) && (n.Tag != null))
            {
                try
                {
                    TreeNode<ZBDevice> d = (TreeNode<ZBDevice>)n.Tag;

                    int val = d.Value.GetValue("LAST_RX_LEVEL");

                    if (val <= ConfigManager.RxLevelLimits[0])
                    {
                        level = 1;
                    }
                    else if (val <= ConfigManager.RxLevelLimits[1])
                    {
                        level = 2;
                    }
                    else if (val <= ConfigManager.RxLevelLimits[2])
                    {
                        level = 3;
                    }
                    else if (val <= ConfigManager.RxLevelLimits[3])
                    {
                        level = 4;
                    }
                    else
                    {
                        level = 5;
                    }

                }
                catch (Exception)
                {
                }
            }

            return level;
        }

        #endregion


        #region Load Data and Traverse



        /// <summary>
        /// Builds the tree while Traverse walks the devices. The field node holds the parent of the
        /// most recently added device, and node_level holds that parent's depth. A level one step
        /// deeper than expected descends into the last added node. A level at or above node_level
        /// climbs back to that level's parent. Only a device at node_level + 1 is then added under node.
        /// </summary>
        void TraversAddNode(TreeNode<ZBDevice> d, int level)
        {

            // Example, starting at the root with node_level 0: levels 1, 2, 2, 1 add A under the
            // root, descend into A and add B, add C under A, then climb back to the root and add
            // D.
            if (level == node_level + 2)
            {
                // Descends into the node added last, which the previous call left at the end of
                // node's children.
                node = node.Nodes[node.Nodes.Count - 1];
                node_level++;
            }
            else while (level <= node_level)
            {
                // Climbs one level per pass until node sits one level above the incoming device.
                node = node.Parent;
                node_level--;
            }

            // Any other level, such as a jump of two or more levels deeper, adds nothing.
            if (level == node_level + 1)
            {
                this.AddNode(node, d);
            }

        }


        /// <summary>
        /// Clears and rebuilds the tree inside BeginUpdate/EndUpdate, so the control repaints once
        /// rather than once per node.
        /// </summary>
        private void FillTreeView()
        {
            this.treeView1.BeginUpdate();

            this.treeView1.Nodes.Clear();

            node = null;
            node_level = 0;

            if (this.root != null)
            {
                // The project node gets key "root", which other members look up and test by Name,
                // and image 0; it gets no Tag.
                this.treeView1.Nodes.Add("root", this.root.Name, 0);
                node = treeView1.Nodes["root"];

                // Traverse calls TraversAddNode with each device and its depth, starting from
                // level 0.
                root.Traverse(new TreeNodeAction<ZBDevice>(this.TraversAddNode), 0);

                this.treeView1.ExpandAll();
            }

            this.treeView1.EndUpdate();

            // Leaves the cursor on the root node at level 0. With no project, node is null, since
            // Nodes["root"] finds nothing.
            node = treeView1.Nodes["root"];
            node_level = 0;
        

        }



        #endregion Load Data





        /// <summary>
        /// Forces every node to repaint, so DrawNode re-reads addresses and receive levels.
        /// </summary>
        public void UpdateTreeView()
        {
            this.treeView1.BeginUpdate();

            this.treeView1.Refresh();

            this.treeView1.EndUpdate();
        }

        /// <summary>
        /// Empties the tree without touching the project.
        /// </summary>
        private void ClearTree()
        {
            this.treeView1.BeginUpdate();

            treeView1.Nodes.Clear();

            this.treeView1.EndUpdate();

        }


        private void treeView1_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            int rxlev = 0;
           
            // node_area already includes the width of the address text, so img_area starts 4
            // pixels right of the address, not of the label.
            Rectangle node_area = this.NodeBounds(e.Node, false);
            Rectangle text_area = new Rectangle(node_area.X, node_area.Y + 4, node_area.Width + 2, 
                                                node_area.Height - 4);
            Rectangle img_area = new Rectangle(node_area.Right + 4, node_area.Y - 1, imageList2.ImageSize.Width,
                                                imageList2.ImageSize.Height);

            if (e.Node.Tag != null)
            {
                rxlev = GetNodeRxLevel(e.Node);
            }

            // Paints over the node's background first, so a highlight left from an earlier
            // selection is erased.
            e.Graphics.FillRectangle(Brushes.White, e.Node.Bounds);

            if (e.Node.IsSelected || ((e.State & TreeNodeStates.Selected) != 0))
            {
                e.Graphics.FillRectangle(Brushes.LightBlue, node_area);
            }


            Font font = e.Node.NodeFont;

            if (font == null)
            {
                font = ((TreeView)sender).Font;
            }
                
            e.Graphics.DrawString(e.Node.Text, font, Brushes.Black, text_area);

            if (e.Node.Tag != null)
            {
                // The address is drawn just past the label's bounds, 4 pixels lower to line up
                // with the label text.
                e.Graphics.DrawString(GetNodeTag(e.Node), tagFont,Brushes.Black, e.Bounds.Right - 1, e.Bounds.Top + 4);
            
                if (rxlev != 0)
                {
                    // rxlev runs from 1 to 5 and imageList2 holds five images, so rxlev-1 indexes
                    // 0 to 4.
                    e.Graphics.DrawImage(imageList2.Images[rxlev-1], img_area);
                }
            }

        }


        /// <summary>
        /// Only clicks inside the widened area from NodeBounds count. They select the node and
        /// record it in the shared field node; a right click then opens the project menu for the
        /// root node or the device menu for any other node.
        /// </summary>
        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node;

            node = treeView1.GetNodeAt(e.X, e.Y);
            if (node != null)
            {

                if (this.NodeBounds(node, true).Contains(e.X, e.Y))
                {
                    this.node = node;
                    this.treeView1.SelectedNode = node;

                        if (e.Button == MouseButtons.Right)
                        {
                            

                            if (node.Name == "root")
                            {
                                toolStripTextBoxProject.Text = root.Name;

                              
                                contextMenuStripProject.Show(this.treeView1, e.Location);
                                return;
                            }


                            this.toolStripTextBoxDevice.Text = this.SelectedNodeTextAndTag;


                            if (node.Tag != null)
                            {

                                try
                                {
                                    TreeNode<ZBDevice> d = (TreeNode<ZBDevice>)node.Tag;

                                    // New device is enabled only when AllowedChildren is non-zero
                                    // and change configuration only for gateways; if the cast
                                    // throws, both keep the state they had when the menu was last
                                    // opened.
                                    mSGTOOLCHANGECONFIGToolStripMenuItem.Enabled = (d.Value.DeviceClass == DeviceClassEnum.GATEWAY);
                                    mSGTOOLNEWDEVICEToolStripMenuItem1.Enabled = (d.Value.AllowedChildren != 0);
                                  
                                    

                                }
                                catch (Exception)
                                {
                                }
                            }


                        
                                //Show contextmenu on node
                                contextMenuStripDevice.Show(this.treeView1, e.Location);
                           
                        }
                    
                    
                }
            }
        }


        /// <summary>
        /// Double-clicking the root node expands it; double-clicks on other nodes do nothing here.
        /// </summary>
        private void treeView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode node;

            node = treeView1.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (this.NodeBounds(node,true).Contains(e.X, e.Y))
                {
                    {
                        if (node.Name == "root")
                        {
                            node.Expand();
                        }
                    }
                }
            }
        }

       

        /// <summary>
        /// Returns a node's area trimmed by 1 pixel top and bottom, widened for the address text
        /// when the node has a Tag, and when click_area is set also stretched left over the icon.
        /// </summary>
        private Rectangle NodeBounds(TreeNode node,bool click_area)
        {
            Rectangle bounds,adjusted_bounds;

           

            bounds = node.Bounds;
            adjusted_bounds = new Rectangle(bounds.X, node.Bounds.Y+1, node.Bounds.Width, node.Bounds.Height - 2);


            if (click_area == true)
            {
                // Offset then Inflate by half an image width moves the left edge a full width left
                // and keeps the right edge: with 16-pixel images, X drops by 16 and Width grows by
                // 16. Vertically, Y drops by 1 more and Height regains the 2 pixels trimmed above.
                adjusted_bounds.Offset(-imageList1.ImageSize.Width/2, -1);
                adjusted_bounds = Rectangle.Inflate(adjusted_bounds, imageList1.ImageSize.Width / 2, 1);
        
                }

            // if node has tag, add space to hold tag string
            if (node.Tag != null)
            {
                
                Graphics g = treeView1.CreateGraphics();
                int w = (int)g.MeasureString(GetNodeTag(node), tagFont).Width + 1;
                
                // The same offset-then-inflate trick keeps the left edge and moves the right edge
                // by w, making room for the address measured in tagFont.
                adjusted_bounds.Offset(w / 2, 0);
                adjusted_bounds = Rectangle.Inflate(adjusted_bounds,w / 2, 0);
                g.Dispose();
            }

            return adjusted_bounds;

        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateSelected();
        }
      

        /// <summary>
        /// Reports the current selection: SELECT with the device Tag for a device node, ROOT with
        /// null for the root node. Other untagged nodes and an empty selection send nothing.
        /// </summary>
        public void UpdateSelected()
        {
            if (treeView1.SelectedNode != null)
            {
               
                        if (treeView1.SelectedNode.Tag != null)
                        {

                            if (callback != null)
                            {
                                callback("SELECT", treeView1.SelectedNode.Tag);
                              
                            }

                        }
                        else
                        {
                            if (treeView1.SelectedNode.Name == "root")
                            {
                                if (callback != null)
                                {
                                    callback("ROOT", null);
                                }
                            }
                        }
              
            }
        }

        /// <summary>
        /// A null Label skips all checks. Otherwise the new text is stored in the project name for
        /// the root node or in the device's ShortName, and blank text or text with a listed
        /// character cancels the edit and reopens editing.
        /// </summary>
        private void treeView1_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {

            if ((e.Node != null)&&(e.Label != null))
            {
                // "," is considered an invalid char
                if (e.Label.Length > 0)
                {

                    if (e.Label.IndexOfAny(new char[] { '@', '.', ',', '!' }) == -1)
                    {
                        // Stop editing without canceling the label change.
                        try
                        {
                            if (e.Node.Name == "root")
                            {
                                this.root.Name = e.Label;
                            }
                            else
                            {
                                if (e.Node.Tag != null)
                                {
                                    TreeNode<ZBDevice> d = (TreeNode<ZBDevice>)e.Node.Tag;
                                    d.Value.Descriptor.ShortName = e.Label;
                                }
                            }

                            e.Node.EndEdit(false);
                        }
                        catch (Exception)
                        {
                            // If storing the new name throws, the edit is ended with cancel set.
                            e.Node.EndEdit(true);
                        }
                    }
                    else
                    {
                        /* Cancel the edit if the label contains an invalid character. */
                        e.CancelEdit = true;

                        MessageBox.Show("Invalid label.\nThe invalid characters are: '@','.', ',', '!'", "Label Edit");

                        // The Label text contained an invalid character, 
                        // so put node into edit mode.
                        e.Node.BeginEdit();
                    }
                }
                else
                {
                    /* Cancel the edit if the label is empty. */
                    e.CancelEdit = true;

                    MessageBox.Show("Invalid label.\nThe label cannot be blank", "Label Edit");

                    // The Label text was blank, 
                    // so put node into edit mode.
                    e.Node.BeginEdit();
                }

                // Label editing is switched back off after each edit that has a label, so only the
                // rename menu items start one.
                treeView1.LabelEdit = false;
            }
        }

       
        #region ContextMenu

        /// <summary>
        /// LabelEdit is turned on just for this edit, because BeginEdit needs it; AfterLabelEdit
        /// turns it off again. The rename items of both menus use this handler.
        /// </summary>
        private void mSGTOOLRENAMEToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode.IsEditing != true)
            {
                treeView1.LabelEdit = true;
                treeView1.SelectedNode.BeginEdit();
            }
        }

      
        /// <summary>
        /// Shared by New device and the project menu's New gateway. On the root node the Tag is
        /// null, so ADD is sent with null as its argument.
        /// </summary>
        private void mSGTOOLNEWDEVICEToolStripMenuItem1_Click(object sender, EventArgs e)
        {

            if ((treeView1.SelectedNode != null))
            {
                if (callback != null)
                {
                    callback("ADD", treeView1.SelectedNode.Tag);
                }
               
            }
        }

        private void mSGTOOLREMOVEToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The remove, change and refresh handlers send REMOVE, CHANGE and READALL with the
            // selected Tag and ignore the root node.
            if ((treeView1.SelectedNode != null) && (treeView1.SelectedNode.Name != "root"))
            {
                if (callback != null)
                {
                    callback("REMOVE", treeView1.SelectedNode.Tag);
                }
                    
            }
        }

        private void mSGTOOLCHANGECONFIGToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if ((treeView1.SelectedNode != null) && (treeView1.SelectedNode.Name != "root"))
            {
                if (callback != null)
                {
                    callback("CHANGE", treeView1.SelectedNode.Tag);
                }
                
            }
        }

        private void mSGTOOLREFRESHToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if ((treeView1.SelectedNode != null) && (treeView1.SelectedNode.Name != "root"))
            {
                if (callback != null)
                {
                    callback("READALL", treeView1.SelectedNode.Tag);
                }
                
            }
        }
        #endregion ContextMenu

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposing components also disposes the menus and image lists created with that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each menu item's Tag holds the language key that UpdateTextUI translates; the project
        /// menu's items reuse the device menu's click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevicesTreeView));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.contextMenuStripDevice = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBoxDevice = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mSGTOOLNEWDEVICEToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mSGTOOLREMOVEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSGTOOLRENAMEToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mSGTOOLREFRESHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mSGTOOLCHANGECONFIGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripProject = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripTextBoxProject = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mSGTOOLRENAMEToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStripDevice.SuspendLayout();
            this.contextMenuStripProject.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.BackColor = System.Drawing.Color.White;
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeView1.ItemHeight = 24;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(217, 316);
            this.treeView1.TabIndex = 0;
            // 
            // contextMenuStripDevice
            // 
            this.contextMenuStripDevice.BackColor = System.Drawing.Color.White;
            this.contextMenuStripDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxDevice,
            this.toolStripSeparator1,
            this.mSGTOOLNEWDEVICEToolStripMenuItem1,
            this.mSGTOOLREMOVEToolStripMenuItem,
            this.mSGTOOLRENAMEToolStripMenuItem1,
            this.mSGTOOLREFRESHToolStripMenuItem,
            this.toolStripSeparator3,
            this.mSGTOOLCHANGECONFIGToolStripMenuItem});
            this.contextMenuStripDevice.Name = "contextMenuStrip1";
            this.contextMenuStripDevice.Size = new System.Drawing.Size(237, 146);
            // 
            // toolStripTextBoxDevice
            // 
            this.toolStripTextBoxDevice.BackColor = System.Drawing.Color.White;
            this.toolStripTextBoxDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripTextBoxDevice.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripTextBoxDevice.MaxLength = 200;
            this.toolStripTextBoxDevice.Name = "toolStripTextBoxDevice";
            this.toolStripTextBoxDevice.ReadOnly = true;
            this.toolStripTextBoxDevice.Size = new System.Drawing.Size(150, 18);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(233, 6);
            // 
            // mSGTOOLNEWDEVICEToolStripMenuItem1
            // 
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Image = global::ZMonitor.Properties.Resources.tool_icon_add;
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Name = "mSGTOOLNEWDEVICEToolStripMenuItem1";
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Size = new System.Drawing.Size(236, 22);
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Tag = "MSG_TOOL_NEW_DEVICE";
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Text = "MSG_TOOL_NEW_DEVICE";
            this.mSGTOOLNEWDEVICEToolStripMenuItem1.Click += new System.EventHandler(this.mSGTOOLNEWDEVICEToolStripMenuItem1_Click);
            // 
            // mSGTOOLREMOVEToolStripMenuItem
            // 
            this.mSGTOOLREMOVEToolStripMenuItem.Image = global::ZMonitor.Properties.Resources.tool_icon_del;
            this.mSGTOOLREMOVEToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLREMOVEToolStripMenuItem.Name = "mSGTOOLREMOVEToolStripMenuItem";
            this.mSGTOOLREMOVEToolStripMenuItem.Size = new System.Drawing.Size(236, 22);
            this.mSGTOOLREMOVEToolStripMenuItem.Tag = "MSG_TOOL_REMOVE_DEVICE";
            this.mSGTOOLREMOVEToolStripMenuItem.Text = "MSG_TOOL_REMOVE_DEVICE";
            this.mSGTOOLREMOVEToolStripMenuItem.Click += new System.EventHandler(this.mSGTOOLREMOVEToolStripMenuItem_Click);
            // 
            // mSGTOOLRENAMEToolStripMenuItem1
            // 
            this.mSGTOOLRENAMEToolStripMenuItem1.Image = global::ZMonitor.Properties.Resources.tool_icon_rename;
            this.mSGTOOLRENAMEToolStripMenuItem1.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLRENAMEToolStripMenuItem1.Name = "mSGTOOLRENAMEToolStripMenuItem1";
            this.mSGTOOLRENAMEToolStripMenuItem1.Size = new System.Drawing.Size(236, 22);
            this.mSGTOOLRENAMEToolStripMenuItem1.Tag = "MSG_TOOL_RENAME_DEVICE";
            this.mSGTOOLRENAMEToolStripMenuItem1.Text = "MSG_TOOL_RENAME_DEVICE";
            this.mSGTOOLRENAMEToolStripMenuItem1.Click += new System.EventHandler(this.mSGTOOLRENAMEToolStripMenuItem1_Click);
            // 
            // mSGTOOLREFRESHToolStripMenuItem
            // 
            this.mSGTOOLREFRESHToolStripMenuItem.Image = global::ZMonitor.Properties.Resources.tool_icon_refresh;
            this.mSGTOOLREFRESHToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLREFRESHToolStripMenuItem.Name = "mSGTOOLREFRESHToolStripMenuItem";
            this.mSGTOOLREFRESHToolStripMenuItem.Size = new System.Drawing.Size(236, 22);
            this.mSGTOOLREFRESHToolStripMenuItem.Tag = "MSG_TOOL_REFRESH_DEVICE";
            this.mSGTOOLREFRESHToolStripMenuItem.Text = "MSG_TOOL_REFRESH_DEVICE";
            this.mSGTOOLREFRESHToolStripMenuItem.Click += new System.EventHandler(this.mSGTOOLREFRESHToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(233, 6);
            // 
            // mSGTOOLCHANGECONFIGToolStripMenuItem
            // 
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Image = global::ZMonitor.Properties.Resources.tool_icon_settings;
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Name = "mSGTOOLCHANGECONFIGToolStripMenuItem";
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Size = new System.Drawing.Size(236, 22);
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Tag = "MSG_TOOL_CHANGE_CONFIG";
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Text = "MSG_TOOL_CHANGE_CONFIG";
            this.mSGTOOLCHANGECONFIGToolStripMenuItem.Click += new System.EventHandler(this.mSGTOOLCHANGECONFIGToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "tree_icon_project.png");
            this.imageList1.Images.SetKeyName(1, "tree_icon_gateway.bmp");
            this.imageList1.Images.SetKeyName(2, "tree_icon_bridge.bmp");
            this.imageList1.Images.SetKeyName(3, "tree_icon_zcdevice.bmp");
            this.imageList1.Images.SetKeyName(4, "tree_icon_third_party.bmp");
            this.imageList1.Images.SetKeyName(5, "tree_icon_gateway_error.bmp");
            this.imageList1.Images.SetKeyName(6, "tree_icon_bridge_error.bmp");
            this.imageList1.Images.SetKeyName(7, "tree_icon_zcdevice_error.bmp");
            this.imageList1.Images.SetKeyName(8, "tree_icon_third_party_error.bmp");
            // 
            // contextMenuStripProject
            // 
            this.contextMenuStripProject.BackColor = System.Drawing.Color.White;
            this.contextMenuStripProject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripTextBoxProject,
            this.toolStripSeparator2,
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2,
            this.mSGTOOLRENAMEToolStripMenuItem2});
            this.contextMenuStripProject.Name = "contextMenuStrip1";
            this.contextMenuStripProject.Size = new System.Drawing.Size(227, 74);
            // 
            // toolStripTextBoxProject
            // 
            this.toolStripTextBoxProject.BackColor = System.Drawing.Color.White;
            this.toolStripTextBoxProject.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripTextBoxProject.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripTextBoxProject.MaxLength = 200;
            this.toolStripTextBoxProject.Name = "toolStripTextBoxProject";
            this.toolStripTextBoxProject.ReadOnly = true;
            this.toolStripTextBoxProject.Size = new System.Drawing.Size(150, 18);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(223, 6);
            // 
            // mSGTOOLNEWGATEWAYToolStripMenuItem2
            // 
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Image = global::ZMonitor.Properties.Resources.tool_icon_add;
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Name = "mSGTOOLNEWGATEWAYToolStripMenuItem2";
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Size = new System.Drawing.Size(226, 22);
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Tag = "MSG_TOOL_NEW_GATEWAY";
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Text = "MSG_TOOL_NEW_GATEWAY";
            this.mSGTOOLNEWGATEWAYToolStripMenuItem2.Click += new System.EventHandler(this.mSGTOOLNEWDEVICEToolStripMenuItem1_Click);
            // 
            // mSGTOOLRENAMEToolStripMenuItem2
            // 
            this.mSGTOOLRENAMEToolStripMenuItem2.Image = global::ZMonitor.Properties.Resources.tool_icon_rename;
            this.mSGTOOLRENAMEToolStripMenuItem2.ImageTransparentColor = System.Drawing.Color.White;
            this.mSGTOOLRENAMEToolStripMenuItem2.Name = "mSGTOOLRENAMEToolStripMenuItem2";
            this.mSGTOOLRENAMEToolStripMenuItem2.Size = new System.Drawing.Size(226, 22);
            this.mSGTOOLRENAMEToolStripMenuItem2.Tag = "MSG_TOOL_RENAME";
            this.mSGTOOLRENAMEToolStripMenuItem2.Text = "MSG_TOOL_RENAME";
            this.mSGTOOLRENAMEToolStripMenuItem2.Click += new System.EventHandler(this.mSGTOOLRENAMEToolStripMenuItem1_Click);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "tree_icon_level1.bmp");
            this.imageList2.Images.SetKeyName(1, "tree_icon_level2.bmp");
            this.imageList2.Images.SetKeyName(2, "tree_icon_level3.bmp");
            this.imageList2.Images.SetKeyName(3, "tree_icon_level4.bmp");
            this.imageList2.Images.SetKeyName(4, "tree_icon_level5.bmp");
            // 
            // DevicesTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Name = "DevicesTreeView";
            this.Size = new System.Drawing.Size(217, 316);
            this.contextMenuStripDevice.ResumeLayout(false);
            this.contextMenuStripDevice.PerformLayout();
            this.contextMenuStripProject.ResumeLayout(false);
            this.contextMenuStripProject.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDevice;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLRENAMEToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLREMOVEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLREFRESHToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLNEWDEVICEToolStripMenuItem1;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxDevice;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripProject;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLRENAMEToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLNEWGATEWAYToolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mSGTOOLCHANGECONFIGToolStripMenuItem;
        /// <summary>
        /// Holds the five receive-level icons, indexed by GetNodeRxLevel's result minus one.
        /// </summary>
        private System.Windows.Forms.ImageList imageList2;

        #endregion
    }
}
