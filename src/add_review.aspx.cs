/*
 * Handles a posted review. It filters the NewsID, ReviewName and ReviewContent form values and
 * stores the review through sp_jfnewsdata. It then looks up the article's FileName, calls
 * ProCreate's AddReview and AddReviewJS for that article, and answers with a script that alerts
 * and redirects.
 */
namespace SelnoVex
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.IO;

	/// <summary>
	/// add_review 的摘要说明。
	/// </summary>
	public class add_review : System.Web.UI.Page
	{
		inc conn ;
		public string FormUrl ;
		
		public string FromIP ;
		public string NewsID ;
		public string ReviewContent;
		public string ReviewName;
		public add_review ()
		{
			conn = new inc () ;
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			ProCreate pc = new ProCreate () ;
			
			NewsID=inc.FilterSql(Request.Form["NewsID"],true,true);		
			ReviewName=pc.FilterReview(inc.FilterSql(Request.Form["ReviewName"],false,true));
			ReviewContent=pc.FilterReview(inc.FilterSql(Request.Form["ReviewContent"],false,true));
			// Both name and content must be non-empty after filtering; otherwise an alert runs and
			// history goes back before any database work.
			if (ReviewContent.Length == 0||ReviewName.Length==0)
			{
				Response.Write ("<script>alert('请填写评论内容及姓名!');history.back()</script>") ;
				return;
			}

			FromIP = Request.UserHostAddress ;
			FormUrl = Request.RawUrl;
			conn.open () ;
			
			SqlCommand cmd = new SqlCommand ("sp_jfnewsdata",conn.dbconn) ;
			cmd.CommandType = CommandType.StoredProcedure ;
			cmd.Parameters.Add ("@NewsID",NewsID) ;
			cmd.Parameters.Add ("@ReviewName",ReviewName) ;
			cmd.Parameters.Add ("@ReviewContent",Server.HtmlEncode(ReviewContent)) ;
			cmd.Parameters.Add ("@FromIP",FromIP) ;
			
			cmd.Parameters.Add ("@SqlType","ReviewAdd");
	
			cmd.ExecuteNonQuery () ;
			//读取文章地址
			SqlCommand cmdr = new SqlCommand ("sp_jfnewsdata",conn.dbconn) ;
			cmdr.CommandType = CommandType.StoredProcedure ;
			cmdr.Parameters.Add ("@SqlCommand","select FileName from JF_News where NewsID=") ;
			cmdr.Parameters.Add ("@ID",NewsID) ;
			cmdr.Parameters.Add ("@SqlType","ExecuteSql");
			// ExecuteScalar returns null when no article matches, and ToString on it throws.
			string FileName=cmdr.ExecuteScalar().ToString();
			
			
			conn.close() ;
			pc.AddReview(NewsID);
			pc.AddReviewJS(NewsID);
			pc.Dispose();
			//浏览器不送来源地址时返回上页
			if(Request.UrlReferrer==null)
			{
				Response.Write("<script>alert('评论添加成功!');history.back()</script>");
				return;
			}
			string burl=Request.UrlReferrer.ToString();
			// For a referrer ending in /news/a.html, mpath ends in /news, the extension is .html,
			// and the target ends in /news/comment_<FileName>_1.html.
			string mpath=burl.Substring(0,burl.LastIndexOf("/"));//返回地址
			string extendstr=Path.GetExtension(burl);
			string newpath=mpath+ "/comment_"+FileName+"_1" + extendstr;
			Response.Write("<script>alert('评论添加成功!');window.location.href='"+HttpUtility.JavaScriptStringEncode(newpath)+"'</script>");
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
