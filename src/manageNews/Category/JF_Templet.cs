/*
 * Lists JF_Templet rows a page at a time through an AspNetPager. On a first request whose tid
 * query value is not "0", it first deletes that row. Page_Load sets the pager's RecordCount once,
 * while pager_PageChanged only moves CurrentPageIndex and calls BindData again.
 */
namespace SelnoVex.manageNews.Category
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Wuqi.Webdiyer;
	using System.Data.SqlClient;

	/// <summary>templet 的摘要说明。</summary>
	public class JF_Templet : System.Web.UI.Page
	{
		protected inc conn;
		protected HtmlForm Form1;
		protected Repeater list_templet;
		protected AspNetPager pager;
		
		public JF_Templet()
		{
			conn=new inc ();
		}
		#region Web 窗体设计器生成的代码
		
		override protected void OnInit(EventArgs e)
		{
			//
			// Web 窗体设计器所必需的
			//
			InitializeComponent();
			base.OnInit(e);
		}		
		/// <summary>设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{	
			if(!this.Page.IsPostBack)
			{
				try
				{
				conn.open();                
				String tid;
				tid=inc.FilterSql(Request.QueryString["tid"],true,false);//判断非法
				if(tid!="0")
				{
					inc.ChkPermission("templet|del");
					SqlCommand cmd=new SqlCommand("delete from JF_Templet where tid=@tid",conn.dbconn);
					cmd.Parameters.Add("@tid",tid);
					cmd.ExecuteNonQuery();
					// This only writes an alert script; the page goes on to count and list the
					// remaining rows in this same response.
					Response.Write("<script>alert('模板删除成功! 点击确定返回');window.location.href='JF_Templet.aspx'</script>");
				}
				SqlCommand cmdtemplet=new SqlCommand("select count(tid) from JF_Templet",conn.dbconn);
				// The count query returns an int, which the cast unboxes.
				pager.RecordCount=(Int32)cmdtemplet.ExecuteScalar();
				conn.close();
				BindData();
				}
				catch(Exception err)
				{
					inc.Err(err);
				}
			}
		}
		
		private void BindData()
		{
			conn.open();
			SqlCommand cmd=new SqlCommand("select * from JF_Templet order by tid desc",conn.dbconn);
			SqlDataAdapter da=new SqlDataAdapter(cmd);
			DataSet ds=new DataSet();
			// Fill skips PageSize*(CurrentPageIndex-1) rows and keeps PageSize rows. With a page
			// size of 10 on page 3, it skips 20 rows and loads rows 21 to 30 of the tid-descending
			// result.
			da.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"templet");
			list_templet.DataSource=ds.Tables["templet"];
			list_templet.DataBind();
			pager.CustomInfoText="模板总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
			pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
			pager.CustomInfoText += " 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
			conn.close();
		}

		private void pager_PageChanged(Object src,PageChangedEventArgs e)
		{
			pager.CurrentPageIndex=e.NewPageIndex;
			BindData();
		}

	}
}
