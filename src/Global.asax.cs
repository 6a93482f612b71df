/*
 * Starts a repeating timer when the application starts, and each tick requests
 * manageNews/Setup/JF_Task.aspx under the site_url app setting. The remaining application and
 * session event handlers are empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Threading;
using System.Timers;

namespace SelnoVex
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public partial class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Global()
		{
			InitializeComponent();
		}	
		
		protected void Application_Start(Object sender, EventArgs e)
		{
		// The interval is in milliseconds: 30*60*1000 = 1,800,000, which is 30 minutes; AutoReset
		// makes the timer fire repeatedly rather than once.
		System.Timers.Timer aTimer = new System.Timers.Timer(30*60*1000);
		aTimer.AutoReset = true;
		aTimer.Enabled = true;
		aTimer.Elapsed += new System.Timers.ElapsedEventHandler(aTimer_Elapsed);
		}

		//定时请求任务页，执行到时的任务
		private void aTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			System.Net.WebClient client = new System.Net.WebClient();
			// site_url must end with a slash, since the page path is joined by plain
			// concatenation; the downloaded text is discarded.
			client.DownloadString(System.Configuration.ConfigurationSettings.AppSettings["site_url"] + "manageNews/Setup/JF_Task.aspx");
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{

		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{

		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
