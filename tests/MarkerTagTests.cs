/*
 * Tests how a SourceLinkMarkerTag, built from a match of the applied link's regex, hands its
 * marker to its link's plug-in. It covers which plug-in call Activate makes for each flag, the
 * tooltip, and the context values. TagFor applies fresh options with one logging plug-in named
 * Probe and turns logging on, so plug-in calls appear as log lines. It also tests the order in
 * which macro resolvers are tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DradaVia.SourceLinks;
using Microsoft.VisualStudio.Text;
using Xunit;

public class MarkerTagTests : SourceLinksTest
{
    /// <summary>
    /// A tag as CommentTagger makes it: from a match of the applied link's regex, with its plug-in.
    /// </summary>
    SourceLinkMarkerTag TagFor(string text, PluginFlags flags)
    {
        // The default link's keywords, such as 'case' and 'bug', are what the test texts are
        // written to match.
        var options = new HwOptions();
        HwLinkOptions link = options.GetLinkOptions(0);
        link.PluginName = "Probe";
        link.Behavior = HwLinkOptions.LinkBehavior.OpenInIntBrowser;
        SourceLinkManager.SetPlugins(new List<IPlugin> { new LoggingPlugin("Probe", flags) });
        // The plug-ins are set first because ApplyOptions binds link 0 to a plug-in by its
        // PluginName.
        SourceLinkManager.ApplyOptions(options);

        LoggingPlugin.SetLoggingEnabled(true);
        SourceLinkManager.SetTestLogEnabled(true);
        Regex regex = SourceLinkManager.LinkRegexes[0];
        return new SourceLinkMarkerTag(regex.Match(text), regex, default(SnapshotSpan), link, SourceLinkManager.LinkPlugins[0]);
    }

    [Fact]
    public void ActivateCallsExecuteForOverrideExecute()
    {
        TagFor("// see case: 12", PluginFlags.OverrideExecute).Activate();
        Assert.Contains("Execute called.", LogLines);
        Assert.DoesNotContain("GetUrl called.", LogLines);
        // The marker is the whole match 'case: 12', split by the regex groups into keyword 'case'
        // and value '12'.
        Assert.Contains("MarkerText: 'case: 12'", LogLines);
        Assert.Contains("KeywordText: 'case'", LogLines);
        Assert.Contains("ValueText: '12'", LogLines);
    }

    [Fact]
    public void ActivateAsksForTheUrlForOverrideUrlOnly()
    {
        TagFor("bug #3", PluginFlags.OverrideUrl).Activate();
        Assert.Contains("GetUrl called.", LogLines);
        Assert.DoesNotContain("Execute called.", LogLines);

        // Clearing the log keeps the second tag's checks from seeing the first tag's lines.
        TestLog.GetStringBuilder().Clear();
        // With Configurable alone, Activate calls neither GetUrl nor Execute.
        TagFor("bug #3", PluginFlags.Configurable).Activate();
        Assert.DoesNotContain("GetUrl called.", LogLines);
        Assert.DoesNotContain("Execute called.", LogLines);
    }

    [Fact]
    public void TooltipComesFromThePlugin()
    {
        SourceLinkMarkerTag tag = TagFor("case:7", PluginFlags.None);
        Assert.Equal("Test tooltip", tag.GetTooltip());
        Assert.Equal(PluginFlags.None, tag.GetFlags());
        Assert.Equal("7", tag.BuildContext().ValueText);
    }

    [Fact]
    public void ExpandMacrosTriesResolversInOrder()
    {
        Func<string, string> first = key => key == "A" ? "1" : null;
        Func<string, string> second = key => key == "A" ? "x" : key == "B" ? "2" : null;
        // Key lookup ignores case, since '$(a)' finds key 'A'. The first resolver wins for A ('1',
        // not 'x'), the null resolver is passed over, and unresolved '$(C)' stays as written.
        Assert.Equal("1-2-$(C)", SourceLinkUtilities.ExpandMacros("$(a)-$(B)-$(C)", first, null, second));
        // Whitespace-only text comes back unchanged.
        Assert.Equal("  ", SourceLinkUtilities.ExpandMacros("  ", first));
    }
}
