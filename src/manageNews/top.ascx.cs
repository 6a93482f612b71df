/*
 * Header user control whose label shows the value inc.GetUserCookies returns for the "NickName"
 * key, with the raw request URL also passed in.
 */
namespace SelnoVex.manageNews {
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	public class top : System.Web.UI.UserControl {
		protected System.Web.UI.WebControls.Label NickName;

		private void InitializeComponent() {
			this.Load += new EventHandler(this.Page_Load);
		}

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: 该调用是 ASP+ Windows 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e) {
			NickName.Text = inc.GetUserCookies("NickName", Request.RawUrl);
		}
	}
}
