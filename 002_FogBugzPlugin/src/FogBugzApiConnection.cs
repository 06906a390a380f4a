#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Web;

#endregion


namespace FogBugzPlugin
{
	/// <summary>
	/// Case information that we'll use on the tooltip.  
	/// </summary>
	/// <remarks>This table is a subset of the one that is returned
	/// by FogBugz.  If we ever wanted to get more fields then they're
	/// there for the getting.
	/// </remarks>
	public class FogBugzCaseInfo
	{
		/// <summary>
		/// Fields start empty rather than null, because GetTooltip reads Length on each of them
		/// without a null check.
		/// </summary>
		public string sTitle = String.Empty;
		public string sStatus = String.Empty;
		public string sPersonAssignedTo = String.Empty;
		public string dtOpened = String.Empty;
		public string dtResolved = String.Empty;
		public string sLatestTextSummary = String.Empty;
	}


	/// <summary>
	/// Wraps all of the FogBugz API calls for use by this plugin.
	/// </summary>
	public class FogBugzApiConnection
	{
		#region Private variables

		// Setting variable names
		private const string kSettingServer = "server";
		/// <summary>
		/// These keys are used both by SaveSettings and LoadSettings. Renaming one makes values
		/// saved by an earlier run unreadable.
		/// </summary>
		private const string kSettingUserID = "userid";
		private const string kSettingApiUrl = "apiurl";
		private const string kSettingSessionString = "sesstr";

		// Per instance connection information.
		private string _server = String.Empty;
		private string _userId = String.Empty;
		private string _sessionString = String.Empty;
		private string _apiUrl = String.Empty;

		#endregion

		#region constructor

		/// <summary>
		/// Initialized the connection.
		/// </summary>
		public FogBugzApiConnection()
		{
			// A session saved by an earlier run is restored here, so LoggedOn can be true before
			// LogOn is ever called.
			LoadSettings();
		}

		#endregion

		#region public properties
		/// <summary>
		/// Returns TRUE if logged on to FogBugz.
		/// </summary>
		public bool LoggedOn
		{
			get
			{
				// This is decided only from the stored strings. No request is made, so a restored
				// token counts as logged on.
				return _apiUrl.Length > 0 && _sessionString.Length > 0; 
			}
		}
		#endregion

		#region public Methods

		/// <summary>
		/// Logs onto FogBugz with the given information.
		/// </summary>
		/// <param name="url">URL to the FogBugz site.</param>
		/// <param name="user">User email address.</param>
		/// <param name="password">Password for the given user.</param>
		public void LogOn( string url, string user, string password )
		{
			// First, log off if we're logged on with another
			// accounted.
			LogOff();

			// Save the parameters for later use.
			_server = url;
			// _server and _userId stay set even if the logon below fails. LogOff does not clear
			// them, so the dialog can show them again.
			_userId = user;

			// FindApiUrl and DoLogOn report failure by throwing. The exception is shown here and
			// never reaches the caller.
			try
			{
				// Find the FoBugz API for this site.
				_apiUrl = FindApiUrl( url );

				// Try the logon based on the parameters.
				_sessionString = DoLogOn( user, password, _apiUrl );
			}
			catch ( Exception ex )
			{
				// Display the message.
				MessageBox.Show( ex.Message, "Error" );

				// Logoff, just incase the user was able to 
				// partially log in.
				LogOff();
			}
		}

		/// <summary>
		/// Purpose log off from FogBugz
		/// </summary>
		public void LogOff()
		{
			// If there is an existing connection, then we need to log off of
			// it first.
			if ( LoggedOn )
			{
				// The request carries the token, so the server ends that session. A server that
				// can't be reached ends nothing, and the fields below are cleared all the same.
				try
				{
					Request( _apiUrl + "token=" + _sessionString + "&cmd=logoff" );
				}
				catch ( Exception )
				{
				}
			}

			// Clear out the information.
			_apiUrl = String.Empty;
			_sessionString = String.Empty; 
		}

