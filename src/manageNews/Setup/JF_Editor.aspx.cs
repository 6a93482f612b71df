/*
 * Maintains the JF_Editor list of names on one page: a paged repeater of all rows, an add panel, a
 * modify panel chosen by the id query value, and a multi-row delete. The pager's record count is
 * set once on first load, and BindData then reads only the current page's slice; a page change
 * just moves the index and rebinds. Add and modify refuse blank names and names already taken.
 * Each successful change answers with script that alerts and reloads the page, keeping the page
 * query value after modify and delete.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	public class JF_Editor : System.Web.UI.Page
	{
		protected inc conn;
		/// <summary>
		/// Value of the id query string as returned by inc.FilterSql; "0" means no row is being
		/// edited, anything else is the row e_modify_Click updates.
		/// </summary>
		public string id;
		protected System.Web.UI.WebControls.Button e_add;
		protected System.Web.UI.WebControls.Button e_modify;
		protected System.Web.UI.WebControls.Button e_del;
		protected System.Web.UI.WebControls.TextBox EditorName;
		protected System.Web.UI.WebControls.Panel ep_add;
		protected System.Web.UI.WebControls.Panel ep_modify;
		protected System.Web.UI.WebControls.TextBox m_EditorName;
		protected System.Web.UI.WebControls.Repeater list_editor;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		public JF_Editor()
		{
			conn = new inc();
		}
		
		private void BindData()
		{
			conn.open();
			SqlCommand mycommand = new SqlCommand("select * from JF_Editor order by id desc", conn.dbconn);
			SqlDataAdapter mda = new SqlDataAdapter(mycommand);
			DataSet ds = new DataSet();
			// Skips PageSize*(CurrentPageIndex-1) rows and keeps at most PageSize, so with
			// PageSize 10 on page 3 rows 21 to 30 of the id-descending order are bound.
			mda.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"editor");
			list_editor.DataSource = ds.Tables["editor"];
			list_editor.DataBind();

			pager.CustomInfoText = "记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText = pager.CustomInfoText + " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText = pager.CustomInfoText + " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			conn.close();
		}

		private void e_add_Click(object sender, System.EventArgs e)
		{
			string EName = EditorName.Text.Trim();
			if (EName.Length<1)
			{
				Response.Write("<script>alert('请输入编辑名称');</script>");
				return;
			}
			conn.open();
			SqlCommand c_sql = new SqlCommand("select count(EditorName) from JF_Editor where EditorName=@EditorName", conn.dbconn);
			c_sql.Parameters.Add("@EditorName", EName);
			// count returns an int, so the cast holds; any existing row with the same name blocks
			// the insert, and the connection is closed before returning.
			if ((int)c_sql.ExecuteScalar() > 0)
			{
				conn.close();
				Response.Write("<script>alert('编辑名称已经存在，请更换');</script>");
				return;
			}
			SqlCommand mycommand = new SqlCommand("insert into JF_Editor(EditorName)values(@EditorName)", conn.dbconn);
			mycommand.Parameters.Add("@EditorName", EName);
			mycommand.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('添加成功!点击确定返回');window.location.href='JF_Editor.aspx'</script>");
		}		
		
		private void e_del_Click(object sender, System.EventArgs e)
		{
			string s = Request.Form["delid"];
			if (s!=null)
			{
				// delid is split on commas and each piece gets its own parameterised delete; a
				// piece that matches no row simply deletes nothing.
				string[] delidArrary = System.Text.RegularExpressions.Regex.Split(s, ",");
				conn.open();
				for(int i = 0; i < delidArrary.Length; i++)
				{
					SqlCommand mycommand=new SqlCommand("delete from JF_Editor where id=@id", conn.dbconn);
					mycommand.Parameters.Add("@id", delidArrary[i]);
					mycommand.ExecuteNonQuery();
				}
				conn.close();
				Response.Write("<script>alert('删除成功!点击确定返回');window.location.href='JF_Editor.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
			}
		}

		private void e_modify_Click(object sender, System.EventArgs e)
		{
			string EName = m_EditorName.Text.Trim();
			if (EName.Length<1)
			{
				Response.Write("<script>alert('请输入编辑名称');</script>");
				return;
			}
			conn.open();
			// Leaving out the edited row lets it be saved under its current name while still
			// blocking a name that another row already uses.
			SqlCommand c_sql = new SqlCommand("select count(EditorName) from JF_Editor where EditorName=@EditorName and id<>@id", conn.dbconn);
			c_sql.Parameters.Add("@EditorName",EName);
			c_sql.Parameters.Add("@id",id);
			if ((int)c_sql.ExecuteScalar() > 0)
			{
				conn.close();
				Response.Write("<script>alert('编辑名称已经存在，请更换');</script>");
				return;
			}
            SqlCommand mycommand = new SqlCommand("update JF_Editor set EditorName=@EditorName where id=@id", conn.dbconn);
			mycommand.Parameters.Add("@EditorName",EName);
			mycommand.Parameters.Add("@id",id);
			mycommand.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('修改成功!点击确定返回');window.location.href='JF_Editor.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");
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
			this.e_add.Click += new System.EventHandler(this.e_add_Click);
			this.e_modify.Click += new System.EventHandler(this.e_modify_Click);
			this.e_del.Click += new System.EventHandler(this.e_del_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|editor");
			// When these client handlers return false the button does not post back, so the server
			// click handlers are only reached once they return true.
			e_add.Attributes["onclick"]="return chkEditor()";
			e_modify.Attributes["onclick"]="return chkEditor();";
			e_del.Attributes["onclick"]="return Operation()";
			id = inc.FilterSql(Request.QueryString["id"],true,false);
			if (!this.Page.IsPostBack)
			{
				conn.open();
				if (id!="0")
				{
					SqlCommand modify_sql = new SqlCommand("select * from JF_Editor where id=@id",conn.dbconn);
					modify_sql.Parameters.Add("@id", id);
					SqlDataReader sr = modify_sql.ExecuteReader();
					if (sr.Read())
					{
						m_EditorName.Text = sr["EditorName"].ToString();
					}
					sr.Close();
					ep_add.Visible = false;
					ep_modify.Visible = true;
				}
				// The total is set only on first load and before BindData, which prints it
				// together with the page count in the pager's info text.
				SqlCommand countcmd=new SqlCommand("select count(*) from JF_Editor",conn.dbconn);
				pager.RecordCount=(int)countcmd.ExecuteScalar();
				conn.close();
				BindData();
			}
		}

		private void pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Only moves the index and rebinds; RecordCount is not recounted here.
			pager.CurrentPageIndex=e.NewPageIndex;
			BindData();
		}
	}
}
