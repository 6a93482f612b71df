/*
 * Builds three 24-row hourly bar charts for one ad from JF_AdsLog: impressions ('access' rows),
 * clicks ('click' rows), and clicks per impression. Each chart takes two passes over the hours.
 * The first pass finds the largest hourly value into a max field. The second turns each hour's
 * value into a percentage of that maximum and binds the rows to a Repeater. Page_Load shows
 * all-time data on the first request. submit_Click reruns ShowData with the range chosen by the
 * radio buttons.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.Ads
{
	/// <summary>
	/// JF_Ads_Hour_Depict 的摘要说明。
	/// </summary>
	public class JF_Ads_Hour_Depict : System.Web.UI.Page
	{
		public string AdsID;
		public string AdsCategoryID;
		protected System.Web.UI.WebControls.Label AdsName;
		protected System.Web.UI.WebControls.Repeater list_hour_show;
		protected System.Web.UI.WebControls.RadioButton All;
		protected System.Web.UI.WebControls.RadioButton Spec;
		protected System.Web.UI.WebControls.TextBox stime;
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Button submit;
		protected System.Web.UI.WebControls.Repeater list_hour_click;
		protected System.Web.UI.WebControls.Repeater list_hour_average;
		protected System.Web.UI.WebControls.Label AllShowCount;
		protected System.Web.UI.WebControls.Label AllClickCount;
		protected System.Web.UI.WebControls.Label AllAverageClick;
		protected System.Web.UI.WebControls.Label TodayShowCount;
		protected System.Web.UI.WebControls.Label TodayClickCount;
		protected System.Web.UI.WebControls.Label TodayAverageClick;
		protected System.Web.UI.WebControls.RadioButton Today;

		inc conn = new inc();
		/// <summary>
		/// Largest hourly counts and rate, used as the divisors for bar widths; a new page instance
		/// is created per request, so they start at zero each time.
		/// </summary>
		public int maxshowcount = 0;
		public int maxclickcount;
		public double maxaverage = 0;

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|show");
			if(!Page.IsPostBack)
				ShowData("","");
		}
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.submit.Click+=new EventHandler(submit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void AddDateParams(SqlCommand cmd,string SDate,string EDate)
		{
			if (SDate!="" && EDate!="")
			{
				cmd.Parameters.Add("@SDate",SDate);
				cmd.Parameters.Add("@EDate",EDate);
			}
		}

		private void ShowData(string SDate,string EDate)
		{
			string temp="";
			string temp2="";
			if (SDate!="" && EDate!="")
			{
				// Both bounds are strict, so a row stamped exactly at SDate or EDate is left out;
				// temp filters impressions by AccessTime and temp2 filters clicks by ClickTime.
				temp=" and AccessTime>@SDate and AccessTime<@EDate"; 
				temp2=" and ClickTime>@SDate and ClickTime<@EDate"; 
			}
			AdsID=inc.FilterSql(Request["AdsID"],true,true);
			AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,true);
			conn.open();
			SqlCommand cmd=new SqlCommand("select AdsName from JF_Ads where AdsID=@AdsID",conn.dbconn);
			cmd.Parameters.Add("@AdsID",AdsID);
			AdsName.Text=cmd.ExecuteScalar().ToString();

			//查询最大展示量
			for (int i=0;i<24;i++)
			{
				// DATEPART(hh, ...) yields 0–23, so hour i selects one clock hour across every day
				// in the range; count returns int, so the cast holds, and the query runs a second
				// time whenever it sets a new maximum.
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and DATEPART(hh,AccessTime)=" + i + " " + temp + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				AddDateParams(cmd1,SDate,EDate);
				if((int)cmd1.ExecuteScalar()>maxshowcount)
					maxshowcount=(int)cmd1.ExecuteScalar();
			}
			
			DataTable dt_show=new DataTable();
			dt_show.Columns.Add("hour",typeof(string));
			dt_show.Columns.Add("total",typeof(string));
			dt_show.Columns.Add("width",typeof(string));
			for (int i=0;i<24;i++)
			{
				// A zero maximum means every hour counted zero; writing zero rows directly avoids
				// a 0/0 division that would print NaN as the width.
				if (maxshowcount==0)
				{
					DataRow dr=dt_show.NewRow();
					dr[0]=i;
					dr[1]="0";
					dr[2]="0";
					dt_show.Rows.Add(dr);
				}
				else
				{
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and DATEPART(hh,AccessTime)=" + i + " " + temp + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					AddDateParams(cmd1,SDate,EDate);
					// Width is the hour's count as a percent of the busiest hour, rounded by F0:
					// 30 impressions with a maximum of 120 gives 30/120*100 = 25, so "25".
					string width=String.Format("{0:F0}",Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(maxshowcount) * 100);
					DataRow dr=dt_show.NewRow();
					dr[0]=i;
					dr[1]=cmd1.ExecuteScalar().ToString();
					dr[2]=width;
					dt_show.Rows.Add(dr);
				}
				
			}
			
			list_hour_show.DataSource= dt_show;
			list_hour_show.DataBind();
			
            //查询最大点击量
			for (int i=0;i<24;i++)
			{
				// Same scan as for impressions, but over click rows timed by ClickTime with the
				// temp2 filter.
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and DATEPART(hh,ClickTime)=" + i + " " + temp2 + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				AddDateParams(cmd1,SDate,EDate);
				if((int)cmd1.ExecuteScalar()>maxclickcount)
					maxclickcount=(int)cmd1.ExecuteScalar();
			}
			
			DataTable dt_click=new DataTable();
			dt_click.Columns.Add("hour",typeof(string));
			dt_click.Columns.Add("total",typeof(string));
			dt_click.Columns.Add("width",typeof(string));
			for (int i=0;i<24;i++)
			{
				if (maxclickcount==0)
				{
					DataRow dr=dt_click.NewRow();
					dr[0]=i;
					dr[1]="0";
					dr[2]="0";
					dt_click.Rows.Add(dr);
				}
				else
				{
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and DATEPART(hh,ClickTime)=" + i + " " + temp2 + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					AddDateParams(cmd1,SDate,EDate);
					// Worked the same way: 5 clicks against a busiest hour of 20 gives width "25".
					string width=String.Format("{0:F0}",Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(maxclickcount) * 100);
					DataRow dr=dt_click.NewRow();
					dr[0]=i;
					dr[1]=cmd1.ExecuteScalar().ToString();
					dr[2]=width;
					dt_click.Rows.Add(dr);
				}
				
			}
			
			list_hour_click.DataSource= dt_click;
			list_hour_click.DataBind();

			
			//查询平均点击率
			for (int i=0;i<24;i++)
			{
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and DATEPART(hh,ClickTime)=" + i + " " + temp2 + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				AddDateParams(cmd1,SDate,EDate);
				SqlCommand cmd2=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and DATEPART(hh,AccessTime)=" + i + " " + temp + "",conn.dbconn);
				cmd2.Parameters.Add("@AdsID",AdsID);
				AddDateParams(cmd2,SDate,EDate);
				double average=0;
				// Hours without impressions keep a rate of 0 rather than dividing by zero, so
				// their clicks never raise the maximum.
				if ((int)cmd2.ExecuteScalar()!=0)
					average=Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(cmd2.ExecuteScalar());

				if (average>maxaverage)
					maxaverage=average;
			}

			DataTable dt_average=new DataTable();
			dt_average.Columns.Add("hour",typeof(string));
			dt_average.Columns.Add("total",typeof(string));
			dt_average.Columns.Add("width",typeof(string));
			for (int i=0;i<24;i++)
			{
				if (maxaverage==0)
				{
					DataRow dr=dt_average.NewRow();
					dr[0]=i;
					dr[1]="0";
					dr[2]="0";
					dt_average.Rows.Add(dr);
				}
				else
				{
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and DATEPART(hh,ClickTime)=" + i + " " + temp2 + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					AddDateParams(cmd1,SDate,EDate);
					SqlCommand cmd2=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and DATEPART(hh,AccessTime)=" + i + " " + temp + "",conn.dbconn);
					cmd2.Parameters.Add("@AdsID",AdsID);
					AddDateParams(cmd2,SDate,EDate);
					double average=0;
					if ((int)cmd2.ExecuteScalar()!=0)
						average=Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(cmd2.ExecuteScalar());
				
				
					// Rate and width example: 3 clicks over 60 impressions gives 0.05; with a best
					// hour of 0.1 the width is 0.05/0.1*100 = "50" and the total shows "5.00%".
					string width=String.Format("{0:F0}",average/maxaverage*100);
					DataRow dr=dt_average.NewRow();
					dr[0]=i;
					dr[1]=String.Format("{0:F2}",average*100) + "%";
					dr[2]=width;
					dt_average.Rows.Add(dr);
				}
			}
			
			list_hour_average.DataSource= dt_average;
			list_hour_average.DataBind();
			
			conn.close();
		}

		private void submit_Click(object sender, System.EventArgs e)
		{
			//查询所有数据
			if (All.Checked)
			{
				ShowData("","");
			}
			//查询指定时间范围数据
			if (Spec.Checked)
			{
				// The end date becomes midnight of the day after etime, so with the strict
				// less-than test every click or view on the etime day itself is counted; stime
				// goes through as typed.
				ShowData(stime.Text ,Convert.ToDateTime(etime.Text).Date.AddDays(1).ToString());
			}
			//查询当天数据
			if (Today.Checked)
			{
				// 86399 seconds is one second short of a day, so the range runs from 00:00:00 to
				// 23:59:59 today; with strict bounds, rows at exactly those two instants are not
				// counted.
				DateTime endtime=System.DateTime.Today.AddSeconds(86399);
				ShowData(System.DateTime.Today.ToString(),endtime.ToString());
			}
		}
	}
}
