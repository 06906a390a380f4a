using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DradaVia.SourceLinks
{
    /// <summary>
    /// SourceLinks Plugin API Interface.
    /// </summary>
    [Guid("FA54A009-263E-4CC4-8925-34FD9D950D02")]
    public interface IPlugin
    {
        /// <summary>
        /// The user presented name for your plugin.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A number of flags to set optional behavior.
        /// </summary>
        PluginFlags Flags { get; }

        /// <summary>
        /// This is the method that is called to supply the tooltip for this marker.
        /// To turn off tooltips simply return null from this method.  Text wrapped in the '[' ']' 
        /// brackets will be turned into hyperlinks.  For example consider this
        /// "<paragraph>Check out [http://google.com]</paragraph>" The link 'http://google.com' would be clickable and would show
        /// up in an alternate tooltip.  The tip must be a XAML FlowDocument wrapped object.   Simply put, it must be in
        /// &lt;FlowDocument>&lt;/FlowDocument>, where options like Paragraph, Figure, Section, or Block can be used.
        /// 
        /// This methods basically allows for you to provide Flow Document data that would appear in this area.  
        ///  
        /// <code>
        /// +------------------------------------------------------------------------------------------------------------------------------------------------+
        /// | [                 ]:Name   [                                                                                                               ] |
        /// +------------------------------------------------------------------------------------------------------------------------------------------------+
        /// | [                 ]:Tooltip [  &lt;TOOLTIP>                                                                                                    ] |
        /// +------------------------------------------------------------------------------------------------------------------------------------------------+
        /// </code>
        ///  
        ///  See the main documentation Schema "SourceLinksSchema*.xsd".  You'll see "FlowContent" near the very bottom.  That is the 
        ///  grammar for the text you can place in here.  Note: make sure you follow some standards here as well.  Make sure
        ///  to wrap the LI, TR, TC data using the appropriate element.  For example don't put text directly into the List element.
        ///  Always use LI, like this &lt;List>&lt;LI>My List Item&lt;/LI>&lt;/List>.
        /// </summary>
        string GetTooltip(MarkerContext ctx);

        /// <summary>
        /// Get the "silent" URL for this marker.  This is used 
        /// for sourcelinks like "iNote:" in the DevNotes editor.
        /// If you return null you'll stop execution of the Execute
        /// method.
        /// </summary>
        string GetUrl(MarkerContext ctx);

        /// <summary>
        /// This is the method that is called for a "silent" execute.  This one will be called in
        /// the immediate mode when the mouse clicks on a line.  Typically this is used to silently
        /// feed a URL into the users browser.  If you want to override this method set the
        /// 'OverrideExecute' flag to true.  If you do not set the flag and you are called you'll end up ignoring the plugin.
        /// 
        /// First the plugin will be called with a GetUrl().  The return value will be passed to the browser
        /// object.  If the return value fails navigation will be canceled.
        /// </summary>
        void Execute(MarkerContext ctx);

        /// <summary>
        /// If you have configuration to manage for your plugin you can implement the logic here.
        /// It'll only get called if you set the 'Configurable' flag.
        /// </summary>
        void Configure();
    }
}
