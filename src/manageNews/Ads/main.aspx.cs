/*
 * Shows ad show and click counts from JF_AdsLog for all time, the current month and today, each
 * with a click-through rate. Rows with optype 'access' count as shows and rows with 'click' count
 * as clicks. Month and day filters use AccessTime for shows and ClickTime for clicks. All six
 * counts run one after another on a single connection that is opened at the start and closed at
 * the end.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace SelnoVex.manageNews.Ads
{
	public class JF_Main : System.Web.UI.Page
	{
		protected Label TodayShow,TodayClick,TodayAverage,MonthShow,MonthClick,MonthAverage,AllShow,AllClick,AllAverage;
		private inc conn;

		public JF_Main()
		{
			conn = new inc();
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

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
		#endregion
						
		private void Page_Load(object sender, System.EventArgs e)
		{
			conn.open();
			SqlCommand comm=new SqlCommand("select count(aid) from JF_AdsLog where optype='access'",conn.dbconn);
			AllShow.Text=comm.ExecuteScalar().ToString();
			SqlCommand comm2=new SqlCommand("select count(aid) from JF_AdsLog where optype='click'",conn.dbconn);
			AllClick.Text=comm2.ExecuteScalar().ToString();
			// The rate is clicks divided by shows times 100, to two decimals, so 3 clicks over 200
			// shows gives "1.50%". When there are zero shows the label is left unset rather than
			// dividing by zero.
			if(AllShow.Text!="0")
				AllAverage.Text=String.Format("{0:F2}",Convert.ToDouble(AllClick.Text)/Convert.ToDouble(AllShow.Text)*100)+"%";

			// The month and year of the current date are compared.
			SqlCommand comm3=new SqlCommand("select count(aid) from JF_AdsLog where optype='access' and Month(AccessTime)=@Month and Year(AccessTime)=@Year",conn.dbconn);
			// Month and year come from the web server's clock, not the database's.
			comm3.Parameters.Add("@Month", DateTime.Now.Month);
			comm3.Parameters.Add("@Year", DateTime.Now.Year);
			MonthShow.Text=comm3.ExecuteScalar().ToString();
			SqlCommand comm4=new SqlCommand("select count(aid) from JF_AdsLog where optype='click' and Month(ClickTime)=@Month and Year(ClickTime)=@Year",conn.dbconn);
			comm4.Parameters.Add("@Month", DateTime.Now.Month);
			comm4.Parameters.Add("@Year", DateTime.Now.Year);
			MonthClick.Text=comm4.ExecuteScalar().ToString();
			if(MonthShow.Text!="0")
				MonthAverage.Text=String.Format("{0:F2}",Convert.ToDouble(MonthClick.Text)/Convert.ToDouble(MonthShow.Text)*100)+"%";

			DateTime today=DateTime.Today;
			// The upper bound is 23:59:59 of today. Both comparisons are strict, so a row stamped
			// exactly at midnight, or later than 23:59:59, is not counted.
			DateTime tomorrow=DateTime.Today.AddSeconds(86399);
			SqlCommand comm5=new SqlCommand("select count(aid) from JF_AdsLog where optype='access' and AccessTime>@Today and AccessTime<@Tomorrow",conn.dbconn);
			comm5.Parameters.Add("@Today", today);
			comm5.Parameters.Add("@Tomorrow", tomorrow);
			TodayShow.Text=comm5.ExecuteScalar().ToString();
			SqlCommand comm6=new SqlCommand("select count(aid) from JF_AdsLog where optype='click' and ClickTime>@Today and ClickTime<@Tomorrow",conn.dbconn);
			comm6.Parameters.Add("@Today", today);
			comm6.Parameters.Add("@Tomorrow", tomorrow);
			TodayClick.Text=comm6.ExecuteScalar().ToString();
			if(TodayShow.Text!="0")
				TodayAverage.Text=String.Format("{0:F2}",Convert.ToDouble(TodayClick.Text)/Convert.ToDouble(TodayShow.Text)*100)+"%";
			conn.close();
		}
	}
}
