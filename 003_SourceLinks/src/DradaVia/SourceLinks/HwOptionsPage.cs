/*
 * Hosts the SourceLinks options control in the VA options dialog, loading the saved options when
 * the control is created and saving and applying them when the dialog applies.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VAOpsWinForms;

namespace DradaVia.SourceLinks {
    /// <summary>
    /// The SourceLinks page of the VA options dialog, which creates it by its GUID.
    /// </summary>
    [ComVisible(true)]
    [Guid(Guids.OptionsGuidText)]
    public class HwOptionsPage : VaOpsPage {

        private HwOptions _options;
        private HwOptionsCtrl _ctrl;

        protected override Control CreateControl() {
            _options = HwOptions.SavedInRegistry;
            _ctrl = new HwOptionsCtrl();
            _ctrl.Init(_options);
            _ctrl.SetHTMLHelp(this);
            return _ctrl;
        }

        /// <summary>
        /// The control's Apply runs first so that whatever it writes into _options is part of what
        /// is saved and then applied.
        /// </summary>
        public override void OnPageApply(object sender, EventArgs args) {
            _ctrl.Apply();
            _options.Save();
            SourceLinkManager.ApplyOptions(_options);
            base.OnPageApply(sender, args);
        }
    }
}
