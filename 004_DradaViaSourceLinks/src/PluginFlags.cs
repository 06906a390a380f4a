using System;

namespace DradaVia.SourceLinks
{
    /// <summary>
    /// Plugin flags to modify the behavior of the plugin.
    /// </summary>
    [Flags]
    public enum PluginFlags
    {
        /// <summary>
        /// No special flags.
        /// </summary>
        None = 0,
        /// <summary>
        /// If set, you override the Execute() method.
        /// </summary>
        OverrideExecute = 1,
        /// <summary>
        /// If set, you've overridden the GetUrl() method.
        /// </summary>
        OverrideUrl = 2,
        /// <summary>
        /// If set, you've overridden the Configure method.
        /// </summary>
        Configurable = 4,
        /// <summary>
        /// If set the tooltip theming is disabled.
        /// </summary>
        DisableTooltipTheming = 8,
        /// <summary>
        /// If set you've asked that your GetTooltip method is called in the 
        /// UI thread.
        /// </summary>
        GetTooltipInUIThread = 16,

    }
}
