/*
 * Shows display and click statistics for one ad, named by AdsID in the request. Page_Load opens
 * the shared connection and runs count queries on the ad log for today, the current month and all
 * time, each split into 'access' and 'click' rows, and then reads the ad's name. Each period's
 * click rate is clicks divided by displays as a percentage, filled in only when displays are not
 * zero. Any exception is passed to inc.Err instead of filling the labels.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SelnoVex.manageNews.Ads
{
	public class JF_AdsDepict : System.Web.UI.Page
	{		
		protected System.Web.UI.WebControls.Label AdsName;
		protected System.Web.UI.WebControls.Label TodayShowCount;
		protected System.Web.UI.WebControls.Label TodayClickCount;
		protected System.Web.UI.WebControls.Label TodayAverageClick;
		protected System.Web.UI.WebControls.Label MonthShowCount;
		protected System.Web.UI.WebControls.Label MonthClickCount;
		protected System.Web.UI.WebControls.Label MonthAverageClick;
		protected System.Web.UI.WebControls.Label AllShowCount;
		protected System.Web.UI.WebControls.Label AllClickCount;
		protected System.Web.UI.WebControls.Label AllAverageClick;
		/// <summary>
		/// Created once per page instance in the constructor; Page_Load opens it before the queries
		/// and closes it after the last one.
		/// </summary>
		inc conn;	
		/// <summary>
		/// Both are read from the request in Page_Load; only AdsID is used in the queries.
		/// </summary>
		public string AdsID,AdsCategoryID;
		
		public JF_AdsDepict()
		{
			conn=new inc();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The permission check runs before any request value is read or the database is
			// touched.
			inc.ChkPermission("ads|show");
			try
			{
				AdsID=inc.FilterSql(Request["AdsID"],true,true);
				AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,true);
				conn.open();
				// Today's window runs from midnight to midnight plus 86399 seconds, that is
				// 23:59:59. Both comparisons in the queries are strict, so a row stamped exactly
				// on either bound is not counted. The bounds use DateTime.ToString in the server's
				// culture and are quoted into the SQL text.
				string sqlToday1="'"+System.DateTime.Today.ToString()+"'";
				string sqlToday2="'"+System.DateTime.Today.AddSeconds(86399).ToString()+"'";
				SqlCommand cmdTodayShow = new SqlCommand("select count(*) from JF_AdsLog where AdsID=@AdsID and OpType='access' and AccessTime>"+sqlToday1+" and AccessTime<"+sqlToday2+"",conn.dbconn);
				cmdTodayShow.Parameters.Add("@AdsID", AdsID);
				// ExecuteScalar returns the count as an object; it is kept as label text and
				// parsed back to a number for the rate.
				TodayShowCount.Text=cmdTodayShow.ExecuteScalar().ToString();
				SqlCommand cmdTodayClick = new SqlCommand("select count(*) from JF_AdsLog where AdsID=@AdsID and OpType='click' and ClickTime>"+sqlToday1+" and ClickTime<"+sqlToday2+"",conn.dbconn);
				cmdTodayClick.Parameters.Add("@AdsID", AdsID);
				TodayClickCount.Text=cmdTodayClick.ExecuteScalar().ToString();
				// The rate is clicks / displays * 100 with two decimals, so 3 clicks over 200
				// displays gives 1.50%. With zero displays the rate label's text is not set.
				if(TodayShowCount.Text!="0")TodayAverageClick.Text=String.Format("{0:F2}", Convert.ToDouble(TodayClickCount.Text)/Convert.ToDouble(TodayShowCount.Text)*100)+"%";
				// The month starts on day 1 and ends on the last day, from DaysInMonth (e.g. 2
				// gives 28 or 29). Both bounds are inclusive; the last one ends at 23:59:59.
				string sqlMonth1="'"+DateTime.Now.Year+"-"+DateTime.Now.Month.ToString()+"-1'";
				string sqlMonth2="'"+DateTime.Now.Year+"-"+DateTime.Now.Month.ToString()+"-"+DateTime.DaysInMonth(DateTime.Now.Year,DateTime.Now.Month)+" 23:59:59'";
				SqlCommand cmdMonthShow = new SqlCommand("select count(AdsID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and AccessTime>="+sqlMonth1+" and AccessTime<="+sqlMonth2+"",conn.dbconn);
				cmdMonthShow.Parameters.Add("@AdsID", AdsID);
				MonthShowCount.Text=cmdMonthShow.ExecuteScalar().ToString();
				SqlCommand cmdMonthClick = new SqlCommand("select count(AdsID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and ClickTime>="+sqlMonth1+" and ClickTime<="+sqlMonth2+"",conn.dbconn);
				cmdMonthClick.Parameters.Add("@AdsID", AdsID);
				MonthClickCount.Text=cmdMonthClick.ExecuteScalar().ToString();
				if(MonthShowCount.Text!="0")MonthAverageClick.Text=String.Format("{0:F2}", Convert.ToDouble(MonthClickCount.Text)/Convert.ToDouble(MonthShowCount.Text)*100)+"%";

				// The all-time counts filter only on the ad and the operation type, with no time
				// range.
				SqlCommand cmdAllShow = new SqlCommand("select count(*) from JF_AdsLog where AdsID=@AdsID and OpType='access'",conn.dbconn);
				cmdAllShow.Parameters.Add("@AdsID", AdsID);
				AllShowCount.Text=cmdAllShow.ExecuteScalar().ToString();
				SqlCommand cmdAllClick = new SqlCommand("select count(*) from JF_AdsLog where AdsID=@AdsID and OpType='click'",conn.dbconn);
				cmdAllClick.Parameters.Add("@AdsID", AdsID);
				AllClickCount.Text=cmdAllClick.ExecuteScalar().ToString();
				if(AllShowCount.Text!="0")AllAverageClick.Text=String.Format("{0:F2}", Convert.ToDouble(AllClickCount.Text)/Convert.ToDouble(AllShowCount.Text)*100)+"%";
				SqlCommand cmdAdsName = new SqlCommand("select AdsName from JF_Ads where AdsID=@AdsID",conn.dbconn);
				cmdAdsName.Parameters.Add("@AdsID", AdsID);
				// If no JF_Ads row matches, ExecuteScalar returns null and ToString throws, so
				// control jumps to the catch and the name label is not set.
				AdsName.Text=cmdAdsName.ExecuteScalar().ToString();
				conn.close();
			}
			catch(Exception err)
			{
				// Any exception from the request values or the queries above ends up here.
				inc.Err(err);
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs first, so Page_Load is attached to the Load event before
			// base Init processing.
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
