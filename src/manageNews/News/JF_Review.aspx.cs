/*
 * Lists every news item that has reviews, one row per item with its review count and latest review
 * time, newest first, and deletes all reviews of selected items. Page_Load counts distinct
 * reviewed NewsIDs for the pager and BindData loads one page. Both send raw SQL to the
 * sp_jfnewsdata procedure with @SqlType ExecuteSql. After a deletion, each affected item's review
 * output is regenerated through ProCreate. getCategory resolves a category's domain or file
 * extension on the open connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace SelnoVex.manageNews.News
{
	public class JF_Review : System.Web.UI.Page
	{
		protected inc conn;
        private DataClass dc = new DataClass();
		protected System.Web.UI.WebControls.Button delall;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox keyword;
		protected System.Web.UI.WebControls.Repeater list_news_review;
		protected System.Web.UI.WebControls.Button p_search;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.WebControls.Button r_search;
		protected System.Web.UI.WebControls.DropDownList sort;

		#region 变量
		public string sqlsort="order by InputDate desc";
		#endregion

		public JF_Review()
		{
			conn=new inc();
		}


		#region 绑定数据
		/// <summary>
		/// Builds one row per reviewed news item with DISTINCT. The count and latest InputDate come
		/// from correlated subqueries, and the join with JF_News adds title and file fields.
		/// </summary>
		private void BindData()
		{		
			try
			{
					conn.open();
					//直接绑数据
					string mysql="select DISTINCT a.NewsID,b.Title,b.DatePath,b.FileName,b.CategoryID,(select count(NewsID) from JF_Review c where NewsID=a.NewsID) as ReviewCount,(select top 1 d.InputDate from JF_Review d where d.NewsID=a.NewsID ORDER BY InputDate DESC) as InputDate from "+
                        "JF_Review a inner JOIN JF_News b ON a.NewsID=b.NewsID ORDER BY InputDate DESC";
					SqlDataAdapter sda = new SqlDataAdapter("sp_jfnewsdata",conn.dbconn);
				    sda.SelectCommand.CommandType=CommandType.StoredProcedure;
				    sda.SelectCommand.Parameters.Add("@SqlCommand",mysql);
				    sda.SelectCommand.Parameters.Add("@SqlType","ExecuteSql");
					DataSet ds=new DataSet();
					// The procedure returns the whole result, and Fill keeps only the current
					// window: it skips PageSize*(CurrentPageIndex-1) rows and takes PageSize rows
					// into a table named news. Example: with PageSize 20 on page 3, it skips 40
					// rows and keeps rows 41 to 60.
					sda.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"news");
	

                    list_news_review.DataSource = ds.Tables[0];
					list_news_review.DataBind();

					pager.CustomInfoText="总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
					//  分页后显示：总数、总页数、当前页
					pager.CustomInfoText=pager.CustomInfoText+" 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
					pager.CustomInfoText=pager.CustomInfoText+" 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
					conn.close();
			}
			catch(Exception e) 
			{
				inc.Err(e);
			}
		}
		#endregion

		#region 删除操作
		/// <summary>
		/// Each posted id is a NewsID. All of its reviews are deleted, then AddReview and
		/// AddReviewJS are called for that NewsID to regenerate its review output.
		/// </summary>
		private void delall_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|review");//判断管理员是否有此权限(意义不大)
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];//获取批量操作的ID
			if(delid != null )
			{
				string[] dels=Regex.Split(delid,",");
				conn.open();
				ProCreate pc=new ProCreate();
				for(int i=0;i<dels.Length;i++)
				{
					SqlCommand sql=new SqlCommand("delete from JF_Review where NewsID=@NewsID",conn.dbconn);
                    sql.Parameters.Add("@NewsID",dels[i]);
					sql.ExecuteNonQuery();
					//删除后重新生成
					pc.AddReview(dels[i]);
                    pc.AddReviewJS(dels[i]);
				}
				conn.close();
				pc.Dispose();
				// Shows an alert, then reloads the page so the list and count are rebuilt.
				Response.Write("<script>alert('评论删除成功! 点击确定返回');window.location.href='JF_Review.aspx';</script>");
			}
		}
		#endregion

		#region 取新闻类别函数
		/// <summary>
		/// Takes the last entry of a comma-separated CategoryID and returns that category's
		/// CategoryDomain when otype is true, otherwise its FileExt. An unknown category gives an
		/// empty string. It uses conn.dbconn as it stands, so the connection must already be open,
		/// as it is during DataBind inside BindData.
		/// </summary>
		public string getCategory(string CategoryID,bool otype)
		{
			//获取数据并返回
			string cpath="";
			string cext="";
			//取类别信息
			string[] cid= Regex.Split(CategoryID,",");
			SqlCommand sql=new SqlCommand("select CategoryDomain,FileExt from JF_Category where CategoryID=@CategoryID",conn.dbconn);
			sql.Parameters.Add("@CategoryID",cid[cid.Length-1]);
			SqlDataReader sdr=sql.ExecuteReader();
			if(sdr.Read())
			{
				cpath=sdr[0].ToString();
				cext=sdr[1].ToString();
			}
			sdr.Close();

			if (otype==true)
				return cpath;
			else
				return cext;
		}
		#endregion

		#region 翻页控件事件
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			pager.CurrentPageIndex=e.NewPageIndex;
			this.BindData();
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Clicking delall first runs the client function Del(), and a false return cancels the
			// postback.
			delall.Attributes["onclick"]="javascript:return Del();";
			//页面第一次被加载进内存?
			if (!Page.IsPostBack)
			{
					//直接用SQL语句取总记录数
					conn.open();
					//因存储过程里面只支持select * from ,故采用sp_jfnewsdata处理
					SqlCommand sql=new SqlCommand("sp_jfnewsdata",conn.dbconn);
					sql.CommandType=CommandType.StoredProcedure;
					// COUNT(DISTINCT NewsID) counts one per reviewed item, matching the
					// one-row-per-item list that BindData pages through.
					sql.Parameters.Add("@SqlCommand","SELECT COUNT(DISTINCT NewsID) FROM JF_Review");
					sql.Parameters.Add("@SqlType","ExecuteSql");
					pager.RecordCount=(int)sql.ExecuteScalar();
					conn.close();
					//绑定数据
					BindData();
			}
		}
	}
}
