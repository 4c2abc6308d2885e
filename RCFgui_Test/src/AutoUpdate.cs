/*
 * Checks a remote version list for a newer build of one application type, tells the user, and can
 * download and start the installer. IsUpdateAvailable, called directly or on a background thread
 * through BeginIsUpdateAvailable, fills the static fields from the list and compares versions
 * trimmed to three parts. It then shows a dialog, raises UpdateAvailable or calls
 * DownloadAndInstallUpdates. The download runs on the form's thread through one shared WebClient
 * and reports into a shared progress dialog. On success the completion handler starts the saved
 * file and raises ExitRequest.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Text;
using System.Net;
using System.Diagnostics;

namespace RCFgui_Test
{
	public static class AutoUpdate
	{
		/// <summary>
		/// These four per-type download links are stored for every type named in the list, not only
		/// the type being checked.
		/// </summary>
		public static string updateUrl_Server_v07 = null;
		public static string updateUrl_Server_v08 = null;
		public static string updateUrl_Client_v07 = null;
		public static string updateUrl_Client_v08 = null;
		/// <summary>
		/// availableUrl and availableVersion hold the result for the checked type; when both are
		/// null, the next check fetches the list again.
		/// </summary>
		public static string availableUrl = null;
		public static Version availableVersion = null;
		public static Version currentVersion = null;
		/// <summary>
		/// Set by the version comparison; DownloadAndInstallUpdates does nothing unless this is
		/// true.
		/// </summary>
		public static bool outdated = false;  
		/// <summary>
		/// Starts at load time; a cached result older than one day is cleared on the next check.
		/// </summary>
		private static DateTime lastUpdateCheck = DateTime.Now;
		/// <summary>
		/// 0 when idle and 1 while a check runs; it is an int so Interlocked.CompareExchange can
		/// claim it.
		/// </summary>
		private static int updateCheckInProgress = 0;
		private static WebClient client = null;
		private static MainApp _app;
		private static DateTime downloadStartTime;
		private static ProgressDialog _progressDialog = null;
		/// <summary>
		/// The last percentage shown, so the dialog is updated only when the percentage changes.
		/// </summary>
		private static int lastProgress = 0;
		/// <summary>
		/// ExitRequest is raised after the installer is started; UpdateAvailable passes
		/// availableUrl as its sender.
		/// </summary>
		public static event EventHandler ExitRequest;
		public static event EventHandler UpdateAvailable;

		public enum ApplicationType
		{
			RCForbServerv07,
			RCForbServerv08,
			RCForbClientv07,
			RCForbClientv08,
			Unknown
		}

		/// <summary>
		/// Starts a thread only if no check is running at the moment of the call; the result is not
		/// returned, so callers learn it through dialogs and events.
		/// </summary>
		public static void BeginIsUpdateAvailable( MainApp app, Form mainForm, ApplicationType type, string version, bool notifyOnOutdated = true, bool notifyOnUsingLatest = false, bool downloadAndInstall = false, bool forceDownload = false )
		{
			if( updateCheckInProgress == 0 )
			{
				Thread t = new Thread( delegate()
				{
					IsUpdateAvailable( app, mainForm, type, version, notifyOnOutdated, notifyOnUsingLatest, downloadAndInstall, forceDownload );
				} );
				t.IsBackground = true;
				t.Start();
			}
		}       
        
        /// <summary>
        /// Returns true only when the current version is older than the listed one; equal and newer
        /// versions return false even when a forced download starts.
        /// </summary>
        public static bool IsUpdateAvailable( MainApp app, Form mainForm, ApplicationType type, string version, bool notifyOnOutdated = true, bool notifyOnUsingLatest = false, bool downloadAndInstall = false, bool force = false )
		{
            // Only the caller that changes 0 to 1 does the work; any other caller goes straight to
            // the end and returns false.
            if( Interlocked.CompareExchange( ref updateCheckInProgress, 1, 0 ) == 0 )
			{
                if ((DateTime.Now - lastUpdateCheck) > TimeSpan.FromDays(1) || force)
                {
                    availableVersion = null;
                    availableUrl = null;
                }

				_app = app;
				currentVersion = TrimVersion( new Version( version ) );

				if( availableVersion == null && availableUrl == null )
				{
					lastUpdateCheck = DateTime.Now;
					string[] content = null;
					string[] line = null;
					ApplicationType iType = ApplicationType.Unknown;

					try
					{
						// The tick count makes each request URL different; any failure leaves
						// content null, so there is no result and false is returned.
						content = RalsaRex.API.GetUrl( "https://download.updates.example/orb/versions.txt?" + DateTime.Now.Ticks.ToString() ).Split( '\n') ;
					}
					catch( Exception )
					{
						content = null;
					}

					if( content != null && content.Length > 0 )
					{
						for( int i = 0; i < content.Length; i++ )
						{
							// Each line is read as name,version,url; columns after the third are
							// ignored.
							line = content[i].Split(',');
							iType = ApplicationType.Unknown;
							for( int j = 0; j < line.Length; j++ )
							{
								switch( j )
								{
									case 0:
										// "Clientv08" is tested before "Client", and "Serverv08"
										// before "Server", because the shorter prefix also matches
										// the v08 names.
										if( line[j].StartsWith( "Clientv08" ) )
											iType = ApplicationType.RCForbClientv08;
										else if( line[j].StartsWith( "Client" ) )
											iType = ApplicationType.RCForbClientv07;
										else if( line[j].StartsWith( "Serverv08" ) )
											iType = ApplicationType.RCForbServerv08;
										else if( line[j].StartsWith( "Server" ) )
											iType = ApplicationType.RCForbServerv07;
										break;
									case 1:
										if( iType == type )
											availableVersion = TrimVersion( new Version( line[j] ) );
										break;
									case 2:
										if( iType == type )
											availableUrl = line[j];

										switch( iType )
										{
											case ApplicationType.RCForbClientv07:
												AutoUpdate.updateUrl_Client_v07 = line[j];
												break;

											case ApplicationType.RCForbClientv08:
												AutoUpdate.updateUrl_Client_v08 = line[j];
												break;

											case ApplicationType.RCForbServerv07:
												AutoUpdate.updateUrl_Server_v07 = line[j];
												break;

											case ApplicationType.RCForbServerv08:
												AutoUpdate.updateUrl_Server_v08 = line[j];
												break;

											case ApplicationType.Unknown:
												break;
										}
										break;
								}
							}
						}
					}
				}

				if( availableVersion != null && availableUrl != null )
				{
					// For example, current 1.2.4 against listed 1.2.3 is greater than 0
					// (pre-release), and 1.2.2 is less than 0 (outdated).
					int result = currentVersion.CompareTo( availableVersion );

					if( result > 0 )
					{
						AutoUpdate.outdated = false;

						if( notifyOnUsingLatest )
							AutoUpdate.ShowVersionMessageDialog( app, mainForm, "Running pre-release version. Thanks for beta testing." );

						// A forced reinstall sets outdated to true only so
						// DownloadAndInstallUpdates passes its check.
						if( downloadAndInstall && force )
						{
							AutoUpdate.outdated = true;
							AutoUpdate.DownloadAndInstallUpdates( app, mainForm );
						}
					}
					else if( result < 0 )
					{
						AutoUpdate.outdated = true;

						if( notifyOnOutdated )
							AutoUpdate.ShowVersionMessageDialog( app, mainForm, "Running outdated version, with potential bugs." );
							
						// An outdated result either starts the download or only announces the URL,
						// never both.
						if( downloadAndInstall )
							DownloadAndInstallUpdates( app, mainForm );
						else
						{
							if( UpdateAvailable != null )
								UpdateAvailable( availableUrl, EventArgs.Empty );
						}

						updateCheckInProgress = 0;
						return true;
					}
					else
					{
						AutoUpdate.outdated = false;

						if( notifyOnUsingLatest )
							AutoUpdate.ShowVersionMessageDialog( app, mainForm, "Running latest stable version." );

						if( downloadAndInstall && force )
						{
							AutoUpdate.outdated = true;
							AutoUpdate.DownloadAndInstallUpdates( app, mainForm );
						}
					}
				}
			}

			updateCheckInProgress = 0;
			return false;
		}

		private static Version TrimVersion( Version ver )
		{
			string[] parts = ver.ToString().Split( '.' );
			StringBuilder sb = new StringBuilder();
			if( parts.Length > 3 )
			{				
				for( int i = 0; i < 3; i++ )
				{
					sb.Append( parts[i] + "." );
				}
				return new Version( sb.ToString().TrimEnd('.') ); // must remove trailing '.' for Version.
			}
			else
				return ver;
		}

		/// <summary>
		/// These delegates let the public methods post themselves to the form's thread with
		/// BeginInvoke.
		/// </summary>
		private delegate void MainAppFormParameterDelegate( MainApp app, Form mainForm );
		private delegate void MainAppFormStringParameterDelegate( MainApp app, Form mainForm, string message );
		private delegate void FormParameterDelegate( Form mainForm );

		/// <summary>
		/// Runs only when a URL is known and outdated is true; when called from another thread, it
		/// re-posts itself to the form's thread and returns.
		/// </summary>
		public static void DownloadAndInstallUpdates( MainApp app, Form mainForm )
		{
			_app = app;

			if( availableUrl != null && outdated )
			{
				if( mainForm.InvokeRequired )
				{
					mainForm.BeginInvoke( new MainAppFormParameterDelegate( DownloadAndInstallUpdates ), new object[] { app, mainForm } );
					return;
				}

				// The form stays disabled during the download; the completion handler enables it
				// again only on failure, since success ends in ExitRequest.
				mainForm.Enabled = false;
                System.Windows.Forms.Application.DoEvents();
                // The file name is the last segment of the URL; the file is saved in the user data
                // folder.
                string[] parts = availableUrl.Split( '/' );
                string filename = parts[parts.Length - 1];

				if( AutoUpdate._progressDialog == null )
				{
					AutoUpdate._progressDialog = new ProgressDialog( mainForm, FormStartPosition.CenterScreen );
					AutoUpdate._progressDialog.Width = 320;
					AutoUpdate._progressDialog.Height = 200;
					AutoUpdate._progressDialog.Text = "Downloading Update: " + filename;
					AutoUpdate._progressDialog.SetMax( 135 );
					AutoUpdate._progressDialog.Simulate( 1 );
					AutoUpdate._progressDialog.SimulateStart();
					AutoUpdate._progressDialog.Show( mainForm );
					AutoUpdate._progressDialog.BringToFront();
					AutoUpdate._progressDialog.Activate();
				}

				downloadStartTime = DateTime.Now;
				// The client and its two handlers are created once, so repeated calls do not
				// attach the handlers twice.
				if( AutoUpdate.client == null )
				{
					AutoUpdate.client = new WebClient();
					AutoUpdate.client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler( client_DownloadFileCompleted );
					AutoUpdate.client.DownloadProgressChanged += new DownloadProgressChangedEventHandler( client_DownloadProgressChanged );
				}

				System.Windows.Forms.Application.DoEvents();

				// If a download is already running, the call shows the dialog and does nothing
				// else.
				if( !AutoUpdate.client.IsBusy )
                {
                    try
                    {
                        // The full target path is also passed as userState, and the completion
                        // handler reads it back to start the file.
                        AutoUpdate.client.DownloadFileAsync(new Uri(availableUrl), Utils.GetUserDataPath() + "\\" + filename, Utils.GetUserDataPath() + "\\" + filename);
                    }
                    catch (WebException) { }
				}
			}
		}

		/// <summary>
		/// On success, starts the file at the path in UserState, closes the dialog and raises
		/// ExitRequest. An exception from Process.Start is swallowed, so ExitRequest is raised even
		/// if starting fails.
		/// </summary>
		private static void client_DownloadFileCompleted( object sender, AsyncCompletedEventArgs e )
		{
			// A failed or cancelled download leaves no installer to start: nothing is run, the
			// main form disabled for the download is given back, and the client stays open.
			bool downloaded = e.Error == null && !e.Cancelled;
			try
			{
				string path = e.UserState as string;
				if( path != null && downloaded )
					Process.Start( path );
			}
			catch( Exception ) { }

			try
			{
				if( AutoUpdate._progressDialog != null )
				{
					AutoUpdate._progressDialog.SimulateStop();
					AutoUpdate._progressDialog.CloseSafe();
				}
			}
			catch( Exception ) { }
			// Cleared so the next download creates a new dialog.
			AutoUpdate._progressDialog = null;

			if( !downloaded )
			{
				// Uses the MainApp stored by DownloadAndInstallUpdates, and posts the work to the
				// form's thread.
				Form mainForm = _app.MainForm;
				mainForm.BeginInvoke( new MethodInvoker( delegate
				{
					mainForm.Enabled = true;
					MessageBox.Show( mainForm, "Unable to download the update." + Environment.NewLine + Environment.NewLine + ( e.Error != null ? e.Error.Message : "The download was cancelled." ), "Update Failed", MessageBoxButtons.OK, MessageBoxIcon.Error );
				} ) );
				return;
			}

			if( ExitRequest != null )
				ExitRequest( null, EventArgs.Empty );
		}

		/// <summary>
		/// Shows "Preparing to update..." at 100 percent; below that it shows sizes, percentage and
		/// rate.
		/// </summary>
		private static void client_DownloadProgressChanged( object sender, DownloadProgressChangedEventArgs e )
		{
			if( AutoUpdate._progressDialog != null )
			{
				if( lastProgress != e.ProgressPercentage )
				{
					lastProgress = e.ProgressPercentage;
					if( lastProgress >= 100 )
						AutoUpdate._progressDialog.SetInfo( "Preparing to update..." );
					else
					{
						TimeSpan t = TimeSpan.FromSeconds(0);
						double rate = 0;
						try
						{
							t = (DateTime.Now - downloadStartTime);
							// Rate is bytes divided by elapsed seconds, divided by 1024, rounded
							// to one decimal: 512000 bytes in 5 seconds gives 100 KB/sec.
							rate = Math.Round( ( e.BytesReceived / t.TotalSeconds ) / 1024, 1 );
						}
						catch( Exception ) { }

						try
						{
							// Sizes divide by 1048576, so 1572864 bytes shows as 1.5 MB.
							AutoUpdate._progressDialog.SetInfo( "Downloaded " + Math.Round( e.BytesReceived / 1048576.0, 3 ).ToString() + " MB of " + Math.Round( e.TotalBytesToReceive / 1048576.0, 3 ).ToString() + " MB" + Environment.NewLine + e.ProgressPercentage.ToString() + "% Complete, " + rate.ToString() + " KB/sec." );
						}
						catch( Exception ) { }
					}
					AutoUpdate._progressDialog.Value( e.ProgressPercentage );
				}
			}
		}

		/// <summary>
		/// Does nothing until a check has set both versions. If the user answers Yes, the method
		/// returns with the form still disabled, because the download re-enables it only if the
		/// download fails.
		/// </summary>
		public static void ShowVersionMessageDialog( MainApp app, Form mainForm, string message )
		{
			if( availableVersion != null && currentVersion != null )
			{
				if( mainForm.InvokeRequired )
				{
					mainForm.BeginInvoke( new MainAppFormStringParameterDelegate( ShowVersionMessageDialog ), new object[] { app, mainForm, message } );
					return;
				}

				mainForm.Enabled = false;
				string msg = message;
				if( AutoUpdate.outdated )
				{
					msg = msg +
											Environment.NewLine + Environment.NewLine +
											"Latest Version: " + availableVersion.ToString() + Environment.NewLine +
											"Your Version: " + currentVersion.ToString() + Environment.NewLine + Environment.NewLine +
											"Do you want to download and install the update?";

					if( MessageBox.Show( mainForm, msg, "Updates Available", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk ) == DialogResult.Yes )
					{
						AutoUpdate.DownloadAndInstallUpdates( app, mainForm );
						return;
					}
				}
				else
				{
					msg = msg +
											Environment.NewLine + Environment.NewLine +
											"Stable Version: " + availableVersion.ToString() + Environment.NewLine +
											"Your Version: " + currentVersion.ToString();

					MessageBox.Show( mainForm, msg, "No Updates Available", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				}

				mainForm.Enabled = true;
			}
		}
	}
}
