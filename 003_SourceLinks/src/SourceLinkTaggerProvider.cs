/*
 * Exported through MEF as a view tagger provider for every content type and for
 * SourceLinkMarkerTag tags. It attaches a CommentTagger only to the top buffer of primary-document
 * views. One tagger per view is kept in the view's property bag, so repeated requests reuse it.
 * Each tagger gets a classification tag aggregator for the buffer, made by the imported factory.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;
using Mouse = System.Windows.Input.Mouse;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Formatting;
using Point = System.Windows.Point;




[Export(typeof(IViewTaggerProvider))]
[ContentType("any")]
[TagType(typeof(SourceLinkMarkerTag))]
internal sealed class SourceLinkTaggerProvider : IViewTaggerProvider
{
    [Import]
    internal IBufferTagAggregatorFactoryService aggregatorFactory;


    public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer textBuffer) where T : ITag
    {
        if (textView.TextBuffer != textBuffer)
        {
            return null;
        }

        if (!textView.Roles.Contains(PredefinedTextViewRoles.PrimaryDocument))
        {
            return null;
        }

        // The as cast yields null when CommentTagger is not an ITagger<T> for the requested T.
        return textView.Properties.GetOrCreateSingletonProperty(() => new CommentTagger(textView, textBuffer, aggregatorFactory.CreateTagAggregator<IClassificationTag>(textBuffer))) as ITagger<T>;
    }
}
