/*
 * MEF-exported factory for primary document views, ordered before the built-in Visual Studio mouse
 * processor. For each view it makes sure the package is initialized, then creates a tag aggregator
 * and a tooltip provider for that view and passes both to a new VaMouseProcessor.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Adornments;
using DradaVia.SourceLinks;

/// <summary>
/// This is how our hyperlinks are handled
/// </summary>
[Export(typeof(IMouseProcessorProvider))]
[ContentType("any")]
[Order(Before = "VisualStudioMouseProcessor")]
[TextViewRole(PredefinedTextViewRoles.PrimaryDocument)]
[Name("MouseProcessor/VisualAssistSourceLinks")]
sealed class VaSourceLinksMouseProcessorProvider : IMouseProcessorProvider
{
    [Import]
    internal IViewTagAggregatorFactoryService tagAggregatorFactory = null;

    [Import]
    internal IToolTipProviderFactory toolTipProviderFactory = null;
            
    public IMouseProcessor GetAssociatedProcessor(IWpfTextView textView)
    {
        HwPackage.EnsurePackageInitialized();

        // The processor owns this aggregator and disposes it when the view closes.
        ITagAggregator<SourceLinkMarkerTag> aggr = tagAggregatorFactory.CreateTagAggregator<SourceLinkMarkerTag>(textView);
        IToolTipProvider ttProvider = toolTipProviderFactory.GetToolTipProvider(textView);

        return new VaMouseProcessor(textView, aggr, ttProvider);
    }
}
