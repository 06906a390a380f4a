namespace DradaVia.SourceLinks {
    partial class HwOptionsCtrl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.lblKeywords = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblKeywordSfx = new System.Windows.Forms.Label();
            this.lblValueType = new System.Windows.Forms.Label();
            this.lblUrlExe = new System.Windows.Forms.Label();
            this.lblArgs = new System.Windows.Forms.Label();
            this.lblBehavior = new System.Windows.Forms.Label();
            this.lblPlugin = new System.Windows.Forms.Label();
            this._linkNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._keywordColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._urlColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._lstLinks = new System.Windows.Forms.ListView();
            this._txtKeywords = new System.Windows.Forms.TextBox();
            this._txtName = new System.Windows.Forms.TextBox();
            this._txtUrlExe = new System.Windows.Forms.TextBox();
            this._txtArgs = new System.Windows.Forms.TextBox();
            this._txtKeywordSfx = new System.Windows.Forms.TextBox();
            this._btnAddLink = new System.Windows.Forms.Button();
            this._btnDelLink = new System.Windows.Forms.Button();
            this._cboDataType = new System.Windows.Forms.ComboBox();
            this._cboBehavior = new System.Windows.Forms.ComboBox();
            this._cboPlugin = new System.Windows.Forms.ComboBox();
            this._btnPluginConfig = new System.Windows.Forms.Button();
            this._cbEnable = new System.Windows.Forms.CheckBox();
            this._cbLinkEnabled = new System.Windows.Forms.CheckBox();
            this.formGrid = new System.Windows.Forms.TableLayoutPanel();
            this.formGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblKeywords
            // 
            this.lblKeywords.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblKeywords.AutoSize = true;
            this.lblKeywords.Enabled = false;
            this.lblKeywords.Location = new System.Drawing.Point(0, 37);
            this.lblKeywords.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblKeywords.Name = "lblKeywords";
            this.lblKeywords.Size = new System.Drawing.Size(48, 13);
            this.lblKeywords.TabIndex = 3;
            this.lblKeywords.Text = "(in code)";
            // 
            // lblName
            // 
            this.lblName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblName.AutoSize = true;
            this.lblName.Enabled = false;
            this.lblName.Location = new System.Drawing.Point(0, 8);
            this.lblName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(35, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "&Name";
            // 
            // lblKeywordSfx
            // 
            this.lblKeywordSfx.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblKeywordSfx.AutoSize = true;
            this.lblKeywordSfx.Enabled = false;
            this.lblKeywordSfx.Location = new System.Drawing.Point(188, 37);
            this.lblKeywordSfx.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblKeywordSfx.Name = "lblKeywordSfx";
            this.lblKeywordSfx.Size = new System.Drawing.Size(44, 13);
            this.lblKeywordSfx.TabIndex = 5;
            this.lblKeywordSfx.Text = "&Suffixes";
            // 
            // lblValueType
            // 
            this.lblValueType.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblValueType.AutoSize = true;
            this.lblValueType.Enabled = false;
            this.lblValueType.Location = new System.Drawing.Point(299, 37);
            this.lblValueType.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblValueType.Name = "lblValueType";
            this.lblValueType.Size = new System.Drawing.Size(34, 13);
            this.lblValueType.TabIndex = 7;
            this.lblValueType.Text = "&Value";
            // 
            // lblUrlExe
            // 
            this.lblUrlExe.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblUrlExe.AutoSize = true;
            this.lblUrlExe.Enabled = false;
            this.lblUrlExe.Location = new System.Drawing.Point(0, 95);
            this.lblUrlExe.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblUrlExe.Name = "lblUrlExe";
            this.lblUrlExe.Size = new System.Drawing.Size(58, 13);
            this.lblUrlExe.TabIndex = 11;
            this.lblUrlExe.Text = "&URL / Exe";
            // 
            // lblArgs
            // 
            this.lblArgs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblArgs.AutoSize = true;
            this.lblArgs.Enabled = false;
            this.lblArgs.Location = new System.Drawing.Point(0, 124);
            this.lblArgs.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblArgs.Name = "lblArgs";
            this.lblArgs.Size = new System.Drawing.Size(49, 13);
            this.lblArgs.TabIndex = 13;
            this.lblArgs.Text = "E&xe Args";
            // 
            // lblBehavior
            // 
            this.lblBehavior.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblBehavior.AutoSize = true;
            this.lblBehavior.Enabled = false;
            this.lblBehavior.Location = new System.Drawing.Point(0, 66);
            this.lblBehavior.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblBehavior.Name = "lblBehavior";
            this.lblBehavior.Size = new System.Drawing.Size(49, 13);
            this.lblBehavior.TabIndex = 9;
            this.lblBehavior.Text = "&Behavior";
            // 
            // lblPlugin
            // 
            this.lblPlugin.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPlugin.AutoSize = true;
            this.lblPlugin.Enabled = false;
            this.lblPlugin.Location = new System.Drawing.Point(0, 155);
            this.lblPlugin.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.lblPlugin.Name = "lblPlugin";
            this.lblPlugin.Size = new System.Drawing.Size(39, 13);
            this.lblPlugin.TabIndex = 15;
            this.lblPlugin.Text = "&Plug-in";
            // 
            // _linkNameColumnHeader
            // 
            this._linkNameColumnHeader.Text = "Name";
            this._linkNameColumnHeader.Width = 120;
            // 
            // _keywordColumnHeader
            // 
            this._keywordColumnHeader.Text = "Keywords";
            this._keywordColumnHeader.Width = 120;
            // 
            // _urlColumnHeader
            // 
            this._urlColumnHeader.Text = "URL";
            this._urlColumnHeader.Width = 220;
            // 
            // _lstLinks
            // 
            this._lstLinks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._lstLinks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._linkNameColumnHeader,
            this._keywordColumnHeader,
            this._urlColumnHeader});
            this._lstLinks.FullRowSelect = true;
            this._lstLinks.GridLines = true;
            this._lstLinks.HideSelection = false;
            this._lstLinks.Location = new System.Drawing.Point(0, 23);
            this._lstLinks.MultiSelect = false;
            this._lstLinks.Name = "_lstLinks";
            this._lstLinks.ShowItemToolTips = true;
            this._lstLinks.Size = new System.Drawing.Size(416, 49);
            this._lstLinks.TabIndex = 1;
            this._lstLinks.UseCompatibleStateImageBehavior = false;
            this._lstLinks.View = System.Windows.Forms.View.Details;
            this._lstLinks.VirtualMode = true;
            this._lstLinks.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this._lstLinks_RetrieveVirtualItem);
            this._lstLinks.SelectedIndexChanged += new System.EventHandler(this._lstLinks_SelectedIndexChanged);
            // 
            // _txtKeywords
            // 
            this._txtKeywords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._txtKeywords.Enabled = false;
            this._txtKeywords.Location = new System.Drawing.Point(63, 33);
            this._txtKeywords.Margin = new System.Windows.Forms.Padding(0);
            this._txtKeywords.Name = "_txtKeywords";
            this._txtKeywords.Size = new System.Drawing.Size(125, 20);
            this._txtKeywords.TabIndex = 4;
            this._txtKeywords.TextChanged += new System.EventHandler(this._txtKeywords_TextChanged);
            // 
            // _txtName
            // 
            this._txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.SetColumnSpan(this._txtName, 4);
            this._txtName.Enabled = false;
            this._txtName.Location = new System.Drawing.Point(63, 4);
            this._txtName.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this._txtName.Name = "_txtName";
            this._txtName.Size = new System.Drawing.Size(268, 20);
            this._txtName.TabIndex = 1;
            // 
            // _txtUrlExe
            // 
            this._txtUrlExe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.SetColumnSpan(this._txtUrlExe, 5);
            this._txtUrlExe.Enabled = false;
            this._txtUrlExe.Location = new System.Drawing.Point(63, 91);
            this._txtUrlExe.Margin = new System.Windows.Forms.Padding(0);
            this._txtUrlExe.Name = "_txtUrlExe";
            this._txtUrlExe.Size = new System.Drawing.Size(353, 20);
            this._txtUrlExe.TabIndex = 12;
            // 
            // _txtArgs
            // 
            this._txtArgs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.SetColumnSpan(this._txtArgs, 5);
            this._txtArgs.Enabled = false;
            this._txtArgs.Location = new System.Drawing.Point(63, 120);
            this._txtArgs.Margin = new System.Windows.Forms.Padding(0);
            this._txtArgs.Name = "_txtArgs";
            this._txtArgs.Size = new System.Drawing.Size(353, 20);
            this._txtArgs.TabIndex = 14;
            // 
            // _txtKeywordSfx
            // 
            this._txtKeywordSfx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._txtKeywordSfx.Enabled = false;
            this._txtKeywordSfx.Location = new System.Drawing.Point(235, 33);
            this._txtKeywordSfx.Margin = new System.Windows.Forms.Padding(0);
            this._txtKeywordSfx.Name = "_txtKeywordSfx";
            this._txtKeywordSfx.Size = new System.Drawing.Size(64, 20);
            this._txtKeywordSfx.TabIndex = 6;
            // 
            // _btnAddLink
            // 
            this._btnAddLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnAddLink.Location = new System.Drawing.Point(0, 79);
            this._btnAddLink.Name = "_btnAddLink";
            this._btnAddLink.Size = new System.Drawing.Size(79, 24);
            this._btnAddLink.TabIndex = 2;
            this._btnAddLink.Text = "&Add";
            this._btnAddLink.UseVisualStyleBackColor = true;
            this._btnAddLink.Click += new System.EventHandler(this._btnAddLink_Click);
            // 
            // _btnDelLink
            // 
            this._btnDelLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._btnDelLink.Enabled = false;
            this._btnDelLink.Location = new System.Drawing.Point(85, 79);
            this._btnDelLink.Name = "_btnDelLink";
            this._btnDelLink.Size = new System.Drawing.Size(79, 24);
            this._btnDelLink.TabIndex = 3;
            this._btnDelLink.Text = "&Remove";
            this._btnDelLink.UseVisualStyleBackColor = true;
            this._btnDelLink.Click += new System.EventHandler(this._btnDelLink_Click);
            // 
            // _cboDataType
            // 
            this._cboDataType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this._cboDataType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboDataType.Enabled = false;
            this._cboDataType.FormattingEnabled = true;
            this._cboDataType.Items.AddRange(new object[] {
            "Number",
            "String"});
            this._cboDataType.Location = new System.Drawing.Point(336, 33);
            this._cboDataType.Margin = new System.Windows.Forms.Padding(0);
            this._cboDataType.Name = "_cboDataType";
            this._cboDataType.Size = new System.Drawing.Size(80, 21);
            this._cboDataType.TabIndex = 8;
            // 
            // _cboBehavior
            // 
            this._cboBehavior.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.SetColumnSpan(this._cboBehavior, 5);
            this._cboBehavior.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboBehavior.Enabled = false;
            this._cboBehavior.FormattingEnabled = true;
            this._cboBehavior.Items.AddRange(new object[] {
            "Open URL in External Browser",
            "Open URL in Internal Browser",
            "Shell Execute"});
            this._cboBehavior.Location = new System.Drawing.Point(63, 62);
            this._cboBehavior.Margin = new System.Windows.Forms.Padding(0);
            this._cboBehavior.Name = "_cboBehavior";
            this._cboBehavior.Size = new System.Drawing.Size(353, 21);
            this._cboBehavior.TabIndex = 10;
            this._cboBehavior.SelectedValueChanged += new System.EventHandler(this._cboBehavior_SelectedValueChanged);
            // 
            // _cboPlugin
            // 
            this._cboPlugin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.SetColumnSpan(this._cboPlugin, 2);
            this._cboPlugin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboPlugin.Enabled = false;
            this._cboPlugin.FormattingEnabled = true;
            this._cboPlugin.Items.AddRange(new object[] {
            "None"});
            this._cboPlugin.Location = new System.Drawing.Point(63, 151);
            this._cboPlugin.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this._cboPlugin.Name = "_cboPlugin";
            this._cboPlugin.Size = new System.Drawing.Size(167, 21);
            this._cboPlugin.TabIndex = 16;
            this._cboPlugin.SelectedValueChanged += new System.EventHandler(this._cboPlugin_SelectedValueChanged);
            // 
            // _btnPluginConfig
            // 
            this._btnPluginConfig.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left);
            this.formGrid.SetColumnSpan(this._btnPluginConfig, 2);
            this._btnPluginConfig.Enabled = false;
            this._btnPluginConfig.Location = new System.Drawing.Point(235, 149);
            this._btnPluginConfig.Margin = new System.Windows.Forms.Padding(0);
            this._btnPluginConfig.Name = "_btnPluginConfig";
            this._btnPluginConfig.Size = new System.Drawing.Size(79, 24);
            this._btnPluginConfig.TabIndex = 17;
            this._btnPluginConfig.Text = "&Configure";
            this._btnPluginConfig.UseVisualStyleBackColor = true;
            this._btnPluginConfig.Click += new System.EventHandler(this._btnPluginConfig_Click);
            // 
            // _cbEnable
            // 
            this._cbEnable.AutoSize = true;
            this._cbEnable.Location = new System.Drawing.Point(0, 0);
            this._cbEnable.Margin = new System.Windows.Forms.Padding(0);
            this._cbEnable.Name = "_cbEnable";
            this._cbEnable.Size = new System.Drawing.Size(124, 17);
            this._cbEnable.TabIndex = 0;
            this._cbEnable.Text = "&Enable Source Links";
            this._cbEnable.UseVisualStyleBackColor = true;
            // 
            // _cbLinkEnabled
            // 
            this._cbLinkEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this._cbLinkEnabled.AutoSize = true;
            this._cbLinkEnabled.Enabled = false;
            this._cbLinkEnabled.Location = new System.Drawing.Point(336, 6);
            this._cbLinkEnabled.Margin = new System.Windows.Forms.Padding(0);
            this._cbLinkEnabled.Name = "_cbLinkEnabled";
            this._cbLinkEnabled.Size = new System.Drawing.Size(65, 17);
            this._cbLinkEnabled.TabIndex = 2;
            this._cbLinkEnabled.Text = "Enable&d";
            this._cbLinkEnabled.UseVisualStyleBackColor = true;
            // 
            // formGrid
            // 
            this.formGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.formGrid.ColumnCount = 6;
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 63F));
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.formGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.formGrid.Controls.Add(this.lblName, 0, 0);
            this.formGrid.Controls.Add(this._txtName, 1, 0);
            this.formGrid.Controls.Add(this._cbLinkEnabled, 5, 0);
            this.formGrid.Controls.Add(this.lblKeywords, 0, 1);
            this.formGrid.Controls.Add(this._txtKeywords, 1, 1);
            this.formGrid.Controls.Add(this.lblKeywordSfx, 2, 1);
            this.formGrid.Controls.Add(this._txtKeywordSfx, 3, 1);
            this.formGrid.Controls.Add(this.lblValueType, 4, 1);
            this.formGrid.Controls.Add(this._cboDataType, 5, 1);
            this.formGrid.Controls.Add(this.lblBehavior, 0, 2);
            this.formGrid.Controls.Add(this._cboBehavior, 1, 2);
            this.formGrid.Controls.Add(this.lblUrlExe, 0, 3);
            this.formGrid.Controls.Add(this._txtUrlExe, 1, 3);
            this.formGrid.Controls.Add(this.lblArgs, 0, 4);
            this.formGrid.Controls.Add(this._txtArgs, 1, 4);
            this.formGrid.Controls.Add(this.lblPlugin, 0, 5);
            this.formGrid.Controls.Add(this._cboPlugin, 1, 5);
            this.formGrid.Controls.Add(this._btnPluginConfig, 3, 5);
            this.formGrid.Location = new System.Drawing.Point(0, 106);
            this.formGrid.Margin = new System.Windows.Forms.Padding(0);
            this.formGrid.Name = "formGrid";
            this.formGrid.RowCount = 6;
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.formGrid.Size = new System.Drawing.Size(416, 178);
            this.formGrid.TabIndex = 4;
            // 
            // HwOptionsCtrl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this._cbEnable);
            this.Controls.Add(this._lstLinks);
            this.Controls.Add(this._btnAddLink);
            this.Controls.Add(this._btnDelLink);
            this.Controls.Add(this.formGrid);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HwOptionsCtrl";
            this.Size = new System.Drawing.Size(416, 290);
            this.formGrid.ResumeLayout(false);
            this.formGrid.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblKeywords;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblKeywordSfx;
        private System.Windows.Forms.Label lblValueType;
        private System.Windows.Forms.Label lblUrlExe;
        private System.Windows.Forms.Label lblArgs;
        private System.Windows.Forms.Label lblBehavior;
        private System.Windows.Forms.Label lblPlugin;
        private System.Windows.Forms.ListView _lstLinks;
        private System.Windows.Forms.TextBox _txtKeywords;
        private System.Windows.Forms.TextBox _txtName;
        private System.Windows.Forms.TextBox _txtUrlExe;
        private System.Windows.Forms.TextBox _txtArgs;
        private System.Windows.Forms.TextBox _txtKeywordSfx;
        private System.Windows.Forms.Button _btnAddLink;
        private System.Windows.Forms.Button _btnDelLink;
        private System.Windows.Forms.ComboBox _cboDataType;
        private System.Windows.Forms.ComboBox _cboBehavior;
        private System.Windows.Forms.ComboBox _cboPlugin;
        private System.Windows.Forms.Button _btnPluginConfig;
        private System.Windows.Forms.ColumnHeader _linkNameColumnHeader;
        private System.Windows.Forms.ColumnHeader _keywordColumnHeader;
        private System.Windows.Forms.ColumnHeader _urlColumnHeader;
        private System.Windows.Forms.CheckBox _cbEnable;
        private System.Windows.Forms.CheckBox _cbLinkEnabled;
        private System.Windows.Forms.TableLayoutPanel formGrid;
    }
}
