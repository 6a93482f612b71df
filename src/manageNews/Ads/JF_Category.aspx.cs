/*
 * Lists, adds, edits and deletes ad categories. On first load, Page_Load runs an optional del or
 * modify action from the request, then BindData fills the paged repeater with each category and
 * its ad count. On postback, Page_Load copies the text boxes into the g_ fields, and the add or
 * modify click handler, which runs after Load, writes those fields to JF_AdsCategory. After a
 * change, the written script reloads the menu frame and this page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SelnoVex.manageNews.Ads
{
	public class JF_Category : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox CategoryName;
		protected System.Web.UI.WebControls.TextBox Height;
		protected System.Web.UI.WebControls.TextBox Width;
		protected System.Web.UI.WebControls.TextBox Remark;
		protected System.Web.UI.WebControls.Repeater list_vote;
		protected System.Web.UI.WebControls.Label Title;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.WebControls.DropDownList remotecode;
		protected System.Web.UI.WebControls.Button a_add;
		protected System.Web.UI.WebControls.Button a_modify;
		inc conn;		
		public string AdsCategoryID;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// These are filled only on postback in Page_Load, before the click handlers read them; on
		/// first load they stay null.
		/// </summary>
		public string g_CategoryName,g_Height,g_Width,g_Remark;
		
		public JF_Category()
		{
			
			conn=new inc();
		}

		/// <summary>
		/// Inserts a category from the g_ fields. Height and Width go in as the typed text, kept
		/// numeric only by the browser filters set in Page_Load.
		/// </summary>
		private void a_add_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|addcategory");
			try
			{
				conn.open();
				SqlCommand cmd = new SqlCommand("insert into JF_AdsCategory(CategoryName,Height,Width,Remark)values(@CategoryName,@Height,@Width,@Remark)",conn.dbconn);
				cmd.Parameters.Add("@CategoryName", g_CategoryName);
				cmd.Parameters.Add("@Height", g_Height);
				cmd.Parameters.Add("@Width", g_Width);
				cmd.Parameters.Add("@Remark", g_Remark);
				cmd.ExecuteNonQuery();
				conn.close();
				Response.Write ("<script>alert('广告类别增加成功，点击确定键返回!');top.menu.location.href='JF_Ads_Menu.aspx';window.location.href='JF_Category.aspx'</script>");
		  	}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}

		/// <summary>
		/// Updates the row whose AdsCategoryID comes from the request, using the values held in the
		/// g_ fields.
		/// </summary>
		private void a_modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|modifycategory");
			try
			{
				conn.open();
				SqlCommand cmd = new SqlCommand("update JF_AdsCategory set CategoryName=@CategoryName,Height=@Height,Width=@Width,Remark=@Remark where AdsCategoryID=@AdsCategoryID",conn.dbconn);
				cmd.Parameters.Add("@CategoryName", g_CategoryName);
				cmd.Parameters.Add("@Height", g_Height);
				cmd.Parameters.Add("@Width", g_Width);
				cmd.Parameters.Add("@Remark", g_Remark);
				cmd.Parameters.Add("@AdsCategoryID",AdsCategoryID);
				cmd.ExecuteNonQuery();
				conn.close();
				Response.Write ("<script>alert('广告类别修改成功，点击确定键返回!');top.menu.location.href='JF_Ads_Menu.aspx';window.location.href='JF_Category.aspx'</script>");
		  	}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			Height.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
			Height.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			Width.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
			Width.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,false);
			a_add.Attributes["onclick"]="javascript:return chkAdsCategory();";
			a_modify.Attributes["onclick"]="javascript:return Modify();";
			string action = Request["action"];
			if (!Page.IsPostBack)
			{			
				conn.open();
				switch(action)
				{
					// Deleting a category also removes its ads and the log rows that match the
					// same AdsCategoryID. It runs on a plain request with action=del and is
					// checked against ads|addcategory. After the alert script is written,
					// execution continues to close the connection and bind the list.
					case "del":
						inc.ChkPermission("ads|addcategory");
						SqlCommand cmdDel = new SqlCommand("delete from JF_AdsCategory where AdsCategoryID=@AdsCategoryID",conn.dbconn);
						cmdDel.Parameters.Add("@AdsCategoryID",AdsCategoryID);
						cmdDel.ExecuteNonQuery();
						SqlCommand cmdDel2 = new SqlCommand("delete from JF_Ads where AdsCategoryID=@AdsCategoryID",conn.dbconn);
						cmdDel2.Parameters.Add("@AdsCategoryID",AdsCategoryID);
						cmdDel2.ExecuteNonQuery();
						SqlCommand cmdDel3 = new SqlCommand("delete from JF_AdsLog where AdsCategoryID=@AdsCategoryID",conn.dbconn);
						cmdDel3.Parameters.Add("@AdsCategoryID",AdsCategoryID);
						cmdDel3.ExecuteNonQuery();
						Response.Write ("<script>alert('广告类别删除成功，点击确定键返回!');window.location.href='JF_Category.aspx'</script>");
						break;
					// For modify, the add button is hidden and the form is prefilled from the
					// category row; if no row matches, the boxes stay empty.
					case "modify":
						inc.ChkPermission("ads|modifycategory");
						Title.Text="修改类别";
						a_add.Visible=false;
						a_modify.Visible=true;
						SqlCommand cmdModify = new SqlCommand("select * from JF_AdsCategory where AdsCategoryID=@AdsCategoryID",conn.dbconn);
						cmdModify.Parameters.Add("@AdsCategoryID",AdsCategoryID);
						SqlDataReader datareader=cmdModify.ExecuteReader();
						if(datareader.Read())
						{
							CategoryName.Text=datareader["CategoryName"].ToString();
							Height.Text=datareader["Height"].ToString();
							Width.Text=datareader["Width"].ToString();
							Remark.Text=datareader["Remark"].ToString();
						}	
						datareader.Close();	
						break;
					default:
						break;
				}
				conn.close();
				// BindData opens its own connection, so it is called only after this one is
				// closed.
				BindData();
			}
			else
			{
				g_CategoryName=CategoryName.Text;
				g_Height=Height.Text;
				g_Width=Width.Text;
				g_Remark=Remark.Text;
			}
		}

		/// <summary>
		/// 绑定数据到repeater
		/// </summary>
		private void BindData()
		{
			conn.open();
			// RecordCount comes from a separate count query so the pager can compute PageCount.
			SqlCommand cmdCount = new SqlCommand("select count(AdsCategoryID) from JF_AdsCategory",conn.dbconn);
			pager.RecordCount=(int)cmdCount.ExecuteScalar();
			// Each row carries AdsCount, the number of JF_Ads rows in that category, from a
			// correlated subquery, with the highest category IDs first.
			string strsql = "select a.*,(select count(AdsID) from JF_Ads where AdsCategoryID=a.AdsCategoryID) as AdsCount from JF_AdsCategory a order by AdsCategoryID desc";
			SqlCommand cmd=new SqlCommand(strsql,conn.dbconn);
			SqlDataAdapter da = new SqlDataAdapter(cmd);
			DataSet ds = new DataSet();
			// Page indexes start at 1. Fill skips PageSize * (CurrentPageIndex - 1) rows and keeps
			// the next PageSize, so page 3 of size 10 skips 20 rows and returns rows 21 to 30. The
			// skipped rows are still read from the server.
			da.Fill(ds,pager.PageSize * (pager.CurrentPageIndex - 1),pager.PageSize,"news");
			list_vote.DataSource = ds.Tables[0];
			list_vote.DataBind();
			pager.CustomInfoText="总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>"; 
			pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>"; 
			pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>"; 
			conn.close();
		}
				
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Click handlers are wired here. On postback they run after Page_Load, which is why
		/// Page_Load fills the g_ fields first.
		/// </summary>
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
			this.a_modify.Click += new System.EventHandler(this.a_modify_Click);
			this.a_add.Click += new System.EventHandler(this.a_add_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
