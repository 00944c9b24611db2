namespace ZMonitor
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton toolStripButtonAdd;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripMenuItem MENU_FILE_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem MENU_CONNECTION_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem MENU_DEBUG_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem MENU_TOOLS_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem TOOL_NEW_DEVICE_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem TOOL_REMOVE_DEVICE_ToolStripMenuItem;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolStripButton toolStripButtonRemove;
		private System.Windows.Forms.ToolStripButton toolStripButtonReadAll;
		private System.Windows.Forms.ToolStripMenuItem mSGTOOLSHOWRXLEVELSToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUNEWToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUOPENToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUSAVEToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUREFRESHMANToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUREFRESH1ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUREFRESH2ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUREFRESH3ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUREFRESH4ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.Timer timerRefresh;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUFILEEXITToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGTOOLREFRESHDEVICEToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonShowRxLevels;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripLabel toolStripLabelSelectedDevice;
		private System.Windows.Forms.ToolStripButton toolStripButtonCmdOpenClose;
		private System.Windows.Forms.ToolStripButton toolStripButtonCmdSetNet;
		private System.Windows.Forms.ToolStripButton toolStripButtonCmdDisassociate;
		private System.Windows.Forms.ToolStripButton toolStripButtonCmdReset;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConnectionStatus;
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConnectionProgress;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUINFOToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENULANGUAGEToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private TerminalControl debug;
		private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelNetworkStatus;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelNetworkOpen;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem mSGTOOLAUTODEVICESCANToolStripMenuItem;
		private System.Windows.Forms.Timer timerLog;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUMONITORToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGTOOLLOGSTARTToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mSGMENUCONFIGUREToolStripMenuItem;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripButton toolStripButtonMonitorStop;
		private System.Windows.Forms.ToolStripButton toolStripButtonMonitorPlay;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripMenuItem mSGTOOLUPDATECONFFILEToolStripMenuItem;

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components=new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1=new System.Windows.Forms.MenuStrip();
			this.MENU_FILE_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUNEWToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUOPENToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUSAVEToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUFILEEXITToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.MENU_TOOLS_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.TOOL_NEW_DEVICE_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4=new System.Windows.Forms.ToolStripSeparator();
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.MENU_CONNECTION_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUREFRESHMANToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUREFRESH1ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUREFRESH2ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUREFRESH3ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUREFRESH4ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2=new System.Windows.Forms.ToolStripSeparator();
			this.mSGMENULANGUAGEToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1=new System.Windows.Forms.ToolStripSeparator();
			this.MENU_DEBUG_ToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUMONITORToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGTOOLLOGSTARTToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUCONFIGUREToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1=new System.Windows.Forms.ToolStripMenuItem();
			this.mSGMENUINFOToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip=new System.Windows.Forms.ToolStrip();
			this.toolStripButtonAdd=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonRemove=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonReadAll=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonShowRxLevels=new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3=new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabelSelectedDevice=new System.Windows.Forms.ToolStripLabel();
			this.toolStripButtonCmdReset=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCmdOpenClose=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCmdSetNet=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCmdDisassociate=new System.Windows.Forms.ToolStripButton();
			this.toolStripDropDownButton1=new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripButtonMonitorStop=new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonMonitorPlay=new System.Windows.Forms.ToolStripButton();
			this.toolStripLabel1=new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator5=new System.Windows.Forms.ToolStripSeparator();
			this.statusStrip1=new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabelConnectionStatus=new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripProgressBar1=new System.Windows.Forms.ToolStripProgressBar();
			this.toolStripStatusLabelConnectionProgress=new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabelNetworkStatus=new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabelNetworkOpen=new System.Windows.Forms.ToolStripStatusLabel();
			this.panel1=new System.Windows.Forms.Panel();
			this.tabControl1=new System.Windows.Forms.TabControl();
			this.tabPage1=new System.Windows.Forms.TabPage();
			this.tabPage2=new System.Windows.Forms.TabPage();
			this.splitter1=new System.Windows.Forms.Splitter();
			this.timerRefresh=new System.Windows.Forms.Timer(this.components);
			this.panel2=new System.Windows.Forms.Panel();
			this.timerLog=new System.Windows.Forms.Timer(this.components);
			this.debug=new TerminalControl();
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem=new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.BackColor=System.Drawing.Color.WhiteSmoke;
			this.menuStrip1.Font=new System.Drawing.Font("Microsoft Sans Serif",9.75F,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,((byte)(0)));
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.MENU_FILE_ToolStripMenuItem,
				this.MENU_TOOLS_ToolStripMenuItem,
				this.MENU_CONNECTION_ToolStripMenuItem,
				this.mSGMENUMONITORToolStripMenuItem,
				this.toolStripMenuItem1});
			this.menuStrip1.Location=new System.Drawing.Point(0,0);
			this.menuStrip1.Name="menuStrip1";
			this.menuStrip1.Size=new System.Drawing.Size(748,24);
			this.menuStrip1.TabIndex=0;
			// 
			// MENU_FILE_ToolStripMenuItem
			// 
			this.MENU_FILE_ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mSGMENUNEWToolStripMenuItem,
				this.mSGMENUOPENToolStripMenuItem,
				this.mSGMENUSAVEToolStripMenuItem,
				this.mSGMENUFILEEXITToolStripMenuItem});
			this.MENU_FILE_ToolStripMenuItem.Name="MENU_FILE_ToolStripMenuItem";
			this.MENU_FILE_ToolStripMenuItem.Size=new System.Drawing.Size(131,20);
			this.MENU_FILE_ToolStripMenuItem.Tag="MSG_MENU_FILE";
			this.MENU_FILE_ToolStripMenuItem.Text="MSG_MENU_FILE";
			// 
			// mSGMENUNEWToolStripMenuItem
			// 
			this.mSGMENUNEWToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tree_icon_project;
			this.mSGMENUNEWToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGMENUNEWToolStripMenuItem.Name="mSGMENUNEWToolStripMenuItem";
			this.mSGMENUNEWToolStripMenuItem.Size=new System.Drawing.Size(232,22);
			this.mSGMENUNEWToolStripMenuItem.Tag="MSG_MENU_FILE_NEW";
			this.mSGMENUNEWToolStripMenuItem.Text="MSG_MENU_FILE_NEW";
			this.mSGMENUNEWToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUNEWToolStripMenuItem_Click);
			// 
			// mSGMENUOPENToolStripMenuItem
			// 
			this.mSGMENUOPENToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.file_icon_open;
			this.mSGMENUOPENToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGMENUOPENToolStripMenuItem.Name="mSGMENUOPENToolStripMenuItem";
			this.mSGMENUOPENToolStripMenuItem.Size=new System.Drawing.Size(232,22);
			this.mSGMENUOPENToolStripMenuItem.Tag="MSG_MENU_FILE_OPEN";
			this.mSGMENUOPENToolStripMenuItem.Text="MSG_MENU_FILE_OPEN";
			this.mSGMENUOPENToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUOPENToolStripMenuItem_Click);
			// 
			// mSGMENUSAVEToolStripMenuItem
			// 
			this.mSGMENUSAVEToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.file_icon_save;
			this.mSGMENUSAVEToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGMENUSAVEToolStripMenuItem.Name="mSGMENUSAVEToolStripMenuItem";
			this.mSGMENUSAVEToolStripMenuItem.Size=new System.Drawing.Size(232,22);
			this.mSGMENUSAVEToolStripMenuItem.Tag="MSG_MENU_FILE_SAVE";
			this.mSGMENUSAVEToolStripMenuItem.Text="MSG_MENU_FILE_SAVE";
			this.mSGMENUSAVEToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUSAVEToolStripMenuItem_Click);
			// 
			// mSGMENUFILEEXITToolStripMenuItem
			// 
			this.mSGMENUFILEEXITToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.file_icon_exit;
			this.mSGMENUFILEEXITToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGMENUFILEEXITToolStripMenuItem.Name="mSGMENUFILEEXITToolStripMenuItem";
			this.mSGMENUFILEEXITToolStripMenuItem.Size=new System.Drawing.Size(232,22);
			this.mSGMENUFILEEXITToolStripMenuItem.Tag="MSG_MENU_FILE_EXIT";
			this.mSGMENUFILEEXITToolStripMenuItem.Text="MSG_MENU_FILE_EXIT";
			this.mSGMENUFILEEXITToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUFILEEXITToolStripMenuItem_Click);
			// 
			// MENU_TOOLS_ToolStripMenuItem
			// 
			this.MENU_TOOLS_ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.TOOL_NEW_DEVICE_ToolStripMenuItem,
				this.TOOL_REMOVE_DEVICE_ToolStripMenuItem,
				this.mSGTOOLREFRESHDEVICEToolStripMenuItem,
				this.mSGTOOLSHOWRXLEVELSToolStripMenuItem,
				this.toolStripSeparator4,
				this.mSGTOOLAUTODEVICESCANToolStripMenuItem});
			this.MENU_TOOLS_ToolStripMenuItem.Name="MENU_TOOLS_ToolStripMenuItem";
			this.MENU_TOOLS_ToolStripMenuItem.Size=new System.Drawing.Size(149,20);
			this.MENU_TOOLS_ToolStripMenuItem.Tag="MSG_MENU_TOOLS";
			this.MENU_TOOLS_ToolStripMenuItem.Text="MSG_MENU_TOOLS";
			// 
			// TOOL_NEW_DEVICE_ToolStripMenuItem
			// 
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_add;
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Name="TOOL_NEW_DEVICE_ToolStripMenuItem";
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Size=new System.Drawing.Size(294,22);
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Tag="MSG_TOOL_NEW_DEVICE";
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Text="MSG_TOOL_NEW_DEVICE";
			this.TOOL_NEW_DEVICE_ToolStripMenuItem.Click+=new System.EventHandler(this.TOOL_NEW_DEVICE_ToolStripMenuItem_Click);
			// 
			// TOOL_REMOVE_DEVICE_ToolStripMenuItem
			// 
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_del;
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Name="TOOL_REMOVE_DEVICE_ToolStripMenuItem";
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Size=new System.Drawing.Size(294,22);
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Tag="MSG_TOOL_REMOVE_DEVICE";
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Text="MSG_TOOL_REMOVE_DEVICE";
			this.TOOL_REMOVE_DEVICE_ToolStripMenuItem.Click+=new System.EventHandler(this.TOOL_REMOVE_DEVICE_ToolStripMenuItem_Click);
			// 
			// mSGTOOLREFRESHDEVICEToolStripMenuItem
			// 
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_refresh;
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Name="mSGTOOLREFRESHDEVICEToolStripMenuItem";
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Size=new System.Drawing.Size(294,22);
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Tag="MSG_TOOL_REFRESH_DEVICE";
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Text="MSG_TOOL_REFRESH_DEVICE";
			this.mSGTOOLREFRESHDEVICEToolStripMenuItem.Click+=new System.EventHandler(this.mSGTOOLREFRESHDEVICEToolStripMenuItem_Click);
			// 
			// mSGTOOLSHOWRXLEVELSToolStripMenuItem
			// 
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_rxlevel;
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.ImageTransparentColor=System.Drawing.Color.White;
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Name="mSGTOOLSHOWRXLEVELSToolStripMenuItem";
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Size=new System.Drawing.Size(294,22);
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Tag="MSG_TOOL_SHOW_RX_LEVELS";
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Text="MSG_TOOL_SHOW_RX_LEVELS";
			this.mSGTOOLSHOWRXLEVELSToolStripMenuItem.Click+=new System.EventHandler(this.mSGTOOLSHOWRXLEVELSToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name="toolStripSeparator4";
			this.toolStripSeparator4.Size=new System.Drawing.Size(291,6);
			// 
			// mSGTOOLAUTODEVICESCANToolStripMenuItem
			// 
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_scan;
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Name="mSGTOOLAUTODEVICESCANToolStripMenuItem";
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Size=new System.Drawing.Size(294,22);
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Tag="MSG_TOOL_AUTO_DEVICE_SCAN";
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Text="MSG_TOOL_AUTO_DEVICE_SCAN";
			this.mSGTOOLAUTODEVICESCANToolStripMenuItem.Click+=new System.EventHandler(this.mSGTOOLAUTODEVICESCANToolStripMenuItem_Click);
			// 
			// MENU_CONNECTION_ToolStripMenuItem
			// 
			this.MENU_CONNECTION_ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mSGMENUREFRESHMANToolStripMenuItem,
				this.mSGMENUREFRESH1ToolStripMenuItem,
				this.mSGMENUREFRESH2ToolStripMenuItem,
				this.mSGMENUREFRESH3ToolStripMenuItem,
				this.mSGMENUREFRESH4ToolStripMenuItem,
				this.toolStripSeparator2,
				this.mSGTOOLUPDATECONFFILEToolStripMenuItem,
				this.mSGMENULANGUAGEToolStripMenuItem,
				this.toolStripSeparator1,
				this.MENU_DEBUG_ToolStripMenuItem});
			this.MENU_CONNECTION_ToolStripMenuItem.Name="MENU_CONNECTION_ToolStripMenuItem";
			this.MENU_CONNECTION_ToolStripMenuItem.Size=new System.Drawing.Size(172,20);
			this.MENU_CONNECTION_ToolStripMenuItem.Tag="MSG_MENU_SETTINGS";
			this.MENU_CONNECTION_ToolStripMenuItem.Text="MSG_MENU_SETTINGS";
			// 
			// mSGMENUREFRESHMANToolStripMenuItem
			// 
			this.mSGMENUREFRESHMANToolStripMenuItem.Checked=true;
			this.mSGMENUREFRESHMANToolStripMenuItem.CheckOnClick=true;
			this.mSGMENUREFRESHMANToolStripMenuItem.CheckState=System.Windows.Forms.CheckState.Checked;
			this.mSGMENUREFRESHMANToolStripMenuItem.Name="mSGMENUREFRESHMANToolStripMenuItem";
			this.mSGMENUREFRESHMANToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENUREFRESHMANToolStripMenuItem.Tag="MSG_MENU_REFRESH_MAN";
			this.mSGMENUREFRESHMANToolStripMenuItem.Text="MSG_MENU_REFRESH_MAN";
			this.mSGMENUREFRESHMANToolStripMenuItem.CheckedChanged+=new System.EventHandler(this.mSGMENUREFRESHMANToolStripMenuItem_CheckedChanged);
			// 
			// mSGMENUREFRESH1ToolStripMenuItem
			// 
			this.mSGMENUREFRESH1ToolStripMenuItem.CheckOnClick=true;
			this.mSGMENUREFRESH1ToolStripMenuItem.Name="mSGMENUREFRESH1ToolStripMenuItem";
			this.mSGMENUREFRESH1ToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENUREFRESH1ToolStripMenuItem.Tag="MSG_MENU_REFRESH_1";
			this.mSGMENUREFRESH1ToolStripMenuItem.Text="MSG_MENU_REFRESH_1";
			this.mSGMENUREFRESH1ToolStripMenuItem.CheckedChanged+=new System.EventHandler(this.mSGMENUREFRESH1ToolStripMenuItem_CheckedChanged);
			// 
			// mSGMENUREFRESH2ToolStripMenuItem
			// 
			this.mSGMENUREFRESH2ToolStripMenuItem.CheckOnClick=true;
			this.mSGMENUREFRESH2ToolStripMenuItem.Name="mSGMENUREFRESH2ToolStripMenuItem";
			this.mSGMENUREFRESH2ToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENUREFRESH2ToolStripMenuItem.Tag="MSG_MENU_REFRESH_2";
			this.mSGMENUREFRESH2ToolStripMenuItem.Text="MSG_MENU_REFRESH_2";
			this.mSGMENUREFRESH2ToolStripMenuItem.CheckedChanged+=new System.EventHandler(this.mSGMENUREFRESH2ToolStripMenuItem_CheckedChanged);
			// 
			// mSGMENUREFRESH3ToolStripMenuItem
			// 
			this.mSGMENUREFRESH3ToolStripMenuItem.CheckOnClick=true;
			this.mSGMENUREFRESH3ToolStripMenuItem.Name="mSGMENUREFRESH3ToolStripMenuItem";
			this.mSGMENUREFRESH3ToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENUREFRESH3ToolStripMenuItem.Tag="MSG_MENU_REFRESH_3";
			this.mSGMENUREFRESH3ToolStripMenuItem.Text="MSG_MENU_REFRESH_3";
			this.mSGMENUREFRESH3ToolStripMenuItem.CheckedChanged+=new System.EventHandler(this.mSGMENUREFRESH3ToolStripMenuItem_CheckedChanged);
			// 
			// mSGMENUREFRESH4ToolStripMenuItem
			// 
			this.mSGMENUREFRESH4ToolStripMenuItem.CheckOnClick=true;
			this.mSGMENUREFRESH4ToolStripMenuItem.Name="mSGMENUREFRESH4ToolStripMenuItem";
			this.mSGMENUREFRESH4ToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENUREFRESH4ToolStripMenuItem.Tag="MSG_MENU_REFRESH_4";
			this.mSGMENUREFRESH4ToolStripMenuItem.Text="MSG_MENU_REFRESH_4";
			this.mSGMENUREFRESH4ToolStripMenuItem.CheckedChanged+=new System.EventHandler(this.mSGMENUREFRESH4ToolStripMenuItem_CheckedChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name="toolStripSeparator2";
			this.toolStripSeparator2.Size=new System.Drawing.Size(259,6);
			// 
			// mSGMENULANGUAGEToolStripMenuItem
			// 
			this.mSGMENULANGUAGEToolStripMenuItem.Name="mSGMENULANGUAGEToolStripMenuItem";
			this.mSGMENULANGUAGEToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.mSGMENULANGUAGEToolStripMenuItem.Tag="MSG_MENU_LANGUAGE";
			this.mSGMENULANGUAGEToolStripMenuItem.Text="MSG_MENU_LANGUAGE";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name="toolStripSeparator1";
			this.toolStripSeparator1.Size=new System.Drawing.Size(259,6);
			// 
			// MENU_DEBUG_ToolStripMenuItem
			// 
			this.MENU_DEBUG_ToolStripMenuItem.Name="MENU_DEBUG_ToolStripMenuItem";
			this.MENU_DEBUG_ToolStripMenuItem.Size=new System.Drawing.Size(262,22);
			this.MENU_DEBUG_ToolStripMenuItem.Tag="MSG_MENU_DEBUG";
			this.MENU_DEBUG_ToolStripMenuItem.Text="MSG_MENU_DEBUG";
			this.MENU_DEBUG_ToolStripMenuItem.Click+=new System.EventHandler(this.MENU_DEBUG_ToolStripMenuItem_Click);
			// 
			// mSGMENUMONITORToolStripMenuItem
			// 
			this.mSGMENUMONITORToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mSGTOOLLOGSTARTToolStripMenuItem,
				this.mSGMENUCONFIGUREToolStripMenuItem});
			this.mSGMENUMONITORToolStripMenuItem.Name="mSGMENUMONITORToolStripMenuItem";
			this.mSGMENUMONITORToolStripMenuItem.Size=new System.Drawing.Size(167,20);
			this.mSGMENUMONITORToolStripMenuItem.Tag="MSG_MENU_MONITOR";
			this.mSGMENUMONITORToolStripMenuItem.Text="MSG_MENU_MONITOR";
			// 
			// mSGTOOLLOGSTARTToolStripMenuItem
			// 
			this.mSGTOOLLOGSTARTToolStripMenuItem.Image=global::ZMonitor.Properties.Resources.tool_icon_log;
			this.mSGTOOLLOGSTARTToolStripMenuItem.Name="mSGTOOLLOGSTARTToolStripMenuItem";
			this.mSGTOOLLOGSTARTToolStripMenuItem.Size=new System.Drawing.Size(286,22);
			this.mSGTOOLLOGSTARTToolStripMenuItem.Tag="MSG_MENU_MONITOR_START";
			this.mSGTOOLLOGSTARTToolStripMenuItem.Text="MSG_MENU_MONITOR_START";
			this.mSGTOOLLOGSTARTToolStripMenuItem.Click+=new System.EventHandler(this.mSGTOOLLOGSTARTToolStripMenuItem_Click_1);
			// 
			// mSGMENUCONFIGUREToolStripMenuItem
			// 
			this.mSGMENUCONFIGUREToolStripMenuItem.Name="mSGMENUCONFIGUREToolStripMenuItem";
			this.mSGMENUCONFIGUREToolStripMenuItem.Size=new System.Drawing.Size(286,22);
			this.mSGMENUCONFIGUREToolStripMenuItem.Tag="MSG_MONITOR_SETUP_CONFIG";
			this.mSGMENUCONFIGUREToolStripMenuItem.Text="MSG_MONITOR_SETUP_CONFIG";
			this.mSGMENUCONFIGUREToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUCONFIGUREToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mSGMENUINFOToolStripMenuItem});
			this.toolStripMenuItem1.Name="toolStripMenuItem1";
			this.toolStripMenuItem1.Size=new System.Drawing.Size(27,20);
			this.toolStripMenuItem1.Tag="?";
			this.toolStripMenuItem1.Text="?";
			// 
			// mSGMENUINFOToolStripMenuItem
			// 
			this.mSGMENUINFOToolStripMenuItem.Name="mSGMENUINFOToolStripMenuItem";
			this.mSGMENUINFOToolStripMenuItem.Size=new System.Drawing.Size(191,22);
			this.mSGMENUINFOToolStripMenuItem.Tag="MSG_MENU_INFO";
			this.mSGMENUINFOToolStripMenuItem.Text="MSG_MENU_INFO";
			this.mSGMENUINFOToolStripMenuItem.Click+=new System.EventHandler(this.mSGMENUINFOToolStripMenuItem_Click);
			// 
			// toolStrip
			// 
			this.toolStrip.AutoSize=false;
			this.toolStrip.BackColor=System.Drawing.Color.White;
			this.toolStrip.Dock=System.Windows.Forms.DockStyle.Fill;
			this.toolStrip.ImageScalingSize=new System.Drawing.Size(24,24);
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripButtonAdd,
				this.toolStripButtonRemove,
				this.toolStripButtonReadAll,
				this.toolStripButtonShowRxLevels,
				this.toolStripSeparator3,
				this.toolStripLabelSelectedDevice,
				this.toolStripButtonCmdReset,
				this.toolStripButtonCmdOpenClose,
				this.toolStripButtonCmdSetNet,
				this.toolStripButtonCmdDisassociate,
				this.toolStripDropDownButton1,
				this.toolStripButtonMonitorStop,
				this.toolStripButtonMonitorPlay,
				this.toolStripLabel1,
				this.toolStripSeparator5});
			this.toolStrip.LayoutStyle=System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStrip.Location=new System.Drawing.Point(0,0);
			this.toolStrip.Name="toolStrip";
			this.toolStrip.RenderMode=System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip.Size=new System.Drawing.Size(748,32);
			this.toolStrip.Stretch=true;
			this.toolStrip.TabIndex=1;
			// 
			// toolStripButtonAdd
			// 
			this.toolStripButtonAdd.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAdd.Image=global::ZMonitor.Properties.Resources.tool_icon_add;
			this.toolStripButtonAdd.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonAdd.Name="toolStripButtonAdd";
			this.toolStripButtonAdd.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonAdd.Tag="MSG_TOOL_NEW_DEVICE";
			this.toolStripButtonAdd.Text="MSG_TOOL_NEW_DEVICE";
			this.toolStripButtonAdd.ToolTipText="MSG_TOOL_NEW_DEVICE";
			this.toolStripButtonAdd.Click+=new System.EventHandler(this.toolStripButtonAdd_Click);
			// 
			// toolStripButtonRemove
			// 
			this.toolStripButtonRemove.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonRemove.Image=global::ZMonitor.Properties.Resources.tool_icon_del;
			this.toolStripButtonRemove.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonRemove.Name="toolStripButtonRemove";
			this.toolStripButtonRemove.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonRemove.Tag="MSG_TOOL_REMOVE_DEVICE";
			this.toolStripButtonRemove.Text="MSG_TOOL_REMOVE_DEVICE";
			this.toolStripButtonRemove.Click+=new System.EventHandler(this.toolStripButtonRemove_Click);
			// 
			// toolStripButtonReadAll
			// 
			this.toolStripButtonReadAll.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonReadAll.Image=global::ZMonitor.Properties.Resources.tool_icon_refresh;
			this.toolStripButtonReadAll.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonReadAll.Name="toolStripButtonReadAll";
			this.toolStripButtonReadAll.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonReadAll.Tag="MSG_TOOL_REFRESH_DEVICE";
			this.toolStripButtonReadAll.Text="MSG_TOOL_REFRESH_DEVICE";
			this.toolStripButtonReadAll.Click+=new System.EventHandler(this.toolStripButtonReadAll_Click);
			// 
			// toolStripButtonShowRxLevels
			// 
			this.toolStripButtonShowRxLevels.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonShowRxLevels.Image=global::ZMonitor.Properties.Resources.tool_icon_rxlevel;
			this.toolStripButtonShowRxLevels.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonShowRxLevels.Name="toolStripButtonShowRxLevels";
			this.toolStripButtonShowRxLevels.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonShowRxLevels.Tag="MSG_TOOL_SHOW_RX_LEVELS";
			this.toolStripButtonShowRxLevels.Text="MSG_TOOL_SHOW_RX_LEVELS";
			this.toolStripButtonShowRxLevels.Click+=new System.EventHandler(this.toolStripButtonShowRxLevels_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name="toolStripSeparator3";
			this.toolStripSeparator3.Size=new System.Drawing.Size(6,32);
			// 
			// toolStripLabelSelectedDevice
			// 
			this.toolStripLabelSelectedDevice.BackColor=System.Drawing.Color.White;
			this.toolStripLabelSelectedDevice.ImageAlign=System.Drawing.ContentAlignment.MiddleLeft;
			this.toolStripLabelSelectedDevice.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripLabelSelectedDevice.Name="toolStripLabelSelectedDevice";
			this.toolStripLabelSelectedDevice.Size=new System.Drawing.Size(0,29);
			this.toolStripLabelSelectedDevice.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStripButtonCmdReset
			// 
			this.toolStripButtonCmdReset.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCmdReset.Image=global::ZMonitor.Properties.Resources.cmd_icon_reset_gateway;
			this.toolStripButtonCmdReset.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonCmdReset.Name="toolStripButtonCmdReset";
			this.toolStripButtonCmdReset.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonCmdReset.Tag="MSG_CMD_RESET";
			this.toolStripButtonCmdReset.Text="MSG_CMD_RESET";
			this.toolStripButtonCmdReset.Visible=false;
			this.toolStripButtonCmdReset.Click+=new System.EventHandler(this.toolStripButtonCmdReset_Click);
			// 
			// toolStripButtonCmdOpenClose
			// 
			this.toolStripButtonCmdOpenClose.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCmdOpenClose.Image=global::ZMonitor.Properties.Resources.cmd_icon_open_network;
			this.toolStripButtonCmdOpenClose.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonCmdOpenClose.Name="toolStripButtonCmdOpenClose";
			this.toolStripButtonCmdOpenClose.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonCmdOpenClose.Tag="MSG_CMD_OPEN_NETWORK";
			this.toolStripButtonCmdOpenClose.Text="MSG_CMD_OPEN_NETWORK";
			this.toolStripButtonCmdOpenClose.Visible=false;
			this.toolStripButtonCmdOpenClose.CheckedChanged+=new System.EventHandler(this.toolStripButtonCmdOpenClose_CheckedChanged);
			this.toolStripButtonCmdOpenClose.Click+=new System.EventHandler(this.toolStripButtonCmdOpenClose_Click);
			// 
			// toolStripButtonCmdSetNet
			// 
			this.toolStripButtonCmdSetNet.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCmdSetNet.Image=global::ZMonitor.Properties.Resources.cmd_icon_set_network;
			this.toolStripButtonCmdSetNet.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonCmdSetNet.Name="toolStripButtonCmdSetNet";
			this.toolStripButtonCmdSetNet.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonCmdSetNet.Tag="MSG_CMD_SET_NETWORK";
			this.toolStripButtonCmdSetNet.Text="MSG_CMD_SET_NETWORK";
			this.toolStripButtonCmdSetNet.Visible=false;
			this.toolStripButtonCmdSetNet.Click+=new System.EventHandler(this.toolStripButtonCmdSetNet_Click);
			// 
			// toolStripButtonCmdDisassociate
			// 
			this.toolStripButtonCmdDisassociate.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonCmdDisassociate.Image=global::ZMonitor.Properties.Resources.cmd_icon_remove_network;
			this.toolStripButtonCmdDisassociate.ImageTransparentColor=System.Drawing.Color.White;
			this.toolStripButtonCmdDisassociate.Name="toolStripButtonCmdDisassociate";
			this.toolStripButtonCmdDisassociate.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonCmdDisassociate.Tag="MSG_CMD_DISASSOCIATE";
			this.toolStripButtonCmdDisassociate.Text="MSG_CMD_DISASSOCIATE";
			this.toolStripButtonCmdDisassociate.Visible=false;
			this.toolStripButtonCmdDisassociate.Click+=new System.EventHandler(this.toolStripButtonCmdDisassociate_Click);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.Image=global::ZMonitor.Properties.Resources.tool_icon_gateway;
			this.toolStripDropDownButton1.ImageTransparentColor=System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name="toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size=new System.Drawing.Size(37,29);
			this.toolStripDropDownButton1.Tag="MSG_CMD_OTHERS_COMMANDS";
			this.toolStripDropDownButton1.Text="MSG_CMD_OTHERS_COMMANDS";
			this.toolStripDropDownButton1.Visible=false;
			this.toolStripDropDownButton1.DropDownItemClicked+=new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripDropDownButton1_DropDownItemClicked);
			// 
			// toolStripButtonMonitorStop
			// 
			this.toolStripButtonMonitorStop.Alignment=System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonMonitorStop.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMonitorStop.Enabled=false;
			this.toolStripButtonMonitorStop.Image=((System.Drawing.Image)(resources.GetObject("toolStripButtonMonitorStop.Image")));
			this.toolStripButtonMonitorStop.ImageTransparentColor=System.Drawing.Color.Magenta;
			this.toolStripButtonMonitorStop.Name="toolStripButtonMonitorStop";
			this.toolStripButtonMonitorStop.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonMonitorStop.Tag="MSG_MENU_MONITOR_STOP";
			this.toolStripButtonMonitorStop.Text="toolStripButton1";
			this.toolStripButtonMonitorStop.Click+=new System.EventHandler(this.toolStripButtonMonitorStop_Click);
			// 
			// toolStripButtonMonitorPlay
			// 
			this.toolStripButtonMonitorPlay.Alignment=System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripButtonMonitorPlay.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonMonitorPlay.Image=((System.Drawing.Image)(resources.GetObject("toolStripButtonMonitorPlay.Image")));
			this.toolStripButtonMonitorPlay.ImageTransparentColor=System.Drawing.Color.Magenta;
			this.toolStripButtonMonitorPlay.Name="toolStripButtonMonitorPlay";
			this.toolStripButtonMonitorPlay.Size=new System.Drawing.Size(28,29);
			this.toolStripButtonMonitorPlay.Tag="MSG_MENU_MONITOR_START";
			this.toolStripButtonMonitorPlay.Text="toolStripButton2";
			this.toolStripButtonMonitorPlay.Click+=new System.EventHandler(this.toolStripButtonMonitorPlay_Click);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Alignment=System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripLabel1.Name="toolStripLabel1";
			this.toolStripLabel1.Size=new System.Drawing.Size(122,29);
			this.toolStripLabel1.Tag="MSG_TAB_DATAVIEW";
			this.toolStripLabel1.Text="MSG_TAB_DATAVIEW";
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Alignment=System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator5.Name="toolStripSeparator5";
			this.toolStripSeparator5.Size=new System.Drawing.Size(6,32);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripStatusLabelConnectionStatus,
				this.toolStripProgressBar1,
				this.toolStripStatusLabelConnectionProgress,
				this.toolStripStatusLabelNetworkStatus,
				this.toolStripStatusLabelNetworkOpen});
			this.statusStrip1.Location=new System.Drawing.Point(0,397);
			this.statusStrip1.Name="statusStrip1";
			this.statusStrip1.Size=new System.Drawing.Size(748,24);
			this.statusStrip1.TabIndex=3;
			this.statusStrip1.Text="statusStrip1";
			// 
			// toolStripStatusLabelConnectionStatus
			// 
			this.toolStripStatusLabelConnectionStatus.AutoSize=false;
			this.toolStripStatusLabelConnectionStatus.Image=global::ZMonitor.Properties.Resources.status_icon_connection_fail;
			this.toolStripStatusLabelConnectionStatus.ImageAlign=System.Drawing.ContentAlignment.MiddleLeft;
			this.toolStripStatusLabelConnectionStatus.Margin=new System.Windows.Forms.Padding(0,1,1,1);
			this.toolStripStatusLabelConnectionStatus.Name="toolStripStatusLabelConnectionStatus";
			this.toolStripStatusLabelConnectionStatus.Size=new System.Drawing.Size(200,22);
			this.toolStripStatusLabelConnectionStatus.Text="toolStripStatusLabel1";
			this.toolStripStatusLabelConnectionStatus.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.Name="toolStripProgressBar1";
			this.toolStripProgressBar1.Size=new System.Drawing.Size(50,18);
			// 
			// toolStripStatusLabelConnectionProgress
			// 
			this.toolStripStatusLabelConnectionProgress.AutoSize=false;
			this.toolStripStatusLabelConnectionProgress.Name="toolStripStatusLabelConnectionProgress";
			this.toolStripStatusLabelConnectionProgress.Size=new System.Drawing.Size(432,19);
			this.toolStripStatusLabelConnectionProgress.Spring=true;
			this.toolStripStatusLabelConnectionProgress.Text="toolStripStatusLabel1";
			this.toolStripStatusLabelConnectionProgress.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolStripStatusLabelNetworkStatus
			// 
			this.toolStripStatusLabelNetworkStatus.AutoSize=false;
			this.toolStripStatusLabelNetworkStatus.BorderSides=System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelNetworkStatus.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatusLabelNetworkStatus.Name="toolStripStatusLabelNetworkStatus";
			this.toolStripStatusLabelNetworkStatus.Size=new System.Drawing.Size(24,19);
			this.toolStripStatusLabelNetworkStatus.Text="toolStripStatusLabel1";
			// 
			// toolStripStatusLabelNetworkOpen
			// 
			this.toolStripStatusLabelNetworkOpen.AutoSize=false;
			this.toolStripStatusLabelNetworkOpen.BorderSides=System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabelNetworkOpen.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripStatusLabelNetworkOpen.Name="toolStripStatusLabelNetworkOpen";
			this.toolStripStatusLabelNetworkOpen.Size=new System.Drawing.Size(24,19);
			this.toolStripStatusLabelNetworkOpen.Text="toolStripStatusLabel2";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tabControl1);
			this.panel1.Dock=System.Windows.Forms.DockStyle.Left;
			this.panel1.Location=new System.Drawing.Point(0,56);
			this.panel1.Name="panel1";
			this.panel1.Size=new System.Drawing.Size(200,177);
			this.panel1.TabIndex=6;
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock=System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Font=new System.Drawing.Font("Microsoft Sans Serif",9F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((byte)(0)));
			this.tabControl1.HotTrack=true;
			this.tabControl1.ItemSize=new System.Drawing.Size(63,24);
			this.tabControl1.Location=new System.Drawing.Point(0,0);
			this.tabControl1.Margin=new System.Windows.Forms.Padding(0);
			this.tabControl1.Name="tabControl1";
			this.tabControl1.Padding=new System.Drawing.Point(10,3);
			this.tabControl1.SelectedIndex=0;
			this.tabControl1.Size=new System.Drawing.Size(200,177);
			this.tabControl1.TabIndex=0;
			this.tabControl1.SelectedIndexChanged+=new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Location=new System.Drawing.Point(4,28);
			this.tabPage1.Margin=new System.Windows.Forms.Padding(0);
			this.tabPage1.Name="tabPage1";
			this.tabPage1.Size=new System.Drawing.Size(192,145);
			this.tabPage1.TabIndex=0;
			this.tabPage1.Tag="MSG_TAB_DEVICES";
			this.tabPage1.Text="Devices";
			this.tabPage1.UseVisualStyleBackColor=true;
			// 
			// tabPage2
			// 
			this.tabPage2.Location=new System.Drawing.Point(4,28);
			this.tabPage2.Name="tabPage2";
			this.tabPage2.Padding=new System.Windows.Forms.Padding(3);
			this.tabPage2.Size=new System.Drawing.Size(192,145);
			this.tabPage2.TabIndex=1;
			this.tabPage2.Tag="MSG_TAB_DATAVIEW";
			this.tabPage2.Text="Data monitor";
			this.tabPage2.UseVisualStyleBackColor=true;
			// 
			// splitter1
			// 
			this.splitter1.Location=new System.Drawing.Point(200,56);
			this.splitter1.Name="splitter1";
			this.splitter1.Size=new System.Drawing.Size(3,177);
			this.splitter1.TabIndex=7;
			this.splitter1.TabStop=false;
			// 
			// timerRefresh
			// 
			this.timerRefresh.Interval=1000;
			this.timerRefresh.Tick+=new System.EventHandler(this.timerRefresh_Tick);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.toolStrip);
			this.panel2.Dock=System.Windows.Forms.DockStyle.Top;
			this.panel2.Location=new System.Drawing.Point(0,24);
			this.panel2.Name="panel2";
			this.panel2.Size=new System.Drawing.Size(748,32);
			this.panel2.TabIndex=13;
			// 
			// timerLog
			// 
			this.timerLog.Interval=10000;
			this.timerLog.Tick+=new System.EventHandler(this.timerLog_Tick);
			// 
			// debug
			// 
			this.debug.Dock=System.Windows.Forms.DockStyle.Bottom;
			this.debug.Location=new System.Drawing.Point(0,233);
			this.debug.Name="debug";
			this.debug.Size=new System.Drawing.Size(748,164);
			this.debug.TabIndex=15;
			// 
			// mSGTOOLUPDATECONFFILEToolStripMenuItem
			// 
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem.Name="mSGTOOLUPDATECONFFILEToolStripMenuItem";
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem.Size=new System.Drawing.Size(290,22);
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem.Tag="MSG_TOOL_UPDATE_CONF_FILE";
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem.Text="MSG_TOOL_UPDATE_CONF_FILE";
			this.mSGTOOLUPDATECONFFILEToolStripMenuItem.Click+=new System.EventHandler(this.mSGTOOLUPDATECONFFILEToolStripMenuItem_Click);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions=new System.Drawing.SizeF(6F,13F);
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize=new System.Drawing.Size(748,421);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.debug);
			this.Controls.Add(this.statusStrip1);
			this.Icon=((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer=true;
			this.MainMenuStrip=this.menuStrip1;
			this.Name="MainForm";
			this.StartPosition=System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text="ZMonitor";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
