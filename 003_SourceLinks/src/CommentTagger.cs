/*
 * Finds link text in a Visual Studio text view and turns each regex match into a
 * SourceLinkMarkerTag span. GetTags hands off to GetLinks, which picks the spans to scan. For
 * plain-text buffers it scans whole view lines; otherwise it asks the classification aggregator
 * for comment spans. Each piece of text goes through AnalyzeLine, which runs the shared
 * SourceLinkManager regexes with a timeout and nulls out any regex that runs too long, so later
 * scans skip it. The tagger records the focused view in a static ActiveTagger and asks the editor
 * to retag the whole buffer when options change.
 */
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Tagging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

internal sealed class CommentTagger : ITagger<SourceLinkMarkerTag>
{
    public event EventHandler<SnapshotSpanEventArgs> TagsChanged;

    internal CommentTagger(ITextView textView, ITextBuffer buffer, ITagAggregator<IClassificationTag> aggregator)
    {
        this.TextBuffer = buffer;
        this.TextView = textView;
        this.Aggregator = aggregator;
        this.MatchStopwatch = new Stopwatch();
        // The view events are unhooked again in OnViewClosed, which keeps the view from holding
        // this tagger after it closes.
        this.TextView.Closed += new EventHandler(this.OnViewClosed);
        this.TextView.GotAggregateFocus += new EventHandler(this.OnGotAggregateFocus);
        this.TextView.LostAggregateFocus += new EventHandler(this.OnLostAggregateFocus);
        // Layout changes are only followed on version 10; each one makes the editor request tags
        // for the whole buffer again.
        if (SourceLinkManager.GetVisualStudioVersion() == 10)
        {
            this.TextView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(this.OnLayoutChanged);
        }
        SourceLinkManager.AddOptionsApplied(new EventHandler(this.OnOptionsApplied));
    }

