/*
 * Maintains the JF_FromManage list of names with paths: a paged repeater, an add panel, a modify
 * panel chosen by the FromID query value, and a multi-row delete. RecordCount is set once on first
 * load and BindData then reads only the current page; a page change moves the index and rebinds.
 * Add and modify reject a name already held by another row. Each successful change replies with
 * script that alerts and reloads the page.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	public class JF_FromManage : System.Web.UI.Page
	{
		protected inc conn;
		protected System.Web.UI.WebControls.Panel ep_add;
		protected System.Web.UI.WebControls.Panel ep_modify;
		protected System.Web.UI.WebControls.Button f_add;
		protected System.Web.UI.WebControls.Button f_del;
		protected System.Web.UI.WebControls.TextBox f_FromName;
		protected System.Web.UI.WebControls.TextBox f_FromPath;
		protected System.Web.UI.WebControls.Button f_modify;
		/// <summary>
		/// Result of inc.FilterSql on the FromID query value; "0" means add mode, anything else is
		/// the row that the modify panel shows and f_modify_Click updates.
		/// </summary>
		public string FromID;
		protected System.Web.UI.WebControls.TextBox FromName;
		protected System.Web.UI.WebControls.TextBox FromPath;
		protected System.Web.UI.WebControls.Repeater list_editor;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		public JF_FromManage()
		{
			conn = new inc();
		}
		
		private void BindData()
		{
			conn.open();
			SqlCommand nCmd=new SqlCommand("select * from JF_FromManage order by FromID desc", conn.dbconn);
			SqlDataAdapter mda=new SqlDataAdapter(nCmd);
			DataSet ds=new DataSet();
			// Keeps rows PageSize*(CurrentPageIndex-1)+1 through PageSize*CurrentPageIndex of the
			// FromID-descending order; with PageSize 20 on page 2 that is rows 21 to 40.
			mda.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"from");
			list_editor.DataSource = ds.Tables["from"];
			list_editor.DataBind();

			pager.CustomInfoText = "记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText = pager.CustomInfoText + " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText = pager.CustomInfoText + " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			conn.close();
		}

		private void f_add_Click(object sender, System.EventArgs e)
		{
			string fName = FromName.Text.Trim();
			string fPath = FromPath.Text.Trim();
			// The request is refused only when name and path are both blank; one filled field is
			// enough to go on to the duplicate check.
			if (fName.Length<1 && fPath.Length<1)
			{
				Response.Write("<script>alert('所有选项不能为空!');</script>");
				return;
			}
			conn.open();
			SqlCommand c_sql = new SqlCommand("select count(FromName) from JF_FromManage where FromName=@FromName", conn.dbconn);
			c_sql.Parameters.Add("@FromName", fName);
			// Any row already using the name blocks the insert; the connection is closed before
			// returning.
			if ((int)c_sql.ExecuteScalar() > 0)
			{
				conn.close();
				Response.Write("<script>alert('来源名称已经存在，请更换');</script>");
				return;
			}
			SqlCommand mycommand = new SqlCommand("insert into JF_FromManage(FromName,FromPath)values(@FromName,@FromPath)", conn.dbconn);
			mycommand.Parameters.Add("@FromName", fName);
			mycommand.Parameters.Add("@FromPath", fPath);
			mycommand.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('添加成功!点击确定返回');window.location.href='JF_FromManage.aspx'</script>");
		}		
		
		private void f_del_Click(object sender, System.EventArgs e)
		{
			string s = Request.Form["delid"];
			if (s!=null)
			{
				// Each comma-separated ID gets its own parameterised delete, and an ID matching no
				// row deletes nothing.
				string[] delidArrary = System.Text.RegularExpressions.Regex.Split(s, ",");
				conn.open();
				for(int i = 0; i < delidArrary.Length; i++)
				{
					SqlCommand cmd=new SqlCommand("delete from JF_FromManage where FromID=@FromID", conn.dbconn);
					cmd.Parameters.Add("@FromID", delidArrary[i]);
					cmd.ExecuteNonQuery();
				}
				conn.close();
				Response.Write("<script>alert('删除成功!点击确定返回');window.location.href='JF_FromManage.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
			}
		}

		private void f_modify_Click(object sender, System.EventArgs e)
		{
			string fName = f_FromName.Text.Trim();
			string fPath = f_FromPath.Text.Trim();
			if (fName.Length<1 && fPath.Length<1)
			{
				Response.Write("<script>alert('所有选项不能为空!');</script>");
				return;
			}
			conn.open();
			// The FromID<>@FromID condition leaves the edited row out, so it may keep its own
			// name.
			SqlCommand c_sql = new SqlCommand("select count(FromName) from JF_FromManage where FromName=@FromName and FromID<>@FromID", conn.dbconn);
			c_sql.Parameters.Add("@FromName", fName);
			c_sql.Parameters.Add("@FromID", FromID);
			if ((int)c_sql.ExecuteScalar() > 0)
			{
				conn.close();
				Response.Write("<script>alert('来源名称已经存在，请更换');</script>");
				return;
			}
			SqlCommand mycommand = new SqlCommand("update JF_FromManage set FromName=@FromName,FromPath=@FromPath where FromID=@FromID", conn.dbconn);
			mycommand.Parameters.Add("@FromName",fName);
			mycommand.Parameters.Add("@FromPath",fPath);
			mycommand.Parameters.Add("@FromID",FromID);
			mycommand.ExecuteNonQuery();
			conn.close();
			// The current page query value is URL-encoded into the reload so the list comes back
			// on the same page.
			Response.Write("<script>alert('修改成功!点击确定返回');window.location.href='JF_FromManage.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.f_add.Click += new System.EventHandler(this.f_add_Click);
			this.f_modify.Click += new System.EventHandler(this.f_modify_Click);
			this.f_del.Click += new System.EventHandler(this.f_del_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|newssource");
			// If the client check returns false the button does not post back and the server
			// handler is never reached.
			f_add.Attributes["onclick"]="javascript:return chkFromManage('add')";
			f_modify.Attributes["onclick"]="javascript:return chkFromManage('modify');";
			f_del.Attributes["onclick"]="return Operation()";
			FromID = inc.FilterSql(Request.QueryString["FromID"],true,false);
			if (!this.Page.IsPostBack)
			{
				conn.open();
				if (FromID!="0")
				{
					SqlCommand modify_sql = new SqlCommand("select * from JF_FromManage where FromID=@FromID",conn.dbconn);
					modify_sql.Parameters.Add("@FromID", FromID);
					SqlDataReader sr = modify_sql.ExecuteReader();
					if (sr.Read())
					{
						f_FromName.Text = sr["FromName"].ToString();
						f_FromPath.Text = sr["FromPath"].ToString();
					}
					sr.Close();
					ep_add.Visible = false;
					ep_modify.Visible = true;
				}
				SqlCommand countcmd=new SqlCommand("select count(*) from JF_FromManage",conn.dbconn);
				// Counted only on first load, before BindData, which prints the total and the page
				// count in the pager's info text.
				pager.RecordCount=(int)countcmd.ExecuteScalar();
				conn.close();
				BindData();
			}
		}

		private void pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Rebinds with the new index; the total is not recounted.
			pager.CurrentPageIndex=e.NewPageIndex;
			BindData();
		}
	}
}
