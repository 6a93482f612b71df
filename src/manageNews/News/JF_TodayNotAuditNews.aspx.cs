/*
 * Lists today's undeleted, unaudited news items in pages, with an optional keyword filter.
 * Page_Load rebuilds the SQL clause in ssql from the Key and Field query values on every request,
 * before click or page events run. First load also fills the category drop-down and calls
 * BindData, and paging calls it again. Searching reloads the page with Key and Field in the query
 * string.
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
	public class JF_TodayNotAuditNews : System.Web.UI.Page
	{
		inc conn = new inc();
		ProCreate cd = new ProCreate();
		public string ssql = "";
		private string searchKey = "";
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.WebControls.TextBox key;
		protected System.Web.UI.WebControls.DropDownList Field;
		protected System.Web.UI.WebControls.Button p_search;
		protected System.Web.UI.WebControls.Repeater list_news;
		protected System.Web.UI.WebControls.DropDownList category;
		protected System.Web.UI.WebControls.Button n_exe;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		#region 绑定数据
		private void BindData()
		{
			try
			{
				// Midnight to 23:59:59 (today plus 86399 seconds), inserted as quoted text in the
				// server's date format.
				string sBeginDate = "'"+System.DateTime.Today.ToString()+"'";
				string sEndDate = "'"+System.DateTime.Today.AddSeconds(86399).ToString()+"'";
				
				conn.open();

				string strsql = "select Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount,InputUser from JF_News a where isdel=0 and a.Auditing=0 and a.InputDate>="+sBeginDate+" and a.InputDate<="+sEndDate+" "+ssql+" order by NewsID desc" ;
				
				SqlCommand cmd = new SqlCommand(strsql,conn.dbconn);
				cmd.Parameters.Add("@Key",searchKey);
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				// The first Fill reads the full result only to count rows for the pager; the
				// second skips PageSize*(CurrentPageIndex-1) rows and keeps PageSize, e.g. page 3
				// with PageSize 20 skips 40 and shows rows 41 to 60.
				pager.RecordCount = adapter.Fill(new DataSet());
				DataSet ds = new DataSet();
				adapter.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"news");
				list_news.DataSource = ds.Tables[0];
				list_news.DataBind();
				
				pager.CustomInfoText = "总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() +"</b></font>";
				pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
				pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
				conn.close();
			}
			catch(Exception err)
			{
				Response.Redirect("../include/error.aspx?err_depict="+Server.UrlEncode(err.Message)+"&err_code="+Server.UrlEncode(err.StackTrace)+"&err_url="+Server.UrlEncode(Request.RawUrl)+"");
			}
		}
		#endregion

		#region 获取栏目信息
		/// <summary>
		/// Takes the last entry of a comma-separated ID chain, e.g. "3,17" gives 17, and returns
		/// its CategoryDomain when otype is true, else FileExt; both are empty with no matching
		/// row. conn must already be open, as it is while BindData binds list_news.
		/// </summary>
		public string getCategory(string CategoryID,bool otype)
		{
			string CategoryDomain="";
			string FileExt="";
			string[] sListId=System.Text.RegularExpressions.Regex.Split(CategoryID,",");
			SqlCommand cmd = new SqlCommand("select CategoryDomain,FileExt from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			cmd.Parameters.Add("@CategoryID",sListId[sListId.Length-1]);
			SqlDataReader dr = cmd.ExecuteReader();
			if (dr.Read())
			{
				CategoryDomain = dr[0].ToString();
				FileExt = dr[1].ToString();
			}
			dr.Close();
			if (otype) return CategoryDomain;
			return FileExt;
		}
		#endregion

		#region 获取栏目名称
		/// <summary>
		/// Same last-entry lookup as getCategory, returning CategoryName; for an ID with no row
		/// ExecuteScalar returns null and ToString throws.
		/// </summary>
		public string getCategoryName(string CategoryID)
		{
			string[] sLIstID = System.Text.RegularExpressions.Regex.Split (CategoryID,",");
			SqlCommand cmd = new SqlCommand("select CategoryName from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			cmd.Parameters.Add("@CategoryID",sLIstID[sLIstID.Length-1]);
			return cmd.ExecuteScalar().ToString();
		}
		#endregion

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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.p_search.Click += new System.EventHandler(this.p_search_Click);
			this.n_exe.Click+=new System.EventHandler(this.n_exe_Click);
			this.pager.PageChanged+=new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 主程序区
		private void p_search_Click(object sender, System.EventArgs e)
		{	
			string key=this.key.Text;
			string field=this.Field.SelectedValue;
			// The filter is carried in the query string, with Key URL-encoded, so it survives
			// paging postbacks; Page_Load rebuilds ssql from it after the reload.
			Response.Write("<script>window.location.href='JF_TodayNotAuditNews.aspx?Key="+Server.UrlEncode(key)+"&Field="+field+"';</script>");
		}

		private void n_exe_Click(object sender, System.EventArgs e)
		{
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];
			conn.open();
			cd.Execute(exe,delid,category.SelectedValue);
			cd.Dispose();
			conn.close();
			Response.Write("<script>alert('执行成功，点击确定返回!');window.location.href='JF_TodayNotAuditNews.aspx';</script>");
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			//验证权限
			inc.ChkPermission("news|todaynotauditing");
			
			this.n_exe.Attributes["onclick"]="javascript:return Operation();";
			string tempKey=Request.QueryString["Key"];
			// Field is run through inc.FilterSql, while Key is kept raw because it reaches the SQL
			// only as the @Key parameter.
			string tempField=inc.FilterSql(Request.QueryString["Field"],false,false);
			searchKey = tempKey==null ? "" : tempKey;

			// Only these five field names add a clause; any other or missing Field leaves ssql
			// empty and lists all of today's unaudited items.
			switch (tempField)
			{
				case "Title":
					ssql+=" and Title like '%'+@Key+'%'";
					break;
				case "Content":
					ssql+=" and Content like '%'+@Key+'%'";
					break;
				case "InputUser":
					ssql+=" and InputUser=@Key";
					break;
				case "All":
					ssql+=" and (InputUser=@Key or PicDepict like '%'+@Key+'%' or Title like '%'+@Key+'%' or Content like '%'+@Key+'%')";
					break;
				case "InputDate":
					ssql+=" and InputDate=@Key";
					break;
			}
			if (!Page.IsPostBack)
			{
				this.key.Text=tempKey;
				this.Field.SelectedIndex=this.Field.Items.IndexOf(this.Field.Items.FindByValue(tempField));

				conn.open();

				//绑定栏目
				string comstr = "select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders";
				SqlDataAdapter da = new SqlDataAdapter(comstr,conn.dbconn);
				DataSet ds = new DataSet();
				da.Fill(ds);
				int iRow = ds.Tables[0].Rows.Count;
				for(int i=0; i<iRow; i++)
				{
					string dot = "";
					string pCategoryID="";
					for (int z=0;z<Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCategoryCount"]);z++)
					{
						dot += "--";
					}
					// Child items get the value "parent,ID", e.g. "3,17", and top-level ones
					// (CategoryParent 0) just the ID; getCategory and getCategoryName read the
					// last part of such a chain.
					if (ds.Tables[0].Rows[i]["CategoryParent"].ToString()!="0")
					{
						pCategoryID =ds.Tables[0].Rows[i]["CategoryParent"].ToString()+",";
					}
					category.Items.Add(new ListItem(dot+ds.Tables[0].Rows[i]["CategoryName"].ToString(),pCategoryID+ds.Tables[0].Rows[i]["CategoryID"].ToString()));
				}
				conn.close();
				// Binding runs only on first load and in pager_PageChanged; the search and batch
				// buttons reload the page by script instead.
				BindData();
			}
		}
		#endregion

		#region 翻页
		private void pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			pager.CurrentPageIndex = e.NewPageIndex;
			BindData();
		}
		#endregion
	}
}