		/// <summary>
		/// Saves the current connection information.  This can be retieved
		/// the next time the plugin is launched.
		/// </summary>
		public void SaveSettings()
		{
			// All four values are stored, including the token. After a log off the last two are
			// empty, so the next run starts logged off.
			Hashtable settings = new Hashtable();
			settings[ kSettingServer ] = _server;
			settings[ kSettingUserID ] = _userId;
			settings[ kSettingApiUrl ] = _apiUrl;
			settings[ kSettingSessionString ] = _sessionString;

			// Settings are stored per plugin type, and LoadSettings reads them back with the same
			// type.
			DradaVia.SourceLinks.PluginUtils.SaveSettings( typeof( FogBugzPlugin ), settings );
		}

		/// <summary>
		/// Returns FogBugz information about the the specified case.
		/// </summary>
		/// <param name="caseNum">Case Number/ID</param>
		/// <returns>Case information.</returns>
		public FogBugzCaseInfo GetCaseDetails( int caseNum )
		{
			// Any failure, whether network, parse or a missing case, ends in the null return
			// below.
			try
			{
				// Query FogBugz for information about the case.
				XPathNavigator nav = Request( _apiUrl + "token=" + _sessionString + "&cmd=search&q=" +
					caseNum + "&cols=latestEvent,sTitle,sLatestTextSummary,sStatus,sPersonAssignedTo,dtResolved,dtOpened" );

				// Fill out a case info record.
				FogBugzCaseInfo cInfo = new FogBugzCaseInfo();

				// Get the data out of the XPATH Nav.
				// Note: If you increase the number of fields returned, then you need to
				// make sure it is reflected here.
				cInfo.sTitle = nav.Evaluate( "string(response/cases/case/sTitle)" ) as string;
				// string() of a missing element gives an empty string, so no field is ever null.
				// With several matching cases the first one in the document wins.
				cInfo.sStatus = nav.Evaluate( "string(response/cases/case/sStatus)" ) as string;
				cInfo.sPersonAssignedTo = nav.Evaluate( "string(response/cases/case/sPersonAssignedTo)" ) as string;
				cInfo.dtOpened = nav.Evaluate( "string(response/cases/case/dtOpened)" ) as string;
				cInfo.dtResolved = nav.Evaluate( "string(response/cases/case/dtResolved)" ) as string;
				cInfo.sLatestTextSummary = nav.Evaluate( "string(response/cases/case/sLatestTextSummary)" ) as string;
				// The summary is decoded here, and GetTooltip encodes it again for XAML. For
				// example "&amp;" becomes "&" here and then "&amp;" there.
				cInfo.sLatestTextSummary = HttpUtility.HtmlDecode( cInfo.sLatestTextSummary );

				return cInfo;
			}
			catch ( Exception )
			{
			}

			// Callers treat null as "no information available".
			return null;
		}

		#endregion

		#region Public Properties

		public string Server
		{
			get
			{
				return _server;
			}
		}

		public string UserId
		{
			get
			{
				return _userId;
			}
		}

