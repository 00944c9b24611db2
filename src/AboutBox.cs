/*
 * Dialog that shows the product name, the running assembly's version and the two configuration
 * versions reported by ConfigManager. Each label's text is built from the language key stored in
 * its Tag, followed by the value.
 */
using System;
using System.Windows.Forms;

namespace ZMonitor
{
    /// <summary>
    /// The program's version and the versions of its configuration file.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            // InitializeComponent must run first, because it creates the controls and sets the Tag
            // keys that the lines below translate.
            InitializeComponent();
            labelVersion.Text = LanguageManager.Get((string)labelVersion.Tag) + ": " + GetType().Assembly.GetName().Version;
            labelConfigFileVersion.Text = LanguageManager.Get((string)labelConfigFileVersion.Tag) + ": " + ConfigManager.ConfigFileVersion;
            labelConfigContentVersion.Text = LanguageManager.Get((string)labelConfigContentVersion.Tag) + ": " + ConfigManager.ConfigContentVersion;
            buttonOK.Text = LanguageManager.Get((string)buttonOK.Tag);
            Text = LanguageManager.Get((string)Tag);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelProduct = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelConfigFileVersion = new System.Windows.Forms.Label();
            this.labelConfigContentVersion = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProduct
            // 
            this.labelProduct.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14F, System.Drawing.FontStyle.Bold);
            this.labelProduct.Location = new System.Drawing.Point(12, 12);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new System.Drawing.Size(316, 28);
            this.labelProduct.Text = "ZMonitor";
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 50);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(316, 20);
            this.labelVersion.Tag = "MSG_ABOUT_VERSION";
            // 
            // labelConfigFileVersion
            // 
            this.labelConfigFileVersion.Location = new System.Drawing.Point(12, 74);
            this.labelConfigFileVersion.Name = "labelConfigFileVersion";
            this.labelConfigFileVersion.Size = new System.Drawing.Size(316, 20);
            this.labelConfigFileVersion.Tag = "MSG_ABOUT_CONFIG_FILE_VERSION";
            // 
            // labelConfigContentVersion
            // 
            this.labelConfigContentVersion.Location = new System.Drawing.Point(12, 98);
            this.labelConfigContentVersion.Name = "labelConfigContentVersion";
            this.labelConfigContentVersion.Size = new System.Drawing.Size(316, 20);
            this.labelConfigContentVersion.Tag = "MSG_ABOUT_CONFIG_CONTENT_VERSION";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(253, 130);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 25);
            this.buttonOK.Tag = "MSG_OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonOK;
            this.ClientSize = new System.Drawing.Size(340, 167);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.labelProduct, this.labelVersion, this.labelConfigFileVersion, this.labelConfigContentVersion, this.buttonOK});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "MSG_MENU_INFO";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelProduct;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelConfigFileVersion;
        private System.Windows.Forms.Label labelConfigContentVersion;
        private System.Windows.Forms.Button buttonOK;

        #endregion
    }
}
