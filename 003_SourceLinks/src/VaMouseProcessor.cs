using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Shell;
using DradaVia.SourceLinks;

/// <summary>    
/// Detects mouse hovering and double-clicking on a SourceLinks marker (wrapped in a tag).
/// Hovering shows the plug-in tooltip of the link, double-clicking activates the link.
/// </summary>
sealed class VaMouseProcessor : MouseProcessorBase
{
    readonly IWpfTextView m_textView;
    ITagAggregator<SourceLinkMarkerTag> m_aggregator;
    readonly IToolTipProvider m_ttProvider;
    /// <summary>
    /// Id of the most recent hover worker; a worker with another id treats itself as cancelled.
    /// </summary>
    int _hoverThreadId;
    object _hoverLock = new object();
    /// <summary>
    /// Held while a worker calls the plug-in, apart from _hoverLock, so a new hover never waits for it.
    /// </summary>
    object _tooltipLock = new object();

    public VaMouseProcessor(IWpfTextView textView, ITagAggregator<SourceLinkMarkerTag> tagAggregator, IToolTipProvider ttProvider)
        : base()
    {
        m_textView = textView;
        m_aggregator = tagAggregator;
        m_ttProvider = ttProvider;

        // Subscribe events
        textView.MouseHover += OnMouseHover;
        textView.Closed += OnTextViewClosed;        
    }
        
    public override void PreprocessMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        //If we're pressing the mouse with 2 clicks in the code...
        if (e.ButtonState == MouseButtonState.Pressed && e.ClickCount == 2)
        {
            IMappingTagSpan<SourceLinkMarkerTag> tag = GetCurHitTag();
                
            if (tag != null)
            {
                tag.Tag.Activate();

                // Marking the event handled keeps the editor from also acting on the double-click.
                e.Handled = true;
                return;
            }
        }