		public string SessionString
		{
			get
			{
				return _sessionString;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the API Url for the given FogBugz intance.
		/// </summary>
		/// <param name="serverUrl">Server base URL</param>
		/// <returns>Full API Url.</returns>

		private static string FindApiUrl( string serverUrl )
		{
			try
			{
				// Try to open up the API file for the server to see
				// what version needs to be used in the call.
				XPathNavigator nav = Request( serverUrl + "api.xml" );

				// We could check the version, but we'll just skip that for now.
				int version = Convert.ToInt32( nav.Evaluate( "string(response/version)" ).ToString() );
				// A missing or non-numeric value makes Convert.ToInt32 throw FormatException. That
				// ends up as the "Couldn't find FogBugz API" error.
				int minversion = Convert.ToInt32( nav.Evaluate( "string(response/minversion)" ).ToString() );

				// Now create the full Url.
				string apiUrl = nav.Evaluate( "string(response/url)" ).ToString();

				return serverUrl + apiUrl;
			}
			catch ( Exception ex )
			{
				// LogOn shows this message to the user, so the inner reason is kept in the text.
				throw new Exception( "Couldn't find FogBugz API:\n" + ex.Message );
			}
		}

		/// <summary>
		/// Logs on to FogBugz.
		/// </summary>
		/// <param name="user"></param>
		/// <param name="password"></param>
		/// <param name="apiUrl"></param>
		/// <returns>Session token to use in future API Commands</returns>
		private static string DoLogOn( string user, string password, string apiUrl )
		{
			try
			{
				// Encoding keeps '&', '+' or '=' in the credentials from splitting the query
				// string, e.g. "a&b" becomes "a%26b".
				XPathNavigator nav = Request( apiUrl + "cmd=logon&email=" + HttpUtility.UrlEncode( user ) + 
					"&password=" + HttpUtility.UrlEncode( password ) );

				// Get the Session token, if logged in.
				string sessionString = nav.Evaluate( "string(response/token)" ).ToString();

				// Otherwal, figure out what went wrong.
				if ( string.IsNullOrEmpty( sessionString ) )
				{
					// A response without a token is treated as a failed logon, whether or not it
					// names an error.
					string errorMessage = nav.Evaluate( "string(response/error)" ).ToString();
					
					// If there isn't an error message, then we'll just
					// indicate an unknown error occured.
					if ( string.IsNullOrEmpty( errorMessage ) )
					{
						throw new Exception( "Unknown Error" );
					}
					else
					{
						throw new Exception( errorMessage );
					}
				}

				// Otherwise, return the session token
				return sessionString;
			}
			catch ( Exception ex )
			{
				// Messages thrown above are wrapped again, e.g. "Error during Log on:\nUnknown
				// Error".
				throw new Exception( "Error during Log on:\n" + ex.Message );
			}
		}

		/// <summary>
		/// Sends a request and returns a navigator.
		/// </summary>
		/// <param name="reqStr">Request string</param>
		/// <returns>XPATH Navigator that can be used for easy access to data.</returns>
		static private XPathNavigator Request( string reqStr )
		{
			// Query the server and return the Nav.
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// A DOCTYPE in the response is skipped. The default setting, Prohibit, would throw
			// XmlException.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;

			// With a string argument XmlReader.Create treats it as a URI and fetches it. This is
			// where the HTTP request happens.
			using ( XmlReader reader = XmlReader.Create( reqStr, readerSettings ) )
			{
				// XPathDocument reads the whole response into memory, so the navigator stays
				// usable after the reader is disposed.
				XPathDocument doc = new XPathDocument( reader );
				return doc.CreateNavigator();
			}
		}

		/// <summary>
		/// Loads settings from the storage area.
		/// </summary>
		private void LoadSettings()
		{
			try
			{
				Hashtable settings = DradaVia.SourceLinks.PluginUtils.LoadSettings( typeof( FogBugzPlugin ) );

				// Null means nothing has been saved yet, and the empty defaults stay.
				if ( settings != null )
				{
					if ( settings.ContainsKey( kSettingServer ) )
					{
						// A stored value that is not a string throws InvalidCastException, which
						// is handled in the catch below.
						_server = (string)settings[ kSettingServer ];
					}
					if ( settings.ContainsKey( kSettingUserID ) )
					{
						_userId = (string)settings[ kSettingUserID ];
					}
					if ( settings.ContainsKey( kSettingApiUrl ) )
					{
						_apiUrl = (string)settings[ kSettingApiUrl ];
					}
					if ( settings.ContainsKey( kSettingSessionString ) )
					{
						_sessionString = (string)settings[ kSettingSessionString ];
					}
				}
			}
			catch ( Exception )
			{
				// Reset everyting back to default on
				// any error.
				_server = String.Empty;
				// Clearing these leaves LoggedOn false after a failed load.
				_apiUrl = String.Empty;
				_sessionString = String.Empty;
			}
		}

		#endregion
	}

}
