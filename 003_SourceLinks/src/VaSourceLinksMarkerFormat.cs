using System.ComponentModel.Composition;
using System.Windows.Media;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

#region VaSourceLinksMarkerFormat

/// <summary>
/// Defines an editor format for the SourceLinks marker type that has a dark green foreground.
/// </summary>
[Export(typeof(EditorFormatDefinition))]
[Name("MarkerFormatDefinition/VASourceLinks")]
[UserVisible(true)]
internal sealed class VaSourceLinksMarkerFormat : MarkerFormatDefinition
{
    public VaSourceLinksMarkerFormat()
    {
        // Shown under this name in the Fonts and Colors options, since UserVisible is true.
        this.DisplayName = "VA Source Links Marker";
        // Sets where this marker is drawn relative to other markers on the same text.
        this.ZOrder = 5;

        this.ForegroundColor = System.Windows.Media.Colors.DarkGreen;
    }
}
#endregion
