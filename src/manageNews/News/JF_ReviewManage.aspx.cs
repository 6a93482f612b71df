/*
 * Shows the reviews of one news item, named by the NewsID query string, page by page, and deletes
 * selected reviews. Page_Load sets NewsID on every request, since the delete and paging handlers
 * depend on it. On first load it asks sp_jfpage for the count and binds the first page. Deletion
 * removes rows by ReviewID, regenerates the item's review output through ProCreate, and reloads
 * the page for the same NewsID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace SelnoVex.manageNews.News
{
	public class JF_ReviewManage : System.Web.UI.Page
	{
		protected inc conn;
		protected System.Web.UI.WebControls.Button delall;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Repeater list_news_review;
		protected Wuqi.Webdiyer.AspNetPager pager;

		#region 变量
		public string NewsID;
		#endregion

		public JF_ReviewManage()
		{
			conn=new inc();
		}


		#region 绑定数据
		/// <summary>
		/// Pages this item's JF_Review rows, newest ReviewID first, using the pager's index and
		/// size. NewsID is placed inside the quoted filter text passed to the procedure.
		/// </summary>
		private void BindData()
		{		
			try
			{
				conn.open();
				//对于使用存储过程的分页
				SqlDataAdapter sda = new SqlDataAdapter("sp_jfpage",conn.dbconn);
				sda.SelectCommand.CommandType=CommandType.StoredProcedure;
				sda.SelectCommand.Parameters.Add("@Tables","JF_Review");
				sda.SelectCommand.Parameters.Add("@PrimaryKey","reviewid");
				sda.SelectCommand.Parameters.Add("@Filter","NewsID='"+NewsID+"'");
				sda.SelectCommand.Parameters.Add("@Sort","reviewid desc");
				sda.SelectCommand.Parameters.Add("@pageindex",pager.CurrentPageIndex);
				sda.SelectCommand.Parameters.Add("@pagesize",pager.PageSize);
				DataSet ds=new DataSet();
				sda.Fill(ds);
				list_news_review.DataSource=ds.Tables[0];
				list_news_review.DataBind();
				sda.Dispose();

				pager.CustomInfoText="总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
				//  分页后显示：总数、总页数、当前页
				pager.CustomInfoText=pager.CustomInfoText+" 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
				pager.CustomInfoText=pager.CustomInfoText+" 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
				conn.close();
			}
			catch (Exception e)
			{
				inc.Err(e);
			}
		}
		#endregion

		#region 删除操作
		/// <summary>
		/// Ids posted in delid are ReviewIDs, split on commas. Regeneration runs once for the
		/// page's NewsID after all deletions, not once per review.
		/// </summary>
		private void delall_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|review");//判断管理员是否有此权限(意义不大)
			string delid=Request.Form["delid"];//获取批量操作的ID
			if(delid != null )
			{
				string[] dels=Regex.Split(delid,",");
				conn.open();
				for(int i=0;i<dels.Length;i++)
				{
					SqlCommand sql=new SqlCommand("delete from JF_Review where ReviewID=@ReviewID",conn.dbconn);
					sql.Parameters.Add("@ReviewID",dels[i]);
					sql.ExecuteNonQuery();
				}
				conn.close();
				//删除后重新生成
				ProCreate pc=new ProCreate();
				pc.AddReview(NewsID);
				pc.AddReviewJS(NewsID);
				pc.Dispose();
				// The redirect carries NewsID so the reloaded page lists the same item's reviews.
				Response.Write("<script>alert('评论删除成功! 点击确定返回');window.location.href='JF_ReviewManage.aspx?NewsID="+NewsID+"';</script>");
			}
		}
		#endregion

		#region 翻页控件事件
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			pager.CurrentPageIndex=e.NewPageIndex;
			BindData();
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
			this.delall.Click += new System.EventHandler(this.delall_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 确定操作
		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|review");//判断管理员是否有此权限
			delall.Attributes["onclick"]="javascript:return Del();";
			// Set on postbacks too: Page_Load runs before the click and page-change handlers,
			// which read NewsID.
			NewsID=inc.FilterSql(Request.QueryString["NewsID"],true,true);
			//页面第一次被加载进内存?
			if (!Page.IsPostBack)
			{
				//取总记录数
				conn.open();
				SqlCommand sql=new SqlCommand("sp_jfpage",conn.dbconn);
				sql.CommandType=CommandType.StoredProcedure;
				sql.Parameters.Add("@Tables","JF_Review");
				sql.Parameters.Add("@PrimaryKey","newsid");
				sql.Parameters.Add("@Filter","NewsID='"+NewsID+"'");
				// With @docount set, the procedure's first result value is cast to int and becomes
				// the pager's total.
				sql.Parameters.Add("@docount",true);
				pager.RecordCount=(int)sql.ExecuteScalar();
					conn.close();
					//绑数据
				BindData();
			}
		}
		#endregion
	}
}
