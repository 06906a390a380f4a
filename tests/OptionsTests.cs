/*
 * Tests HwOptions and HwLinkOptions: saving to and reading back from the registry, and the
 * defaults when nothing is saved. It checks how ApplyOptions turns each link into a regex and a
 * plug-in in SourceLinkManager, and the typed registry helpers. OptionsWith drops the default link
 * before adding the given ones, so link indexes match the argument order. Describe puts every
 * compared field of a link into one string, so a whole link is compared in one assert.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DradaVia.SourceLinks;
using Xunit;
using Behavior = DradaVia.SourceLinks.HwLinkOptions.LinkBehavior;
using ValueType = DradaVia.SourceLinks.HwLinkOptions.DataValueType;

public class OptionsTests : SourceLinksTest
{
    static string Describe(HwLinkOptions link)
    {
        // Bools and enums appear by their ToString, such as 'True' and 'OpenInExtBrowser'.
        return string.Join("|", link.Name, link.Keywords, link.KeywordSfx, link.UrlExe, link.Args,
            link.PluginName, link.Enabled, link.ValueType, link.Behavior);
    }

    static HwOptions OptionsWith(params HwLinkOptions[] links)
    {
        var options = new HwOptions();
        options.RemoveLink(options.GetLinkOptions(0));
        options.AddLinks(links);
        return options;
    }

    [Fact]
    public void SavedOptionsReadBackWithTheirLinksInOrder()
    {
        var options = OptionsWith(
            new HwLinkOptions { Name = "Wiki", Keywords = "RE=wiki:(?<Value>\\w+)", UrlExe = "http://wiki/$(VALUE)",
                PluginName = "WikiPlugin", ValueType = ValueType.String, Behavior = Behavior.OpenInIntBrowser },
            new HwLinkOptions { Name = "Tool", Keywords = "run", KeywordSfx = "=", UrlExe = "tool.exe", Args = "\"$(VALUE)\"",
                Enabled = false, Behavior = Behavior.ShellExecute });
        options.Enabled = true;
        options.EnabledInPlainText = true;
        options.EnabledInVATests = true;
        options.RegexTimeout = 75;
        options.Save();

        HwOptions read = HwOptions.SavedInRegistry;
        Assert.True(read.Enabled && read.EnabledInPlainText && read.EnabledInVATests);
        Assert.Equal(75, read.RegexTimeout);
        Assert.Equal(2, read.LinksCount);
        Assert.Equal(Describe(options.GetLinkOptions(0)), Describe(read.GetLinkOptions(0)));
        Assert.Equal(Describe(options.GetLinkOptions(1)), Describe(read.GetLinkOptions(1)));

        // After the removal, saving must drop the second stored link, because the read finds only
        // one.
        options.RemoveLink(options.GetLinkOptions(0));
        options.Save();
        read = HwOptions.SavedInRegistry;
        Assert.Equal(1, read.LinksCount);
        Assert.Equal("Tool", read.GetLinkOptions(0).Name);
    }

    [Fact]
    public void NothingSavedGivesTheDefaults()
    {
        HwOptions read = HwOptions.SavedInRegistry;
        Assert.False(read.Enabled);
        Assert.Equal(SourceLinkManager.DefaultRegexTimeout, read.RegexTimeout);
        // The default link has keywords 'case,bug', suffix ':#', no URL or args, FogBugzPlugin,
        // enabled, number values, and the external browser.
        Assert.Equal("FogBugz|case,bug|:#|||FogBugzPlugin|True|Number|OpenInExtBrowser", Describe(read.GetLinkOptions(0)));
        Assert.Null(read.GetLinkOptions(1));
        // The AST options are enabled even though nothing saved is.
        Assert.True(HwOptions.ASTOptions.Enabled);
    }

    [Fact]
    public void AppliedLinksMatchKeywordsValuesAndPatterns()
    {
        // Index 0 is the default number link, 1 the string link Doc, 2 the raw pattern, and 3 the
        // ':-]' suffix.
        SourceLinkManager.ApplyOptions(OptionsWith(
            new HwOptions().GetLinkOptions(0),
            new HwLinkOptions { Name = "Doc", Keywords = " ,see, ,doc", KeywordSfx = ":", ValueType = ValueType.String },
            new HwLinkOptions { Name = "Page", Keywords = "RE=wiki/(?<Keyword>page)=(?<Value>\\w+)" },
            new HwLinkOptions { Name = "Ticket", Keywords = "case", KeywordSfx = ":-]" }));
        Regex number = SourceLinkManager.LinkRegexes[0];
        Regex text = SourceLinkManager.LinkRegexes[1];

        Match m = number.Match("// fixed for case: 123 today");
        // The match spans the keyword, suffix, space and digits, but none of the words around
        // them.
        Assert.Equal("case: 123", m.Value);
        Assert.Equal("case", m.Groups[SourceLinkManager.KeywordGroup].Value);
        Assert.Equal("123", m.Groups[SourceLinkManager.ValueGroup].Value);
        // Keywords match regardless of case, and '#' from the default suffix works like ':'.
        Assert.Equal("45", number.Match("BUG #45").Groups["Value"].Value);
        // A number link needs digits, so a word value fails.
        Assert.False(number.Match("case:none").Success);

        // A value may be double- or single-quoted, with the quotes left out, or a bare word that
        // ends at the next space; the blank keyword entries don't stop 'see' or 'doc' from
        // matching.
        Assert.Equal("two words", text.Match("see: \"two words\"").Groups["Value"].Value);
        Assert.Equal("x y", text.Match("doc:'x y'").Groups["Value"].Value);
        Assert.Equal("bare", text.Match("doc: bare rest").Groups["Value"].Value);
        Assert.False(text.Match("plain words").Success);

        // A pattern after 'RE=' is used as written and names its own Keyword and Value groups.
        Match page = SourceLinkManager.LinkRegexes[2].Match("// wiki/page=Home");
        Assert.Equal("page", page.Groups["Keyword"].Value);
        Assert.Equal("Home", page.Groups["Value"].Value);

        Regex ticket = SourceLinkManager.LinkRegexes[3];
        // Each character of ':-]' works as a suffix on its own, '-' and ']' included.
        Assert.Equal("12", ticket.Match("case:- 12").Groups["Value"].Value);
        Assert.Equal("12", ticket.Match("case:] 12").Groups["Value"].Value);
    }

    [Fact]
    public void AppliedLinksBindPluginsByNameAndSkipDisabledOrBrokenLinks()
    {
        var plugin = new LoggingPlugin("FogBugzPlugin", PluginFlags.None);
        SourceLinkManager.SetPlugins(new List<IPlugin> { plugin });
        SourceLinkManager.ApplyOptions(OptionsWith(
            new HwOptions().GetLinkOptions(0),
            new HwLinkOptions { Name = "Off", Keywords = "off", Enabled = false, PluginName = "FogBugzPlugin" },
            new HwLinkOptions { Name = "Broken", Keywords = "RE=(unclosed" },
            new HwLinkOptions { Name = "Other", Keywords = "other", PluginName = "NoSuchPlugin" },
            new HwLinkOptions { Name = "new item" },
            new HwLinkOptions { Name = "Blank", Keywords = " , " }));

        Assert.Same(plugin, SourceLinkManager.LinkPlugins[0]);
        // A disabled link still gets its plug-in by name but no regex.
        Assert.Same(plugin, SourceLinkManager.LinkPlugins[1]);
        Assert.Null(SourceLinkManager.LinkRegexes[1]);
        // A pattern that fails to parse leaves a null regex rather than throwing.
        Assert.Null(SourceLinkManager.LinkRegexes[2]);
        Assert.NotNull(SourceLinkManager.LinkRegexes[3]);
        // An unknown plug-in name leaves a working regex with no plug-in.
        Assert.Null(SourceLinkManager.LinkPlugins[3]);
        // A link with no keywords, or only blank ones, gets no regex.
        Assert.Null(SourceLinkManager.LinkRegexes[4]);
        Assert.Null(SourceLinkManager.LinkRegexes[5]);
    }

    [Fact]
    public void SetPropertyTakesScriptTextByPropertyType()
    {
        var link = new HwLinkOptions();
        // SetProperty returns false for an unknown name and converts the text to the property's
        // type, bool and enum alike.
        Assert.True(link.SetProperty("UrlExe", "http://host/$(VALUE)"));
        Assert.True(link.SetProperty("Enabled", "False"));
        Assert.True(link.SetProperty("Behavior", "ShellExecute"));
        Assert.False(link.SetProperty("Colour", "Red"));
        Assert.Equal("http://host/$(VALUE)", link.UrlExe);
        Assert.False(link.Enabled);
        Assert.Equal(Behavior.ShellExecute, link.Behavior);
    }

    [Fact]
    public void RegistryValuesReadBackAsWritten()
    {
        string key = RegistryRoot + @"\Values";
        Assert.True(SourceLinkUtilities.SetRegistryValue(key, "Bool", true));
        SourceLinkUtilities.SetRegistryValue(key, "Byte", (byte)7);
        SourceLinkUtilities.SetRegistryValue(key, "Enum", Behavior.ShellExecute);
        SourceLinkUtilities.SetRegistryValue(key, "Text", "abc");
        SourceLinkUtilities.SetRegistryValue(key, "Empty", "");

        Assert.True(SourceLinkUtilities.GetRegistryValue<bool>(key, "Bool"));
        Assert.Equal((byte)7, SourceLinkUtilities.GetRegistryValue<byte>(key, "Byte"));
        // The enum reads back as written, not as the given default.
        Assert.Equal(Behavior.ShellExecute, SourceLinkUtilities.GetRegistryValue(key, "Enum", Behavior.OpenInExtBrowser));
        Assert.Equal("abc", SourceLinkUtilities.GetRegistryValue<string>(key, "Text"));
        // An empty string reads back as the default, just like a missing value.
        Assert.Equal("default", SourceLinkUtilities.GetRegistryValue(key, "Empty", "default"));
        Assert.Equal("default", SourceLinkUtilities.GetRegistryValue(key, "Missing", "default"));
        // A missing key gives the default without throwing.
        Assert.Equal(3, SourceLinkUtilities.GetRegistryValue(RegistryRoot + @"\NoKey", "Int", 3));
    }
}
