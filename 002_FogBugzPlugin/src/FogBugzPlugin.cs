#region Using directives

using System;
using System.Windows.Forms;
using System.Web;

using DradaVia.SourceLinks;

#endregion

namespace FogBugzPlugin
{
	/// <summary>
	/// One connection per plugin instance. The config dialog gets this same object, so its logon is
	/// what tooltips use.
	/// </summary>
	internal class FogBugzPlugin : IPlugin
	{
		// Instance of the connection information.
		FogBugzApiConnection _connection = new FogBugzApiConnection();

		#region IPlugin#region Description

		/// <summary>
		/// This is the descriptive name for the plugin.
		/// </summary>
		public string Name
		{
			get
			{
				return "FogBugzPlugin";
			}
		}

		/// <summary>
		/// The PluginFlags specifies the type of plugin and how it will 
		/// interact in the system.  
		/// </summary>
		/// <value>The flags.</value>
		public PluginFlags Flags
		{
			get
			{
				return PluginFlags.OverrideUrl | PluginFlags.Configurable;
			}
		}

		/// <summary>
		/// This method is called when it is time to display the tooltip for the
		/// specified context.  This method returns the enhanced tooltip as a string.
		/// </summary>
		/// <param name="ctx">Contains all context-sensitive information.  Note: This can be NULL,
		/// as id the case when this method is called to get a filename pattern tooltip.</param>
		/// <returns>This function returns the tooltip in "FlowDocument" XAML format.</returns>
		/// <remarks>Use the PluginUtils.WrapTextInFlowDocument() method to get a text string into 
		/// the proper format.</remarks>
		public string GetTooltip( MarkerContext ctx )
		{
			// If not logged in, we'll just indicate that.
			if ( !_connection.LoggedOn )
			{
				// No request is made while logged off.
				return PluginUtils.WrapTextInFlowDocument(
					"<Bold>Not logged in to FogBugz</Bold>" );
			}
			// An empty string is returned when there is nothing to show or anything below fails.
			string text = String.Empty;

			// ctx can be null, and ValueText may be non-numeric or too large for an int. All of
			// these throw and are swallowed below, giving an empty tooltip.
			try
			{
				// find the case number
				int caseNum = Convert.ToInt32( ctx.ValueText );

				// Fetch the case information.
				FogBugzCaseInfo info = _connection.GetCaseDetails ( caseNum ); 
				// Null means the request or parse failed.
				if ( info != null )
				{
					// Show each field if it has a value.
					if ( info.sTitle.Length > 0 )
					{
						// Encoding keeps '<' or '&' in server text from breaking the XAML, e.g.
						// "a<b" becomes "a&lt;b".
						text += "<Span><Bold>Title:</Bold></Span> " + HttpUtility.HtmlEncode( info.sTitle ); 
					}
					
					if ( info.sStatus.Length > 0 )
					{
						text += "<LineBreak /><Span><Bold>Status:</Bold></Span> " + HttpUtility.HtmlEncode( info.sStatus );
					}

					if ( info.sPersonAssignedTo.Length > 0 )
					{
						text += "<LineBreak /><Span><Bold>Assigned To:</Bold></Span> " + HttpUtility.HtmlEncode( info.sPersonAssignedTo );
					}

					// Only one date is shown. The resolved date takes precedence over the opened
					// date.
					if ( info.dtResolved.Length > 0 )
					{
						text += "<LineBreak /><Span><Bold>Date Resolved:</Bold></Span> " + DateTime.Parse( info.dtResolved ).ToShortDateString();
					}
					else if ( info.dtOpened.Length > 0 )
					{
						text += "<LineBreak /><Span><Bold>Date Opened:</Bold></Span> " + DateTime.Parse( info.dtOpened ).ToShortDateString();
					}

					if ( info.sLatestTextSummary.Length > 0 )
					{
						// Need to trim the comment before we check it.  HTML
						// spews out extra hardreturns at the end.
						string comment = HttpUtility.HtmlEncode( info.sLatestTextSummary.Trim() );

						// The summary was HTML-decoded in GetCaseDetails and is encoded again
						// above for XAML.
						text += "<LineBreak /><Span><Bold>Last Comment:</Bold></Span> " + comment;
					}

					// If it has entries, then wrap it into the proper tooltip format.
					if ( text.Length > 0 )
					{
						// Wrapping happens only when there is content, so a case with no fields
						// still returns an empty string.
						text = PluginUtils.WrapTextInFlowDocument( text );
					}
				}
			}
			catch ( Exception )
			{
			}

			return text;
		}

		/// <summary>
		/// This method is called when you plugin is selected in the "Configure Plugins" dialog.
		/// You may configure the plugin in any way that you prefer.
		/// </summary>
		public void Configure()
		{
			// Create an instance of our config panel.  Pass it the Connection
			// object that we are currently using.
			FogBugzConfigDlg dlg = new FogBugzConfigDlg( _connection );
			dlg.StartPosition = FormStartPosition.CenterParent;
			// ShowDialog blocks until the dialog closes, so the save below sees the final logon
			// state. It saves even when nothing changed.
			dlg.ShowDialog();

			// Now save the settings.
			_connection.SaveSettings();
		}
		#endregion

		#region IClickablePlugin#region Description

		/// <summary>
		/// Returns the URL that is to be invoked in the external browser.  This URL
		/// may be context-sensitive, and as such a context object is passed along.
		/// Alternatively, this function can be called without a context argument, and
		/// at such time a generic URL can be returned.  As this is an optional method,
		/// you may also return null if you simply want to use the "Execute" method instead.
		/// </summary>
		/// <param name="ctx">The context object, or null if you are to return a null ctx.</param>
		/// <returns>The URL to be visited in an external browser.</returns>
		public string GetUrl( MarkerContext ctx )
		{
			// If there is a URL for the selected server, then it has
			// a case number appended to the end.
			if ( _connection.Server.Length > 0 )
			{
                return _connection.Server + ( ctx == null ? "?$(Value)" : "?" + ctx.ValueText );
			}
		    else
		    {
		        // No server configured means there is no URL to open.
		        return String.Empty;
		    }
		}

		/// <summary>
		/// An alternative to the GetUrl method, this method allows you to request that
		/// a custom command and the corresponding arguments are invoked.  This method
		/// is a more general version of the GetUrl method and allows for a wider range
		/// of actions to occur.  This function is optional, and may be null if you simply
		/// wish to use the GetUrl method instead.
		/// </summary>
		/// <param name="ctx">The context object.</param>
		/// <returns>A command that is to be invoked in response to a user clicking the text.</returns>
		public void Execute( MarkerContext ctx )
		{
		}
		#endregion
	}
}
