/*
 * Admin page for topic categories: it lists JF_SCategory rows page by page and handles an edit or
 * delete of one category, chosen by the action query value. The add button inserts a row and
 * creates a folder on disk for it. On the first load, Page_Load runs the action with SpecialtyID
 * from the query and then calls BindData to fill list_specialty. On postback, Page_Load copies the
 * text boxes into the g_ fields, and the add and modify click handlers read them, since ASP.NET
 * raises click events after Load. Each database step wraps its work in conn.open() and
 * conn.close().
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Wuqi.Webdiyer;

namespace SelnoVex.manageNews.News
{
	public class JF_SCategory : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox DirName;
		protected System.Web.UI.WebControls.TextBox DirPath;
		protected System.Web.UI.WebControls.TextBox CategoryName;
		protected System.Web.UI.WebControls.TextBox WebPath;
		protected System.Web.UI.WebControls.TextBox Remark;
		protected System.Web.UI.WebControls.Button s_add;
		protected System.Web.UI.WebControls.Button s_modify;
		/// <summary>
		/// Category id from the query string, read in Page_Load on every request and used by
		/// modify, by delete and by the update in s_modify_Click.
		/// </summary>
		public string SpecialtyID;
		protected AspNetPager pager;
		protected Repeater list_specialty;
		protected System.Web.UI.WebControls.TextBox FileExt;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label Title;
		/// <summary>
		/// The g_ fields hold the posted form values; Page_Load fills them only on postback.
		/// </summary>
		public string g_WebPath;
		public string g_DirPath;
		public string g_CategoryName;
		public string g_DirName;
		public string g_Remark;
		public string g_FileExt;
		inc conn;
		public JF_SCategory()
		{
			conn = new inc();
		}

		private void BindData() 
		{
			conn.open();
			SqlCommand myComm=new SqlCommand("select * from JF_SCategory order by SpecialtyID desc",conn.dbconn);
			SqlDataAdapter da0=new SqlDataAdapter(myComm);
			DataSet da1=new DataSet();
			// Fill keeps one page of the result: with PageSize 10 and CurrentPageIndex 3 (pages
			// count from 1), it skips 20 rows and keeps rows 20 to 29 as table url.
			da0.Fill(da1,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"url");
			list_specialty.DataSource=da1.Tables["url"] ;
			list_specialty.DataBind();
			// The total is set here so the info text below shows the whole table's record and page
			// counts, not just this page.
			pager.RecordCount=Convert.ToInt32(new SqlCommand("select count(SpecialtyID) from JF_SCategory",conn.dbconn).ExecuteScalar());
			
			pager.CustomInfoText="记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			
			conn.close();
		}

		private void InitializeComponent()
		{    
			this.DirName.TextChanged += new System.EventHandler(this.DirName_TextChanged);
			this.s_modify.Click += new System.EventHandler(this.s_modify_Click);
			this.s_add.Click += new System.EventHandler(this.s_add_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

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
			SpecialtyID=inc.FilterSql(Request["SpecialtyID"],true,false);
			s_modify.Attributes["onclick"]="javascript:return Modify();";
			string action=Request["action"];
			if(!Page.IsPostBack)
			{ 
				conn.open();
				// Defaults for a new category: the web root on the current host and the
				// application's physical folder; modify overwrites them from the stored row.
				WebPath.Text="http://" + Request.Url.Host.ToString() + "/";
				DirPath.Text=Request.PhysicalApplicationPath.ToString();
				switch (action)
				{
					case "modify":
						inc.ChkPermission("subject|modifycategory");
						Title.Text="修改类别";
						s_modify.Visible=true;
						s_add.Visible=false;
						SqlCommand Comm=new SqlCommand("select * from JF_SCategory where SpecialtyID=@SpecialtyID",conn.dbconn);
						Comm.Parameters.Add("@SpecialtyID",SpecialtyID);
						SqlDataReader sdr=Comm.ExecuteReader();
						if(sdr.Read())
						{
							CategoryName.Text=sdr["SpecialtyName"].ToString() ;
							DirName.Text=sdr["DirName"].ToString() ;
							DirPath.Text=sdr["DirPath"].ToString() ;
							WebPath.Text=sdr["WebPath"].ToString() ;
							Remark.Text=sdr["Remark"].ToString() ;
							FileExt.Text=sdr["FileExt"].ToString() ;
						}
						sdr.Close();
						// These three fields fix where files live on disk, and s_modify_Click
						// updates only name, web path and remark, so they are locked while
						// editing.
						DirName.Enabled=false;
						DirPath.Enabled=false;
						FileExt.Enabled=false;
						break;
					case "del":
						inc.ChkPermission("subject|delcategory");
						SqlCommand myComm0=new SqlCommand("delete from JF_SCategory where SpecialtyID=@SpecialtyID",conn.dbconn);
						myComm0.Parameters.Add("@SpecialtyID",SpecialtyID);
						myComm0.ExecuteNonQuery();
						// Deleting a category also deletes its JF_SNews rows; the written script
						// reloads the top.menu frame and returns to this page without an action.
						SqlCommand myComm1=new SqlCommand("delete from JF_SNews where SpecialtyID=@SpecialtyID",conn.dbconn);
						myComm1.Parameters.Add("@SpecialtyID",SpecialtyID);
						myComm1.ExecuteNonQuery();
						Response.Write("<script>top.menu.window.location.reload();window.location.href='JF_SCategory.aspx'</script>");
						break;
				}
				// Closed here because BindData opens the connection itself.
				conn.close();
				BindData();
			}
			else
			{
				// Runs before the click handlers in the page lifecycle, so s_add_Click and
				// s_modify_Click see the posted values.
				g_WebPath=WebPath.Text;
				g_DirPath=DirPath.Text;
				g_CategoryName=CategoryName.Text;
				g_DirName=DirName.Text;
				g_Remark=Remark.Text;
				g_FileExt=FileExt.Text;
			}
		}
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			// The new page is set before rebinding because BindData computes the row offset from
			// CurrentPageIndex.
			this.pager.CurrentPageIndex =e.NewPageIndex;
			this.BindData();
		}

		private void s_add_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("subject|addcategory");
			DirectoryInfo dif=new DirectoryInfo(g_DirPath + "\\" + g_DirName);
			if(dif.Exists)
			{
				Response.Write("<script>alert('目录已经存在，请更换文件夹名称');history.back();</script>");
				// Response.End stops the request, so when the folder already exists no row is
				// inserted and no folder is made.
				Response.End();
				return;
			}
			conn.open();
			SqlCommand myComm=new SqlCommand("insert into JF_SCategory(SpecialtyName,DirName,DirPath,WebPath,Remark,FileExt)values(@SpecialtyName,@DirName,@DirPath,@WebPath,@Remark,@FileExt)",conn.dbconn);
			myComm.Parameters.Add("@SpecialtyName",g_CategoryName);
			myComm.Parameters.Add("@DirName",g_DirName);
			myComm.Parameters.Add("@DirPath",g_DirPath);
			myComm.Parameters.Add("@WebPath",g_WebPath);
			myComm.Parameters.Add("@Remark",g_Remark);
			myComm.Parameters.Add("@FileExt",g_FileExt);
			myComm.ExecuteNonQuery();
			conn.close();
			// The folder is created only after the insert has run; if the insert throws, nothing
			// is made on disk.
			dif.Create();
			Response.Write("<script>top.menu.window.location.reload();window.location.href='JF_SCategory.aspx'</script>");
		}

		private void s_modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("subject|modifycategory");
			conn.open();
			SqlCommand myComm=new SqlCommand("update JF_SCategory set SpecialtyName=@SpecialtyName,WebPath=@WebPath,Remark=@Remark where SpecialtyID=@SpecialtyID",conn.dbconn);
			myComm.Parameters.Add("@SpecialtyName",g_CategoryName);
			myComm.Parameters.Add("@WebPath",g_WebPath);
			myComm.Parameters.Add("@Remark",g_Remark);
			myComm.Parameters.Add("@SpecialtyID",SpecialtyID);
			myComm.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>top.menu.window.location.reload();window.location.href='JF_SCategory.aspx'</script>");
		}

		private void DirName_TextChanged(object sender, System.EventArgs e)
		{
			// Runs after Page_Load, so g_WebPath keeps the posted value; the rebuilt address, host
			// plus DirName between slashes, appears in the box after this round trip.
			if(DirName.Text!="")
				WebPath.Text="http://" + Request.Url.Host.ToString() + "/" + DirName.Text + "/";
			else
				WebPath.Text="http://" + Request.Url.Host.ToString() + "/";
		}
	}
}
