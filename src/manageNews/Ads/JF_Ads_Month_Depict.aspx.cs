/*
 * Builds three 12-row monthly bar charts for one ad from JF_AdsLog: impressions, clicks, and
 * clicks per impression. Each chart first scans the months for the largest value. It then fills a
 * table where each month's width is a percentage of that maximum, and binds the table to a
 * Repeater. Months are matched by month() alone, so the same month in different years within the
 * year filter adds up into one row. The filter is a whole-year range chosen in submit_Click.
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
	/// JF_Ads_Month_Depict 的摘要说明。
	/// </summary>
	public class JF_Ads_Month_Depict : System.Web.UI.Page
	{
		public string AdsID;
		public string AdsCategoryID;
		protected System.Web.UI.WebControls.Label AdsName;
		protected System.Web.UI.WebControls.Repeater list_month_show;
		protected System.Web.UI.WebControls.RadioButton All;
		protected System.Web.UI.WebControls.RadioButton Spec;
		protected System.Web.UI.WebControls.RadioButton CurrentYear;
		protected System.Web.UI.WebControls.TextBox stime;
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Button submit;
		protected System.Web.UI.WebControls.Repeater list_month_click;
		protected System.Web.UI.WebControls.Repeater list_month_average;

		inc conn =new inc();
		/// <summary>
		/// Divisors for the bar widths; each is found by its own scan before the matching table is
		/// filled.
		/// </summary>
		public double maxaverage=0;
		public int maxshowcount=0;
		public int maxclickcount=0;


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

		private void ShowData(string SDate,string EDate)
		{
			string temp="";
			string temp2="";
			if (SDate!="" && EDate!="")
			{
				// Bounds are whole years, inclusive on both ends, written into the SQL as plain
				// numbers; from 2019 to 2021 covers all three years.
				temp=" and year(AccessTime)>=" + SDate + " and year(AccessTime)<=" + EDate + "";
				temp2=" and year(ClickTime)>=" + SDate + " and year(ClickTime)<=" + EDate + "";
			}
			AdsID=inc.FilterSql(Request["AdsID"],true,true);
			AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,true);
			conn.open();
			SqlCommand cmd=new SqlCommand("select AdsName from JF_Ads where AdsID=@AdsID",conn.dbconn);
			cmd.Parameters.Add("@AdsID",AdsID);
			AdsName.Text=cmd.ExecuteScalar().ToString();

			//求最大展示量
			for (int i=1;i<=12;i++)
			{
				// month() yields 1–12; without a year filter, for example, March rows from every
				// year are counted together.
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and month(AccessTime)=" + i + " " + temp + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				if((int)cmd1.ExecuteScalar()>maxshowcount)
					maxshowcount=(int)cmd1.ExecuteScalar();
			}

			DataTable dt_show=new DataTable();
			dt_show.Columns.Add("month",typeof(string));
			dt_show.Columns.Add("total",typeof(string));
			dt_show.Columns.Add("width",typeof(string));
			for (int i=1;i<=12;i++)
			{
				// Zero maximum means no impressions in any month; zero rows are written instead of
				// computing a 0/0 width.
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
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and month(AccessTime)=" + i + " " + temp + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					// Example: 40 impressions in a month against a best month of 160 gives
					// 40/160*100 = "25".
					string width=String.Format("{0:F0}",Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(maxshowcount) * 100);
					DataRow dr=dt_show.NewRow();
					dr[0]=i;
					dr[1]=cmd1.ExecuteScalar().ToString();
					dr[2]=width;
					dt_show.Rows.Add(dr);
				}
				
			}
			
			list_month_show.DataSource= dt_show;
			list_month_show.DataBind();
			
			//求出最大点击量
			for (int i=1;i<=12;i++)
			{
				// Click counts use ClickTime and the temp2 year filter rather than AccessTime.
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and month(ClickTime)=" + i + " "  + temp2 + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				if((int)cmd1.ExecuteScalar()>maxclickcount)
					maxclickcount=(int)cmd1.ExecuteScalar();
			}
			
			DataTable dt_click=new DataTable();
			dt_click.Columns.Add("month",typeof(string));
			dt_click.Columns.Add("total",typeof(string));
			dt_click.Columns.Add("width",typeof(string));
			for (int i=1;i<=12;i++)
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
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and month(ClickTime)=" + i + " "  + temp2 + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					// Same percentage rule: 7 clicks against a best month of 14 gives width "50".
					string width=String.Format("{0:F0}",Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(maxclickcount) * 100);
					DataRow dr=dt_click.NewRow();
					dr[0]=i;
					dr[1]=cmd1.ExecuteScalar().ToString();
					dr[2]=width;
					dt_click.Rows.Add(dr);
				}
				
			}
			
			list_month_click.DataSource= dt_click;
			list_month_click.DataBind();
			
			//求平均最大点击率
			for (int i=1;i<=12;i++)
			{
				SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and month(ClickTime)=" + i + " "  + temp2 + "",conn.dbconn);
				cmd1.Parameters.Add("@AdsID",AdsID);
				SqlCommand cmd2=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and month(AccessTime)=" + i + " "  + temp + "",conn.dbconn);
				cmd2.Parameters.Add("@AdsID",AdsID);
				double average=0;
				// Months with no impressions are skipped, so no division by zero occurs and their
				// clicks never set the maximum rate.
				if ((int)cmd2.ExecuteScalar()!=0)
				{
					average=Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(cmd2.ExecuteScalar());
					if (average>maxaverage)
						maxaverage=average;
				}
			
			}

			DataTable dt_average=new DataTable();
			dt_average.Columns.Add("month",typeof(string));
			dt_average.Columns.Add("total",typeof(string));
			dt_average.Columns.Add("width",typeof(string));
			for (int i=1;i<=12;i++)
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
					SqlCommand cmd1=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and month(ClickTime)=" + i + " "  + temp2 + "",conn.dbconn);
					cmd1.Parameters.Add("@AdsID",AdsID);
					SqlCommand cmd2=new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and month(AccessTime)=" + i + " "  + temp + "",conn.dbconn);
					cmd2.Parameters.Add("@AdsID",AdsID);
					double average=0;
					if ((int)cmd2.ExecuteScalar()!=0)
						average=Convert.ToDouble(cmd1.ExecuteScalar())/Convert.ToDouble(cmd2.ExecuteScalar());
				
				
					// Example: 2 clicks over 40 impressions gives 0.05; with a best month of 0.2
					// the width is "25" and the total reads "5.00%".
					string width=String.Format("{0:F0}",average/maxaverage*100);
					DataRow dr=dt_average.NewRow();
					dr[0]=i;
					dr[1]=String.Format("{0:F2}",average*100) + "%";
					dr[2]=width;
					dt_average.Rows.Add(dr);
				}
			}
			
			list_month_average.DataSource= dt_average;
			list_month_average.DataBind();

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
				try
				{
					DateTime stimes=Convert.ToDateTime(stime.Text);
					DateTime etimes=Convert.ToDateTime(etime.Text);
					// Only the years of the two dates are used, so 2020-05-01 to 2021-02-01 covers
					// all of 2020 and 2021.
					ShowData(stimes.Year.ToString() ,etimes.Year.ToString());
				}
				catch
				{
					// An unparsable date falls back to all-time data.
					ShowData("","");
				}
			}
			//查询本年数据
			if (CurrentYear.Checked)
			{
				// Passing the current year as both bounds limits every count to this calendar
				// year.
				ShowData(System.DateTime.Now.Year.ToString(),System.DateTime.Now.Year.ToString());
			}
		}
	}
}
