/*
 * Wraps one regex match in the editor text as a marker tag that can be hovered and activated. The
 * constructor copies the whole match and its Keyword and Value groups into a MarkerContext, and
 * BuildContext adds the file name, line, column and line text on first use, then caches the
 * result. Activate and GetTooltip pass that context to an IPlugin when one is given. Otherwise
 * Activate expands $(KEYWORD) and $(VALUE) in the configured URL or command line and opens it
 * through SourceLinkUtilities. ExpandVAKey resolves those two keys, and QuoteArgument escapes
 * their values for a command line.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Diagnostics;
using System.ComponentModel.Design;
using DradaVia.SourceLinks;


/// <summary>
/// Token tag (for highlighting and hovering)
/// </summary>
internal sealed class SourceLinkMarkerTag : TextMarkerTag
{
    /// <summary>
    /// Shared by every member. It starts with all text fields null and Line and Column at 0, and
    /// BuildContext fills in the rest in place.
    /// </summary>
    MarkerContext _context;
    /// <summary>
    /// Set once BuildContext has run, even if one of its steps failed, so the file and line lookups
    /// happen at most once per tag.
    /// </summary>
    bool _contextBuilt = false;
    /// <summary>
    /// Cached by the VsTextBuffer property, and stays null until the buffer's property bag yields
    /// one.
    /// </summary>
    IVsTextBuffer _vsTextBuffer;
    readonly SnapshotSpan _span;
    readonly IPlugin _plugin;
    readonly HwLinkOptions _linkOptions;

    internal SourceLinkMarkerTag(Match m, Regex r, SnapshotSpan span, HwLinkOptions linkOptions, IPlugin plugin)
        : base("MarkerFormatDefinition/VASourceLinks")
    {
        _context = new MarkerContext()
        {
            MarkerText = null,
            KeywordText = null,
            ValueText = null,
            LineText = null,
            FileName = null,
            Line = 0,
            Column = 0
        };

        try 
        {
            if (m != null)
            {
                _context.MarkerText = m.Value;

                try 
                {
                    // Group 0 is the whole match, so the search starts at 1. The first group whose
                    // name equals Keyword, ignoring case, decides the result: if it took no part
                    // in the match, KeywordText stays null and no later group is tried.
                    for (int i = 1; i < m.Groups.Count; i++)
                    { 
                        var group = m.Groups[i];
                        var groupName = r.GroupNameFromNumber(i);
                        if (String.Compare(groupName, "Keyword", true) == 0)
                        { 
                            if (!@group.Success)
                            {
                                break;
                            }
                            _context.KeywordText = group.Value;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }

                try 
                {
                    // Same search for the Value group. For example, (?<keyword>\w+):(?<value>\d+)
                    // on "bug:42" gives KeywordText "bug" and ValueText "42".
                    for (int i = 1; i < m.Groups.Count; i++)
                    { 
                        var group = m.Groups[i];
                        var groupName = r.GroupNameFromNumber(i);
                        if (String.Compare(groupName, "Value", true) == 0)
                        { 
                            if (!@group.Success)
                            {
                                break;
                            }
                            _context.ValueText = group.Value;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        catch (Exception)
        {
        }

        _span = span;
        _plugin = plugin;
        _linkOptions = linkOptions;
    }


    /// <summary>
    /// Fills in the file and line information of the marker context once
    /// </summary>
    internal MarkerContext BuildContext()
    {
        // Any call after the first returns the cached context.
        if (_context != null)
        {
            if (_contextBuilt)
            {
                return _context;
            }
        }
        try
        {
            if (_span != null)
            {
                try
                {
                    _context.FileName = GetFileName();
                }
                catch (Exception)
                {
                }

                try
                {
                    if (VsTextBuffer != null)
                    {
                        if (VsTextBuffer.GetLineIndexOfPosition(_span.Span.Start, out _context.Line, out _context.Column) >= 0)
                        {
                            _context.Line++;
                            _context.Column++;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Line is set again from the snapshot line that holds the span start, also
                // one-based, so this value wins when both steps succeed. Column comes only from
                // the step above.
                try
                {
                    var line = _span.Start.GetContainingLine();
                    if (line != null)
                    {
                        _context.Line = line.LineNumber + 1;
                        _context.LineText = line.GetText();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        finally
        {
            // Marked built in finally, so a lookup that failed leaves its field at the default and
            // is not retried.
            _contextBuilt = true;
        }

        return _context;
    }


    /// <summary>
    /// Looks up the IVsTextBuffer stored in the editor buffer's property bag under its own type.
    /// The lookup repeats on each access until it succeeds, and after that the cached buffer is
    /// returned.
    /// </summary>
    IVsTextBuffer VsTextBuffer
    {
        get
        {
            if (_vsTextBuffer == null)
            {
                if (_span != null)
                {
                    if (_span.Snapshot != null)
                    {
                        if (_span.Snapshot.TextBuffer != null)
                        {
                            if (_span.Snapshot.TextBuffer.Properties != null)
                            {
                                _span.Snapshot.TextBuffer.Properties.TryGetProperty<IVsTextBuffer>(typeof(IVsTextBuffer), out _vsTextBuffer);
                            }
                        }
                    }
                }
            }

            return _vsTextBuffer;
        }
    }


    public string GetFileName()
    {
        var vsTextBuffer = VsTextBuffer;
        if (vsTextBuffer != null)
        {
            // The document's path comes from IPersistFileFormat.GetCurFile. A buffer without that
            // interface yields null.
            var persistFileFormat = vsTextBuffer as IPersistFileFormat;
            string filename = null;
            if (persistFileFormat != null)
            {
                uint iCurFile;
                persistFileFormat.GetCurFile(out filename, out iCurFile);
            }

            return filename;
        }
        else
        {
            return null;
        }
    }


    public void Activate()
    {
        // Without link options nothing happens, even when a plugin is present.
        if (_linkOptions == null)
        {
            return;
        }

        //using plugin?
        if (_plugin != null)
        {
            try
            {
                // OverrideExecute wins when both flags are set. With neither flag, or when the
                // plugin throws, control falls through to the configured link below.
                PluginFlags flags = _plugin.Flags;
                if (flags.HasFlag(PluginFlags.OverrideExecute))
                {
                    _plugin.Execute(BuildContext());
                    return;
                }
                else if (flags.HasFlag(PluginFlags.OverrideUrl))
                {
                    string url = _plugin.GetUrl(BuildContext());
                    // A blank plugin URL opens nothing, and the configured link is still skipped.
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        SourceLinkUtilities.OpenLink(url, string.Empty, _linkOptions.Behavior);
                    }
                    return;
                }
            }
            catch
            {
            }
        }

        try
        {
            //expand marker value
            Func<string, string> expand = ExpandVAKey;

            string u = _linkOptions.UrlExe;
            // An empty UrlExe means nothing is opened.
            if (!string.IsNullOrEmpty(u))
            {
                // Browser behaviours expand only $(KEYWORD) and $(VALUE) in the URL, and other
                // macros stay as written. ShellExecute treats UrlExe as a program path and expands
                // file, solution and project macros in it instead.
                if (_linkOptions.Behavior != HwLinkOptions.LinkBehavior.ShellExecute)
                {
                    u = SourceLinkUtilities.ExpandMacros(u, expand);
                    //open in browser
                    SourceLinkUtilities.OpenLink(u, string.Empty, _linkOptions.Behavior);
                }
                else
                {
                    //macros in executable path
                    Func<string, string> expandSolution = SourceLinkUtilities.CreateMacroResolver();
                    // CreateMacroResolver returns null when no DTE is available. ExpandMacros
                    // skips null resolvers, so the macros stay as written.
                    u = SourceLinkUtilities.ExpandMacros(u, expandSolution);

                    string a = _linkOptions.Args;
                    if (!string.IsNullOrEmpty(a))
                    {
                        // Keyword and value macros are expanded first and quoted for the command
                        // line. Unknown names are kept so the solution resolver can handle them in
                        // the next step.
                        a = ExpandVAKeysAsArguments(a);
                        a = SourceLinkUtilities.ExpandMacros(a, expandSolution);
                    }

                    SourceLinkUtilities.OpenLink(u, a, _linkOptions.Behavior);
                }
            }
        }
        catch
        {
        }
    }


    public PluginFlags GetFlags()
    {
        if (_plugin == null)
        {
            return PluginFlags.None;
        }

        return _plugin.Flags;
    }


    public string GetTooltip()
    {
        // Empty without a plugin or when the plugin throws. Otherwise it is whatever the plugin
        // returns.
        string tooltip = string.Empty;
        if (_plugin != null)
        {
            try
            {
                tooltip = _plugin.GetTooltip(BuildContext());
            }
            catch (Exception)
            {
            }
        }

        return tooltip;
    }


    /// <summary>
    /// Process variables that will be used in marker URLs
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private string ExpandVAKey(string key)
    {
        // Callers pass the key already upper-cased, so $(keyword) also matches. Null for any other
        // key makes ExpandMacros try the next resolver or keep the macro text.
        switch (key)
        {
            case "KEYWORD":
                return BuildContext().KeywordText;
            case "VALUE":
                return BuildContext().ValueText;
            default:
                return null;
        }
    }


    private string ExpandVAKeysAsArguments(string args)
    {
        return SourceLinkUtilities.MacroPattern.Replace(args, (Match m) =>
        {
            // Unknown keys keep their original $(...) text.
            string value = ExpandVAKey(m.Groups[1].Value.ToUpper());
            if (value == null)
            {
                return m.Value;
            }

            // Counts the double quotes before the match: an odd count, which splits the text into
            // an even number of pieces, leaves a quote open, so the macro sits inside a quoted
            // argument and needs no extra quotes.
            bool insideQuotes = args.Substring(0, m.Index).Split('"').Length % 2 == 0;
            int next = m.Index + m.Length;
            // A quote right after the macro means the value ends just before a closing quote.
            // QuoteArgument then has to double any trailing backslashes.
            bool beforeQuote = next < args.Length && args[next] == '"';
            return QuoteArgument(value, !insideQuotes, beforeQuote);
        });
    }


    /// <summary>
    /// Escapes a value by the usual Windows command-line rules. Backslashes are literal except
    /// before a quote, where each is doubled and the quote gets one more, so a\"b becomes a\\\"b.
    /// With addQuotes the result is wrapped in quotes.
    /// </summary>
    private static string QuoteArgument(string value, bool addQuotes, bool beforeQuote)
    {
        var sb = new StringBuilder();
        if (addQuotes)
        {
            sb.Append('"');
        }

        int backslashes = 0;
        foreach (char c in value)
        {
            if (c == '\\')
            {
                backslashes++;
                continue;
            }

            if (c == '"')
            {
                sb.Append('\\', backslashes * 2 + 1).Append('"');
            }
            else
            {
                sb.Append('\\', backslashes).Append(c);
            }
            backslashes = 0;
        }

        // Trailing backslashes are doubled when a quote follows, whether it is the added closing
        // quote or one already in the text, so C:\dir\ with addQuotes gives "C:\dir\\". Otherwise
        // they stay single.
        sb.Append('\\', (addQuotes || beforeQuote) ? backslashes * 2 : backslashes);
        if (addQuotes)
        {
            sb.Append('"');
        }
        return sb.ToString();
    }
}
