/*
 * Ad-management landing page with no code behavior of its own. OnInit hooks an empty Page_Load, so
 * the page shows only its markup.
 */
namespace SelnoVex.manageNews.Ads {
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	/// <summary>
	/// Summary description for JF_Ads 广告总控页.
	/// </summary>
	public class JF_Ads : System.Web.UI.Page {
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: 该调用是 ASP+ Windows 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e) {
		}
	}
}
