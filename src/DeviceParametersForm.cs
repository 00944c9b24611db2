/*
 * Window that lists a device node's registers in a grid: one row per register, one column per
 * DeviceRegister property, read and written by reflection. FillGrid rebuilds the rows and
 * subscribes to each register's PropertyChanged, so ShowRow refreshes a row whenever its register
 * changes. Unhook drops those subscriptions before a rebuild and on close. CellValueChanged writes
 * cell edits back to the register and reports them to the owner through the callback under an
 * operation name; the tool strip buttons send confirm, network and register-list requests the same
 * way. AddRegisterForm asks for a register to add to a generic Modbus device.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZMonitor.Core;

namespace ZMonitor
{
    /// <summary>
    /// MDI child showing one device's registers: values (writable ones edited through DisplayValue,
    /// " [*]" while a write is pending), the data monitor marks, and by device class the gateway's
    /// network settings or the third-party register list.
    /// </summary>
    public class DeviceParametersForm : Form
    {
        /// <summary>
        /// True when the node given is not a device: MainForm then closes the window.
        /// </summary>
        public bool error;

        private TreeNode<ZBDevice> node;
        private DataGridOperationCallback callback;
        /// <summary>
        /// Registers in row order; the window listens to their PropertyChanged while it is open.
        /// </summary>
        private DeviceRegister[] shown = new DeviceRegister[0];
        private bool filling;

        public DeviceParametersForm(object node_object, DataGridOperationCallback callback)
        {
            InitializeComponent();
            this.callback = callback;
            node = node_object as TreeNode<ZBDevice>;
            // A node of another kind, or one without a value, leaves the grid empty and turns
            // every later Aggiorna call into a no-op.
            error = (node == null) || (node.Value == null);
            if (error)
                return;

            toolStripButtonNetwork.Visible = node.Value.DeviceClass == DeviceClassEnum.GATEWAY;
            toolStripButtonAddRegister.Visible = node.Value is GenericModbusDevice;
            toolStripButtonRemoveRegister.Visible = node.Value is GenericModbusDevice;
            UpdateTextUI(false);
            FillGrid();
        }

        public TreeNode<ZBDevice> DeviceNode
        {
            get { return node; }
        }

        /// <summary>
        /// Shows the device's current registers and values.
        /// </summary>
        public void Aggiorna()
        {
            if (error)
                return;
            // Compares the register list element by element with the rows shown. A different list
            // rebuilds the grid; otherwise each row is refreshed in place.
            Text = node.Value.CustomDescription;
            // A third-party device's list is rebuilt when another device of its type changes it.
            if (!node.Value.Registers.SequenceEqual(shown))
                FillGrid();
            else
                for (int i = 0; i < shown.Length; i++)
                    ShowRow(i);
        }

        public void UpdateTextUI(bool ricorsive)
        {
            foreach (ToolStripItem item in toolStrip1.Items)
            {
                // Any failure for one item, such as a Tag that is not a string, leaves that item's
                // text as it was.
                try { item.Text = LanguageManager.Get((string)item.Tag); } catch (Exception) { }
            }
            foreach (DataGridViewColumn col in dataGridView1.Columns)
            {
                try { col.HeaderText = LanguageManager.Get((string)col.Tag); } catch (Exception) { }
            }
            dataGridView1.Invalidate();
            // Descriptions and on/off texts come from the language table too.
            if (ricorsive)
                Aggiorna();
        }

        private void FillGrid()
        {
            // The old registers are unhooked first, so a replaced list sends no more events to
            // this window.
            Unhook();
            // filling makes CellValueChanged ignore the rows being created, so building the grid
            // writes nothing back to the registers.
            filling = true;
            dataGridView1.Rows.Clear();
            shown = node.Value.Registers;
            // Rows.Add with a count rejects zero, hence the check.
            if (shown.Length > 0)
                dataGridView1.Rows.Add(shown.Length);
            filling = false;
            for (int i = 0; i < shown.Length; i++)
            {
                // Each register is hooked once per fill, matching the single removal in Unhook.
                shown[i].PropertyChanged += Register_PropertyChanged;
                ShowRow(i);
            }
            Text = node.Value.CustomDescription;
        }

        private void Unhook()
        {
            foreach (DeviceRegister r in shown)
                r.PropertyChanged -= Register_PropertyChanged;
        }

        /// <summary>
        /// Each column's DataPropertyName names the DeviceRegister property it shows.
        /// </summary>
        private void ShowRow(int i)
        {
            DeviceRegister r = shown[i];
            filling = true;
            // Cells in edit mode are skipped, so a refresh from a register event does not
            // overwrite what the user is typing.
            foreach (DataGridViewCell cell in dataGridView1.Rows[i].Cells)
            {
                if (cell.IsInEditMode)
                    continue;
                string prop = cell.OwningColumn.DataPropertyName;
                // DataPropertyName must name a public DeviceRegister property; otherwise
                // GetProperty returns null and this call throws.
                object v = typeof(DeviceRegister).GetProperty(prop).GetValue(r, null);
                // The register type enum is shown by its name.
                if (v is DeviceRegisterType)
                    v = v.ToString();
                // A cell is written only when its value differs, so unchanged cells are not set
                // again.
                if (!Equals(cell.Value, v))
                    cell.Value = v;
                // Columns that are read-only by design stay so. The others are locked cell by cell
                // through CanEdit and drawn grey while locked.
                if (!cell.OwningColumn.ReadOnly)
                {
                    cell.ReadOnly = !CanEdit(r, prop);
                    cell.Style.BackColor = cell.ReadOnly ? SystemColors.Control : Color.Empty;
                }
            }
            filling = false;
        }

        /// <summary>
        /// The log mark is always editable, the value only when the register is writable, and the
        /// period marks only for logged counter registers.
        /// </summary>
        private static bool CanEdit(DeviceRegister r, string prop)
        {
            if (prop == "Logged")
                return true;
            if (prop == "DisplayValue")
                return !r.ReadOnly;
            // Hour, day, week and month entries exist for counter registers only.
            if (prop.StartsWith("ExistLogDataEntry"))
                return r.ExistLogDataEntry && (r.Descriptor.CounterMode != 0);
            // LogDataEntryName/RangeMin/RangeMax need the value entry, LogDataEntryHRangeMin etc. their own.
            string mode = ("HDWM".IndexOf(prop[12]) >= 0) ? prop.Substring(12, 1) : "";
            // Character 12 of the property name picks the period. "LogDataEntryHRangeMin"[12] is
            // 'H', so ExistLogDataEntryH is read; "LogDataEntryRangeMin"[12] is 'R', so plain
            // ExistLogDataEntry is read.
            return (bool)typeof(DeviceRegister).GetProperty("ExistLogDataEntry" + mode).GetValue(r, null);
        }

        private void Register_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is looked up by reference among the shown rows. An event from a register
            // no longer shown, or one arriving after disposal, is ignored.
            int i = Array.IndexOf(shown, sender);
            if (i >= 0 && !IsDisposed)
                ShowRow(i);
        }

        private void dataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A check box takes effect when clicked, not when the cell is left.
            if (dataGridView1.CurrentCell is DataGridViewCheckBoxCell)
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores changes made while the grid is being filled, as well as header or
            // out-of-range rows.
            if (filling || e.RowIndex < 0 || e.RowIndex >= shown.Length)
                return;
            DeviceRegister r = shown[e.RowIndex];
            string prop = dataGridView1.Columns[e.ColumnIndex].DataPropertyName;
            object v = dataGridView1[e.ColumnIndex, e.RowIndex].Value;
            // Name and range edits default to the range update operation.
            string operation = "DATA_MONITOR_SET_RANGES";
            if (prop == "Logged")
            {
                // The mark adds the register's value entry to the data monitor; clearing it drops
                // all its entries.
                bool on = Equals(v, true);
                r.ExistLogDataEntry = on;
                if (!on)
                    r.ExistLogDataEntryH = r.ExistLogDataEntryD = r.ExistLogDataEntryW = r.ExistLogDataEntryM = false;
                r.Logged = on;
                operation = "DATA_MONITOR_ADD";
            }
            else
            {
                PropertyInfo p = typeof(DeviceRegister).GetProperty(prop);
                // Boolean properties take the check box state; all others get the cell text, and a
                // null cell is written as an empty string.
                p.SetValue(r, (p.PropertyType == typeof(bool)) ? (object)Equals(v, true) : (v == null ? "" : v.ToString()), null);
                // A value edit waits for the confirm button.
                if (prop == "DisplayValue")
                    operation = null;
            }
            // The row is shown again so its lock flags follow the edit; for example, clearing the
            // log mark locks the period and range cells.
            ShowRow(e.RowIndex);
            if (operation != null && callback != null)
                callback(operation, r);
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // The edited cell itself is shown again once it has left edit mode (e.g. with " [*]").
            if (e.RowIndex >= 0 && e.RowIndex < shown.Length)
                ShowRow(e.RowIndex);
        }

        private void toolStripButtonConfirm_Click(object sender, EventArgs e)
        {
            // Commits a cell still being typed, so its value reaches the register before the
            // confirm request.
            dataGridView1.EndEdit();
            if (callback != null)
                callback("CONFIRM_PENDING", node.Value);
        }

        private void toolStripButtonReject_Click(object sender, EventArgs e)
        {
            // An open edit is committed before the reject call, so it cannot reach the register
            // afterwards.
            dataGridView1.EndEdit();
            node.Value.RejectPendingRegisters();
        }

        private void toolStripButtonNetwork_Click(object sender, EventArgs e)
        {
            if (callback != null)
                callback("GET_NETWORK", node.Value);
        }

        private void toolStripButtonAddRegister_Click(object sender, EventArgs e)
        {
            // The button is visible only for GenericModbusDevice nodes, so this cast holds.
            GenericModbusDevice dev = (GenericModbusDevice)node.Value;
            using (AddRegisterForm frm = new AddRegisterForm(dev.Descriptor.Name))
            {
                // Cancel leaves the register list unchanged.
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return;
                dev.AddRegisterDescriptor(frm.RegisterAddress, frm.RegisterType, frm.RegisterDescription);
            }
            RegisterListChanged();
        }

        private void toolStripButtonRemoveRegister_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the current row is one of the shown registers.
            if (dataGridView1.CurrentRow == null || dataGridView1.CurrentRow.Index >= shown.Length)
                return;
            ((GenericModbusDevice)node.Value).RemoveRegisterDescriptor(shown[dataGridView1.CurrentRow.Index].Descriptor.Identifier);
            RegisterListChanged();
        }

        private void RegisterListChanged()
        {
            // The grid is rebuilt before the owner is told about the change.
            FillGrid();
            // The other devices of the same custom type follow.
            if (callback != null)
                callback("REGISTER_LIST_CHANGED", node.Value);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unsubscribes so the registers keep no reference to the closed window.
            Unhook();
            base.OnFormClosed(e);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonConfirm = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonReject = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNetwork = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAddRegister = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveRegister = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonConfirm,
            this.toolStripButtonReject,
            this.toolStripButtonNetwork,
            this.toolStripButtonAddRegister,
            this.toolStripButtonRemoveRegister});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            // 
            // toolStripButtonConfirm
            // 
            this.toolStripButtonConfirm.Image = global::ZMonitor.Properties.Resources.file_icon_ok;
            this.toolStripButtonConfirm.Name = "toolStripButtonConfirm";
            this.toolStripButtonConfirm.Tag = "MSG_DEVPAR_CONFIRM";
            this.toolStripButtonConfirm.Click += new System.EventHandler(this.toolStripButtonConfirm_Click);
            // 
            // toolStripButtonReject
            // 
            this.toolStripButtonReject.Image = global::ZMonitor.Properties.Resources.file_icon_exit;
            this.toolStripButtonReject.Name = "toolStripButtonReject";
            this.toolStripButtonReject.Tag = "MSG_DEVPAR_REJECT";
            this.toolStripButtonReject.Click += new System.EventHandler(this.toolStripButtonReject_Click);
            // 
            // toolStripButtonNetwork
            // 
            this.toolStripButtonNetwork.Image = global::ZMonitor.Properties.Resources.cmd_icon_set_network;
            this.toolStripButtonNetwork.Name = "toolStripButtonNetwork";
            this.toolStripButtonNetwork.Tag = "MSG_DEVPAR_NETWORK";
            this.toolStripButtonNetwork.Click += new System.EventHandler(this.toolStripButtonNetwork_Click);
            // 
            // toolStripButtonAddRegister
            // 
            this.toolStripButtonAddRegister.Image = global::ZMonitor.Properties.Resources.button_icon_add_register;
            this.toolStripButtonAddRegister.Name = "toolStripButtonAddRegister";
            this.toolStripButtonAddRegister.Tag = "MSG_DEVPAR_ADD_REGISTER";
            this.toolStripButtonAddRegister.Click += new System.EventHandler(this.toolStripButtonAddRegister_Click);
            // 
            // toolStripButtonRemoveRegister
            // 
            this.toolStripButtonRemoveRegister.Image = global::ZMonitor.Properties.Resources.tool_icon_del;
            this.toolStripButtonRemoveRegister.Name = "toolStripButtonRemoveRegister";
            this.toolStripButtonRemoveRegister.Tag = "MSG_DEVPAR_REMOVE_REGISTER";
            this.toolStripButtonRemoveRegister.Click += new System.EventHandler(this.toolStripButtonRemoveRegister_Click);
            // 
            // dataGridView1: one column per DeviceRegister property (DataPropertyName), header key in Tag
            // 
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            Column(true, "Logged", "MSG_DEVPAR_LOG", false, 60),
            Column(false, "Description", "MSG_DEVPAR_DESCRIPTION", true, 220),
            Column(false, "AddressStr", "MSG_DEVPAR_ADDRESS", true, 60),
            Column(false, "Type", "MSG_DEVPAR_TYPE", true, 70),
            Column(false, "DisplayValue", "MSG_DEVPAR_VALUE", false, 100),
            Column(false, "LogDataEntryName", "MSG_DEVPAR_LOG_NAME", false, 150),
            Column(false, "LogDataEntryRangeMin", "MSG_DEVPAR_MIN", false, 50),
            Column(false, "LogDataEntryRangeMax", "MSG_DEVPAR_MAX", false, 50),
            Column(true, "ExistLogDataEntryH", "MSG_MONITOR_PERIOD_H", false, 45),
            Column(false, "LogDataEntryHRangeMin", "MSG_DEVPAR_MIN", false, 50),
            Column(false, "LogDataEntryHRangeMax", "MSG_DEVPAR_MAX", false, 50),
            Column(true, "ExistLogDataEntryD", "MSG_MONITOR_PERIOD_D", false, 45),
            Column(false, "LogDataEntryDRangeMin", "MSG_DEVPAR_MIN", false, 50),
            Column(false, "LogDataEntryDRangeMax", "MSG_DEVPAR_MAX", false, 50),
            Column(true, "ExistLogDataEntryW", "MSG_MONITOR_PERIOD_W", false, 60),
            Column(false, "LogDataEntryWRangeMin", "MSG_DEVPAR_MIN", false, 50),
            Column(false, "LogDataEntryWRangeMax", "MSG_DEVPAR_MAX", false, 50),
            Column(true, "ExistLogDataEntryM", "MSG_MONITOR_PERIOD_M", false, 50),
            Column(false, "LogDataEntryMRangeMin", "MSG_DEVPAR_MIN", false, 50),
            Column(false, "LogDataEntryMRangeMax", "MSG_DEVPAR_MAX", false, 50)});
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // DeviceParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DeviceParametersForm";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Builds one grid column: a check box or text column named "col" plus the property, with
        /// the language key as Tag and as the first header text. Sorting is off so row indexes keep
        /// matching the shown array.
        /// </summary>
        private static DataGridViewColumn Column(bool check, string property, string key, bool read_only, int width)
        {
            DataGridViewColumn col = check ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
            col.Name = "col" + property;
            col.DataPropertyName = property;
            col.Tag = key;
            col.HeaderText = key;
            col.ReadOnly = read_only;
            col.Width = width;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            return col;
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButtonConfirm;
        private System.Windows.Forms.ToolStripButton toolStripButtonReject;
        private System.Windows.Forms.ToolStripButton toolStripButtonNetwork;
        private System.Windows.Forms.ToolStripButton toolStripButtonAddRegister;
        private System.Windows.Forms.ToolStripButton toolStripButtonRemoveRegister;
        private System.Windows.Forms.DataGridView dataGridView1;

        #endregion
    }

    /// <summary>
    /// Asks a new register of a custom device type: address, type and description. OK closes it only
    /// when every field is filled and the type has no register of that type at that address.
    /// </summary>
    public class AddRegisterForm : Form
    {
        /// <summary>
        /// The device type name, used to look for a register that already exists.
        /// </summary>
        private string device_name;

        public AddRegisterForm(string device_name)
        {
            InitializeComponent();
            this.device_name = device_name;
            comboBoxType.Items.AddRange(Enum.GetNames(typeof(DeviceRegisterType)));
            // Enum.GetNames lists names by value, so with values running 0, 1, 2 and on, an index
            // equals its enum value; this line and RegisterType rely on that.
            comboBoxType.SelectedIndex = (int)DeviceRegisterType.RW_WORD;
            Utility.UpdateTextUI(this);
        }

        public int RegisterAddress { get; private set; }

        /// <summary>
        /// A DeviceRegisterType value.
        /// </summary>
        public int RegisterType
        {
            get { return comboBoxType.SelectedIndex; }
        }

        public string RegisterDescription
        {
            get { return textBoxDescription.Text.Trim(); }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ushort addr;
            // Checks stop at the first failure: empty fields, then an address outside 0..65535,
            // then a register of the same type and address already present in this device type.
            string err = "";
            if (textBoxAddress.Text.Trim() == "" || RegisterDescription == "")
                err = "MSG_DEVPAR_ERROR_EMPTY_FIELD";
            else if (!ushort.TryParse(textBoxAddress.Text.Trim(), out addr))
                err = "MSG_DEVPAR_ERROR_ADDRESS";
            else if (DeviceArchiveManager.DeviceRegisterExist(device_name, DeviceRegisterDescriptor.CreateIdentifier(RegisterType, addr)))
                err = "MSG_DEVPAR_ERROR_EXISTING_REGISTER";
            else
                RegisterAddress = addr;
            labelError.Text = LanguageManager.Get(err);
            // The dialog closes only when no check failed, the only path on which RegisterAddress
            // is set.
            if (err == "")
                DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelAddress = new System.Windows.Forms.Label();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.labelType = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelAddress
            // 
            this.labelAddress.Location = new System.Drawing.Point(12, 15);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(90, 20);
            this.labelAddress.Tag = "MSG_DEVPAR_ADDRESS";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new System.Drawing.Point(110, 12);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new System.Drawing.Size(80, 20);
            // 
            // labelType
            // 
            this.labelType.Location = new System.Drawing.Point(12, 45);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(90, 20);
            this.labelType.Tag = "MSG_DEVPAR_TYPE";
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Location = new System.Drawing.Point(110, 42);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(120, 21);
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(12, 75);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(90, 20);
            this.labelDescription.Tag = "MSG_DEVPAR_DESCRIPTION";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(110, 72);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(250, 20);
            // 
            // labelError
            // 
            this.labelError.ForeColor = System.Drawing.Color.Red;
            this.labelError.Location = new System.Drawing.Point(12, 102);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(348, 30);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(204, 138);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Tag = "MSG_OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(285, 138);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Tag = "MSG_BUTTON_CANCEL";
            // 
            // AddRegisterForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(372, 173);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.labelAddress, this.textBoxAddress, this.labelType, this.comboBoxType,
            this.labelDescription, this.textBoxDescription, this.labelError, this.buttonOK, this.buttonCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddRegisterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_DEVPAR_ADD_REGISTER";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }
}
