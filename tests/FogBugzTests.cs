using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DradaVia.SourceLinks;
using FogBugzPlugin;
using Xunit;
using Plugin = FogBugzPlugin.FogBugzPlugin;

public class FogBugzTests : IDisposable
{
    readonly FogBugzServer.Server m_server;
    readonly string m_url;

    public FogBugzTests()
    {
        // Port 0 lets the OS pick a free loopback port; the probe is then stopped so that the
        // server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        m_url = "http://127.0.0.1:" + port + "/";
        m_server = new FogBugzServer.Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fogbugz-data.xml"), port);
        m_server.Start();
        // Run blocks in GetContext, so it gets its own thread; as a background thread it cannot
        // keep the test process alive, and Stop ends it by closing the listener, which makes
        // GetContext throw.
        new Thread(m_server.Run) { IsBackground = true }.Start();
        // Each test starts from no saved session.
        PluginUtils.SaveSettings(typeof(Plugin), new Hashtable());
    }

    public void Dispose()
    {
        m_server.Stop();
        PluginUtils.SaveSettings(typeof(Plugin), new Hashtable());
    }

    /// <summary>
    /// Logs on and saves the session, so a plug-in created next starts logged on.
    /// </summary>
    FogBugzApiConnection LogOnAndSave(string password = "secret")
    {
        var connection = new FogBugzApiConnection();
        connection.LogOn(m_url, "dev@example.com", password);
        connection.SaveSettings();
        return connection;
    }

