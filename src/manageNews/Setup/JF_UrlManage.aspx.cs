/*
 * Lists stored link entries a page at a time and adds, renames or deletes them. Page_Load first
 * checks the "system|url" permission. On the first request it loads the entry named by the urlid
 * query value into the edit panel, counts all rows into the pager, then calls BindData to fill the
 * repeater with the current page. Paging, add, modify and delete run as postback events after
 * Page_Load. Add and the edit panel's save both reject a name already used by another row. Each
 * handler opens conn, runs its commands and closes it before writing a script reply.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Text.RegularExpressions;
	using Wuqi.Webdiyer;

	public class JF_UrlManage : System.Web.UI.Page
	{
		public JF_UrlManage(){ conn = new inc();}

		#region webcontrols
		protected inc conn;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Button u_add;
		protected System.Web.UI.WebControls.TextBox UrlName;
		protected System.Web.UI.WebControls.TextBox UrlPath;
		protected System.Web.UI.WebControls.Button u_del;
		protected System.Web.UI.WebControls.TextBox u_UrlName;
		protected System.Web.UI.WebControls.TextBox u_UrlPath;
		protected System.Web.UI.WebControls.Button u_modify;
		protected System.Web.UI.WebControls.Panel ep_add;
		/// <summary>
		/// Filtered from the urlid query string on every load; it picks the row shown in the edit
		/// panel and the row u_modify_Click updates.
		/// </summary>
		public string urlid;
		protected System.Web.UI.WebControls.Panel ep_modify;
		protected AspNetPager pager;
		protected System.Web.UI.WebControls.Repeater list_editor;
		#endregion

		private void BindData()
		{
			conn.open();
			SqlCommand mycomm = new SqlCommand("select * from JF_UrlManage order by Urlid desc",conn.dbconn);
			SqlDataAdapter mydata = new SqlDataAdapter(mycomm);
			DataSet myset = new DataSet();
			// Fill skips PageSize*(CurrentPageIndex-1) rows and keeps the next PageSize, so the
			// index counts from 1. With PageSize 10 on page 3 it skips 20 rows and binds rows 21
			// to 30 of the newest-first list.
			mydata.Fill(myset,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"url");
			list_editor.DataSource=myset.Tables["url"];
			list_editor.DataBind();
			pager.CustomInfoText="记录总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
			pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
			pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
			conn.close();
		}
#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the click, paging and Load handlers
			// are attached before the page raises those events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.u_add.Click += new System.EventHandler(this.u_add_Click);
			this.u_modify.Click += new System.EventHandler(this.u_modify_Click);
			this.u_del.Click += new System.EventHandler(this.u_del_Click);
			this.pager.PageChanged+= new PageChangedEventHandler(pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|url");
			u_add.Attributes["onclick"]="return chkUrlManage('add')";
			u_modify.Attributes["onclick"]="return chkUrlManage('modify');";
			u_del.Attributes["onclick"]="return Operation()";

			urlid = inc.FilterSql(Request.QueryString["urlid"],true,false);
			if (! Page.IsPostBack)
			{
				conn.open();
				// Any value other than "0" enters edit mode: it copies the row's name and path
				// into the modify boxes and swaps the add panel for the modify panel. If no row
				// matches, the boxes stay empty but the modify panel still shows.
				if (urlid!="0")
				{
					SqlCommand mycomm = new SqlCommand("select * from JF_UrlManage where urlid=@urlid",conn.dbconn);
					mycomm.Parameters.Add("@urlid",urlid);
					SqlDataReader myread = mycomm.ExecuteReader();
					if (myread.Read())
					{
						u_UrlName.Text=myread["UrlName"].ToString();
						u_UrlPath.Text=myread["UrlPath"].ToString();						
					}
					myread.Close();
					ep_add.Visible=false;
					ep_modify.Visible=true;
				}
				SqlCommand mycommS = new SqlCommand("select count(*) from JF_UrlManage",conn.dbconn);
				pager.RecordCount = (int)mycommS.ExecuteScalar();
				conn.close();
				BindData();
			}
		}

		private void pager_PageChanged(object src,PageChangedEventArgs e)
		{
			pager.CurrentPageIndex = e.NewPageIndex;
			BindData();
		}

		private void u_add_Click(object sender, System.EventArgs e)
		{
			string u_name=UrlName.Text.Trim();
			string u_path=UrlPath.Text.Trim();
			// Only the name is required; an empty path is stored as an empty string.
			if (u_name.Length<1)
			{
				Response.Write("<script>alert('请输入连接名称');</script>");
				return;
			}
			conn.open();
			SqlCommand mycomm = new SqlCommand("select count(UrlName) from JF_UrlManage where UrlName=@UrlName",conn.dbconn);
			mycomm.Parameters.Add("@UrlName",u_name);
			if ((int)mycomm.ExecuteScalar()>0)
			{
				conn.close();
				Response.Write("<script>alert('连接名称已经存在，请更换');</script>");
				return;
			}
			SqlCommand mycom = new SqlCommand("insert into JF_UrlManage(UrlName,UrlPath)values(@UrlName,@UrlPath)",conn.dbconn);
			mycom.Parameters.Add("@UrlName",u_name);
			mycom.Parameters.Add("@UrlPath",u_path);
			mycom.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('添加成功!点击确定返回');window.location.href='JF_UrlManage.aspx'</script>");
		}

		private void u_del_Click(object sender, System.EventArgs e)
		{
			string myid = Request.Form["delid"];
			// Without a posted delid field nothing is deleted and no reply is written.
			if (myid!=null)
			{
				// delid holds comma-separated ids: "5,8" deletes row 5, then row 8, with one
				// command per id on the same open connection.
				string[] ids = Regex.Split(myid,",");
				conn.open();
				for (int i=0;i<ids.Length;i++)
				{
					SqlCommand mycomm = new SqlCommand("delete from JF_UrlManage where Urlid=@Urlid",conn.dbconn);
					mycomm.Parameters.Add("@Urlid",ids[i]);
					mycomm.ExecuteNonQuery();
				}
				conn.close();
				Response.Write("<script>alert('删除成功!点击确定返回');window.location.href='JF_UrlManage.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
			}
		}

		private void u_modify_Click(object sender, System.EventArgs e)
		{
			string u_name=u_UrlName.Text.Trim();
			string u_path=u_UrlPath.Text.Trim();
			// The save is stopped only when both boxes are empty; one empty box is saved as it is.
			if (u_name.Length<1 && u_path.Length<1)
			{
				Response.Write("<script>alert('所有选项不能为空!');</script>");
				return;
			}
						
			conn.open();
			//判断连接名称是否存在
			SqlCommand mycomm2 = new SqlCommand("select count(UrlName) from JF_UrlManage where UrlName=@UrlName and Urlid<>@Urlid",conn.dbconn);
			mycomm2.Parameters.Add("@UrlName",u_name);	
			mycomm2.Parameters.Add("@Urlid",urlid);			
			if ((int)mycomm2.ExecuteScalar()>0)
			{
				conn.close();
				Response.Write("<script>alert('连接名称已经存在，请更换');</script>");
				return;
			}

			SqlCommand mycomm1 = new SqlCommand("update JF_UrlManage set UrlName=@UrlName,UrlPath=@UrlPath where Urlid=@Urlid",conn.dbconn);
			mycomm1.Parameters.Add("@UrlName",u_name);
			mycomm1.Parameters.Add("@UrlPath",u_path);
			mycomm1.Parameters.Add("@Urlid",urlid);
			mycomm1.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('修改成功!点击确定返回');window.location.href='JF_UrlManage.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
		}
	}
}
