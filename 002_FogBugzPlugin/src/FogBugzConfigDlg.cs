#region Using directives

using System;
using System.Windows.Forms;

#endregion


// This class is a simple form used to configure
// the login informartion used by the rest of the plugin.
namespace FogBugzPlugin
{
	public partial class FogBugzConfigDlg : Form
	{
		// Current API connection to use.
		FogBugzApiConnection _connection;

		/// <summary>
		/// Initializes a new instance of the <see cref="FogBugzConfigDlg"/> class.
		/// </summary>
		/// <param name="connection">Api connection</param>
		public FogBugzConfigDlg( FogBugzApiConnection connection )
		{
			// This must run before RefreshFields, which writes to the controls it creates.
			InitializeComponent();

			// Save our connection for later use.
			_connection = connection;

			// The fields show whatever the connection holds, including a session restored from
			// saved settings.
			RefreshFields();
		}

		/// <summary>
		/// Added a way to dismiss the dialog via the escape key.
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			// Added a way to dismiss the dialog via the escape key.
			if ( keyData == Keys.Escape )
			{
				// Returning true marks the key as handled, so the base class does not process it
				// again.
				Close();
				return true;
			}

			return base.ProcessDialogKey( keyData );
		}

		/// <summary>
		/// This method is called when the user clicks the logon/off button.
		/// It will either log onto the system or log off depending on the state.
		/// </summary>
		/// <param name="sender">button that was clicked.</param>
		/// <param name="e">args.</param>
		private void LogOnOffBtnClick( object sender, EventArgs e )
		{
			// Save the current cursor so that we can return it later.
			Cursor saveCursor = Cursor;

			// Indicate we're doing work.
			Cursor = Cursors.WaitCursor;

			// If already logged on, let's just log off.
			if ( _connection.LoggedOn )
			{
				_connection.LogOff();
			}
			else
			{
				try
				{
					// Make sure the address is constructed to include http://
					UriBuilder builder = new UriBuilder( _server.Text );
					string url = builder.Uri.AbsoluteUri;

					// Log onto the server with the given credentials.
					_connection.LogOn( url, _userId.Text, _password.Text );
				}
				catch ( UriFormatException ex )
				{
					// A malformed address is shown as LogOn shows its errors, and the dialog stays
					// open for another try.
					MessageBox.Show( ex.Message, "Error" );
				}
			}

			// Refresh the values in the edit boxes.
			RefreshFields();

			// We're done working.
			Cursor = saveCursor;

			// Close if we were able to successfully logon.
			if ( _connection.LoggedOn )
			{
				// After a failed logon the dialog stays open for another try. LogOn has already
				// shown the error.
				Close();
			}
		}

		/// <summary>
		/// Refreshes the fields with the current information
		/// from the connection.
		/// </summary>
		private void RefreshFields()
		{
			// Figure out if logged on or off.
			bool loggedOn = _connection.LoggedOn;
			bool loggedOff = !loggedOn;

			// Show the URL.
			_server.Text = _connection.Server;
			// The inputs are editable only while logged off, and then the button logs on with
			// them.
			_server.Enabled = loggedOff;

			// Show the user ID.
			_userId.Text = _connection.UserId;
			_userId.Enabled = loggedOff;

			// Clear the password.
			_password.Text = "";
			// The password is cleared on every refresh and is never kept by the dialog.
			_password.Enabled = loggedOff;
			
			// Show the Session string.
			_sessionString.Text = _connection.SessionString;
			_sessionString.Enabled = false;

			// Updated the button text to show what it's doing.
			_logOnOffBtn.Text = loggedOn ? "Log off" : "Log on";
		}
	}
}
