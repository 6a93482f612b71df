/*
 * Admin page that lists news added today, with an optional search, and runs batch actions on the
 * checked articles. On every request, Page_Load turns the Field query value into an extra where
 * clause in ssql, because BindData reads it again on each page change. It also stores the Key
 * value in searchKey, which BindData binds as @Key. On the first load it fills the category list
 * from JF_Category. The search button only sends the browser back here with Key and Field in the
 * query, and the action button hands the form values to ProCreate.Execute.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Security;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Wuqi.Webdiyer;

namespace SelnoVex.manageNews.News
{
	public class JF_TodayNews : System.Web.UI.Page
	{
		//ssql是分页用的where条件语句，因要作特别处理所以不用aspx里的<%%>
		public string ssql;
		private string searchKey;
		protected AspNetPager pager;
		protected Repeater list_news;
		inc conn;
		protected System.Web.UI.WebControls.Button n_exe;
		protected System.Web.UI.WebControls.TextBox key;
		protected System.Web.UI.WebControls.DropDownList Field;
		protected System.Web.UI.WebControls.DropDownList category;
		protected System.Web.UI.WebControls.Button p_search;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private ProCreate cd;

		public JF_TodayNews()
		{
			conn=new inc();
			cd=new ProCreate();
			ssql="";
		}
		
		private void BindData() 
		{
            try
            {
                // Today's bounds run from midnight to 23:59:59 and go into the SQL as quoted text
                // in the server's date format.
                string timestr1 = "'" + DateTime.Today.ToString() + "'";
                string timestr2 = "'" + DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59).ToString() + "'";

                conn.open();
                string mysql = "select Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount,InputUser from JF_News a where isdel=0 and a.InputDate>=" + timestr1 + " and a.InputDate<=" + timestr2 + " " + ssql + " order by NewsID desc";
                SqlCommand myComm = new SqlCommand(mysql, conn.dbconn);
                // @Key is always added, even when ssql does not use it; a null key becomes an
                // empty string.
                myComm.Parameters.Add("@Key", searchKey == null ? "" : searchKey);
                SqlDataAdapter da0 = new SqlDataAdapter(myComm);
                // The first Fill, into a throwaway DataSet, returns the total row count for the
                // pager; the second keeps only the current page.
                pager.RecordCount = da0.Fill(new DataSet());
                DataSet da1 = new DataSet();
                da0.Fill(da1, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "news");
                list_news.DataSource = da1.Tables[0];
                list_news.DataBind();

                pager.CustomInfoText = "总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
                pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
                pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";

                conn.close();
            }
            catch (Exception E)
            {
                // Any error sends the browser to the shared error page with the message, stack
                // trace and current URL, each URL-encoded.
                Response.Redirect("../include/error.aspx?err_depict=" + Server.UrlEncode(E.Message) + "&err_code=" + Server.UrlEncode(E.StackTrace) + "&err_url=" + Server.UrlEncode(Request.RawUrl) + "");
            }
		}

		/// <summary>
		/// Looks up the last id in a comma list such as 4,9 and returns the category domain when
		/// otype is true, otherwise its file extension; both are empty when no row matches. It does
		/// not open conn, so it works only while the connection is open, as it is during
		/// list_news.DataBind() in BindData.
		/// </summary>
		public string getCategory(string CategoryID,bool otype)
		{
			string cateDomain="";
			string fileext="";
			string[] Arrycat=Regex.Split(CategoryID,",");
			SqlCommand myComm=new SqlCommand("select CategoryDomain,FileExt from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			myComm.Parameters.Add("@CategoryID",Arrycat[Arrycat.Length-1]);
			SqlDataReader wk=myComm.ExecuteReader();
			if(wk.Read())
			{
				cateDomain=wk[0].ToString() ;
				fileext=wk[1].ToString() ;
			}
			wk.Close();
			if(otype)
				return cateDomain;
			else
				return fileext;
		}
		public string getCategoryName(string CategoryID)
		{
			string[] Arrycat=Regex.Split(CategoryID,",");
			SqlCommand myComm=new SqlCommand("select CategoryName from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			myComm.Parameters.Add("@CategoryID",Arrycat[Arrycat.Length-1]);
			// Throws when no category matches, since ExecuteScalar then returns null.
			return myComm.ExecuteScalar().ToString() ;
		}

		private void InitializeComponent()
		{    
			this.p_search.Click += new System.EventHandler(this.p_search_Click);
			this.n_exe.Click += new System.EventHandler(this.n_exe_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void n_exe_Click(object sender, System.EventArgs e)
		{
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];
			
			conn.open();
			// The chosen action, the comma list of checked ids and the selected category value,
			// such as 4,9, go to ProCreate, with conn opened around the call.
			cd.Execute(exe,delid,category.SelectedValue);
			cd.Dispose();
			conn.close();
			
			Response.Write("<script>alert('执行成功，点击确定返回!');window.location.href='JF_TodayNews.aspx';</script>");
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void p_search_Click(object sender, System.EventArgs e)
		{
			string key=this.key.Text;
			string field=Field.SelectedValue;
			// Only Key is URL-encoded; the page reloads with a GET, so the search stays in the
			// query string and survives paging.
			Response.Write("<script>window.location.href='JF_TodayNews.aspx?Key=" + Server.UrlEncode(key) + "&Field=" + field +"';</script>");
		}

		private void Page_Load(object sender, EventArgs e)
		{
			inc.ChkPermission("news|today");
			n_exe.Attributes["onclick"]="javascript:return Operation();";
			string key=Request.QueryString["Key"];
			string field=inc.FilterSql(Request.QueryString["Field"],false,false);
			searchKey=key;
			
			// A Field value not listed here adds no condition, so all of today's news is shown.
			// Every branch compares against @Key as a parameter.
			switch (field)
			{
				case "Title":
					ssql=ssql + " and Title like '%'+@Key+'%'";
					break;
				case "Content":
					ssql=ssql + " and Content like '%'+@Key+'%'";
					break;
				case "InputUser":
					ssql=ssql + " and InputUser=@Key";
					break;
				case "All":
					ssql=ssql + " and (InputUser=@Key or PicDepict like '%'+@Key+'%' or Title like '%'+@Key+'%' or Content like '%'+@Key+'%')";
					break;
				case "InputDate":
					ssql=ssql + " and InputDate=@Key";
					break;
			}
			if(!Page.IsPostBack)
			{
				this.key.Text=key;
				// Restores the search box and the field choice from the query.
				Field.SelectedIndex= Field.Items.IndexOf(Field.Items.FindByValue(field));
				conn.open();
				string sql="select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders";
				SqlDataAdapter da=new SqlDataAdapter(sql,conn.dbconn);
				DataSet ds=new DataSet();
				da.Fill(ds);
				int i=ds.Tables[0].Rows.Count ;
				string s;
				string s1;
				for(int j=0;j<i;j++)
				{
					s="";
					s1="";
					// Each level of CompriseCategoryCount adds -- before the name. Example: count
					// 2, parent 4 and id 9 give the text ----name and the value 4,9; a root
					// category with parent 0 gets the value 9 alone.
					for(int k=0;k<Convert.ToInt16(ds.Tables[0].Rows[j]["CompriseCategoryCount"]);k++)
						s+="--";
					if(ds.Tables[0].Rows[j]["CategoryParent"].ToString()!="0")
						s1=ds.Tables[0].Rows[j]["CategoryParent"].ToString() + ",";
					category.Items.Add(new ListItem(s + ds.Tables[0].Rows[j]["CategoryName"].ToString(),s1+ds.Tables[0].Rows[j]["CategoryID"].ToString()));
				}
				conn.close();
				BindData();
			}
		}
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			this.pager.CurrentPageIndex =e.NewPageIndex;
			this.BindData();
		}
	}
}
