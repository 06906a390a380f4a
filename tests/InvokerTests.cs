/*
 * Tests the SourceLinksAST script commands run through the VA managed service, and how AST mode
 * and test names choose which options the manager applies. The constructor saves options with no
 * links to this test's registry root. That lets the tests tell them apart from the AST options,
 * which keep the one FogBugz link. Results are read back from the test log that the base class
 * installs. The asserts depend on the order in which the script lines run.
 */
using System.Linq;
using DradaVia.SourceLinks;
using Xunit;

public class InvokerTests : SourceLinksTest
{
    public InvokerTests()
    {
        // Saved options that differ from the AST options: disabled, no links.
        var saved = new HwOptions();
        // New HwOptions hold the default FogBugz link at index 0, so removing it leaves the saved
        // set with a link count of 0.
        saved.RemoveLink(saved.GetLinkOptions(0));
        saved.Save();
    }

    [Fact]
    public void AstModeRegistersTheInvokerWithTheAstOptions()
    {
        Va.SetAstEnabled(true);
        Assert.True(SourceLinkManager.Options.Enabled);
        Assert.Equal("FogBugzPlugin", SourceLinkManager.LinkPlugins[0].Name);
        // LogArgs writes each argument as its own log line, so "on" becomes the first line.
        Va.RunScript("SourceLinksAST:LogArgs;on");

        Va.SetAstEnabled(false);
        Assert.False(SourceLinkManager.Options.Enabled);
        Assert.Equal(0, SourceLinkManager.Options.LinksCount);
        // With AST mode off the invoker is no longer registered, so this command is only reported,
        // not run.
        Va.RunScript("SourceLinksAST:LogArgs;off");
        // The trailing empty string comes from splitting the log on the newline that ends its last
        // line.
        Assert.Equal(new[] { "on", "No invoker registered for: SourceLinksAST:LogArgs;off", "" }, LogLines);
    }

    [Fact]
    public void ScriptRunsEachCommand()
    {
        Va.SetAstEnabled(true);
        // A failing or unknown command is logged and the script goes on; the Probe plug-in still
        // loads after the Broken one fails.
        Va.RunScript(string.Join("\n",
            "# comment",
            "SourceLinksAST:LogArgs;a;b",
            "SourceLinksAST:Notify;Logging",
            "SourceLinksAST:Notify;Logging;True",
            "SourceLinksAST:Set;EnabledInPlainText;True",
            "SourceLinksAST:LoadPlugin;FogBugz;Broken;NoSuchFlag",
            "SourceLinksAST:LoadPlugin;FogBugz;Probe;OverrideUrl",
            "SourceLinksAST:SetLinkProperty;FogBugz;Behavior;ShellExecute",
            "SourceLinksAST:SetLinkProperty;FogBugz;Colour;Red",
            "",
            "SourceLinksAST:UpdatePrefs",
            "SourceLinksAST:Frobnicate"));

        string[] log = LogLines;
        // The '# comment' line leaves nothing in the log, and a one-argument Notify is rejected
        // with its usage text, while the next Notify with True turns the test log on.
        Assert.Equal(new[] { "a", "b", "Invalid args count for SourceLinksAST:Notify;Logging;[True/False]" }, log.Take(3));
        Assert.True(SourceLinkManager.IsTestLogEnabled());
        Assert.True(SourceLinkManager.Options.EnabledInPlainText);
        Assert.Contains("SourceLinksAST:LoadPlugin failed with exception:", log);
        Assert.Contains("Plug-in created: Name='Probe', Flags='OverrideUrl'", log);
        Assert.Contains("Loaded plugin 'Probe' with flags 'OverrideUrl' to link 'FogBugz'", log);
        Assert.Equal(HwLinkOptions.LinkBehavior.ShellExecute, SourceLinkManager.Options.GetLinkOptions(0).Behavior);
        Assert.Contains("Unknown Link property name: 'Colour'", log);
        // Probe, loaded by the script onto link 'FogBugz', has replaced FogBugzPlugin on link 0.
        Assert.Equal("Probe", SourceLinkManager.LinkPlugins[0].Name);
        Assert.Contains("Unknown SourceLinksAST invoker method: 'Frobnicate'", log);
    }

    [Fact]
    public void StartingTestsApplyOptionsByName()
    {
        Va.SetAstEnabled(true);
        Va.StartOrEndTest("Editor_Test", true);
        Assert.Equal(1, SourceLinkManager.Options.LinksCount);

        HwOptions saved = HwOptions.SavedInRegistry;
        saved.EnabledInVATests = true;
        saved.Save();
        // With EnabledInVATests saved, SourceLinks_Test still gets the AST link. Editor_Test now
        // gets the saved options with no links, so the outcome depends on both the name and that
        // flag.
        Va.StartOrEndTest("SourceLinks_Test", true);
        Assert.Equal(1, SourceLinkManager.Options.LinksCount);

        Va.StartOrEndTest("Editor_Test", true);
        Assert.Equal(0, SourceLinkManager.Options.LinksCount);
    }

    [Fact]
    public void LoggedContextsShortenFileNames()
    {
        // MarkerContext.ToString gives FileName on the first line and Line on the second; the
        // extra FileName line is appended last, with no newline after it.
        string dump = new MarkerContext { FileName = "/home/dev/work/Proj/src/Timeline_12.sln", Line = 4 }.ToString()
            + "FileName: /a/b/c/d/e/Appwin81.cpp";
        string[] lines = LoggingPlugin.TransformFileNameLine(dump).Split('\n');
        // '/home/dev/work/Proj/src/Timeline_12.sln' keeps its last three folders after '../' and
        // loses the '_12' suffix.
        Assert.Equal("FileName: ../work/Proj/src/Timeline.sln", lines[0].TrimEnd('\r'));
        Assert.Equal("Line: 4", lines[1].TrimEnd('\r'));
        Assert.Equal("FileName: ../c/d/e/App.cpp", lines[lines.Length - 1]);
        // A bare name with no folders gets no '../', and both '_winall_5' and '_win8' are
        // stripped.
        Assert.Equal("FileName: Timeline.sln\nFileName: Timeline.sln",
            LoggingPlugin.TransformFileNameLine("FileName: Timeline_winall_5.sln\nFileName: Timeline_win8.sln"));
    }
}
