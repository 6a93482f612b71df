/*
 * Lists, searches and batch-edits the news articles of one category. Page_Load reads CategoryID
 * from the query string as a comma-separated chain and looks up the last element in JF_Category.
 * On every request it builds the filter ssql from the otype, Key and Field parameters. On first
 * load it also fills the move-target dropdown, sets the pager's record count and calls BindData,
 * which fetches one page through the sp_jfpage procedure. A DelNews action deletes one article and
 * returns before any listing. The batch button dispatches on the posted exe value; del removes
 * generated files and, if asked, the record.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_News_Main 的摘要说明。
	/// </summary>
	public class JF_News_Main : System.Web.UI.Page
	{
		protected inc conn;
		public string FileExt;
		public string CategoryParent;
		public string CategoryDomain;
		protected System.Web.UI.WebControls.DropDownList category;
		public string audit;
		/// <summary>
		/// Folder prefix for generated article files, set by del from the category's CategoryDir
		/// and CategoryPath.
		/// </summary>
		public string CategoryPath = "";
		protected System.Web.UI.WebControls.DropDownList Field;
		protected System.Web.UI.WebControls.TextBox key;
		/// <summary>
		/// Chain from the query string, e.g. "5,12". Filters compare the whole string with
		/// JF_News.CategoryID, while JF_Category lookups use only the last element, "12".
		/// </summary>
		public string CategoryID;
		public string CategoryName;
		protected ProCreate cd;
		protected System.Web.UI.WebControls.Repeater list_news;
		public string KeyWord;
		protected System.Web.UI.WebControls.Button n_exe;
		protected System.Web.UI.WebControls.Button p_search;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private DataClass dc;
		/// <summary>
		/// SQL filter fragment whose parts each start with " and ". It is rebuilt from the query
		/// string on every request and appended both in BindData and in the record count.
		/// </summary>
		public string ssql;
		public string SearchType;
		public JF_News_Main()
		{
			conn=new inc();
			cd = new ProCreate();
			dc = new DataClass();
		}
		#region 用repeater作为数据列表的数据库读取方法
		/// <summary>
		/// 用repeater作为数据列表的数据库读取方法
		/// </summary>
		private void BindData()
		{
			try
			{
				conn.open();
				//创建SqlDataAdapter 创建SqlCommand
				SqlDataAdapter cmd_news = new SqlDataAdapter("sp_jfpage",conn.dbconn); 
				//指定SqlCommand 为命令类型
				cmd_news.SelectCommand.CommandType=CommandType.StoredProcedure;
				//为SqlCommand添加参数
				cmd_news.SelectCommand.Parameters.Add("@Tables","JF_News");
				cmd_news.SelectCommand.Parameters.Add("@PrimaryKey","NewsID");
				cmd_news.SelectCommand.Parameters.Add("@Fields","Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount,InputUser");
				// This filter must match the count query in Page_Load, or the pager's totals and
				// the rows shown would disagree.
				cmd_news.SelectCommand.Parameters.Add("@Filter","isdel=0 and CategoryID='"+CategoryID.Replace("'","''")+"' "+ssql);
				cmd_news.SelectCommand.Parameters.Add("@Sort","NewsID desc");
				cmd_news.SelectCommand.Parameters.Add("@pageindex",pager.CurrentPageIndex);
				cmd_news.SelectCommand.Parameters.Add("@pagesize",pager.PageSize);
				//创建DataSet
				DataSet ds_news = new DataSet();
				//运行SqlCommnad来填补DataSet
				cmd_news.Fill(ds_news);
				// The procedure's first result table holds the rows of the requested page only.
				list_news.DataSource = ds_news.Tables[0];
				list_news.DataBind();
				cmd_news.Dispose();

				// RecordCount is set in Page_Load before the first bind; e.g. 45 records at a page
				// size of 20 give a PageCount of 3.
				pager.CustomInfoText ="总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
				pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() +"</b></font>";
				pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() +"</b></font>";
				conn.close();
			}
			catch(Exception ex)
			{
				// Errors go to inc.Err, and the list stays unbound.
				inc.Err(ex);
			}
		}
		#endregion

		#region 删除新闻
		/// <summary>
		/// Takes comma-separated article ids and, for each, deletes the generated files from disk.
		/// When isdel is true, it also calls sp_jfnewsdata with SqlType "NewsDel" for the record.
		/// The connection must already be open, and every caller opens it first.
		/// </summary>
		private void del(string delid,bool isdel)
		{
			string[] rid = Regex.Split(delid,",");
			string[] CategoryIDs = Regex.Split(CategoryID,",");
			CategoryPath="";
			FileExt = "";
			SqlCommand cmd_category = new SqlCommand("sp_jfnewsdata",conn.dbconn);
			cmd_category.CommandType=CommandType.StoredProcedure;
			cmd_category.Parameters.Add("@SqlCommand","select CategoryPath,FileExt,CategoryDir from JF_Category where CategoryID=");
			cmd_category.Parameters.Add("@ID",CategoryIDs[CategoryIDs.Length-1]);
			cmd_category.Parameters.Add("@SqlType","ExecuteSql");
			SqlDataReader dr_category = cmd_category.ExecuteReader();
			if(dr_category.Read())
			{
				// The prefix is CategoryDir, then CategoryPath, then a backslash; if no category
				// row is found, the prefix stays empty.
				CategoryPath = dr_category[2].ToString()+dr_category[0].ToString()+"\\";
				FileExt = dr_category[1].ToString();
			}
			// Closed before the loop because each later command runs on the same connection.
			dr_category.Close();
			for(int i=0;i<rid.Length;i++)
			{
				SqlCommand cmd_newspath = new SqlCommand("sp_jfnewsdata",conn.dbconn);
				cmd_newspath.CommandType=CommandType.StoredProcedure;
				cmd_newspath.Parameters.Add("@SqlCommand","select DatePath,FileName,InputUser from JF_News where NewsID=");
				cmd_newspath.Parameters.Add("@ID",rid[i]);
				cmd_newspath.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader dr_newspath = cmd_newspath.ExecuteReader();
				if(dr_newspath.Read())
				{
					// The permission key depends on ownership: "news|he|del" when the article's
					// InputUser differs from the cookie user, and "news|del" when it matches. Each
					// article is checked on its own.
					if(dr_newspath["InputUser"].ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|del");
					else inc.ChkPermission("news|del");

					// File errors, such as a missing folder, are swallowed so the database step
					// below still runs.
					try
					{
						DirectoryInfo di = new DirectoryInfo(CategoryPath+dr_newspath["DatePath"]+"\\");
						// The pattern matches any file whose name contains FileName, so for "123"
						// both "123.html" and "123_2.html" in the dated folder are deleted.
						FileInfo[] fis = di.GetFiles("*"+dr_newspath["FileName"]+"*.*");
						foreach(FileInfo fi in fis) if(fi.Exists) fi.Delete();
					}
					catch
					{
					}
				}
				dr_newspath.Close();
				// With isdel false only the files go, which the unaudit and move actions use to
				// clear pages while keeping the records.
				if(isdel)
				{
					SqlCommand cmd_del = new SqlCommand("sp_jfnewsdata",conn.dbconn);
					cmd_del.CommandType=CommandType.StoredProcedure;
					cmd_del.Parameters.Add("@NewsID",rid[i]);
					cmd_del.Parameters.Add("@SqlType","NewsDel");
					cmd_del.ExecuteNonQuery();
				}
			}
		}
		#endregion

		#region 批量操作
		/// <summary>
		/// Runs the batch action named by the posted "exe" field on the ids in "delid".
		/// Request.Form joins the values of several same-named checked boxes with commas, which
		/// each case splits. With nothing checked, delid is null and nothing runs. An exe value
		/// that matches no case only opens and closes the connection.
		/// </summary>
		private void n_exe_Click(object sender, System.EventArgs e)
		{
			//获取操作类型
			string nexe = Request.Form["exe"];
			//获取选择的ID
			string delid = Request.Form["delid"];
			if(delid == null) return;
			//通过","分割成数组
			string[] rid = Regex.Split(delid,",");
			conn.open();
			switch(nexe)
			{
				case "recrnews"://重写选定的新闻
					inc.ChkPermission("news|rewrite");
					Rewrite(delid);
					Response.Write("<script>alert('新闻重写成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "recrreview"://重新生成评论
					inc.ChkPermission("review|rewrite");
					for(int i=0;i<rid.Length;i++)
					{
						cd.AddReview(rid[i]);
						cd.AddReviewJS(rid[i]);
					}
					Response.Write("<script>alert('评论重写成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "del"://删除选定的新闻
					del(delid,true);
					cd.GetCategoryPro(CategoryID,3);
					Response.Write("<script>alert('新闻删除成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				// Each article gets its own permission check before it is marked audited; after
				// the loop, all selected ids go through Rewrite in one pass.
				case "audit"://审核新闻
					for(int i=0;i<rid.Length;i++)
					{
						SqlCommand cmd_newsinputuser = new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
						cmd_newsinputuser.Parameters.Add("@NewsID",rid[i]);
						if(cmd_newsinputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|auditing");
						else inc.ChkPermission("news|auditing");

						SqlCommand cmd_news = new SqlCommand("update JF_News set auditing=1 where NewsID=@NewsID",conn.dbconn);
						cmd_news.Parameters.Add("@NewsID",rid[i]);
						cmd_news.ExecuteNonQuery();
						//生成评论
						cd.AddReview(rid[i]);
					}
					Rewrite(delid);
					cd.GetCategoryPro(CategoryID,1);
					Response.Write("<script>alert('新闻审核成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "deaudit"://取消审核
					for(int i=0;i<rid.Length;i++)
					{
						SqlCommand cmd_newsinputuser = new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
						cmd_newsinputuser.Parameters.Add("@NewsID",rid[i]);
						if(cmd_newsinputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|auditing");
						else inc.ChkPermission("news|auditing");

						SqlCommand cmd = new SqlCommand("update JF_News set auditing=0 where NewsID=@NewsID",conn.dbconn);
						cmd.Parameters.Add("@NewsID",rid[i]);
						cmd.ExecuteNonQuery();
					}
					// The records stay, but del deletes their generated files.
					del(delid,false);
					cd.GetCategoryPro(CategoryID,3);
					Response.Write("<script>alert('新闻取消审核成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "recommend"://推荐新闻
					for(int i=0;i<rid.Length;i++)
					{
						SqlCommand cmd_newsinputuser = new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
						cmd_newsinputuser.Parameters.Add("@NewsID",rid[i]);
						if(cmd_newsinputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|modify");
						else inc.ChkPermission("news|modify");

						SqlCommand cmd = new SqlCommand("update JF_News set recommend=1 where NewsID=@NewsID",conn.dbconn);
						cmd.Parameters.Add("@NewsID",rid[i]);
						cmd.ExecuteNonQuery();
					}
					cd.GetCategoryPro(CategoryID,1);
					Response.Write("<script>alert('新闻推荐成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "unrecommend"://取消推荐
					for(int i=0;i<rid.Length;i++)
					{
						SqlCommand cmd_newsinputuser = new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
						cmd_newsinputuser.Parameters.Add("@NewsID",rid[i]);
						if(cmd_newsinputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|modify");
						else inc.ChkPermission("news|modify");

						SqlCommand cmd = new SqlCommand("update JF_News set recommend=0 where NewsID=@NewsID",conn.dbconn);
						cmd.Parameters.Add("@NewsID",rid[i]);
						cmd.ExecuteNonQuery();
					}
					cd.GetCategoryPro(CategoryID,1);
					Response.Write("<script>alert('新闻推荐成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
				case "move"://转移新闻
					// The dropdown value, e.g. "5,12", is stored unchanged as the new CategoryID.
					string newCategoryID = category.SelectedValue;
					// An empty choice stops the move before anything changes.
					if(newCategoryID == "") return;
					// Files are deleted first, while CategoryPath still points at the old
					// category; the records are then moved and go through Rewrite afterwards.
					del(delid,false);
					for(int i=0;i<rid.Length;i++)
					{
						SqlCommand cmd_newsinputuser = new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
						cmd_newsinputuser.Parameters.Add("@NewsID",rid[i]);
						if(cmd_newsinputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|move");
						else inc.ChkPermission("news|move");

						SqlCommand cmd_news = new SqlCommand("update JF_News set CategoryID=@CategoryID where NewsID=@NewsID",conn.dbconn);
						cmd_news.Parameters.Add("@CategoryID",newCategoryID);
						cmd_news.Parameters.Add("@NewsID",rid[i]);
						cmd_news.ExecuteNonQuery();
					}
					// The connection is closed before Rewrite and the review calls run.
					conn.close();
					Rewrite(delid);
					for(int i=0;i<rid.Length;i++)
					{
						cd.AddReview(rid[i]);
						cd.AddReviewJS(rid[i]);
					}
					//生成栏目生成文件
					cd.GetCategoryPro(CategoryID,3);
					Response.Write("<script>alert('新闻转移成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
			}
			conn.close();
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.p_search.Click += new System.EventHandler(this.p_search_Click);
			this.n_exe.Click += new System.EventHandler(this.n_exe_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		/// <summary>
		/// Nothing is searched here. The handler redirects with Key and Field in the query string,
		/// and Page_Load builds the filter from them, so paging postbacks keep the search.
		/// </summary>
		private void p_search_Click(object sender, System.EventArgs e)
		{	
			string key0=key.Text;
			string field=Field.SelectedValue;
			Response.Write("<script>window.location.href='JF_News_Main.aspx?Key="+Server.UrlEncode(key0)+"&Field="+field+"&CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			//删除前验证--确认删除
			n_exe.Attributes["onclick"]="javascript:return Operation();";
			// This runs on every request, postbacks included, because the filter and category data
			// are held only in fields of this page instance.
			CategoryID = inc.FilterSql(Request.QueryString["CategoryID"],false,false);
			string[] CategoryIDs = Regex.Split(CategoryID,",");
			// Only the last id of the chain is passed.
			inc.chkCategory(CategoryIDs[CategoryIDs.Length-1]);
			CategoryName = Request.QueryString["CategoryName"];
			// An otype of "unauditing" limits the list to articles with auditing=0.
			string ao = Request.QueryString["otype"];
			//ssql 是条件列
			if(ao=="unauditing")ssql = " and auditing=0";			
			string action = Request.QueryString["Action"];
			conn.open();
			SqlCommand cmd_categoryinfo = new SqlCommand("select CategoryDomain,FileExt from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			cmd_categoryinfo.Parameters.Add("@CategoryID",CategoryIDs[CategoryIDs.Length-1]);
			SqlDataReader dr_category = cmd_categoryinfo.ExecuteReader();
			if(dr_category.Read())
			{
				CategoryDomain = dr_category[0].ToString();
				FileExt = dr_category[1].ToString();
			}
			dr_category.Close();
			conn.close();
			// Handles a single delete from a link. The owner check picks the permission key as del
			// does, del checks again for each id, and the return skips the search and binding.
			if(action == "DelNews")
			{
				conn.open();
				SqlCommand cmd_inputuser = new SqlCommand("sp_jfnewsdata",conn.dbconn);
				cmd_inputuser.CommandType=CommandType.StoredProcedure;
				cmd_inputuser.Parameters.Add("@SqlCommand","select InputUser from JF_News where NewsID=");
				cmd_inputuser.Parameters.Add("@ID",inc.FilterSql(Request.QueryString["NewsID"],true,true));
				cmd_inputuser.Parameters.Add("@SqlType","ExecuteSql");
				if(cmd_inputuser.ExecuteScalar().ToString() != inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|del");
				else inc.ChkPermission("news|del");
				del(inc.FilterSql(Request.QueryString["NewsID"],true,true),true);
				cd.GetCategoryPro(CategoryID,1);
				Response.Write("<script>alert('新闻删除成功! 点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
				return;
			}
			string key0 = Request.QueryString["Key"];
			string field = inc.FilterSql(Request.QueryString["Field"],false,false);
			// Quotes are doubled so the key stays inside its string literal; e.g. Key "O'Neil"
			// with Field "Title" adds " and Title like '%O''Neil%'".
			if(key0 != null) key0 = key0.Replace("'","''");
			// A Field value that matches no case adds no search filter; InputDate is matched
			// exactly rather than with like.
			switch(field)
			{
				case "Title":ssql=ssql+" and Title like '%"+key0+"%'";break;
				case "Content":ssql=ssql+" and Content like '%"+key0+"%'";break;
				case "InputUser":ssql=ssql+" and InputUser like '%"+key0+"%'";break;
				case "Author":ssql=ssql+" and Author like '%"+key0+"%'";break;
				case "All":ssql=ssql+" and (Author like '%"+key0+"%' or InputUser like '%"+key0+"%' or PicDepict like '%"+key0+"%' or Title like '%"+key0+"%' or Content like '%"+key0+"%')";break;
				case "InputDate":ssql=ssql+" and InputDate='"+key0+"'";break;
			}	
			// Only the first load binds here; later postbacks rebind in pager_PageChanged or
			// redirect from the buttons.
			if(!this.IsPostBack)
			{
				key.Text = Request.QueryString["Key"];
				Field.SelectedIndex = Field.Items.IndexOf(Field.Items.FindByValue(field));
				try
				{
					conn.open();
					// Every category except the one whose name equals CategoryName becomes a move
					// target, ordered by CategoryRoot descending and then by orders.
					string sqlcategory = "select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category where CategoryName<>'"+(CategoryName == null ? "" : CategoryName.Replace("'","''"))+"' order by CategoryRoot desc,orders";
					DataSet ds_cat = dc.GetDataSet(sqlcategory,conn.dbconn);
					int j = ds_cat.Tables[0].Rows.Count;
					for(int i=0;i<j;i++)
					{
						string t="";
						string tt="";
						// Each level of CompriseCategoryCount adds two dashes, and a non-zero
						// CategoryParent is put in front of the value. For example, count 2,
						// parent 5, id 12 and name "Sports" give the text "----Sports" and the
						// value "5,12"; parent 0 gives the value "12".
						for(int k=0;k<Convert.ToInt16(ds_cat.Tables[0].Rows[i]["CompriseCategoryCount"]);k++)
							t=t+"--";
						if(ds_cat.Tables[0].Rows[i]["CategoryParent"].ToString()!="0")
							tt = ds_cat.Tables[0].Rows[i]["CategoryParent"].ToString()+",";
						category.Items.Add(new ListItem(t+ds_cat.Tables[0].Rows[i]["CategoryName"].ToString(),tt+ds_cat.Tables[0].Rows[i]["CategoryID"].ToString()));
					}
					// The count uses the same filter as BindData so the pager's totals match the
					// pages.
					pager.RecordCount = dc.GetExecuteScalar("select count(NewsID) from JF_News where isdel=0 and CategoryID='"+CategoryID.Replace("'","''")+"' "+ssql+"",conn.dbconn);
					conn.close();
				}
				catch(Exception E)
				{
					// BindData is still called after a failure here.
					inc.Err(E);
				}
				BindData();
			}
		}
		private void pager_PageChanged(Object src,Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Page_Load does not bind on postbacks, so the new page is bound here with the filter
			// that Page_Load rebuilt from the query string.
			pager.CurrentPageIndex = e.NewPageIndex;
			//Databind
			BindData();
		}
		/// <summary>
		/// Passes each comma-separated id to cd.CreateNews in order.
		/// </summary>
		private void Rewrite(string delid)
		{
			string[] rid = Regex.Split(delid,",");
			for(int i=0;i<rid.Length;i++)
			{
				cd.CreateNews(rid[i]);
			}
		}
	}
}