    /// <summary>
    /// Runs every non-null regex over text, one regex index at a time. globalOffset turns a match
    /// index into a snapshot position: text starting at 120 with a match at index 5 and length 10
    /// gives span 125 to 135. The same index i selects the link options and the plugin, so those
    /// stay aligned with LinkRegexes.
    /// </summary>
    private IEnumerable<ITagSpan<SourceLinkMarkerTag>> AnalyzeLine(string text, int globalOffset, ITextSnapshot snapshot)
    {
        for (int i = 0; i < SourceLinkManager.LinkRegexes.Length; i++)
        {
            Regex regex = SourceLinkManager.LinkRegexes[i];
            if (regex == null)
            {
                continue;
            }
            bool matchTimedOut = false;
            Match match = this.Match(regex, text, 0, out matchTimedOut, SourceLinkManager.GetRegexTimeout());
            if (matchTimedOut)
            {
                // A regex that reached the timeout is removed from the shared array, so every
                // later scan skips it.
                SourceLinkManager.LinkRegexes[i] = null;
                continue;
            }
            // match is null when the matching call threw, which ends the loop for this regex.
            while (match != null && match.Success)
            {
                SnapshotSpan span = new SnapshotSpan(snapshot, globalOffset + match.Index, match.Length);
                SourceLinkMarkerTag tag = new SourceLinkMarkerTag(match, regex, span, SourceLinkManager.Options.GetLinkOptions(i), SourceLinkManager.LinkPlugins[i]);
                yield return new TagSpan<SourceLinkMarkerTag>(span, tag);
                match = this.Match(match, out matchTimedOut, SourceLinkManager.GetRegexTimeout());
                if (matchTimedOut)
                {
                    SourceLinkManager.LinkRegexes[i] = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Yields only the overlap of each running span with overlappingSpan. Spans outside it are
    /// dropped, so the result is the requested spans clipped to that range.
    /// </summary>
    private IEnumerable<SnapshotSpan> Difference(NormalizedSnapshotSpanCollection runningSpans, SnapshotSpan overlappingSpan)
    {
        foreach (SnapshotSpan span in runningSpans)
        {
            SnapshotSpan? overlap = overlappingSpan.Overlap(span);
            if (overlap.HasValue)
            {
                yield return overlap.Value;
            }
        }
    }

    /// <summary>
    /// This is an iterator, so none of the checks or scans run until the caller enumerates the
    /// result.
    /// </summary>
    private IEnumerable<ITagSpan<SourceLinkMarkerTag>> GetLinks(NormalizedSnapshotSpanCollection spans)
    {
        if (spans.Count == 0 || !SourceLinkManager.IsVaSettingsEnabled())
        {
            yield break;
        }
        ITextSnapshot snapshot = spans[0].Snapshot;
        if (snapshot == null)
        {
            yield break;
        }
        ITextBuffer buffer = snapshot.TextBuffer;
        if (buffer == null)
        {
            yield break;
        }
        ITextViewLineCollection lines = this.TextView.TextViewLines;
        if (lines == null || lines.Count == 0)
        {
            yield break;
        }
        bool allLines;
        // On version 10, all formatted lines are scanned only when the AST option is on and a
        // consumer is registered. Otherwise scanning is limited to the visible lines. Other
        // versions always use all lines.
        if (SourceLinkManager.GetVisualStudioVersion() == 10)
        {
            allLines = SourceLinkManager.IsAstEnabled() && this.HyperlinkTagsChanged != null;
        }
        else
        {
            allLines = true;
        }
        ITextViewLine firstLine = allLines ? lines[0] : lines.FirstVisibleLine;
        ITextViewLine lastLine = allLines ? lines[lines.Count - 1] : lines.LastVisibleLine;

        if (SourceLinkManager.IsPlainTextEnabled() && SourceLinkManager.IsPlainTextContentType(buffer.ContentType))
        {
            int count = lines.Count;
            // Plain-text buffers skip the classifier and scan each view line whole, including its
            // line break. A line is scanned once, even when it overlaps several requested spans.
            for (int i = lines.IndexOf(firstLine); i < count; i++)
            {
                ITextViewLine line = lines[i];
                SnapshotSpan extent = line.ExtentIncludingLineBreak;
                foreach (SnapshotSpan span in spans)
                {
                    if (span.OverlapsWith(extent))
                    {
                        foreach (ITagSpan<SourceLinkMarkerTag> tag in this.AnalyzeLine(extent.GetText(), line.Start.Position, snapshot))
                        {
                            yield return tag;
                        }
                        break;
                    }
                }
                // Lines after lastLine are never scanned, even when they overlap a requested span.
                if (line == lastLine)
                {
                    break;
                }
            }
            yield break;
        }

        // When limited to the visible lines, each requested span is clipped to the range from the
        // first visible line start to the last visible line end.
        if (!allLines)
        {
            SnapshotSpan visibleSpan = new SnapshotSpan(firstLine.Start, lastLine.End);
            spans = new NormalizedSnapshotSpanCollection(this.Difference(spans, visibleSpan));
        }
        foreach (IMappingTagSpan<IClassificationTag> tagSpan in this.Aggregator.GetTags(spans))
        {
            // The check is a lowercase substring test, so any classification whose name contains
            // "comment" in any casing passes.
            if (!tagSpan.Tag.ClassificationType.Classification.ToLower().Contains("comment"))
            {
                continue;
            }
            // A mapped span can split into several pieces in this snapshot, and each piece is
            // scanned on its own.
            NormalizedSnapshotSpanCollection commentSpans = tagSpan.Span.GetSpans(snapshot);
            foreach (SnapshotSpan commentSpan in commentSpans)
            {
                foreach (ITagSpan<SourceLinkMarkerTag> tag in this.AnalyzeLine(commentSpan.GetText(), commentSpan.Start.Position, snapshot))
                {
                    yield return tag;
                }
            }
        }
    }

    /// <summary>
    /// The consumer gets the same lazy sequence as the editor, so each enumeration runs the regexes
    /// again.
    /// </summary>
    public IEnumerable<ITagSpan<SourceLinkMarkerTag>> GetTags(NormalizedSnapshotSpanCollection spans)
    {
        IEnumerable<ITagSpan<SourceLinkMarkerTag>> tags = this.GetLinks(spans);
        if (this.HyperlinkTagsChanged != null)
        {
            this.HyperlinkTagsChanged(tags);
        }
        return tags;
    }

    private void OnViewClosed(object sender, EventArgs e)
    {
        // The static reference is cleared only when it still points at this tagger, so another
        // view that has since taken focus keeps it.
        if (ActiveTagger == this)
        {
            ActiveTagger = null;
        }
        this.TextView.Closed -= new EventHandler(this.OnViewClosed);
        this.TextView.GotAggregateFocus -= new EventHandler(this.OnGotAggregateFocus);
        this.TextView.LostAggregateFocus -= new EventHandler(this.OnLostAggregateFocus);
        this.TextView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(this.OnLayoutChanged);
        SourceLinkManager.RemoveOptionsApplied(new EventHandler(this.OnOptionsApplied));
        if (this.Aggregator != null)
        {
            this.Aggregator.Dispose();
            this.Aggregator = null;
        }
    }

    /// <summary>
    /// Raises TagsChanged for the span from 0 to the snapshot length, so the editor throws away and
    /// re-requests every tag in the buffer.
    /// </summary>
    private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
    {
        EventHandler<SnapshotSpanEventArgs> handler = this.TagsChanged;
        if (handler != null)
        {
            handler(this, new SnapshotSpanEventArgs(new SnapshotSpan(this.TextBuffer.CurrentSnapshot, 0, this.TextBuffer.CurrentSnapshot.Length)));
        }
    }

    private void OnOptionsApplied(object sender, EventArgs e)
    {
        EventHandler<SnapshotSpanEventArgs> handler = this.TagsChanged;
        if (handler != null)
        {
            handler(this, new SnapshotSpanEventArgs(new SnapshotSpan(this.TextBuffer.CurrentSnapshot, 0, this.TextBuffer.CurrentSnapshot.Length)));
        }
    }

    private void OnLostAggregateFocus(object sender, EventArgs e)
    {
        // Cleared unconditionally, so no tagger is active while focus is elsewhere.
        ActiveTagger = null;
    }

    private void OnGotAggregateFocus(object sender, EventArgs e)
    {
        ActiveTagger = this;
    }

    internal static CommentTagger GetActiveTagger()
    {
        return ActiveTagger;
    }

    /// <summary>
    /// A non-null consumer triggers a full retag at once so it receives tags; passing null only
    /// removes the consumer.
    /// </summary>
    internal void SetTagsConsumer(Action<IEnumerable<ITagSpan<SourceLinkMarkerTag>>> a)
    {
        this.HyperlinkTagsChanged = a;
        if (this.HyperlinkTagsChanged != null)
        {
            this.OnOptionsApplied(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Times one NextMatch call. With a timeout of zero or less nothing is timed and exceptions
    /// reach the caller. Otherwise exceptions are swallowed and null is returned. The finally block
    /// always sets matchTimedOut, so a match taking 60 ms against a timeout of 50 is returned but
    /// flagged.
    /// </summary>
    private Match Match(Match match, out bool matchTimedOut, int MatchTimeout = 50)
    {
        if (MatchTimeout <= 0)
        {
            matchTimedOut = false;
            return match.NextMatch();
        }
        try
        {
            // Restart zeroes the per-instance stopwatch so only this call is measured.
            this.MatchStopwatch.Restart();
            return match.NextMatch();
        }
        catch
        {
        }
        finally
        {
            this.MatchStopwatch.Stop();
            matchTimedOut = this.MatchStopwatch.ElapsedMilliseconds >= MatchTimeout;
        }
        return null;
    }

    /// <summary>
    /// Works like the overload above, but times the first match of regex in text starting at
    /// position 0.
    /// </summary>
    private Match Match(Regex regex, string text, int index, out bool matchTimedOut, int MatchTimeout = 50)
    {
        if (MatchTimeout <= 0)
        {
            matchTimedOut = false;
            return regex.Match(text, 0);
        }
        try
        {
            this.MatchStopwatch.Restart();
            return regex.Match(text, 0);
        }
        catch
        {
        }
        finally
        {
            this.MatchStopwatch.Stop();
            matchTimedOut = this.MatchStopwatch.ElapsedMilliseconds >= MatchTimeout;
        }
        return null;
    }

    /// <summary>
    /// The tagger of the view that currently has aggregate focus, or null.
    /// </summary>
    private static CommentTagger ActiveTagger { get; set; }

    private ITagAggregator<IClassificationTag> Aggregator { get; set; }

    /// <summary>
    /// The optional consumer of every tag sequence; on version 10 it also decides whether all lines
    /// are scanned.
    /// </summary>
    private Action<IEnumerable<ITagSpan<SourceLinkMarkerTag>>> HyperlinkTagsChanged { get; set; }

    private Stopwatch MatchStopwatch { get; set; }

    private ITextBuffer TextBuffer { get; set; }

    private ITextView TextView { get; set; }
}
