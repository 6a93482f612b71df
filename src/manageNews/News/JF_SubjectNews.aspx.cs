/*
 * Admin page that lists the news articles attached to one topic entry and detaches chosen ones. An
 * article's JF_News.SpecialtyNewsID holds a comma list that starts with a comma, such as ,3,7.
 * BindData matches the topic id inside that list, and n_exe_Click rebuilds the list without the id
 * for each checked article, then calls ProCreate.CreateSpecialty for the topic. Page_Load calls
 * inc.ChkPermission on every request and binds only on the first load.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Wuqi.Webdiyer;

namespace SelnoVex.manageNews.News
{
	public class JF_SubjectNews : System.Web.UI.Page
	{
		protected AspNetPager pager;
		protected Repeater list_news;
		protected System.Web.UI.WebControls.Button n_exe;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		public string SpecialtyNewsID;
		inc conn;
		public JF_SubjectNews()
		{
			conn=new inc();
		}

		private void BindData() 
		{
			conn.open();

			// Appending a comma turns ,3,7 into ,3,7, so the pattern %,7,% finds 7 only as a whole
			// entry, not as part of 17 or 70. A null id becomes an empty string, which gives %,,%.
			SqlCommand myComm=new SqlCommand("select Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount from JF_News a where SpecialtyNewsID+',' like '%,'+@SpecialtyNewsID+',%' order by NewsID desc",conn.dbconn);
			myComm.Parameters.Add("@SpecialtyNewsID",SpecialtyNewsID==null ? "" : SpecialtyNewsID);
			SqlDataAdapter da0=new SqlDataAdapter(myComm);
			DataSet da1=new DataSet();
			da0.Fill(da1,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"tab");
			list_news.DataSource=da1.Tables["tab"] ;
			list_news.DataBind();
			myComm.CommandText="select count(NewsID) from JF_News a where SpecialtyNewsID+',' like '%,'+@SpecialtyNewsID+',%'";
			pager.RecordCount=Convert.ToInt32(myComm.ExecuteScalar());
			
			pager.CustomInfoText="记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			
			conn.close();
		}

		private void InitializeComponent()
		{    
			this.n_exe.Click += new System.EventHandler(this.n_exe_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		private void n_exe_Click(object sender, System.EventArgs e)
		{
			try
			{
				string delid=Request.Form["delid"];
				if(delid!=null)
				{
					string[] ids=Regex.Split(delid,",");
					ProCreate cr=new ProCreate();
					conn.open();
					for(int x=0;x<ids.Length;x++)
					{
						SqlCommand myComm=new SqlCommand("select SpecialtyNewsID from JF_News where NewsID=@NewsID",conn.dbconn);
						myComm.Parameters.Add("@NewsID",ids[x]);
						// ExecuteScalar gives null when the article is missing, and ToString then
						// throws; the catch below sends the browser back to the list.
						string url=myComm.ExecuteScalar().ToString() ;
						string[] urls=url.Split(new char[] {','});
						string urlnew="";
						// Starts at 1 because the list's leading comma leaves an empty first
						// element. Example: ,3,7 with topic 7 splits into empty, 3 and 7, and
						// rebuilds as ,3.
						for(int y=1;y<urls.Length;y++)
						{
							if(urls[y]!=SpecialtyNewsID)
								urlnew=urlnew +","+ urls[y];
						}
						SqlCommand myComm2=new SqlCommand("update JF_News set SpecialtyNewsID=@SpecialtyNewsID where NewsID=@NewsID",conn.dbconn);
						myComm2.Parameters.Add("@SpecialtyNewsID",urlnew);
						myComm2.Parameters.Add("@NewsID",ids[x]);
						myComm2.ExecuteNonQuery() ;
					}
					conn.close();
					// Runs once, after all checked articles are updated, for the topic they were
					// removed from.
					cr.CreateSpecialty(SpecialtyNewsID);
					cr.Dispose();
					Response.Write("<script>window.location.href='JF_SubjectNews.aspx?SpecialtyNewsID=" + SpecialtyNewsID + "';</script>");
				}
			}
			catch
			{
				Response.Write("<script>window.location.href='JF_SubjectNews.aspx?SpecialtyNewsID=" + SpecialtyNewsID + "';</script>");
			}
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			inc.ChkPermission("subject|news");
			n_exe.Attributes["onclick"]="javascript:return Del();";
			SpecialtyNewsID=inc.FilterSql(Request["SpecialtyNewsID"],true,false);
			if(!Page.IsPostBack)
				BindData();
		}
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			this.pager.CurrentPageIndex =e.NewPageIndex;
			this.BindData();
		}
	}
}
