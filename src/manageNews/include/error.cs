/*
 * Error page that shows the err_depict, err_code and err_url query values in its three labels.
 */
namespace SelnoVex.manageNews.include
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>Error 的摘要说明。</summary>
	public class Error : System.Web.UI.Page
	{
		protected Label err_depict;
		protected Label err_code;
		protected Label err_url;

		#region Web 窗体设计器生成的代码
		
		override protected void OnInit(EventArgs e)
		{
			//
			// Web 窗体设计器所必需的
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Each value is HTML-encoded first, so tags in the query string are displayed as text
			// rather than rendered.
			err_depict.Text=Server.HtmlEncode(Request.QueryString["err_depict"]);
			err_code.Text=Server.HtmlEncode(Request.QueryString["err_code"]);
			err_url.Text=Server.HtmlEncode(Request.QueryString["err_url"]);
		}

	}
}
