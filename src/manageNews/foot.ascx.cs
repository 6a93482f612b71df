namespace SelnoVex.manageNews {
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	public class foot : System.Web.UI.UserControl {
		protected System.Web.UI.WebControls.Label copyinfo;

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

		/// <summary>
		/// Label.Text is written as given, so the anchor markup renders as a link.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e) {
			copyinfo.Text = "<a href='http://www.zentaria.example' target=_blank>ZentaRia.NET</a> . Copyright &copy;2006 DorviDor&#8482;. All Rights Reserved.";
		}
	}
}
