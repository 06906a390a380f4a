// Stand-in for the editor's IToolTipProvider and IToolTipProviderFactory, which the 17.14 editor
// packages no longer hold. Interfaces only: inside the IDE the editor supplies them.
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
}
