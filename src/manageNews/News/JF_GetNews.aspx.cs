/*
 * Lists the collection rules in JF_GetNews one page at a time through an AspNetPager, highest gid
 * first, and deletes a rule when the query string names one. On the first visit, Page_Load does
 * any delete, sets the pager's RecordCount from a row count and then calls BindData. Later page
 * changes come back through pager_PageChanged, which stores the new index and binds again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_GetNews 的摘要说明。
	/// </summary>
	public class JF_GetNews : System.Web.UI.Page
	{
		public JF_GetNews()
		{
			conn = new inc();
		}
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected inc  conn;
		protected System.Web.UI.WebControls.Repeater list_getnews;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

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
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void BindData()
		{
			conn.open();
			System.Data.SqlClient.SqlCommand cmd;
			cmd=new System.Data.SqlClient.SqlCommand("select * from JF_GetNews order by gid desc",conn.dbconn);
			System.Data.SqlClient.SqlDataAdapter pageCMD=new SqlDataAdapter(cmd);
			System.Data.DataSet pageDS=new DataSet();
			// The pager index is 1-based, so page p starts at record PageSize*(p-1); with PageSize
			// 10, page 3 fills records 20 to 29 into the table named templet.
			pageCMD.Fill(pageDS,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"templet");
			this.list_getnews.DataSource=pageDS.Tables["templet"];
			this.list_getnews.DataBind();

			pager.CustomInfoText="模板总数："+"<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
			pager.CustomInfoText+=" 总页数："+"<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
			pager.CustomInfoText+=" 当前页："+"<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
			conn.close();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				// 在此处放置用户代码以初始化页面
				try
				{
					conn.open();
					string gid=inc.FilterSql(Request.QueryString["gid"],true,false);
					// A gid of "0" means no delete; the delete runs before the count, so the total
					// excludes the removed rule.
					if(gid!="0")
					{
						inc.ChkPermission("gather|del");
						System.Data.SqlClient.SqlCommand dcmd;
						dcmd=new System.Data.SqlClient.SqlCommand("delete from JF_GetNews where gid=@gid",conn.dbconn);
						dcmd.Parameters.Add("@gid",gid);
						dcmd.ExecuteNonQuery();
						Response.Write("<script>alert('模板删除成功! 点击确定返回');window.location.href='JF_GetNews.aspx'</script>");
					}
					System.Data.SqlClient.SqlCommand cmd;
					cmd=new System.Data.SqlClient.SqlCommand("select count(gid) from JF_GetNews",conn.dbconn);
					this.pager.RecordCount=Convert.ToInt32(cmd.ExecuteScalar());
					// The connection is closed here because BindData opens and closes its own.
					conn.close();
					this.BindData();
				}
				catch(Exception ex)
				{
					inc.Err(ex);
				}
			}
		}

		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			pager.CurrentPageIndex = e.NewPageIndex;
			this.BindData();
		}
	}
}
