/*
 * A Windows Forms pane that edits an HwOptions object: one global enable flag plus a list of link
 * entries shown in a virtual ListView. Init stores the options, rebuilds the plug-in combo from
 * SourceLinkManager.Plugins and sizes the list. Selecting a row loads its HwLinkOptions into the
 * edit fields through LoadLinkItem and remembers that row in _lvItemBeingEdited. CommitEdits
 * writes the fields back into that entry, clears and disables them, and redraws the list; it runs
 * before every selection change, add, remove and in Apply, so an edit is saved before the fields
 * are reused. RefreshLinkBehavior rearranges the behavior, URL and argument fields according to
 * the chosen plug-in's flags, and the keywords box switches between a keyword layout and a regex
 * layout as its text changes.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using VAOpsWinForms;

namespace DradaVia.SourceLinks {
    public partial class HwOptionsCtrl : UserControl {
        
        //===========================================================================================
        // pane - local variables, nested types
        //===========================================================================================

        private HwOptions    _options;
        /// <summary>
        /// The row whose entry currently fills the edit fields, or null when nothing is loaded;
        /// CommitEdits reads it and resets it to null, so a second call does nothing.
        /// </summary>
        private ListViewItem _lvItemBeingEdited;
        /// <summary>
        /// One binding per edit field and its caption, released in OnHandleDestroyed.
        /// </summary>
        private List<EnabledLabelBinding> _labelBindings;
        /// <summary>
        /// Set by the first UpdateList so column widths are measured only once.
        /// </summary>
        private bool _autoResizedColumns = false;

        /// <summary>
        /// Keeps a label's Enabled state equal to its control's by listening to EnabledChanged, so
        /// callers only have to enable or disable the control itself.
        /// </summary>
        private class EnabledLabelBinding : IDisposable {
            private System.Windows.Forms.Control _control;
            private Label _label;

            public EnabledLabelBinding(System.Windows.Forms.Control control, Label label) {
                    _control = control;
                    _label = label;
                _control.EnabledChanged += control_EnabledChanged;
            }

            void control_EnabledChanged(object sender, EventArgs e) {
                _label.Enabled = _control.Enabled;
            }

            #region IDisposable Members

            /// <summary>
            /// Unsubscribes so the control no longer references this binding; a second call finds
            /// _control null and skips the unsubscribe.
            /// </summary>
            public void Dispose()
            {
                if (_control != null) {
                    _control.EnabledChanged -= control_EnabledChanged;
                    _control = null;
                }
                _label = null;
            }

            #endregion

      }

      //===========================================================================================
      // ctor
      //===========================================================================================
      
      public HwOptionsCtrl() {
         InitializeComponent();
         // The designer text is replaced here because SetKeywordMode and EnableControls compare
         // against this exact string to tell which layout is showing.
         lblKeywords.Text = "&Keywords";

            // The designer starts every field disabled, and these bindings make each caption grey
            // out and return together with its field.
            _labelBindings = new List<EnabledLabelBinding>();
            _labelBindings.Add(new EnabledLabelBinding(_txtArgs, lblArgs));
            _labelBindings.Add(new EnabledLabelBinding(_txtName, lblName));
            _labelBindings.Add(new EnabledLabelBinding(_txtKeywords, lblKeywords));
            _labelBindings.Add(new EnabledLabelBinding(_txtKeywordSfx, lblKeywordSfx));
            _labelBindings.Add(new EnabledLabelBinding(_cboDataType, lblValueType));
            _labelBindings.Add(new EnabledLabelBinding(_txtUrlExe, lblUrlExe));
            _labelBindings.Add(new EnabledLabelBinding(_cboBehavior, lblBehavior));
            _labelBindings.Add(new EnabledLabelBinding(_cboPlugin, lblPlugin));
      }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // The list is set to null after disposal, so a later call skips this block.
            if (_labelBindings != null) {
                foreach (var binding in _labelBindings) {
                    binding.Dispose();
                }
                _labelBindings.Clear();
                _labelBindings = null;
            }
            base.OnHandleDestroyed(e);
        }
        //===========================================================================================
        // pane - public functions
        //===========================================================================================

      //-------------------------------------------
      public void Init(HwOptions options)
      {
         _options = options;

         // With null options the global checkbox keeps its current state.
         if (_options != null) {
            _cbEnable.Checked = _options.Enabled;
         }

         // The combo is rebuilt so index 0 is always "None" and index i above 0 is Plugins[i - 1];
         // _btnPluginConfig_Click and RefreshLinkBehavior depend on this mapping.
         _cboPlugin.Items.Clear();
         _cboPlugin.Items.Add("None");

         if (SourceLinkManager.Plugins != null) {
            foreach (IPlugin plugin in SourceLinkManager.Plugins) {
               _cboPlugin.Items.Add(plugin.Name);
            }
         }

         // Sizes the virtual list to the entry count and clears any selection.
         UpdateList();
      }

      /// <summary>
      /// Maps each control, and the caption beside it, to the name of its help page on the hosting
      /// page.
      /// </summary>
      public void SetHTMLHelp(VaOpsPage page) {
         page.SetHelpForControl(this._cbEnable, "Enable.html");
         page.SetHelpForControl(this._lstLinks, "List.html");
         page.SetHelpForControl(this._cbLinkEnabled, "EnableLink.html");
         page.SetHelpForControl(this._btnAddLink, "Add.html");
         page.SetHelpForControl(this._btnDelLink, "Remove.html");
         page.SetHelpForControl(this.lblName, "Name.html");
         page.SetHelpForControl(this._txtName, "Name.html");
         page.SetHelpForControl(this.lblKeywords, "Keywords.html");
         page.SetHelpForControl(this._txtKeywords, "Keywords.html");
         page.SetHelpForControl(this.lblKeywordSfx, "Suffixes.html");
         page.SetHelpForControl(this._txtKeywordSfx, "Suffixes.html");
         page.SetHelpForControl(this.lblValueType, "Value.html");
         page.SetHelpForControl(this._cboDataType, "Value.html");
         page.SetHelpForControl(this.lblBehavior, "Behavior.html");
         page.SetHelpForControl(this._cboBehavior, "Behavior.html");
         page.SetHelpForControl(this.lblUrlExe, "UrlExe.html");
         page.SetHelpForControl(this._txtUrlExe, "UrlExe.html");
         page.SetHelpForControl(this.lblArgs, "ExeArgs.html");
         page.SetHelpForControl(this._txtArgs, "ExeArgs.html");
         page.SetHelpForControl(this.lblPlugin, "Plugin.html");
         page.SetHelpForControl(this._cboPlugin, "Plugin.html");
         page.SetHelpForControl(this._btnPluginConfig, "PluginConfig.html");
      }

      //-------------------------------------------
      public void Apply() {
         // The global flag is written only when options exist; pending edits to the loaded entry
         // are committed afterwards either way.
         if (_options != null) {
            _options.Enabled = _cbEnable.Checked;
         }
         CommitEdits();
      }

      //===========================================================================================
      // pane - event handlers
      //===========================================================================================

      //-------------------------------------------
      // virtual list view event
      private void _lstLinks_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {
         // Rows are built on demand; an index at or past LinksCount leaves e.Item untouched.
         if (e.ItemIndex < _options.LinksCount) {
            if (e.Item == null) {
               e.Item = new ListViewItem(new string[4]);
            }

            HwLinkOptions linkOption = _options.GetLinkOptions(e.ItemIndex);
            // The entry is kept in Tag, which LoadLinkItem, CommitEdits and the remove handler
            // read back.
            e.Item.Tag = linkOption;
            e.Item.Text = linkOption.Name;
            // Disabled links are drawn in the system gray text colour.
            e.Item.ForeColor = linkOption.Enabled ? _lstLinks.ForeColor : Color.FromKnownColor(KnownColor.GrayText);
            e.Item.SubItems[1].Text = linkOption.Keywords;
            e.Item.SubItems[2].Text = linkOption.UrlExe;
            // The URL column shows the URL followed by the arguments, separated by a space, only
            // when there are arguments; for example UrlExe "notepad.exe" with Args "a.txt" shows
            // "notepad.exe a.txt".
            if (linkOption.Args.Length > 0) {
               e.Item.SubItems[2].Text += " " + linkOption.Args;
            }
         }
      }

      //-------------------------------------------
      // list view item click
      private void _lstLinks_SelectedIndexChanged(object sender, EventArgs e) {
         // Committing first saves the previously loaded entry before the fields are filled with
         // the new one.
         CommitEdits();

         ListViewItem item = GetSelectedItem();
         // Remove is available only while a row is selected.
         _btnDelLink.Enabled = item != null;

         if (item != null) {
            LoadLinkItem(item);
         }
      }

      //-------------------------------------------
      private void _btnAddLink_Click(object sender, EventArgs e) {
         CommitEdits();

         // The new entry is appended, so after UpdateList it is the last row; selecting it below
         // fires SelectedIndexChanged, which loads it into the fields.
         var newItem = new HwLinkOptions();
         newItem.Name = "new item";
         _options.AddLinks(new HwLinkOptions[]{ newItem });

         UpdateList();

         // the user should be able to change the name at this point
         _lstLinks.Items[_options.LinksCount - 1].Selected = true;
         _txtName.Select();
      }

      //-------------------------------------------
      private void _btnDelLink_Click(object sender, EventArgs e) {
         // The selection is read before CommitEdits because CommitEdits calls UpdateList, which
         // clears the selection.
         ListViewItem selectedItem = GetSelectedItem();

         CommitEdits();

         if (selectedItem != null) {
            HwLinkOptions linkOption = selectedItem.Tag as HwLinkOptions;
            // The entry is removed by the object stored in the row's Tag, not by row index.
            _options.RemoveLink(linkOption);
            UpdateList();
         }
      }
      
      //-------------------------------------------
      private void _cboBehavior_SelectedValueChanged(object sender, EventArgs e) {
         // The combo index is cast straight to the enum, so the combo's item order must match the
         // enum's; arguments are editable only for Shell Execute.
         var linkBehavior = (HwLinkOptions.LinkBehavior)_cboBehavior.SelectedIndex;
         _txtArgs.Enabled = linkBehavior == HwLinkOptions.LinkBehavior.ShellExecute;
      }

      //-------------------------------------------
      private void _btnPluginConfig_Click(object sender, EventArgs e) {
         // Index 0 is "None", so plug-in combo index i maps to Plugins[i - 1]; the layout is
         // refreshed after Configure so the fields show what the plug-in reports afterwards, and
         // any exception from either call is swallowed.
         if (_cboPlugin.SelectedIndex > 0) {
            try {
               SourceLinkManager.Plugins[_cboPlugin.SelectedIndex - 1].Configure();
               RefreshLinkBehavior(null);
            }
            catch {
               // ignore
            }
         }
      }

      //===========================================================================================
      // pane - private functions
      //===========================================================================================

      //-------------------------------------------
      private String BehaviorString(HwLinkOptions.LinkBehavior behavior) {
         // The strings match the designer's behavior items in enum order; an unlisted value
         // returns an empty string.
         switch(behavior) {
            case HwLinkOptions.LinkBehavior.OpenInExtBrowser: return "Open URL in External Browser"; 
            case HwLinkOptions.LinkBehavior.OpenInIntBrowser: return "Open URL in Internal Browser";
            case HwLinkOptions.LinkBehavior.ShellExecute: return "Shell Execute";
         }
         return String.Empty;
      }

      private String PluginDefinedStr {
          get { return "Overridden by plugin"; }
      }


      /// <summary>
      /// A null item means the selected row is used; with no entry there is nothing to lay out and
      /// the fields are left as they are.
      /// </summary>
      private void RefreshLinkBehavior(ListViewItem item = null) {
          // The previous behavior is remembered before the combo is rebuilt; Max turns -1 (nothing
          // selected) into 0, the first behavior.
          int lastBehaviorIndex = Math.Max(0, _cboBehavior.SelectedIndex);

          ListViewItem linkItem = item == null ? GetSelectedItem() : item;
         HwLinkOptions linkOption = linkItem == null ? null : (linkItem.Tag as HwLinkOptions);
         if (linkOption == null) {
            return;
         }

         // The Configure button is turned on again below only for a plug-in that reports the
         // Configurable flag.
         _btnPluginConfig.Enabled = false;
          // Rebuilds all three behaviors and reselects the remembered one; setting SelectedIndex
          // fires _cboBehavior_SelectedValueChanged, and the explicit enable of the arguments box
          // that follows gives the same result whatever that handler did.
          Action showDefaultLayout = () =>
              {
             _cboBehavior.Items.Clear();
             _cboBehavior.Items.AddRange(new object[]{
               BehaviorString(HwLinkOptions.LinkBehavior.OpenInExtBrowser),
               BehaviorString(HwLinkOptions.LinkBehavior.OpenInIntBrowser),
               BehaviorString(HwLinkOptions.LinkBehavior.ShellExecute)});
             _cboBehavior.SelectedIndex = lastBehaviorIndex;
             _cboBehavior.Enabled = true;
             _txtUrlExe.Enabled = _cboPlugin.SelectedIndex >= 0;
             _txtArgs.Enabled = _txtUrlExe.Enabled && lastBehaviorIndex == (int)HwLinkOptions.LinkBehavior.ShellExecute;
             // The args stay in the field while it is disabled, so choosing Shell Execute
             // afterwards (as LoadLinkItem does) finds them there.
             _txtArgs.Text = linkOption.Args;
             // Restoring the stored URL here replaces any "Overridden by plugin" text left by an
             // earlier plug-in layout.
             _txtUrlExe.Text = _txtUrlExe.Enabled ? linkOption.UrlExe : String.Empty;
          };

         // "None" gets the default layout; index -1, set by EnableControls when the fields are
         // cleared, matches neither branch and leaves the fields unchanged.
         if (_cboPlugin.SelectedIndex == 0) {
              showDefaultLayout();
              return;
         }

         if (_cboPlugin.SelectedIndex > 0) {
            try {
               IPlugin plugin = SourceLinkManager.Plugins[_cboPlugin.SelectedIndex - 1];
               // A null plug-in is treated as having no flags, which leads to the default layout
               // below.
               var flags = plugin == null ? 0 : plugin.Flags;
               _btnPluginConfig.Enabled = flags.HasFlag(PluginFlags.Configurable);
               
               try {
                  // A plugin that sets neither OverrideExecute nor OverrideUrl gets the default layout.
                  if (plugin == null || (!flags.HasFlag(PluginFlags.OverrideExecute) && !flags.HasFlag(PluginFlags.OverrideUrl))) {
                     showDefaultLayout();
                  }
                  else if (flags.HasFlag(PluginFlags.OverrideExecute)) {
                     // For OverrideExecute the plugin decides the behavior, URL and arguments, so
                     // those fields are cleared and locked.
                     _cboBehavior.Items.Clear();
                     // The behavior list is empty here, so -1 is the only valid selection;
                     // CommitEdits later stores it cast to the enum.
                     _cboBehavior.SelectedIndex = -1;
                     _cboBehavior.Enabled = false;
                     _txtArgs.Enabled = false;
                     _txtArgs.Text = PluginDefinedStr;
                     _txtUrlExe.Enabled = false;
                     _txtUrlExe.Text = PluginDefinedStr;
                  }
                  else if (flags.HasFlag(PluginFlags.OverrideUrl)) {
                     _cboBehavior.Items.Clear();
                     _cboBehavior.Items.AddRange(new object[]{
                        BehaviorString(HwLinkOptions.LinkBehavior.OpenInExtBrowser),
                        BehaviorString(HwLinkOptions.LinkBehavior.OpenInIntBrowser)});

                     // An OverrideUrl plugin offers only two behaviors, so a previous Shell Execute
                     // choice at index 2 falls back to 0. For example, lastBehaviorIndex 2 becomes
                     // 0.
                     if(lastBehaviorIndex >= (int)HwLinkOptions.LinkBehavior.ShellExecute || lastBehaviorIndex <= -1) {
                       lastBehaviorIndex = 0;
                     }

                     _cboBehavior.SelectedIndex = lastBehaviorIndex;
                     _cboBehavior.Enabled = true;
                     _txtArgs.Enabled = false;
                     _txtArgs.Text = string.Empty;
                     _txtUrlExe.Enabled = false;
                     try {
                        // The URL is asked from the plug-in with a null argument only for display;
                        // if it throws, the placeholder text is shown instead.
                        _txtUrlExe.Text = plugin.GetUrl(null);
                     }
                     catch {
                        _txtUrlExe.Text = PluginDefinedStr;
                     }
                  }
               }
               catch (Exception) {
                  // Any failure while building a plug-in layout falls back to the default layout;
                  // the outer catch also swallows errors from the Plugins lookup itself.
                  showDefaultLayout();
               }
            }
            catch {
              // ignore
            }
         }
      }

      /// <summary>
      /// Changing the plug-in, including by code in LoadLinkItem and EnableControls, re-lays out
      /// the behavior and URL fields.
      /// </summary>
      private void _cboPlugin_SelectedValueChanged(object sender, EventArgs e) {
         RefreshLinkBehavior(null);
      }

      //-------------------------------------------
      private ListViewItem GetSelectedItem() {
         // Returns the first selected row or null; errors while reading the selection are
         // swallowed and also give null.
         ListViewItem item = null;
         try {
            if (_lstLinks.SelectedIndices.Count > 0) {
               item = _lstLinks.Items[_lstLinks.SelectedIndices[0]];
            }
         }
         catch {
         }
         return item;
      }

      //-------------------------------------------
      private void LoadLinkItem(ListViewItem linkItem) {
         // The edit target is recorded first, so CommitEdits writes the fields back to this row's
         // entry.
         _lvItemBeingEdited = linkItem;
         HwLinkOptions linkOption = linkItem.Tag as HwLinkOptions;

         _cbLinkEnabled.Checked = linkOption.Enabled;
         _txtKeywords.Text = linkOption.Keywords;
         _txtKeywordSfx.Text = linkOption.KeywordSfx;
         _txtName.Text = linkOption.Name;

         // Resetting to -1 makes the later assignment of the stored behavior raise a change event
         // even when it equals the current index.
         _cboBehavior.SelectedIndex = -1; // Force refresh
         _txtUrlExe.Text = linkOption.UrlExe;
         _txtArgs.Text = linkOption.Args;
         // The value type enum is cast straight to the combo index, whose items are "Number" then
         // "String".
         _cboDataType.SelectedIndex = (int)linkOption.ValueType;
         // A plugin name that is not found gives -1, which is clamped to 0 ("None"). The whole name
         // must match, so a plugin whose name starts with it is not taken instead.
         int index = Math.Max(0, _cboPlugin.FindStringExact(linkOption.PluginName));
         // Setting a different plug-in index fires _cboPlugin_SelectedValueChanged, which lays out
         // the fields, and the stored behavior is selected afterwards; when the index is unchanged
         // no event fires, so the layout is refreshed directly.
         if (index != _cboPlugin.SelectedIndex) {
            _cboPlugin.SelectedIndex = index;
            _cboBehavior.SelectedIndex = (int)linkOption.Behavior;
         }
         else {
            RefreshLinkBehavior(linkItem);
         }

         EnableControls(true);
      }
 
      //-------------------------------------------
      internal void CommitEdits() {
         // With no loaded row there is nothing to save.
         if (_lvItemBeingEdited == null) {
            return;
         }

         var linkItem = _lvItemBeingEdited;
         // Cleared before anything else, so if UpdateList or EnableControls below raise events
         // that call CommitEdits again, those calls return at once.
         _lvItemBeingEdited = null;

         HwLinkOptions linkOption = linkItem.Tag as HwLinkOptions;
         if (linkOption != null) {
            linkOption.Enabled = _cbLinkEnabled.Checked;
            linkOption.Keywords = _txtKeywords.Text;
            linkOption.KeywordSfx = _txtKeywordSfx.Text.Trim();
            // A disabled URL or arguments field is saved as empty, so placeholder text such as
            // "Overridden by plugin" is never written into the entry.
            linkOption.UrlExe = _txtUrlExe.Enabled ? _txtUrlExe.Text.Trim() : string.Empty;
            linkOption.Args = _txtArgs.Enabled ? _txtArgs.Text.Trim() : string.Empty;
            linkOption.Name = _txtName.Text.Trim();
            linkOption.Behavior = (HwLinkOptions.LinkBehavior)_cboBehavior.SelectedIndex;
            linkOption.ValueType = (HwLinkOptions.DataValueType)_cboDataType.SelectedIndex;
            // "None", or no plug-in selected, stores an empty plug-in name.
            if (_cboPlugin.SelectedIndex <= 0) {
               linkOption.PluginName = string.Empty;
            }
            else {
               linkOption.PluginName = _cboPlugin.SelectedItem.ToString();
            }

            // A name that is blank after trimming becomes "(name)"; for example "   " is stored as
            // "(name)".
            if (linkOption.Name.Length == 0) {
               linkOption.Name = "(name)";
            }

            // The fields are cleared and disabled first, then the list is redrawn with the saved
            // values.
            EnableControls(false);
            UpdateList();
         }
      }

      //-------------------------------------------
      private void EnableControls(bool enable) {
         try {
            // The keywords handler is detached so clearing the text does not switch layouts
            // through it; the finally block reattaches it even if a step throws.
            _txtKeywords.TextChanged -= _txtKeywords_TextChanged;
            _txtKeywords.Enabled = enable;

            _txtKeywordSfx.Enabled = enable;
            _txtName.Enabled = enable;
            _cbLinkEnabled.Enabled = enable;
            // URL and arguments are only ever enabled by RefreshLinkBehavior, never here.
            if (!enable) {
               _txtUrlExe.Enabled = false;
               _txtArgs.Enabled = false;
            }
            // Behavior stays disabled while no value is chosen, for example after an OverrideExecute
            // plugin cleared the list.
            _cboBehavior.Enabled = _cboBehavior.SelectedIndex >= 0 && enable;
            _cboDataType.Enabled = enable;
            // The plug-in combo stays disabled when it holds only "None".
            _cboPlugin.Enabled = enable && _cboPlugin.Items.Count > 1;

            if (!enable) {
                // The text-changed handler is detached, so the regex layout is undone here
                // explicitly.
                if (!String.Equals(lblKeywords.Text, "&Keywords")) {
                    SetKeywordMode(true);
                }

                // Always reset, even if already disabled
                _txtKeywords.Text = "";
                _txtKeywordSfx.Text = "";
                _txtName.Text = "";
                _txtUrlExe.Text = "";
                _txtArgs.Text = "";
                _cboBehavior.SelectedIndex = -1;
                _cboDataType.SelectedIndex = -1;
                // Index -1 makes RefreshLinkBehavior match neither the "None" nor the plug-in
                // branch, so the cleared fields stay empty.
                _cboPlugin.SelectedIndex = -1;
                _btnPluginConfig.Enabled = false;
            }
         } finally {
             _txtKeywords.TextChanged += _txtKeywords_TextChanged;
         }
      }

      //-------------------------------------------
      private void UpdateList() {
         // The virtual list asks RetrieveVirtualItem again for each row after the size is set and
         // the control is redrawn.
         _lstLinks.VirtualListSize = _options.LinksCount;
         _lstLinks.Refresh();

         _lstLinks.SelectedIndices.Clear();

         // auto-resize column widths - if this is what people wanted
         if (!_autoResizedColumns) {
            AutoResizeColumns(_lstLinks);
            _autoResizedColumns = true;
         }
      }

      //-------------------------------------------
      // unfortunately, .NET 1.1 doesn't provide an easy way to auto-size
      // list view columns based on the text width of their contents.
      // I had to write the weird routine below based on the following Microsoft knowledge base article.
      // http://support.microsoft.com/default.aspx?scid=kb;en-us;319402&Product=cpad

      public static void AutoResizeColumns(ListView lv) {
         // Each column gets the width of its widest text, header or cell, plus 10 pixels; for
         // example a 50-pixel header and an 80-pixel longest cell give 90. Column i reads
         // SubItems[i], so every row needs at least as many subitems as there are columns.
         ListView.ColumnHeaderCollection columns = lv.Columns;
         
         for (int i = 0; i < columns.Count; i++) {
            int colWidth = TextRenderer.MeasureText(columns[i].Text, lv.Font).Width + 10;
            for (int j = 0; j < lv.Items.Count; j++) {
               ListViewItem.ListViewSubItem subItem = lv.Items[j].SubItems[i];
               int itemWidth = TextRenderer.MeasureText(subItem.Text, subItem.Font).Width + 10;
               
               if (itemWidth > colWidth){
                  colWidth = itemWidth;
               }
            }
            columns[i].Width = colWidth;
         }
      }

      //-------------------------------------------
      private void SetKeywordMode(bool keywordMode = false) {
          // False gives the regex layout, where the keywords box spans five columns and the suffix
          // and value controls are hidden; true restores the single-column keyword layout.
          if (!keywordMode) {
              formGrid.SetColumnSpan(_txtKeywords, 5);
              lblKeywords.Text = "Re&gex";
          }
          else {
              formGrid.SetColumnSpan(_txtKeywords, 1);
              lblKeywords.Text = "&Keywords";                    
          }
          lblKeywordSfx.Visible = keywordMode;
          _txtKeywordSfx.Visible = keywordMode;
          lblValueType.Visible = keywordMode;
          _cboDataType.Visible = keywordMode;
      }

      //-------------------------------------------
      // if the keywords start with "RE=" then we switch to RegEx mode
      private void _txtKeywords_TextChanged(object sender, EventArgs e) {
         // normal keyword text box should not have 'RE=' in front of it
         var pattern = SourceLinkManager.ExtractRegexPattern(_txtKeywords.Text);
        // A null pattern means the text is plain keywords; otherwise the label turns red while the
        // pattern does not pass IsValidRegex.
        if (pattern != null) {
            SetKeywordMode(false);
            lblKeywords.ForeColor = SourceLinkManager.IsValidRegex(pattern) ?
              SystemColors.ControlText : Color.Red;
        } else {
            SetKeywordMode(true);
            lblKeywords.ForeColor = SystemColors.ControlText;
        }
      }
   }
}
