/*
 * Regenerates published pages according to the Action query value, then reports by script alert
 * and redirect. UpIndex reads the index path and template through the sp_jfnewsdata stored
 * procedure and passes them to cd.CreateIndex; UpPage turns a category action into mode 1, 2 or 3
 * for cd.GetCategoryPro.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


namespace SelnoVex.manageNews.News
{
	public class JF_UpdatePage : System.Web.UI.Page
	{
		ProCreate cd = new ProCreate();
		inc conn = new inc();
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
			string action = Request.QueryString["Action"];
			// CategoryID is filtered because it is echoed into the redirect script; CategoryName
			// is URL-encoded there instead.
			string CategoryID = inc.FilterSql(Request.QueryString["CategoryID"],false,true);
			string CategoryName = Request.QueryString["CategoryName"];
			switch (action)
			{
				case "UpIndex":
					UpIndex();
					Response.Write("<script>alert('首页更新成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "UpCatIndex":
					UpPage(action,CategoryID);
					Response.Write("<script>alert('栏目更新成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				// Index regenerates the same page as UpIndex but returns with history.back()
				// instead of to the category list.
				case "Index":
					UpIndex();
					Response.Write("<script>alert('首页更新成功! 点击确定返回');history.back();</script>");
					break;
				// Any other or missing Action goes to UpPage, which changes nothing for names
				// other than the three it maps, and the alert is shown either way.
				default:
					UpPage(action,CategoryID);
					Response.Write("<script>alert('栏目更新成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
			}
		}

		private void UpIndex()
		{
			try
			{
				conn.open();
				SqlCommand cmd =new SqlCommand("sp_jfnewsdata",conn.dbconn);
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@SqlCommand","select IndexPath,IndexTemplet from JF_Index");
				cmd.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader m = cmd.ExecuteReader();
				// Only the first row is used; with no row CreateIndex is not called.
				if (m.Read()) cd.CreateIndex(m[0].ToString(),m[1].ToString());
				cd.Dispose();
				m.Close();
				conn.close();
			}
			catch (Exception err) {inc.Err(err);}
		}

		private void UpPage(string Action,string CategoryID)
		{
			switch (Action)
			{
				case "UpCatIndex":
					cd.GetCategoryPro(CategoryID,1);
					break;
				case "UpCatSub":
					cd.GetCategoryPro(CategoryID,2);
					break;
				case "UpCatAll":
					cd.GetCategoryPro(CategoryID,3);
					break;
			}
			cd.Dispose();
		}
	}
}