        base.PreprocessMouseLeftButtonDown(e);
    }
    
    // Invert the transform previous applied (this is required when the editor is scrolled)
    Point InvertEditorTransform(Point point)
    {
        return new Point(point.X + m_textView.ViewportLeft, point.Y + m_textView.ViewportTop);
    }
        
    /// <summary>
    /// Get the hyperlink tag at the mouse cursor location
    /// </summary>
    IMappingTagSpan<SourceLinkMarkerTag> GetCurHitTag()
    {
        // Returning null on a closed, unlaid-out or hidden view lets hover and click handlers bail
        // out quietly.
        if (m_textView.IsClosed || m_textView.TextViewLines == null || !m_textView.VisualElement.IsVisible)
            return null;

        if (m_aggregator == null)
            return null;

        Point screenHoverPoint = InvertEditorTransform(Mouse.GetPosition(m_textView.VisualElement));
        ITextViewLine textViewLine = m_textView.TextViewLines.GetTextViewLineContainingYCoordinate(screenHoverPoint.Y);
        
        if (textViewLine == null)
            return null;

        SnapshotPoint? point = textViewLine.GetBufferPositionFromXCoordinate(screenHoverPoint.X);
        
        if (point == null)
            return null;

        // The tags for the links we have to check
        foreach (IMappingTagSpan<SourceLinkMarkerTag> curTag in m_aggregator.GetTags(textViewLine.ExtentAsMappingSpan))
        {
            NormalizedSnapshotSpanCollection spans = curTag.Span.GetSpans(m_textView.TextSnapshot);
                        
            if (spans.Count > 0)
            {                
                if (spans[0].Contains((SnapshotPoint)point))
                {
                    return curTag;
                }
            }
        }
                
        return null;
    }
        
    void OnTextViewClosed(object sender, EventArgs e)
    {
        // Remove events subscriptions
        m_textView.Closed -= OnTextViewClosed;
        m_textView.MouseHover -= OnMouseHover;

        // Remove all remaining markers
        if (m_aggregator != null)
        {
            // The aggregator is disposed and cleared so later hover or click calls find it null
            // and return.
            m_aggregator.Dispose();
            m_aggregator = null;
        }
    }

    void OnMouseHover(object sender, MouseHoverEventArgs e)
    {
        IMappingTagSpan<SourceLinkMarkerTag> tag = GetCurHitTag();        

        if (tag == null)
            return;

        SourceLinkMarkerTag slTag = tag.Tag;

        if (slTag == null)
        {
            return;
        }                    

        PluginFlags flags = slTag.GetFlags();

        // Plug-ins with GetTooltipInUIThread get their tooltip synchronously on the UI thread; others
        // are fetched on a worker thread.
        if (flags.HasFlag(PluginFlags.GetTooltipInUIThread))
        {                
            try
            {                
                // Any exception from the plug-in tooltip is swallowed so hovering never breaks the
                // editor.
                ShowToolTip(slTag.GetTooltip(), !slTag.GetFlags().HasFlag(PluginFlags.DisableTooltipTheming), e);
            }
            catch
            {
            }
        }
        else
        {
            HoverWorker updater = new HoverWorker()
            {
                Tag = slTag,
                HoverEventArgs = e,
                Processor = this,
                syncContext = SynchronizationContext.Current
            };

            // Without a UI synchronization context the result could not be posted back, so no
            // worker is started.
            if (updater.syncContext == null)
                return;

            Thread t = new Thread(updater.Run);

            // Recording this thread's id cancels any older worker still running, since its id no
            // longer matches.
            lock (_hoverLock)
            {
                _hoverThreadId = t.ManagedThreadId;
            }

            t.Start();
        }
    }
    
    /// <summary>
    /// Wraps a plain text ToolTip text line according to the current ToolTip text settings
    /// and displays it.
    /// </summary>
    /// <param name="text">The ToolTip text.</param>
    private void ShowToolTip(string text, bool themed , MouseHoverEventArgs e)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        // Only text that starts with "<FlowDocument" is parsed as XAML; other text is wrapped
        // first when themed is true, or shown as a plain string.
        if (text.IndexOf("<FlowDocument") == 0)
        {
            // Assume text is Xaml and shows it as is.
            
            FlowDocumentScrollViewer docVwr = ConvertToFlowDocumentViewer(text, themed);
            if (docVwr != null)
            {
                ShowToolTip(docVwr, e);
            }
        }
        else
        {
            if (themed)
            {
                FlowDocumentScrollViewer docVwr = ConvertToFlowDocumentViewer(PluginUtils.WrapTextInFlowDocument(text), true);
                if (docVwr != null)
                {
                    ShowToolTip(docVwr, e);
                }
            }
            else
            {
                ShowToolTip(text, e);
            }
        }
    }
    
    private FlowDocumentScrollViewer ConvertToFlowDocumentViewer(string text, bool themed)
    {
        FlowDocument document;

        try
        {
            // Invalid XAML or a non-FlowDocument root makes this return null, and no tooltip is
            // shown.
            document = (FlowDocument)XamlReader.Parse(text);    
        }
        catch (Exception)
        {
            return null;
        }
        
        document.PagePadding = new Thickness(7);
        document.FontFamily = new FontFamily("Segoe UI");
        document.FontSize = 12;

        if (themed)
        {
            // Themed tooltips take Visual Studio theme brushes; others use a fixed
            // white-to-grey gradient.
            document.Foreground = Application.Current.FindResource(VsBrushes.CommandBarTextActiveKey) as Brush;

            document.Background = Application.Current.FindResource(VsBrushes.CommandBarMenuBackgroundGradientBeginKey) as Brush;
        }
        else
        {
            document.Foreground = new SolidColorBrush(Colors.Black);

            var color1 = Colors.White;

            var color2 = Colors.LightGray;
            color2.A = 0xFF;
            color2.R = 0xE4;
            color2.G = 0xE5;
            color2.B = 0xF0;

            document.Background = new LinearGradientBrush(color1, color2, 90);
        }

        FlowDocumentScrollViewer flowDocVwr = new FlowDocumentScrollViewer();
        flowDocVwr.Document = document;
        flowDocVwr.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        
        flowDocVwr.BorderThickness = new Thickness(1);

        if (themed)
        {
            flowDocVwr.BorderBrush = Application.Current.FindResource(VsBrushes.CommandBarMenuBorderKey) as Brush;
        }
        else
        {
            flowDocVwr.BorderBrush = new SolidColorBrush(Colors.Gray);
        }
        
        // The viewer uses the document background so its border area matches.
        flowDocVwr.Background = document.Background;
                
        return flowDocVwr;
    }
        
    //This will create the tooltip popup that shows up when we hover over the link
    private void ShowToolTip(object tooltipContent, MouseHoverEventArgs e)
    {
        try
        {
            // Where the mouse was
            int pos = e.Position;

            // The entire text
            ITextSnapshot snapShot = e.View.TextBuffer.CurrentSnapshot;

            // A hover at the buffer end is moved back one so the one-character span stays inside
            // the snapshot; an empty buffer still fails and is swallowed below.
            if (e.Position >= snapShot.Length)
            {
                pos = snapShot.Length - 1;
            }

            // A marker for the tooltip
            Microsoft.VisualStudio.Text.Span span = new Microsoft.VisualStudio.Text.Span(pos, 1);
            ITrackingSpan tooltipSpan = snapShot.CreateTrackingSpan(span, SpanTrackingMode.EdgeExclusive);

            // Create and show the tooltip
            m_ttProvider.ShowToolTip(tooltipSpan, tooltipContent, PopupStyles.DismissOnMouseLeaveTextOrContent);
        }
        catch (Exception)
        {
        }
    }

    class HoverWorker
    {
        public SynchronizationContext syncContext;
        public SourceLinkMarkerTag Tag;
        public MouseHoverEventArgs HoverEventArgs;
        public VaMouseProcessor Processor;

        public void Run()
        {
            try
            {
                string text = null;
                bool themed = true;

                // The id check and the flag read each take the lock, so a newer hover can cancel
                // this one between steps.
                lock (Processor._hoverLock)
                {
                    if (Processor._hoverThreadId != Thread.CurrentThread.ManagedThreadId)
                    {
                        // Cancelled
                        return;
                    }
                }

                // GetTooltip runs under a lock of its own, so two workers never call the plug-in at
                // the same time, and the UI thread never waits for the plug-in.
                lock (Processor._tooltipLock)
                {
                    text = Tag.GetTooltip();
                }

                lock (Processor._hoverLock)
                {
                    if (Processor._hoverThreadId != Thread.CurrentThread.ManagedThreadId)
                    {
                        // Cancelled
                        return;
                    }

                    themed = !Tag.GetFlags().HasFlag(PluginFlags.DisableTooltipTheming);
                }

                // The tooltip is shown through the captured UI context, because WPF objects must
                // be built on the UI thread.
                syncContext.Post(delegate
                {
                    Processor.ShowToolTip(text, themed, HoverEventArgs);

                }, null);
            }
            catch (ThreadAbortException)
            {
                // Expected
            }
            catch
            {
            }
        }
    }
}
