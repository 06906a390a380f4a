/*
 * Checks the started package: in AST mode FogBugzPlugin is among the plug-ins and is bound to the
 * default FogBugz link with a working regex, and the package resources give a name, a description
 * and an icon.
 */
using System.Linq;
using DradaVia.SourceLinks;
using Xunit;

public class PackageTests : SourceLinksTest
{
    [Fact]
    public void StartedPackageInAstModeBindsFogBugzPluginToTheDefaultLink()
    {
        Va.SetAstEnabled(true);

        Assert.Contains("FogBugzPlugin", SourceLinkManager.Plugins.Select(p => p.Name));
        Assert.Equal("FogBugz", SourceLinkManager.Options.GetLinkOptions(0).Name);
        Assert.Equal("FogBugzPlugin", SourceLinkManager.LinkPlugins[0].Name);
        Assert.NotNull(SourceLinkManager.LinkRegexes[0]);
    }

    [Fact]
    public void PackageResourcesHoldNameDescriptionAndIcon()
    {
        Assert.Equal("SourceLinks", VSPackageResources.GetProductName());
        Assert.False(string.IsNullOrEmpty(VSPackageResources.GetProductDescription()));
        Assert.NotNull(VSPackageResources.GetIcon());
    }
}
