// Stand-in for the editor's IToolTipProvider and IToolTipProviderFactory, which the 17.14 editor
// packages no longer hold: the two interfaces and a MEF factory that hands each tooltip on to the
// editor's IToolTipService.
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace Microsoft.VisualStudio.Text.Adornments
{
    public interface IToolTipProvider
    {
        void ShowToolTip(ITrackingSpan span, object toolTipContent, PopupStyles style);
    }

    public interface IToolTipProviderFactory
    {
        IToolTipProvider GetToolTipProvider(ITextView textView);
    }

    [Export(typeof(IToolTipProviderFactory))]
    sealed class ToolTipProviderFactory : IToolTipProviderFactory
    {
        [Import]
        internal IToolTipService toolTipService = null;

        public IToolTipProvider GetToolTipProvider(ITextView textView)
        {
            return textView.Properties.GetOrCreateSingletonProperty(() => new ToolTipProvider(textView, toolTipService));
        }
    }

    sealed class ToolTipProvider : IToolTipProvider
    {
        readonly ITextView m_textView;
        readonly IToolTipService m_toolTipService;
        IToolTipPresenter m_presenter;

        public ToolTipProvider(ITextView textView, IToolTipService toolTipService)
        {
            m_textView = textView;
            m_toolTipService = toolTipService;
        }

        public void ShowToolTip(ITrackingSpan span, object toolTipContent, PopupStyles style)
        {
            m_presenter?.Dismiss();

            // Only the two mouse-leave flags are read, to set mouse tracking; other PopupStyles
            // flags, such as the positioning ones the editor's own provider honors, are dropped
            // here.
            bool trackMouse = (style & (PopupStyles.DismissOnMouseLeaveText | PopupStyles.DismissOnMouseLeaveTextOrContent)) != 0;
            m_presenter = m_toolTipService.CreatePresenter(m_textView, new ToolTipParameters(trackMouse, false, null));
            m_presenter.StartOrUpdate(span, new[] { toolTipContent });
        }
    }
}