    /// <summary>
    /// Runs the action while a timer closes the "Error" message boxes it shows.
    /// </summary>
    static void ClosingErrorBoxes(Action action)
    {
        // A Forms timer ticks on this thread, so it fires only while a modal box is pumping
        // messages during the action.
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            timer.Tick += (sender, e) =>
            {
                // ToList copies the matches first, because closing a form changes OpenForms while
                // it is being enumerated.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Error").ToList())
                    box.Close();
            };
            timer.Start();
            action();
        }
    }

    [Fact]
    public void LogOnKeepsTheSessionForTheNextStart()
    {
        FogBugzApiConnection connection = LogOnAndSave();
        Assert.True(connection.LoggedOn);
        Assert.NotEqual("", connection.SessionString);

        // A new connection reads the settings saved by LogOnAndSave, so it comes up logged on with
        // the same server, user and token.
        var next = new FogBugzApiConnection();
        Assert.True(next.LoggedOn);
        Assert.Equal(m_url, next.Server);
        Assert.Equal("dev@example.com", next.UserId);
        Assert.Equal(connection.SessionString, next.SessionString);

        // Logging off ends the session at the server too, so the token saved before is refused.
        connection.LogOff();
        Assert.Equal("", new Plugin().GetTooltip(new MarkerContext { ValueText = "123" }));

        // A saved session on a server that is gone does not keep a new logon from working.
        PluginUtils.SaveSettings(typeof(Plugin), new Hashtable { { "apiurl", "http://127.0.0.1:1/api.asp?" }, { "sesstr", "stale" } });
        var stale = new FogBugzApiConnection();
        stale.LogOn(m_url, "dev@example.com", "secret");
        Assert.True(stale.LoggedOn);
        // The new logon replaces the stale token with one issued by the running server.
        Assert.NotEqual("stale", stale.SessionString);
    }

    [Fact]
    public void LogOnWithAWrongPasswordStaysLoggedOff()
    {
        // LogOn shows the server's reason in a message box.
        ClosingErrorBoxes(() => Assert.False(LogOnAndSave("wrong").LoggedOn));
    }

    [Fact]
    public void TooltipShowsTheCase()
    {
        LogOnAndSave();
        IPlugin plugin = new Plugin();
        string tip = plugin.GetTooltip(new MarkerContext { ValueText = "123" });

        Assert.StartsWith("<FlowDocument", tip);
        Assert.Contains("<Bold>Title:</Bold></Span> Crash when opening a project", tip);
        Assert.Contains("<Bold>Status:</Bold></Span> Resolved (Fixed)", tip);
        Assert.Contains("<Bold>Assigned To:</Bold></Span> Ann Smith", tip);
        // The expected date goes through DateTime.Parse and ToShortDateString, so the expected
        // text follows the current culture's short date format.
        Assert.Contains("<Bold>Date Resolved:</Bold></Span> " + DateTime.Parse("2007-04-02T09:15:00Z").ToShortDateString(), tip);
        Assert.DoesNotContain("Date Opened", tip);
        // The comment's < and & come back escaped as &lt; and &amp; inside the XAML.
        Assert.Contains("<Bold>Last Comment:</Bold></Span> Fixed the check: count &lt; 0 &amp; no items.", tip);

        Assert.Contains("<Bold>Date Opened:</Bold></Span> " + DateTime.Parse("2008-11-20T08:00:00Z").ToShortDateString(),
            plugin.GetTooltip(new MarkerContext { ValueText = "45" }));
        // A value with no matching case gives an empty tooltip.
        Assert.Equal("", plugin.GetTooltip(new MarkerContext { ValueText = "999" }));
    }

    [Fact]
    public void TooltipWhileLoggedOffSaysSo()
    {
        IPlugin plugin = new Plugin();
        Assert.Contains("<Bold>Not logged in to FogBugz</Bold>", plugin.GetTooltip(new MarkerContext { ValueText = "123" }));
    }

    [Fact]
    public void UrlIsTheServerWithTheValue()
    {
        IPlugin plugin = new Plugin();
        // With no saved session, the URL is empty.
        Assert.Equal("", plugin.GetUrl(new MarkerContext { ValueText = "123" }));

        LogOnAndSave();
        plugin = new Plugin();
        Assert.True(plugin.Flags.HasFlag(PluginFlags.OverrideUrl));
        // The URL is the server followed by ? and the marker's value, so 123 gives m_url?123; with
        // a null context the $(Value) placeholder is left in.
        Assert.Equal(m_url + "?123", plugin.GetUrl(new MarkerContext { ValueText = "123" }));
        Assert.Equal(m_url + "?$(Value)", plugin.GetUrl(null));
    }

    [Fact]
    public void DialogLogsOnAndThenOff()
    {
        var connection = new FogBugzApiConnection();
        var dialog = new FogBugzConfigDlg(connection);
        dialog.Show();
        // A malformed address is reported, and the dialog stays open with its cursor back.
        dialog.Controls["_server"].Text = "http://";
        ClosingErrorBoxes(((Button)dialog.Controls["_logOnOffBtn"]).PerformClick);
        Assert.False(connection.LoggedOn);
        Assert.False(dialog.IsDisposed);
        Assert.Equal(Cursors.Default, dialog.Cursor);

        dialog.Controls["_server"].Text = m_url;
        dialog.Controls["_userId"].Text = "dev@example.com";
        dialog.Controls["_password"].Text = "secret";
        ((Button)dialog.Controls["_logOnOffBtn"]).PerformClick();
        Assert.True(connection.LoggedOn);
        // A successful logon closes and disposes the dialog.
        Assert.True(dialog.IsDisposed);

        dialog = new FogBugzConfigDlg(connection);
        dialog.Show();
        var button = (Button)dialog.Controls["_logOnOffBtn"];
        // A dialog opened on a logged-on connection offers Log off; clicking it logs off in place
        // and relabels the button.
        Assert.Equal("Log off", button.Text);
        button.PerformClick();
        Assert.False(connection.LoggedOn);
        Assert.Equal("Log on", button.Text);
        dialog.Close();
    }

    [Fact]
    public void FlowDocumentWrapsTextInOneParagraphWithLineBreaks()
    {
        const string head = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" >";
        // CRLF, LF and CR each become one LineBreak: a CRLF b LF c CR d gives a, b, c and d
        // separated by three LineBreaks in one Paragraph.
        Assert.Equal(head + "<Paragraph>a<LineBreak />b<LineBreak />c<LineBreak />d</Paragraph></FlowDocument>",
            PluginUtils.WrapTextInFlowDocument("a" + Environment.NewLine + "b\nc\rd"));
        // This markup input, leading space included, is inserted as it stands with no Paragraph
        // added.
        Assert.Equal(head + " <paragraph>x</paragraph></FlowDocument>", PluginUtils.WrapTextInFlowDocument(" <paragraph>x</paragraph>"));
    }
}
