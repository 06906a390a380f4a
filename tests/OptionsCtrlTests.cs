/*
 * Tests the options control that edits links: the link list, the plug-in combo, and how a
 * plug-in's flags enable, disable or fill the link fields. The constructor gives the options a
 * Tool link after the default FogBugz link and sets three plug-ins. It then adds the control to a
 * shown form and only afterwards calls Init. Tests find child controls by name and act as a user
 * would. Edits reach the options when another row is selected, or when Apply or the add and delete
 * buttons run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DradaVia.SourceLinks;
using Xunit;

public class OptionsCtrlTests : SourceLinksTest
{
    readonly Form m_form = new Form();
    readonly HwOptionsCtrl m_ctrl = new HwOptionsCtrl();
    readonly HwOptions m_options = new HwOptions();

    public OptionsCtrlTests()
    {
        // The FogBugz plug-in gives a URL without a marker, once it has a server.
        PluginUtils.SaveSettings(typeof(FogBugzPlugin.FogBugzPlugin), new Hashtable { { "server", "http://fogbugz/" } });
        // The combo lists 'None' first, so index 1 is Cfg, 2 is Exec and 3 is FogBugzPlugin.
        SourceLinkManager.SetPlugins(new List<IPlugin> {
            new LoggingPlugin("Cfg", PluginFlags.Configurable),
            new LoggingPlugin("Exec", PluginFlags.OverrideExecute),
            new FogBugzPlugin.FogBugzPlugin() });
        m_options.AddLinks(new[] { new HwLinkOptions { Name = "Tool", Keywords = "tool", UrlExe = "tool.exe", Args = "-v $(VALUE)",
            Behavior = HwLinkOptions.LinkBehavior.ShellExecute } });
        m_form.Controls.Add(m_ctrl);
        m_form.Show();
        m_ctrl.Init(m_options);
    }

    public override void Dispose()
    {
        m_form.Close();
        // An empty table replaces the saved server so later tests don't see it.
        PluginUtils.SaveSettings(typeof(FogBugzPlugin.FogBugzPlugin), new Hashtable());
        base.Dispose();
    }

    T Find<T>(string name) where T : Control
    {
        // Searches nested children too; the [0] index throws if no control has that name.
        return (T)m_ctrl.Controls.Find(name, true)[0];
    }

    void SelectRow(int row)
    {
        Find<ListView>("_lstLinks").Items[row].Selected = true;
    }

    [Fact]
    public void ListsTheLinksAndTheLoadedPlugins()
    {
        ListView list = Find<ListView>("_lstLinks");
        Assert.Equal(2, list.VirtualListSize);
        // Subitem 1 shows the keywords; subitem 2 shows the URL or executable joined to its args
        // by a space.
        Assert.Equal(new[] { "FogBugz", "case,bug" }, new[] { list.Items[0].Text, list.Items[0].SubItems[1].Text });
        Assert.Equal(new[] { "Tool", "tool.exe -v $(VALUE)" }, new[] { list.Items[1].Text, list.Items[1].SubItems[2].Text });
        Assert.Equal(new[] { "None", "Cfg", "Exec", "FogBugzPlugin" }, Find<ComboBox>("_cboPlugin").Items.Cast<string>());
    }

    [Fact]
    public void PluginFlagsShapeTheLinkFields()
    {
        SourceLinkManager.SetTestLogEnabled(true);
        LoggingPlugin.SetLoggingEnabled(true);
        SelectRow(1);
        ComboBox plugin = Find<ComboBox>("_cboPlugin");
        Button configure = Find<Button>("_btnPluginConfig");
        ComboBox behavior = Find<ComboBox>("_cboBehavior");
        TextBox url = Find<TextBox>("_txtUrlExe");
        TextBox args = Find<TextBox>("_txtArgs");

        plugin.SelectedIndex = 1;
        Assert.True(configure.Enabled);
        // Cfg is Configurable, so the button is enabled and clicking it calls the plug-in's
        // Configure.
        configure.PerformClick();
        Assert.Contains("Configure called.", LogLines);
        // Cfg overrides nothing, so the Tool row keeps its Shell Execute behavior, URL and args.
        Assert.Equal("Shell Execute", behavior.Text);
        Assert.Equal(new[] { "tool.exe", "-v $(VALUE)" }, new[] { url.Text, args.Text });
        Assert.True(args.Enabled);

        plugin.SelectedIndex = 2;
        // Exec has OverrideExecute: the button is off, behavior, URL and args are disabled, and
        // both text boxes show a placeholder.
        Assert.False(configure.Enabled);
        Assert.False(behavior.Enabled || url.Enabled || args.Enabled);
        Assert.Equal(new[] { "Overridden by plugin", "Overridden by plugin" }, new[] { url.Text, args.Text });

        plugin.SelectedIndex = 3;
        Assert.Equal(new[] { "Open URL in External Browser", "Open URL in Internal Browser" }, behavior.Items.Cast<string>());
        // FogBugzPlugin offers just the two browser behaviors and builds the URL from the server
        // saved in the constructor plus '?$(Value)'.
        Assert.Equal("http://fogbugz/?$(Value)", url.Text);
    }

    [Fact]
    public void EditsAreCommittedWhenAnotherRowIsSelected()
    {
        // Passing over the Shell Execute row commits its args as they were.
        SelectRow(1);
        SelectRow(0);
        TextBox keywords = Find<TextBox>("_txtKeywords");
        Label label = Find<Label>("lblKeywords");
        Find<TextBox>("_txtName").Text = " Cases ";
        // The 'RE=' prefix relabels the keywords as Regex, and the unclosed group turns the label
        // red.
        keywords.Text = "RE=(case";
        Assert.Equal("Re&gex", label.Text);
        Assert.Equal(Color.Red, label.ForeColor);
        // A pattern that parses clears the red.
        keywords.Text = "RE=case (?<Value>\\d+)";
        Assert.NotEqual(Color.Red, label.ForeColor);
        Find<ComboBox>("_cboPlugin").SelectedIndex = 3;

        // Selecting another row commits row 0: the name trimmed, the pattern without 'RE=', and
        // the plug-in by name. The label then goes back to Keywords.
        SelectRow(1);
        HwLinkOptions link = m_options.GetLinkOptions(0);
        Assert.Equal("Cases", link.Name);
        Assert.Equal("case (?<Value>\\d+)", link.GetRegexPattern());
        Assert.Equal("FogBugzPlugin", link.PluginName);
        Assert.Equal("&Keywords", label.Text);
        Assert.Equal("-v $(VALUE)", m_options.GetLinkOptions(1).Args);
    }

    [Fact]
    public void AddApplyAndRemoveLinks()
    {
        Find<Button>("_btnAddLink").PerformClick();
        // Add appends the link to the options at once and selects its row, index 2.
        Assert.Equal(3, m_options.LinksCount);
        Assert.Equal("new item", Find<TextBox>("_txtName").Text);
        Assert.Equal(2, Find<ListView>("_lstLinks").SelectedIndices[0]);

        Find<TextBox>("_txtName").Text = "";
        Find<CheckBox>("_cbEnable").Checked = true;
        m_ctrl.Apply();
        Assert.True(m_options.Enabled);
        // Apply writes the enable box to Options.Enabled and stores the empty name as '(name)'.
        Assert.Equal("(name)", m_options.GetLinkOptions(2).Name);

        SelectRow(0);
        Find<Button>("_btnDelLink").PerformClick();
        // Deleting the selected row 0 moves the other links up by one.
        Assert.Equal(new[] { "Tool", "(name)" }, new[] { m_options.GetLinkOptions(0).Name, m_options.GetLinkOptions(1).Name });
    }
}
