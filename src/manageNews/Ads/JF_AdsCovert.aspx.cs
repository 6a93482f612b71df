/*
 * Lets a user view and change the Arranged value of one JF_Ads row. Page_Load checks the
 * "ads|modify" permission and reads AdsID from the request on every request. On the first request
 * it also loads the row's current Arranged value into the etime box. ASP.NET runs Page_Load before
 * the button's click handler, so a_ok_Click writes to the same filtered AdsID. After saving, the
 * page sends script that reloads the window that opened it and then closes itself.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.Ads
{
	/// <summary>
	/// JF_AdsCovert的摘要说明。
	/// </summary>
	public class JF_AdsCovert : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Button a_ok;
		public string AdsID;
		
		inc conn =new inc();
		public JF_AdsCovert()
		{
		}

		private void a_ok_Click(object sender, System.EventArgs e)
		{
			string etimes=Request["etime"];
			conn.open();
			// A blank posted value clears Arranged to SQL NULL instead of storing an empty string.
			if (etimes=="")
			{
				SqlCommand cmd=new SqlCommand("update JF_Ads set Arranged=null where AdsID=@AdsID",conn.dbconn);
				cmd.Parameters.Add("@AdsID",AdsID);
				cmd.ExecuteNonQuery();
			}
			else
			{
				SqlCommand cmd=new SqlCommand("update JF_Ads set Arranged=@etime where AdsID=@AdsID",conn.dbconn);
				cmd.Parameters.Add("@etime",etimes);
				cmd.Parameters.Add("@AdsID",AdsID);
				cmd.ExecuteNonQuery();
			}
			conn.close();
			// The popup refreshes its opener, so the list there shows the new Arranged value.
			Response.Write("<script>opener.window.location.reload();window.close();</script>");
		}


		private void Page_Load(object sender, System.EventArgs e)
		{  
			inc.ChkPermission("ads|modify");
			AdsID=inc.FilterSql(Request["AdsID"],true,true);
			if (!Page.IsPostBack)
			{
				conn.open();
				SqlCommand cmd=new SqlCommand("select Arranged from JF_Ads where AdsID=@AdsID",conn.dbconn);
				cmd.Parameters.Add("@AdsID",AdsID);
				// A NULL Arranged comes back as DBNull, whose ToString is an empty string, so the
				// box starts empty.
				etime.Text=cmd.ExecuteScalar().ToString();
				conn.close();
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.a_ok.Click += new System.EventHandler(this.a_ok_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
