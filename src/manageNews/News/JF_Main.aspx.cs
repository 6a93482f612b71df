/*
 * Fills the admin start page. Two labels get fixed HTML on every request. On first load only, it
 * opens the connection and shows the article and category counts, the current user's LogCount and
 * ErrLogCount from JF_User, and that user's ten newest JF_Log rows in a Repeater. Both user
 * queries take the name from inc.GetUserCookies with the raw URL.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_Main 的摘要说明。
	/// </summary>
	public class JF_Main : System.Web.UI.Page
	{
		protected inc conn;
		protected System.Web.UI.WebControls.Label SystemInfo;
		protected System.Web.UI.WebControls.Label Contact;
		protected System.Web.UI.WebControls.Label NewsCount;
		protected System.Web.UI.WebControls.Label CatCount;
		protected System.Web.UI.WebControls.Label ErrLogCount;
		protected System.Web.UI.WebControls.Label LogCount;
		protected System.Web.UI.WebControls.Repeater list_log;

		public JF_Main()
		{
			conn=new inc();
		}
		
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			SystemInfo.Text="<strong>渐飞网站管理系统企业版<font color=red> v3.2</font></strong><br>&nbsp;&nbsp;官方网站:<a href='http://www.cms-vendor.example/' target='_blank'>http://www.cms-vendor.example</a><br>&nbsp;&nbsp;官方论坛:<a href='http://bbs.cms-vendor.example/' target='_blank'>http://bbs.cms-vendor.example</a><br>&nbsp;&nbsp;帮助文档:<a href='http://help.cms-vendor.example/' target='_blank'>http://help.cms-vendor.example</a>";
			Contact.Text="<strong>联系我们</strong><br>&nbsp;&nbsp;电话:0000-5550100   传真:0000-5550101<br>&nbsp;&nbsp;<font color='green'>售后QQ:10001 10002 10003</font>  <font color='red'>售前QQ:10004</font><br>&nbsp;&nbsp;地址:示例科技有限公司(示例省示例市示例路1号)";

			if(!this.IsPostBack)
			{
				conn.open();
				SqlCommand cmd_newscount = new SqlCommand("select count(newsid) from JF_News",conn.dbconn);
				NewsCount.Text=cmd_newscount.ExecuteScalar().ToString();

				SqlCommand cmd_catcount = new SqlCommand("select count(CategoryID) from JF_Category",conn.dbconn);
				CatCount.Text=cmd_catcount.ExecuteScalar().ToString();

				SqlCommand cmd_user = new SqlCommand("select LogCount,ErrLogCount from JF_User where UserName=@UserName",conn.dbconn);
				cmd_user.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
				SqlDataReader dr_user = cmd_user.ExecuteReader();
				// If no JF_User row matches, the two labels keep the text from the markup.
				if(dr_user.Read())
				{
					LogCount.Text=dr_user[0].ToString();
					ErrLogCount.Text=dr_user[1].ToString();
				}
				// The reader is closed before the next command on the same connection, since a
				// SqlConnection allows only one open reader unless multiple active result sets are
				// enabled.
				dr_user.Close();

				SqlCommand cmd_log = new SqlCommand("select top 10 * from JF_Log where UserName=@UserName order by DateAndTime desc",conn.dbconn);
				cmd_log.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
				SqlDataReader dr_log = cmd_log.ExecuteReader();
				// The Repeater reads straight from the open reader during DataBind, so the reader
				// can be closed only after binding.
				list_log.DataSource = dr_log;
				list_log.DataBind();
				dr_log.Close();
				conn.close();
			}
		}
	}
}
