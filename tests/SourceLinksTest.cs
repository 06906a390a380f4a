using System;
using System.Collections.Generic;
using System.IO;
using DradaVia.SourceLinks;
using DradaVia.VisualAssist.Interop;
using Xunit;

// The extension keeps its state in statics, as inside the IDE, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a registry root of its own (the default root asks the IDE for its version) and
/// the VA test log, in a started package as inside the IDE. Afterwards AST mode and logging are off
/// and the package's plug-ins are in place again.
/// </summary>
public abstract class SourceLinksTest : IDisposable
{
    readonly List<IPlugin> m_plugins;
    protected readonly string RegistryRoot = @"Software\SourceLinksTests\" + Guid.NewGuid().ToString("N");
    protected readonly StringWriter TestLog = new StringWriter();

    protected SourceLinksTest()
    {
        SourceLinkUtilities.SetRegistryRoot(RegistryRoot);
        Va.SetTestLog(TestLog);
        HwPackage.EnsurePackageInitialized();
        m_plugins = SourceLinkManager.Plugins;
    }

    protected static VaManagedService Va
    {
        get { return VaManagedService.Get(); }
    }

    protected string[] LogLines
    {
        get { return TestLog.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None); }
    }

    public virtual void Dispose()
    {
        if (Va.IsAstEnabled())
            Va.SetAstEnabled(false);
        LoggingPlugin.SetLoggingEnabled(false);
        SourceLinkManager.SetTestLogEnabled(false);
        Va.SetTestLog(null);
        SourceLinkUtilities.DeleteSubKeyTree(RegistryRoot);
        SourceLinkManager.SetPlugins(m_plugins);
    }
}
