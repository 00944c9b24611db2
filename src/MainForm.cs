/*
 * Main MDI window of the monitoring tool, holding a tree of devices and a data-monitor tree in two
 * tabs, with a single child window on the right showing either one device's parameters or one
 * monitor view. Tree views, parameter windows and the communication layer report back through
 * string-keyed callbacks (TreeViewNodeOperation, RegistersDataGridCallback,
 * DataTreeViewNodeOperation, ZBCommOperationCallback), and each is dispatched here with a switch.
 * The device shown in the open child window counts as the selected device: toolbar commands,
 * status-bar icons and refreshes all act on it. treeRoot is shared by both trees, the data monitor
 * and project load and save. timerRefresh re-reads the selected device, and timerLog drives
 * periodic logging.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using System.Data;
using ZMonitor.Core;

namespace ZMonitor
{
	public partial class MainForm : Form
     {
		/// <summary>
		/// Device tree shown in the first tab; it is created in the constructor with
		/// TreeViewNodeOperation as its callback.
		/// </summary>
		private DevicesTreeView treeView;
		/// <summary>
		/// Project model, shared by both trees and the data monitor. ClearProject and the import
		/// calls reuse this one instance instead of replacing it.
		/// </summary>
		private ProjectRoot treeRoot;
		/// <summary>
		/// Owns the logging state. IsRunning decides the monitor buttons, and TimerInterval_Sec is
		/// restored into timerLog when a project is loaded.
		/// </summary>
		private ZMonitor.Logger.DataMonitor dataMonitorManager;
		private ZMonitor.Logger.DataEntryTreeView dataTreeView;
		/// <summary>
		/// Project path passed on the command line; it is imported in OnLoad, not in the
		/// constructor.
		/// </summary>
		private string input_project_file;
		
		public MainForm(String open_project_file) 
		{
			// InitializeComponent must run first, since every later step touches designer-created
			// controls.
			InitializeComponent();
			
			input_project_file=open_project_file;
			this.Size=new Size(1100,700);
			
			splitter1.SplitPosition=250;

			//CREAZIONE MENU DINAMICO
			string[] languages=LanguageManager.GetLanguages();
			// Each language section supplies a KEY and a VALUE. Entries missing either are
			// skipped, so they never get a menu item.
			foreach(string key in languages)
			{
				string skey=Utility.GetConfigStringValue(key,"KEY","");
				string svalue=Utility.GetConfigStringValue(key,"VALUE","");
				if(skey!="" && svalue!="") 
				{
					// The item's Name is set to the key. mSGMENULANGUAGEToolStripMenuItem_Click
					// reads Name back to choose the language.
					ToolStripMenuItem item=new ToolStripMenuItem(svalue,null,mSGMENULANGUAGEToolStripMenuItem_Click,skey);
					if(LanguageManager.CurrentLanguageKey==skey)
						item.Checked=true;
					this.mSGMENULANGUAGEToolStripMenuItem.DropDownItems.Add(item);
				}
			}
			//TREEVIEW
			treeView=new DevicesTreeView(new TreeViewNodeOperationCallback(this.TreeViewNodeOperation));
			treeView.Dock=DockStyle.Fill;
			tabPage1.Controls.Add(treeView);

			// No child window is open yet, so this resets the status bar to its disconnected
			// state.
			UpdateConnectionStatus();
			// This runs before dataTreeView and dataMonitorManager exist; UpdateTextUI checks both
			// for null for this reason.
			UpdateTextUI(false);
			
			this.treeRoot=new ProjectRoot(LanguageManager.Get("MSG_MENU_FILE_NEW"));
			treeView.Root=treeRoot;
			
			dataTreeView=new ZMonitor.Logger.DataEntryTreeView(new ZMonitor.Logger.TreeViewNodeOperationCallback(this.DataTreeViewNodeOperation));
			dataTreeView.Dock=DockStyle.Fill;
			tabPage2.Controls.Add(dataTreeView);
			
			// The monitor needs treeRoot, so it is built after the root, and it sends its trace
			// text to LoggerDebugCallback.
			dataMonitorManager=new ZMonitor.Logger.DataMonitor(this.treeRoot,new ZMonitor.Core.ZBCommCallback(this.LoggerDebugCallback));
			
			debug.Visible=false;
		}
		
		protected override void OnLoad(EventArgs e)
		{
			// The import happens here, not in the constructor, so any error MessageBox appears
			// once the window is loading.
			if(!string.IsNullOrEmpty(input_project_file))
			{
				string exc;
				// This overload also receives dataMonitorManager, so a saved project can restore a
				// logging session. exc comes back as an empty string when the import succeeds.
				treeRoot.ImportFromXml(input_project_file,new ZMonitor.Core.ZBCommCallback(this.ZBCommOperationCallback),dataMonitorManager, out exc);
				if(exc!="")
					MessageBox.Show(exc);
				treeView.Root=treeRoot;
				// If the import left the monitor running, timerLog and the start/stop controls are
				// brought in line with it, as if Play had been pressed.
				if(dataMonitorManager.IsRunning==true)
				{
					// TimerInterval_Sec is in seconds and the timer in milliseconds, so a value of
					// 10 gives 10000.
					this.timerLog.Interval=dataMonitorManager.TimerInterval_Sec*1000;
					this.timerLog.Enabled=true;
					this.mSGTOOLLOGSTARTToolStripMenuItem.Text=LanguageManager.Get("MSG_MENU_MONITOR_STOP");
					this.toolStripButtonMonitorPlay.Enabled=false;
					this.toolStripButtonMonitorStop.Enabled=true;
				}
			}
			base.OnLoad(e);
		}
		
		/// <summary>
		/// Unsaved changes are offered for saving first. If the dialog returns Cancel, the close is
		/// cancelled and the return skips base.OnClosing. Otherwise timers, the monitor and the
		/// debug terminal are stopped and the project is cleared.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if(treeRoot.ToBeSaved)
				{
					DialogResult ret;
					ZMessageBox mbox=new ZMessageBox("MSG_WARNING_SAVE_PROJECT","MSG_MENU_FILE_SAVE","MSG_BUTTON_YES","MSG_BUTTON_NO","");
					ret=mbox.ShowDialog(this);
					
					if(ret==DialogResult.Yes) 
					{
						// Passing nulls is fine here because the save handler ignores sender and
						// e. If the user cancels the save dialog, the window still closes.
						this.mSGMENUSAVEToolStripMenuItem_Click(null,null);
					}
					else if(ret==DialogResult.Cancel) 
					{
						e.Cancel=true;
						return;
					}
				}
				timerRefresh.Enabled=false;
				timerLog.Enabled=false;
				dataMonitorManager.Stop();
				treeRoot.ClearProject("");
				if(debug!=null)
					debug.Stop();
			}
			catch(Exception ex)
			{
				// A failure during shutdown is only shown; it does not stop the window from
				// closing.
				MessageBox.Show(ex.Message);
			}
			base.OnClosing(e);
		}
		
		/// <summary>
		/// Messages from the communication layer arrive as strings split on '#', with empty pieces
		/// dropped. Two tokens give TYPE#TEXT, and three give TYPE#SERIAL#TEXT. For example,
		/// "END#A1#MSG=WRITE" yields type END, serial A1 and text MSG=WRITE.
		/// </summary>
		public void ZBCommOperationCallback(Object state) 
		{
			string callback_type="";
			string serial_number="";
			string callback_text="";
	
			try
			{
				string str=state as string;
				// A null state, or a string with a single token, throws inside this try. The catch
				// then drops the message silently.
				string[] tk=str.Split(new char[] {'#'}, StringSplitOptions.RemoveEmptyEntries);
				if(tk!=null && tk.Length>0)
				{
					callback_type=tk[0];
					if(tk.Length==2)
					{
						callback_text=tk[1];
					}
					else
					{
						serial_number=tk[1];
						callback_text=tk[2];
					}
				}
			}
			catch
			{
				return;
			}
			
			switch (callback_type) 
			{
				case "DEBUG":
					// The serial number is used as a config section name, and the ID value read
					// from that section labels the trace line.
					this.debug.Trace("\\g[ID=" + Utility.GetConfigStringValue(serial_number,"ID","") + "]\\0 -> " + callback_text);
					break;
				case "DEBUGC":
					this.debug.Tracec(callback_text);
					break;
				case "STEP":
					int n,tot;
					string msg,detail;
				
					// TOT defaults to 100 so that a step with only N is read directly as a
					// percentage.
					n=Utility.GetConfigIntValue(callback_text,"N",0);
					tot=Utility.GetConfigIntValue(callback_text,"TOT",100);
					msg=Utility.GetConfigStringValue(callback_text,"MSG","");
					detail=Utility.GetConfigStringValue(callback_text,"DETAIL","");
					// Integer percentage: N=3 and TOT=12 give 300/12 = 25.
					this.toolStripProgressBar1.Value=(n*100)/tot;
					if(msg==string.Empty)
						this.toolStripStatusLabelConnectionProgress.Text="";
					else
						this.toolStripStatusLabelConnectionProgress.Text=LanguageManager.Get(msg) + " " + detail + "...";
					break;					
				case "END":
					// END carries the device identifier as the serial token.
					// ComunicationCompletedEvent uses it to find the device.
					this.ComunicationCompletedEvent(serial_number,callback_text);
					break;
			}
		}
		
		/// <summary>
		/// Runs after a device finishes a command. It updates the progress area from the device's
		/// last error, refreshes its tree icon, and then acts on the command name found under MSG
		/// in the text. The selected window, tool strip and status bar are refreshed only when the
		/// finished device is the one shown in the child window.
		/// </summary>
		private void ComunicationCompletedEvent(string device,string text) 
		{
			// An identifier that matches no device in the project leaves everything unchanged.
			ZBDevice dev=treeRoot.GetDeviceByIdentifier(device);
			if(dev!=null) 
			{
				string msg=Utility.GetConfigStringValue(text,"MSG","");
				int reg=Utility.GetConfigIntValue(text,"REG_OK",0);
				int regtot=Utility.GetConfigIntValue(text,"REG_TOT",0);
		
				if(dev.LastCommError==0) 
				{
					this.toolStripStatusLabelConnectionProgress.Text="";
					this.toolStripProgressBar1.Value=0;
				}
				else 
				{
					// A LastErrorText beginning with MSG_COMM_ERROR_ has the rest appended as
					// detail, so MSG_COMM_ERROR_X shows ": X" after the translated error.
					this.toolStripStatusLabelConnectionProgress.Text=LanguageManager.Get("MSG_COMM_ERROR");
					if(dev.LastErrorText.StartsWith("MSG_COMM_ERROR_")==true)
						this.toolStripStatusLabelConnectionProgress.Text+=": " + dev.LastErrorText.Substring("MSG_COMM_ERROR_".Length);
				}		

				this.treeView.UpdateDeviceIcon(dev);
				
				bool current_device_selected=false;
				// This is worked out before the address change below, so the comparison uses the
				// identifier the window knew.
				TreeNode<ZBDevice> tn=GetMdiChildrenDevice();
				if(tn!=null && tn.Value.Identifier==dev.Identifier)
					current_device_selected=true;
					
				if(msg.StartsWith("SET_MODBUS_ADDRESS:")==true)
				{
					// The new address follows the colon: "SET_MODBUS_ADDRESS:17" sets Address to
					// 17. A value outside 0 to 255 throws from Convert.ToByte.
					byte new_address=Convert.ToByte(msg.Substring("SET_MODBUS_ADDRESS:".Length));
					dev.Address=new_address;
					this.treeView.Refresh();
				}

				// Opening or closing the network schedules a re-read after 2 s in manual refresh
				// mode, where the tick handler turns the timer off again, so this fires once. An
				// automatic rate keeps its own interval and re-reads anyway.
				if((msg.StartsWith("OPEN_NETWORK")==true || msg.StartsWith("CLOSE_NETWORK")==true) && this.mSGMENUREFRESHMANToolStripMenuItem.Checked==true) 
				{
					timerRefresh.Interval=2000;
					timerRefresh.Enabled=true;
				}
				if(msg.StartsWith("READ_RX_LEVEL")==true)
					this.treeView.UpdateTreeView();
				if(msg.StartsWith("WRITE")==true)
					dev.ConfirmPendingRegisters();
				if(msg.StartsWith("LOG")==true)
				{
					// idx and idx_tot are read one after the other from msg. The monitor writes a
					// record only when the two match and the error code is 0 or -1.
					int idx=Utility.GetNextIntValue(ref msg,0);
					int idx_tot=Utility.GetNextIntValue(ref msg,0);
					if(dev.LastCommError==0 || dev.LastCommError==-1)
						if(idx==idx_tot)
							dataMonitorManager.Write(); //logga se è l'utima periferica
				}


				if(current_device_selected==true)
				{
					UpdateMdiChildren();
					UpdateToolStrip();
					UpdateConnectionStatus();
				}
			}
		}

		/// <summary>
		/// Only the first MDI child is looked at. When that child is a monitor form, the cast fails
		/// and null is returned, so no device counts as selected.
		/// </summary>
		private DeviceParametersForm GetMdiChildForm() 
		{
			if(MdiChildren.Length>0) 
			{
				try
				{
					 return (DeviceParametersForm)MdiChildren[0];
				}
				catch(Exception){}
			}
	
			return null;
		}
		
		private TreeNode<ZBDevice> GetMdiChildrenDevice() 
		{
			DeviceParametersForm f=GetMdiChildForm();
			if(f!=null)
				return f.DeviceNode;
			return null;
		}

		/// <summary>
		/// Asks the parameters window to reload its values; a monitor window in that slot is
		/// skipped.
		/// </summary>
		private void UpdateMdiChildren()
		{
			if(MdiChildren.Length>0) 
			{
				try
				{
					DeviceParametersForm f=(DeviceParametersForm)MdiChildren[0];
					f.Aggiorna();
				}
				catch(Exception){}
			}
		}

		/// <summary>
		/// Shows only the command buttons that fit the selected device's class. Gateways get reset,
		/// set-network, open/close and disassociate. Third-party devices get none. Any other class
		/// gets reset only. The open/close button's check state mirrors the device's NETWORK_OPEN
		/// register.
		/// </summary>
		private void UpdateToolStrip() 
		{
			TreeNode<ZBDevice> dev=GetMdiChildrenDevice();
			if(dev!=null) 
			{
				
				if(dev.Value.DeviceClass==DeviceClassEnum.GATEWAY) 
				{
					this.toolStripButtonCmdReset.Visible=true;
					this.toolStripButtonCmdSetNet.Visible=true;
					this.toolStripButtonCmdOpenClose.Visible=true;
					this.toolStripButtonCmdDisassociate.Visible=true;
					// Changing Checked fires toolStripButtonCmdOpenClose_CheckedChanged, which
					// swaps the icon and tooltip.
					if(dev.Value.GetValue("NETWORK_OPEN")==1)
						this.toolStripButtonCmdOpenClose.Checked=true;
					else
						this.toolStripButtonCmdOpenClose.Checked=false;
				}
				else if(dev.Value.DeviceClass==DeviceClassEnum.THIRD_PARTY) 
				{
					this.toolStripButtonCmdReset.Visible=false;
					this.toolStripButtonCmdSetNet.Visible=false;
					this.toolStripButtonCmdOpenClose.Visible=false;
					this.toolStripButtonCmdDisassociate.Visible=false;
				}
				else 
				{
					this.toolStripButtonCmdReset.Visible=true;
					this.toolStripButtonCmdSetNet.Visible=false;
					this.toolStripButtonCmdOpenClose.Visible=false;
					this.toolStripButtonCmdDisassociate.Visible=false;
				}

				this.toolStripLabelSelectedDevice.Visible=true;
				this.toolStripLabelSelectedDevice.Text=dev.Value.CustomDescription + ":";

				// The drop-down is hidden before the class check, so a third-party device never
				// shows a leftover command list.
				this.toolStripDropDownButton1.Visible=false;
				if(dev.Value.DeviceClass!=DeviceClassEnum.THIRD_PARTY) 
				{
					// Every class except THIRD_PARTY is treated as a ZBConnectionDevice here.
					if(((ZBConnectionDevice)dev.Value).AdditionalCommands!=null && ((ZBConnectionDevice)dev.Value).AdditionalCommands.Length>0) 
					{
						CommandDescriptor[] cmds=((ZBConnectionDevice)dev.Value).AdditionalCommands;
						this.toolStripDropDownButton1.DropDownItems.Clear();
						
						for(int t=0;t<cmds.Length;t++) 
							this.toolStripDropDownButton1.DropDownItems.Add(cmds[t].Title).Tag=t;
						
						this.toolStripDropDownButton1.Visible=true;
					}
					else
						this.toolStripDropDownButton1.Visible=false;
				}
			}
			else 
			{
				this.toolStripButtonCmdReset.Visible=false;
				this.toolStripButtonCmdSetNet.Visible=false;
				this.toolStripButtonCmdOpenClose.Visible=false;
				this.toolStripButtonCmdDisassociate.Visible=false;
				this.toolStripLabelSelectedDevice.Visible=false;
				this.toolStripLabelSelectedDevice.Text="";
				this.toolStripDropDownButton1.Visible=false;
			}
		}
		
		/// <summary>
		/// Connection text and icon come from the first-level node above the selected device, so
		/// every device under one connection shows the same link state. Network icons appear only
		/// for a gateway whose NETWORK_STATUS register is 1.
		/// </summary>
		private void UpdateConnectionStatus() 
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				try
				{
					ZBDevice dev=this.GetMdiChildrenDevice().GetFirstLevelNode().Value;
					
					this.toolStripStatusLabelConnectionStatus.Text=dev.Comm.Driver.ConnectionConfig.ConnectionDescription;
					if(dev.CommOK==true)
						this.toolStripStatusLabelConnectionStatus.Image=Properties.Resources.status_icon_connection_ok;
					else
						this.toolStripStatusLabelConnectionStatus.Image=Properties.Resources.status_icon_connection_fail;
	
					// Network icons are cleared first, so a device that is not a gateway shows
					// none.
					this.toolStripStatusLabelNetworkStatus.Image=null;
					this.toolStripStatusLabelNetworkOpen.Image=null;
					if(dev.DeviceClass==DeviceClassEnum.GATEWAY && dev.GetValue("NETWORK_STATUS")==1) {
						this.toolStripStatusLabelNetworkStatus.Image=Properties.Resources.status_icon_network_on;
						if(dev.GetValue("NETWORK_OPEN")==1)
							this.toolStripStatusLabelNetworkOpen.Image=Properties.Resources.status_icon_network_open;
						else
							this.toolStripStatusLabelNetworkOpen.Image=Properties.Resources.status_icon_network_closed;
					}
				}
				catch(Exception){}
			}
			else 
			{
				this.toolStripProgressBar1.Value=0;
				this.toolStripStatusLabelConnectionProgress.Text="";
				this.toolStripStatusLabelConnectionStatus.Text="";
				this.toolStripStatusLabelConnectionStatus.Image=Properties.Resources.status_icon_connection_fail;
				this.toolStripStatusLabelNetworkStatus.Image=null;
				this.toolStripStatusLabelNetworkOpen.Image=null;
			}
		}
		
		/// <summary>
		/// Child windows are closed before the tool strip and status bar are refreshed, so both see
		/// no selected device and reset.
		/// </summary>
		private void ClearProject() 
		{
			//Chiude le finestre
			if(MdiChildren.Length>0) 
			{
				foreach(Form f in MdiChildren) 
				{
					f.Close();
				}  
			}
			// No device window is left: the device commands and the connection status clear.
			UpdateToolStrip();
			UpdateConnectionStatus();
			//Cancella l'albero dei devices
			this.treeRoot.ClearProject(LanguageManager.Get("MSG_MENU_FILE_NEW"));
			this.treeView.Root=this.treeRoot;
		}
		
		/// <summary>
		/// Dispatches the device tree's string operations. ROOT and any unknown name are ignored.
		/// </summary>
		public void TreeViewNodeOperation(string operation,object node_object) 
		{
			switch(operation) 
			{
				case "ROOT":
					break;
				case "SELECT":
					DeviceSelectionEvent(node_object);
					break;
				case "ADD":
					DeviceAddNewEvent();
					break;
				case "REMOVE":
					DeviceRemoveEvent();
					break;
				case "READALL":
					DeviceReadAllRegisters();
					break;
				case "CHANGE":
					DeviceChangeParametersEvent();
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Selecting the device already shown does nothing. Selecting another one replaces the
		/// child window with a new parameters form, first reading all registers if the device is
		/// waiting for an update.
		/// </summary>
		public void DeviceSelectionEvent(Object node_object) 
		{
			if(node_object!=null)
			{
				bool upd_req=true;
				try
				{
					// If node_object is not a device node, the cast throws. upd_req then stays
					// true, and a new form is still built from the same object.
					TreeNode<ZBDevice> dev=(TreeNode<ZBDevice>)node_object;
					if(this.GetMdiChildrenDevice()!=null && this.GetMdiChildrenDevice().Value.Identifier==dev.Value.Identifier)
						upd_req=false;
					if(upd_req==true && dev.Value.WaitUpdate==true)
						dev.Value.ReadAllRegisters();
				}
				catch(Exception){}
				
				if(upd_req==true)
				{
					//Chiude le finestre correlate
					if(MdiChildren.Length>0) 
					{
						foreach(Form f in MdiChildren) 
						{
							f.Close();
						}  
					}
					//Crea una nuova finestra per il device corrente
					DeviceParametersForm frm=new DeviceParametersForm(node_object,new DataGridOperationCallback(this.RegistersDataGridCallback));
					frm.MdiParent=this;
					frm.Dock=DockStyle.Fill;
					// A form that sets its error flag while being built is closed without being
					// shown.
					if(frm.error==true)
						frm.Close();
					else
						frm.Show();
					UpdateConnectionStatus();
					UpdateToolStrip();
				}
			}
		}
		
		/// <summary>
		/// With nothing selected, only a gateway can be added at the top level. Otherwise the
		/// selected device's AllowedChildren decides which classes the dialog offers, and 0 means
		/// nothing can be added.
		/// </summary>
		public void DeviceAddNewEvent() 
		{
			byte allowed_class=0;
			if(treeView.SelectedDevice==null)
				allowed_class=(byte)DeviceClassEnum.GATEWAY;
			else
				allowed_class=treeView.SelectedDevice.AllowedChildren;
			
			if(allowed_class!=0)
			{
				NewDeviceForm nf=new NewDeviceForm(ConfigManager.Devices,allowed_class,treeView.SelectedDeviceNode,false);
				DialogResult ret=nf.ShowDialog(this);
				if(ret==DialogResult.OK && nf.SelectedDeviceDescriptor!=null)
				{
					// After a successful add, the icon of the tree's selected device is refreshed
					// and all its registers are read.
					if(treeView.AddDevice(nf.SelectedDeviceDescriptor, nf.SelectedDeviceID,new ZMonitor.Core.ZBCommCallback(this.ZBCommOperationCallback))==Result.SUCCESS)
					{
						if(treeView.SelectedDevice != null) 
						{
							treeView.UpdateSelectedDeviceIcon();
							treeView.SelectedDevice.ReadAllRegisters();
						}
					}
				}
			}
		}
		
		public void DeviceRemoveEvent() 
		{
			bool approved=false;
			if(treeView.SelectedDevice != null) 
			{
				// Every removal is confirmed once. Removing a gateway asks a second time below.
				DialogResult res=MessageBox.Show(LanguageManager.Get("MSG_WARNING_REMOVE") + " " + treeView.SelectedNodeTextAndTag + "\r\n" + LanguageManager.Get("MSG_BUTTON_CONTINUE"),LanguageManager.Get("MSG_TOOL_REMOVE_DEVICE"), MessageBoxButtons.YesNo);
				if(res==System.Windows.Forms.DialogResult.Yes) 
				{
					if(treeView.SelectedDevice.DeviceClass == DeviceClassEnum.GATEWAY) 
					{
						DialogResult res_gw=MessageBox.Show(LanguageManager.Get("MSG_WARNING_REMOVE_GW") + "\r\n" + LanguageManager.Get("MSG_BUTTON_CONTINUE"),LanguageManager.Get("MSG_TOOL_REMOVE_DEVICE"), MessageBoxButtons.YesNo);
						if(res_gw==System.Windows.Forms.DialogResult.Yes)
							approved=true;
					}
					else 
					{
						approved=true;
					}
				}
				if(approved==true) 
				{
					//Chiude le finestre correlate
					if(MdiChildren.Length>0) 
					{
						// Only windows showing the node being removed are closed. This must happen
						// before RemoveSelectedDevice, while SelectedDeviceNode still refers to
						// that node.
						foreach(Form f in MdiChildren) 
						{
							DeviceParametersForm pf=f as DeviceParametersForm;
							if(pf!=null && pf.DeviceNode==treeView.SelectedDeviceNode) 
								f.Close();
						}  
					}
					treeView.RemoveSelectedDevice();
					UpdateConnectionStatus();
					UpdateToolStrip();
				}
			}
		}
		
		/// <summary>
		/// Only gateways can be edited. The dialog, opened in edit mode, lets the user change the
		/// address and descriptor.
		/// </summary>
		public void DeviceChangeParametersEvent() 
		{
			if(treeView.SelectedDeviceNode!=null && treeView.SelectedDevice.DeviceClass==DeviceClassEnum.GATEWAY) 
			{
				TreeNode<ZBDevice> node=treeView.SelectedDeviceNode;
				NewDeviceForm nf=new NewDeviceForm(ConfigManager.Devices,(byte)DeviceClassEnum.GATEWAY,node,true);
				DialogResult ret=nf.ShowDialog(this);
				if(ret==DialogResult.OK && nf.SelectedDeviceDescriptor!=null) 
				{
					// The duplicate check is skipped when the edit leaves the identifier
					// unchanged, so saving a gateway with its own values is not flagged as an
					// existing device.
					if(node.Value.Identifier != ZBDevice.CreateConnectionIdentifier(nf.SelectedDeviceID,nf.SelectedDeviceDescriptor,null)
					   && treeRoot.DeviceExist(nf.SelectedDeviceID,nf.SelectedDeviceDescriptor,null)==true)
					{
						MessageBox.Show(LanguageManager.Get("MSG_ERROR_EXISTING_DEVICE"),LanguageManager.Get("MSG_ERROR"));
						return;
					}
						
					byte old_address=node.Value.Address;
					DeviceDescriptor old_descriptor=node.Value.Descriptor;
					node.Value.Address=nf.SelectedDeviceID;
					node.Value.Descriptor=nf.SelectedDeviceDescriptor;
					// Setting Address and Descriptor can leave an error on Comm. When it does,
					// both old values are put back, so the device is never left half changed.
					if(node.Value.Comm.error!="")
					{
						MessageBox.Show(LanguageManager.Get(node.Value.Comm.error),LanguageManager.Get("MSG_ERROR"));
						node.Value.Address=old_address;
						node.Value.Descriptor=old_descriptor;
						return;
					}
					
					this.treeView.UpdateSelectedDeviceIcon();
					this.treeView.SelectedDevice.ReadAllRegisters();
				}
			}
		}
		
		public void DeviceReadAllRegisters() 
		{
			if(treeView.SelectedDevice != null) 
			{
				this.treeView.SelectedDevice.ReadAllRegisters();
			}
		}
		
		/// <summary>
		/// Operations from the parameters grid. Two data-monitor operations are accepted and
		/// ignored. Every other operation treats o as the device and goes to DeviceOperation.
		/// </summary>
		public void RegistersDataGridCallback(string operation,object o) 
		{
			switch(operation) 
			{
				case "DATA_MONITOR_ADD":
				case "DATA_MONITOR_SET_RANGES":
					break;
				default:
					this.DeviceOperation(operation,(ZBDevice)o);
					break;
			}
		}
		
		public void DeviceOperation(string operation,ZBDevice device) 
		{
			switch (operation) 
			{
				case "GET_NETWORK":
					ZBNetworkSettings network_settings;
					// Both network cases read the current settings first; if that read fails, no
					// dialog is shown.
					if(ZBCommUtility.GetNetworkSettings(device,out network_settings)==Result.SUCCESS) 
					{
						DeviceNetworkSetForm nfrm=new DeviceNetworkSetForm(true,network_settings);
						nfrm.ShowDialog(this);
					}
					break;
				case "SET_NETWORK":
					ZBNetworkSettings set;
					if(ZBCommUtility.GetNetworkSettings(device,out set)==Result.SUCCESS) 
					{
						DeviceNetworkSetForm nfrm=new DeviceNetworkSetForm(false,set);
						DialogResult ret= nfrm.ShowDialog(this);
						if(ret==DialogResult.OK) 
						{
							// In automatic mode the device chooses a network itself, and the
							// manual settings from the dialog are not sent.
							if(nfrm.AutomaticMode==true)
							{
								Core.ZBCommUtility.CP_ChoseNetwork(device);
							}
							else
							{
								ZBCommUtility.CP_SetNetwork(device,nfrm.Settings);
							}
						}
					}
					break;
				case "DEVICE_DISASSOCIATION":
					Core.ZBCommUtility.CP_Disassociation(device);
					break;
				case "OPEN_NETWORK":
					ZBCommUtility.CP_OpenNetwork(device);
					break;
				case "CLOSE_NETWORK":
					ZBCommUtility.CP_CloseNetwork(device);
					break;
				case "DEVICE_RESET":
					Core.ZBCommUtility.CP_ResetDevice(device);
					break;
				case "CONFIRM_PENDING":
					// "WRITE" is passed along with the request. ComunicationCompletedEvent later
					// matches a message beginning with WRITE and confirms the pending registers.
					device.WritePendingRegisters("WRITE");
					break;
				case "REGISTER_LIST_CHANGED" :
					treeRoot.UpdateCustomDevicesRegisterList(device);
					break;
			}
		}
		
		/// <summary>
		/// Each control's Tag holds a language key, and its text is reloaded from the current
		/// language. Tags that fail to translate leave the old text. With recursive set, the open
		/// child window is updated as well.
		/// </summary>
		private void UpdateTextUI(bool recursive) 
		{
			string ver=this.GetType().Assembly.GetName().Version.ToString();
			this.Text="ZMonitor " + ver.Substring(0,ver.LastIndexOf('.'));
			
			foreach(ToolStripMenuItem menutop in this.menuStrip1.Items)
			{
				 try {menutop.Text=LanguageManager.Get((string)menutop.Tag);}catch(Exception){}
				 foreach(ToolStripItem menu in menutop.DropDownItems)
				 {
					 try {menu.Text=LanguageManager.Get((string)menu.Tag);}catch(Exception){}
				 }
			}

			foreach(TabPage tp in tabControl1.TabPages)
			{
				try {tp.Text=LanguageManager.Get((string)tp.Tag);}catch(Exception){}
			}

			foreach(ToolStripItem sti in toolStrip.Items)
			{
				// Toolbar buttons show images only, so their translated text goes into the
				// tooltip.
				try {sti.ToolTipText=LanguageManager.Get((string)sti.Tag);}catch(Exception){}
			}

			try{this.toolStripLabel1.Text=LanguageManager.Get((string)this.toolStripLabel1.Tag);}catch(Exception){}
			
			if(this.dataTreeView!=null)
				this.dataTreeView.UpdateTextUI();
			this.treeView.UpdateTextUI();
			// The monitor item's key is the start text; while logging it offers stop.
			if(this.dataMonitorManager!=null && this.dataMonitorManager.IsRunning)
				this.mSGTOOLLOGSTARTToolStripMenuItem.Text=LanguageManager.Get("MSG_MENU_MONITOR_STOP");
			
			if(recursive==true)
			{
				if(this.MdiChildren.Length>0) 
				{
					try
					{
						// The first child can be one of four form types. Each try casts to one
						// type, and only the matching cast succeeds.
						DeviceParametersForm f;
						f=(DeviceParametersForm)MdiChildren[0];
						f.UpdateTextUI(true);
					}
					catch(Exception){}
					try
					{
						ZMonitor.Logger.Monitor1Form m1;
						m1=(ZMonitor.Logger.Monitor1Form)MdiChildren[0];
						m1.UpdateTextUI(true);
					}
					catch(Exception){}
					try
					{
						ZMonitor.Logger.Monitor2Form m2;
						m2=(ZMonitor.Logger.Monitor2Form)MdiChildren[0];
						m2.UpdateTextUI(true);
					}
					catch(Exception){}
					try
					{
						ZMonitor.Logger.Monitor3Form m3;
						m3=(ZMonitor.Logger.Monitor3Form)MdiChildren[0];
						m3.UpdateTextUI(true);
					}
					catch(Exception){}
				}
			}	
		}
		
		private void MENU_DEBUG_ToolStripMenuItem_Click(object sender,EventArgs e)
		{
			// The item does not use CheckOnClick, so the handler toggles Checked itself. The
			// terminal is started only while it is visible.
			MENU_DEBUG_ToolStripMenuItem.Checked=!MENU_DEBUG_ToolStripMenuItem.Checked;
			if(MENU_DEBUG_ToolStripMenuItem.Checked==true)
			{
				this.debug.Visible=true;
				this.debug.Start();
			}
			else
			{
				this.debug.Stop();
				this.debug.Visible=false;
			}
		}

		private void TOOL_NEW_DEVICE_ToolStripMenuItem_Click(object sender,EventArgs e)
		{
			DeviceAddNewEvent();
		}

		private void TOOL_REMOVE_DEVICE_ToolStripMenuItem_Click(object sender,EventArgs e)
		{
			DeviceRemoveEvent();
		}

		private void mSGTOOLREFRESHDEVICEToolStripMenuItem_Click(object sender,EventArgs e)
		{
			DeviceReadAllRegisters();
		}
		
		private void mSGTOOLSHOWRXLEVELSToolStripMenuItem_Click(object sender,EventArgs e)
		{
			// The menu item and the toolbar button share one flag on the tree, and both controls
			// are kept in step with it.
			treeView.ShowLastRxLevels=!treeView.ShowLastRxLevels;
			mSGTOOLSHOWRXLEVELSToolStripMenuItem.Checked=treeView.ShowLastRxLevels;
			toolStripButtonShowRxLevels.Checked=treeView.ShowLastRxLevels;
			if(treeView.ShowLastRxLevels==true)
			{
				mSGTOOLSHOWRXLEVELSToolStripMenuItem.Image=Properties.Resources.tool_icon_rxlevel_hide;
				toolStripButtonShowRxLevels.Image=Properties.Resources.tool_icon_rxlevel_hide;
			}
			else
			{
				mSGTOOLSHOWRXLEVELSToolStripMenuItem.Image=Properties.Resources.tool_icon_rxlevel;
				toolStripButtonShowRxLevels.Image=Properties.Resources.tool_icon_rxlevel;
			}
		}
		
		/// <summary>
		/// The save prompt has no cancel path here: the project is cleared whether or not it was
		/// saved.
		/// </summary>
		private void mSGMENUNEWToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//Salvataggio del progetto chiuso
			if(this.treeRoot.ToBeSaved==true)
			{
				ZMessageBox mbox=new ZMessageBox("MSG_WARNING_SAVE_PROJECT","MSG_MENU_FILE_SAVE","MSG_BUTTON_YES","MSG_BUTTON_NO","");
				if(mbox.ShowDialog(this)==DialogResult.Yes) 
				{
					this.mSGMENUSAVEToolStripMenuItem_Click(sender, e);	
				}
			}
			//pulisce la vista
			ClearProject();
		}
		
		private void mSGMENUOPENToolStripMenuItem_Click(object sender, EventArgs e)
		{
			//Salvataggio del progetto chiuso
			if(this.treeRoot.ToBeSaved==true)
			{
				ZMessageBox mbox=new ZMessageBox("MSG_WARNING_SAVE_PROJECT","MSG_MENU_FILE_SAVE","MSG_BUTTON_YES","MSG_BUTTON_NO","");
				if(mbox.ShowDialog(this)==DialogResult.Yes) 
				{
					this.mSGMENUSAVEToolStripMenuItem_Click(sender, e);	
				}
			}
			
			// The current project is cleared only after a file is chosen. Cancelling the dialog
			// keeps it.
			OpenFileDialog of=new OpenFileDialog();
			of.Filter="ZMonitor Xml files (*.zmx)|*.zmx|All files (*.*)|*.*";
			if(of.ShowDialog(this)==DialogResult.OK) 
			{
				ClearProject();
				string err;
				treeRoot.ImportFromXml(of.FileName,new ZMonitor.Core.ZBCommCallback(this.ZBCommOperationCallback),out err);
				if(err!="") MessageBox.Show(err);
				treeView.Root=treeRoot;
			}
		}
		
		private void mSGMENUSAVEToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog sf=new SaveFileDialog();
			sf.Filter="ZMonitor Xml files (*.zmx)|*.zmx|All files (*.*)|*.*";
			if(sf.ShowDialog(this)==DialogResult.OK) 
			{
				// A file that cannot be written is reported; the project stays to be saved.
				try
				{
					treeRoot.ExportToXml(sf.FileName,this.dataMonitorManager);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message,LanguageManager.Get("MSG_ERROR"));
				}
			}
		}
		
		private void mSGMENUFILEEXITToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		private void mSGMENUINFOToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AboutBox abox=new AboutBox();
			abox.ShowDialog(this);
		}
		
		private void mSGMENULANGUAGEToolStripMenuItem_Click(object sender,EventArgs e)
		{
			// The sender's Name holds the language key set when the menu was built in the
			// constructor.
			LanguageManager.SetLanguage(((ToolStripMenuItem)sender).Name);
			
			foreach(ToolStripMenuItem itm in this.mSGMENULANGUAGEToolStripMenuItem.DropDownItems)
				itm.Checked=false;
			((ToolStripMenuItem)sender).Checked=true;
			
			this.UpdateTextUI(true);
			// The tool strip is rebuilt so the command list and selected-device label pick up the
			// new language.
			this.UpdateToolStrip();
			
			this.toolStripStatusLabelConnectionProgress.Text="";
			this.toolStripProgressBar1.Value=0;
		}
		
		private void mSGTOOLAUTODEVICESCANToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The scan dialog returns the found devices as an XML configuration. On OK that string
			// replaces the whole project.
			AutoAddDevicesForm frm=new AutoAddDevicesForm(ConfigManager.Devices,treeRoot);
			if(frm.ShowDialog(this)==DialogResult.OK)
			{
				if(treeRoot.ToBeSaved==true)
				{
					ZMessageBox mbox=new ZMessageBox("MSG_WARNING_SAVE_PROJECT","MSG_MENU_FILE_SAVE","MSG_BUTTON_YES","MSG_BUTTON_NO","");
					if(mbox.ShowDialog(this)==DialogResult.Yes) 
					{
						this.mSGMENUSAVEToolStripMenuItem_Click(sender, e);	
					}
				}
				this.ClearProject();
				string err;
				treeRoot.ImportFromXmlString(frm.XmlConfiguration,new ZMonitor.Core.ZBCommCallback(this.ZBCommOperationCallback), out err);
				if(err!="") MessageBox.Show(err);
				treeView.Root=treeRoot;
			}
		}
		
		private void mSGTOOLUPDATECONFFILEToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Reloads the device descriptions from the configuration files.
			DeviceArchiveManager.LoadFromConfigurationFiles();
		}
		
		private void toolStripButtonAdd_Click(object sender, EventArgs e)
		{
			DeviceAddNewEvent();
		}
		
		private void toolStripButtonRemove_Click(object sender, EventArgs e)
		{
			DeviceRemoveEvent();
		}
		
		private void toolStripButtonReadAll_Click(object sender, EventArgs e)
		{
			DeviceReadAllRegisters();
		}

		/// <summary>
		/// Does the same as the menu handler, and when turning the levels on it also asks the
		/// project to read signal levels for every device.
		/// </summary>
		private void toolStripButtonShowRxLevels_Click(object sender, EventArgs e)
		{
			treeView.ShowLastRxLevels=!treeView.ShowLastRxLevels;
			mSGTOOLSHOWRXLEVELSToolStripMenuItem.Checked=treeView.ShowLastRxLevels;
			toolStripButtonShowRxLevels.Checked=treeView.ShowLastRxLevels;
			if(treeView.ShowLastRxLevels==true)
			{
				mSGTOOLSHOWRXLEVELSToolStripMenuItem.Image=Properties.Resources.tool_icon_rxlevel_hide;
				toolStripButtonShowRxLevels.Image=Properties.Resources.tool_icon_rxlevel_hide;
				treeRoot.UpdateAllDevicesSignalLevels(); //Legge anche i RX LEVELS di tutti i device
				
			}				
			else
			{
				mSGTOOLSHOWRXLEVELSToolStripMenuItem.Image=Properties.Resources.tool_icon_rxlevel;
				toolStripButtonShowRxLevels.Image=Properties.Resources.tool_icon_rxlevel;
			}
				
		}
		
		private void toolStripButtonCmdReset_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				this.DeviceOperation("DEVICE_RESET",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripButtonCmdOpenClose_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				// The unchecked state means the network is shown as closed, so a click sends
				// OPEN_NETWORK; when checked, it sends CLOSE_NETWORK. The check itself is updated
				// only by UpdateToolStrip from the device's register.
				if(this.toolStripButtonCmdOpenClose.Checked==false)
					this.DeviceOperation("OPEN_NETWORK",this.GetMdiChildrenDevice().Value);
				else
					this.DeviceOperation("CLOSE_NETWORK",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripButtonCmdOpenClose_CheckedChanged(object sender, EventArgs e)
		{
			if(this.toolStripButtonCmdOpenClose.Checked==true)
			{
				this.toolStripButtonCmdOpenClose.Image=Properties.Resources.cmd_icon_close_network;
				this.toolStripButtonCmdOpenClose.ToolTipText=LanguageManager.Get("MSG_CMD_CLOSE_NETWORK");
			}
			else
			{
				this.toolStripButtonCmdOpenClose.Image=Properties.Resources.cmd_icon_open_network;
				this.toolStripButtonCmdOpenClose.ToolTipText=LanguageManager.Get("MSG_CMD_OPEN_NETWORK");
			}
		}
		
		private void toolStripButtonCmdSetNet_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				this.DeviceOperation("SET_NETWORK",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripButtonCmdDisassociate_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				this.DeviceOperation("DEVICE_DISASSOCIATION",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripButtonSetModbusAddress_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				this.DeviceOperation("SET_NEW_MODBUS_ADDRESS",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripButtonReInitNetwork_Click(object sender, EventArgs e)
		{
			if(this.GetMdiChildrenDevice()!=null)
			{
				this.DeviceOperation("NETWORK_REINIT",this.GetMdiChildrenDevice().Value);
			}
		}
		
		private void toolStripDropDownButton1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Tag is the index stored by UpdateToolStrip. It refers to the command list of the
			// device selected when the list was built.
			int cmdIdx=(int)e.ClickedItem.Tag;
			if(this.GetMdiChildrenDevice()!=null && this.GetMdiChildrenDevice().Value.DeviceClass!=DeviceClassEnum.THIRD_PARTY)
			{
				ZBConnectionDevice dev=(ZBConnectionDevice)this.GetMdiChildrenDevice().Value;
				if(dev.AdditionalCommands!=null)
				{
					if(dev.AdditionalCommands[cmdIdx].Parameters.Length>0) 
					{
						DeviceGenericCommandForm genfrm=new DeviceGenericCommandForm(dev.AdditionalCommands[cmdIdx]);
						// When the command's form has no non-null parameters, the command is sent
						// straight away. Otherwise it is sent only if the user confirms the form.
						if(genfrm.Parameters.Count(x=>x!=null)==0 || genfrm.ShowDialog(this)==DialogResult.OK)
						{
							Core.ZBCommUtility.CP_GenericCommand(dev,dev.AdditionalCommands[cmdIdx].Code,genfrm.Parameters);
						}
					}
					else
					{
						Core.ZBCommUtility.CP_GenericCommand(dev,dev.AdditionalCommands[cmdIdx].Code,null);
					}
				}
			}
		}
		
		/// <summary>
		/// Reads the selected device. In manual mode the timer was only armed for a one-off
		/// re-read, so it switches itself off.
		/// </summary>
		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			DeviceReadAllRegisters();
			if(this.mSGMENUREFRESHMANToolStripMenuItem.Checked==true)
				this.timerRefresh.Enabled=false;
		}
		
		/// <summary>
		/// The five refresh items behave as a radio group. Setting the others to false fires their
		/// handlers, but each handler acts only when its own item becomes checked, so nothing
		/// loops. Manual mode stops the timer.
		/// </summary>
		private void mSGMENUREFRESHMANToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if(this.mSGMENUREFRESHMANToolStripMenuItem.Checked==true) {
				this.mSGMENUREFRESH1ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH2ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH3ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH4ToolStripMenuItem.Checked=false;
				this.timerRefresh.Enabled=false;
			}
		}

		private void mSGMENUREFRESH1ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if(this.mSGMENUREFRESH1ToolStripMenuItem.Checked==true) {
				this.mSGMENUREFRESHMANToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH2ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH3ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH4ToolStripMenuItem.Checked=false;
				// Fixed intervals by item: 1000, 2000, 5000 and 10000 ms for items 1 to 4.
				this.timerRefresh.Interval=1000;
				this.timerRefresh.Enabled=true;
			}
		}

		private void mSGMENUREFRESH2ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if(this.mSGMENUREFRESH2ToolStripMenuItem.Checked==true) {
				this.mSGMENUREFRESHMANToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH1ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH3ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH4ToolStripMenuItem.Checked=false;
				this.timerRefresh.Interval=2000;
				this.timerRefresh.Enabled=true;
			}
		}

		private void mSGMENUREFRESH3ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if(this.mSGMENUREFRESH3ToolStripMenuItem.Checked==true) {
				this.mSGMENUREFRESHMANToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH1ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH2ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH4ToolStripMenuItem.Checked=false;
				this.timerRefresh.Interval=5000;
				this.timerRefresh.Enabled=true;
			}
		}

		private void mSGMENUREFRESH4ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if(this.mSGMENUREFRESH4ToolStripMenuItem.Checked==true) {
				this.mSGMENUREFRESHMANToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH1ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH2ToolStripMenuItem.Checked=false;
				this.mSGMENUREFRESH3ToolStripMenuItem.Checked=false;
				this.timerRefresh.Interval=10000;
				this.timerRefresh.Enabled=true;
			}
		}
		
		/// <summary>
		/// Trace text from the data monitor goes to the debug terminal; any failure there is
		/// swallowed.
		/// </summary>
		public void LoggerDebugCallback(Object state) 
		{
			try
			{
				string str=state as string;
				this.debug.Trace(str);
			}
			catch(Exception){}
		}
		
		/// <summary>
		/// A false result from the monitor's tick ends the session through the same path as the
		/// Stop button.
		/// </summary>
		private void timerLog_Tick(object sender, EventArgs e)
		{
			if(this.dataMonitorManager.RefreshTick()==false)
			{
				this.toolStripButtonMonitorStop_Click(sender,e);
			}
		}
		
		/// <summary>
		/// The single menu item toggles logging by going through the toolbar handlers, so menu and
		/// buttons always share one state.
		/// </summary>
		private void mSGTOOLLOGSTARTToolStripMenuItem_Click_1(object sender, EventArgs e)
		{
			if(this.dataMonitorManager.IsRunning==true)
			{
				this.toolStripButtonMonitorStop_Click(sender,e);
				return;
			}
			this.toolStripButtonMonitorPlay_Click(sender,e);
		}	
		
		private void mSGMENUCONFIGUREToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ZMonitor.Logger.MonitorSettingsForm frm=new ZMonitor.Logger.MonitorSettingsForm();
			if(System.Windows.Forms.DialogResult.OK==frm.ShowDialog(this))
			{
				// Settings are read from the dialog only when it closes with OK.
				frm.GetEventsValues();
			}
		}

		/// <summary>
		/// The header list is captured before the settings dialog and compared after it. Start
		/// learns whether the monitored columns stayed the same.
		/// </summary>
		private void toolStripButtonMonitorPlay_Click(object sender, EventArgs e)
		{
			string old_headers=this.dataMonitorManager.DataEntriesTableHeaders;

			ZMonitor.Logger.LogSettingsForm frm=new ZMonitor.Logger.LogSettingsForm(this.treeRoot);
			frm.SaveToFile=true;
			if(this.dataMonitorManager.LogFile!=null)
				frm.LogFile=this.dataMonitorManager.LogFile.LogFileName;
			// The dialog is filled in seconds from the timer: 10000 ms shows as 10.
			frm.LogInterval=this.timerLog.Interval/1000;
			if(System.Windows.Forms.DialogResult.OK==frm.ShowDialog(this))
			{
				string new_headers=this.dataMonitorManager.DataEntriesTableHeaders;

				this.timerLog.Interval=frm.LogInterval*1000;
				this.timerLog.Enabled=true;
				this.dataMonitorManager.TimerInterval_Sec=frm.LogInterval;
				this.mSGTOOLLOGSTARTToolStripMenuItem.Text=LanguageManager.Get("MSG_MENU_MONITOR_STOP");
				this.toolStripButtonMonitorPlay.Enabled=false;
				this.toolStripButtonMonitorStop.Enabled=true;
				this.dataMonitorManager.Start(old_headers==new_headers,frm.SaveToFile,frm.LogFile);
				// Index 1 is the data-monitor tab; only when it is showing is its tree refreshed
				// to match the new session.
				if(this.tabControl1.SelectedIndex==1)
					this.dataTreeView.UpdateSelected();
			}
			
		}

		private void toolStripButtonMonitorStop_Click(object sender, EventArgs e)
		{
			// The timer is stopped before the monitor, so no tick can run against a stopped
			// session.
			this.timerLog.Enabled=false;
			this.dataMonitorManager.Stop();

			this.mSGTOOLLOGSTARTToolStripMenuItem.Text=LanguageManager.Get("MSG_MENU_MONITOR_START");
			this.toolStripButtonMonitorPlay.Enabled=true;
			this.toolStripButtonMonitorStop.Enabled=false;
		}
		
		/// <summary>
		/// Each SHOW_* operation replaces the child window with the matching monitor form.
		/// </summary>
		private void DataTreeViewNodeOperation(string operation,Object param) 
		{
			switch(operation) 
			{
				case "SHOW_INSTANT":
					{
						//Chiude le finestre correlate
						if(MdiChildren.Length>0) 
						{
							foreach(Form f in MdiChildren) 
							{
								f.Close();
							}  
						}
						ZMonitor.Logger.Monitor1Form frm=new ZMonitor.Logger.Monitor1Form(this.dataMonitorManager);
						frm.MdiParent=this;
						frm.Dock=DockStyle.Fill;
						frm.Show();
					}
				break;
				case "SHOW_HISTORY":
					{
						//Chiude le finestre correlate
						if(MdiChildren.Length>0) 
						{
							foreach(Form f in MdiChildren) 
							{
								f.Close();
							}  
						}
						ZMonitor.Logger.Monitor2Form frm=new ZMonitor.Logger.Monitor2Form(this.dataMonitorManager);
						frm.MdiParent=this;
						frm.Dock=DockStyle.Fill;
						frm.Show();
					}
				break;
				case "SHOW_GRAPH":
				{
						//Chiude le finestre correlate
						if(MdiChildren.Length>0) 
						{
							foreach(Form f in MdiChildren) 
							{
								f.Close();
							}  
						}
						ZMonitor.Logger.Monitor3Form frm=new ZMonitor.Logger.Monitor3Form(this.dataMonitorManager);
						frm.MdiParent=this;
						frm.Dock=DockStyle.Fill;
						frm.Show();						
				}
				break;
			}
			// With a monitor form as the child there is no device selection, so this hides the
			// device command buttons.
			this.UpdateToolStrip();
		}

		/// <summary>
		/// Changing tabs closes the child window, then each tab's tree re-selects its own node so
		/// the matching window opens again.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			//Chiude le finestre correlate
			if(MdiChildren.Length>0) 
			{
				foreach(Form f in MdiChildren) 
				{
					f.Close();
				}  
			}
			switch(this.tabControl1.SelectedIndex)
			{
				case 0:
					this.treeView.UpdateSelected();
					break;
				case 1:
					this.dataTreeView.UpdateSelected();
					break;
			}
		}
	}
}
