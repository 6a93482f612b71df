/*
 * Shows per-day statistics for one ad as three bar tables: access count, click count and click
 * rate for days 1 to 31. For each table, ShowData first reads every day's count from JF_AdsLog
 * only to find the day maximum. It then reads the counts again to fill a DataTable whose width
 * column is that day's percent of the maximum, and binds the table to a repeater. submit_Click
 * turns the radio choice into an optional date range and calls ShowData. The three max fields
 * carry each maximum from the first pass to the second.
 */
namespace SelnoVex.manageNews.Ads {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	/// <summary>
	/// Summary description for JF_Ads_Day_Depict.
	/// </summary>
	public class JF_Ads_Day_Depict : System.Web.UI.Page {
		public string AdsCategoryID;
		public string AdsID;
		protected System.Web.UI.WebControls.Label AdsName;
		protected System.Web.UI.WebControls.RadioButton All;
		private inc conn;
		protected System.Web.UI.WebControls.RadioButton CurrentMonth;
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Repeater list_day_average;
		protected System.Web.UI.WebControls.Repeater list_day_click;
		protected System.Web.UI.WebControls.Repeater list_day_show;
		/// <summary>
		/// The largest daily clicks/accesses ratio. It stays 0 when no day has both accesses and
		/// clicks, and the rate rows are then all zero.
		/// </summary>
		public double maxaverage;
		public int maxclickcount;
		public int maxshowcount;
		protected System.Web.UI.WebControls.RadioButton Spec;
		protected System.Web.UI.WebControls.TextBox stime;
		protected System.Web.UI.WebControls.Button submit;

		/// <summary>
		/// The maxima start at 0 for each page instance, and ShowData only ever raises them.
		/// </summary>
		public JF_Ads_Day_Depict() {
			conn = new inc();
			maxaverage = 0;
			maxshowcount = 0;
			maxclickcount = 0;
		}

		private void InitializeComponent() {
			this.submit.Click += new System.EventHandler(this.submit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP+ Windows Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e) {
			// Checked with the key "ads|show" on every request, postbacks included, before any
			// data is read.
			inc.ChkPermission("ads|show");
			if (!this.Page.IsPostBack) {
				// The first request shows all-time counts. Later requests go through submit_Click.
				ShowData("", "");
			}
		}

		private void ShowData(string SDate, string EDate) {
			string AccessTimeCommand = "";
			string ClickTimeCommand = "";
			// Both bounds must be given. Otherwise no date condition is added and all log rows
			// count.
			if (SDate != "" && EDate != "") {
				AccessTimeCommand = " and AccessTime>='" + SDate + "' and AccessTime<='" + EDate + "'";
				ClickTimeCommand = " and ClickTime>='" + SDate + "' and ClickTime<='" + EDate + "'";
			}
			AdsID = inc.FilterSql(Request["AdsID"], true, true);
			AdsCategoryID = inc.FilterSql(Request["AdsCategoryID"], true, true);
			int adsNumber;
			// A missing or non-numeric AdsID parses to 0, so the id placed into the SQL text is
			// always a number.
			int.TryParse(AdsID, out adsNumber);
			AdsID = adsNumber.ToString();

			conn.open();
			SqlCommand dsName = new SqlCommand("select AdsName from JF_Ads where AdsID=@AdsID", conn.dbconn);
			dsName.Parameters.Add("@AdsID", AdsID);
			this.AdsName.Text = dsName.ExecuteScalar().ToString();

			#region 添加日访问量
			// The first pass only finds the largest daily access count. day(AccessTime) is the day
			// of the month, so with a multi-month range, day 5 of every month falls into one row.
			for (int i = 1; i < 32; i++) {
				SqlCommand dsshowsum = new SqlCommand("sp_jfnewsdata", conn.dbconn);
				dsshowsum.CommandType = CommandType.StoredProcedure;
				dsshowsum.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='access' and day(AccessTime)=" + i + " " + AccessTimeCommand + "");
				dsshowsum.Parameters.Add("@SqlType", "ExecuteSql");
				// ExecuteNonQuery and each ExecuteScalar call run the stored procedure again. The
				// scalar result is the count.
				dsshowsum.ExecuteNonQuery();
				if ((int)(dsshowsum.ExecuteScalar()) > maxshowcount) {
					maxshowcount = (int)(dsshowsum.ExecuteScalar()); 	//求出每日访问量的最大值
				}
			}
			DataTable day_show = new System.Data.DataTable();
			day_show.Columns.Add("day", typeof(System.String));
			day_show.Columns.Add("total", typeof(System.String));
			day_show.Columns.Add("width", typeof(System.String));
			for (int i = 1; i < 32; i++) {
				// With no accesses at all, every row is 0 with width 0, which also keeps the
				// division below from having a zero divisor.
				if (maxshowcount == 0) {
					DataRow dr = day_show.NewRow();
					dr[0] = i;
					dr[1] = "0";
					dr[2] = "0";
					day_show.Rows.Add(dr);
				} else {
					SqlCommand dsshow = new SqlCommand("sp_jfnewsdata", conn.dbconn);
					dsshow.CommandType = CommandType.StoredProcedure;
					dsshow.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='access' and day(AccessTime)=" + i + " " + AccessTimeCommand + "");
					dsshow.Parameters.Add("@SqlType", "ExecuteSql");
					dsshow.ExecuteNonQuery();
					// Width is the percent of the busiest day, rounded to a whole number. For
					// example, 10 accesses with a maximum of 40 give "25".
					string width = string.Format("{0:F0}", Convert.ToDouble(dsshow.ExecuteScalar()) / Convert.ToDouble(maxshowcount) * 100);
					DataRow dr = day_show.NewRow();
					dr[0] = i;
					dr[1] = dsshow.ExecuteScalar().ToString();
					dr[2] = width;
					day_show.Rows.Add(dr);
				}
			}
			this.list_day_show.DataSource = day_show;
			this.list_day_show.DataBind();

			#endregion

			#region 添加日点击量

			// The same two passes as the access table, for OpType 'click' and ClickTime.
			for (int i = 1; i < 32; i++) {
				SqlCommand dsSQL = new SqlCommand("sp_jfnewsdata", conn.dbconn);
				dsSQL.CommandType = CommandType.StoredProcedure;
				dsSQL.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='click' and day(ClickTime)=" + i + " " + ClickTimeCommand + "");
				dsSQL.Parameters.Add("@SqlType", "ExecuteSql");
				dsSQL.ExecuteNonQuery();
				if ((int)(dsSQL.ExecuteScalar()) > maxclickcount) {
					maxclickcount = (int)(dsSQL.ExecuteScalar()); 	//求出每日点击量的最大值
				}
			}
			DataTable day_show_click = new System.Data.DataTable();
			day_show_click.Columns.Add("day", typeof(System.String));
			day_show_click.Columns.Add("total", typeof(System.String));
			day_show_click.Columns.Add("width", typeof(System.String));
			for (int i = 1; i < 32; i++) {
				if (maxclickcount == 0) {
					DataRow dr = day_show_click.NewRow();
					dr[0] = i;
					dr[1] = "0";
					dr[2] = "0";
					day_show_click.Rows.Add(dr);
				} else {
					SqlCommand dscishu = new SqlCommand("sp_jfnewsdata", conn.dbconn);
					dscishu.CommandType = CommandType.StoredProcedure;
					dscishu.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='click' and day(ClickTime)=" + i + " " + ClickTimeCommand + "");
					dscishu.Parameters.Add("@SqlType", "ExecuteSql");
					dscishu.ExecuteNonQuery();
					string width = string.Format("{0:F0}", Convert.ToDouble(dscishu.ExecuteScalar()) / Convert.ToDouble(maxclickcount) * 100);
					DataRow dr = day_show_click.NewRow();
					dr[0] = i;
					dr[1] = dscishu.ExecuteScalar().ToString();
					dr[2] = width;
					day_show_click.Rows.Add(dr);
				}
			}
			this.list_day_click.DataSource = day_show_click;
			this.list_day_click.DataBind();

			#endregion

			#region 计算点击率
			for (int i = 1; i < 32; i++) {
				// The click-rate pass uses plain parameterized queries. Days with no accesses are
				// skipped, so the ratio never divides by zero.
				SqlCommand dsclick = new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='click' and day(ClickTime)=" + i + " " + ClickTimeCommand + "", conn.dbconn);
				dsclick.Parameters.Add("@AdsID", AdsID);
				SqlCommand dsaccess = new SqlCommand("select count(AID) from JF_AdsLog where AdsID=@AdsID and OpType='access' and day(AccessTime)=" + i + " " + AccessTimeCommand + "", conn.dbconn);
				dsaccess.Parameters.Add("@AdsID", AdsID);
				if ((int)dsaccess.ExecuteScalar() != 0) {
					double avererat = Convert.ToDouble(dsclick.ExecuteScalar()) / Convert.ToDouble(dsaccess.ExecuteScalar());
					if (avererat > maxaverage) {
						maxaverage = avererat; 	//求出每日点击率的最大值
					}
				}
			}
			DataTable day_show_average = new System.Data.DataTable();
			day_show_average.Columns.Add("day", typeof(System.String));
			day_show_average.Columns.Add("total", typeof(System.String));
			day_show_average.Columns.Add("width", typeof(System.String));
			for (int i = 1; i < 32; i++) {
				if (maxaverage == 0) {
					DataRow dr = day_show_average.NewRow();
					dr[0] = i;
					dr[1] = "0";
					dr[2] = "0";
					day_show_average.Rows.Add(dr);
				} else {
					SqlCommand dscishu = new SqlCommand("sp_jfnewsdata", conn.dbconn);
					dscishu.CommandType = CommandType.StoredProcedure;
					dscishu.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='click' and day(ClickTime)=" + i + " " + ClickTimeCommand + "");
					dscishu.Parameters.Add("@SqlType", "ExecuteSql");
					dscishu.ExecuteNonQuery();
					SqlCommand dsshow = new SqlCommand("sp_jfnewsdata", conn.dbconn);
					dsshow.CommandType = CommandType.StoredProcedure;
					dsshow.Parameters.Add("@SqlCommand", "select count(AID) from JF_AdsLog where AdsID=" + AdsID + " and OpType='access' and day(AccessTime)=" + i + " " + AccessTimeCommand + "");
					dsshow.Parameters.Add("@SqlType", "ExecuteSql");
					dsshow.ExecuteNonQuery();
					double avermax = 0;
					if ((int)dsshow.ExecuteScalar() != 0) {
						// A day with no accesses keeps avermax at 0 and shows "0.00%".
						avermax = Convert.ToDouble(dscishu.ExecuteScalar()) / Convert.ToDouble(dsshow.ExecuteScalar());
					}
					string width = string.Format("{0:F0}", (avermax / maxaverage * 100));
					DataRow dr = day_show_average.NewRow();
					dr[0] = i;
					// Shown as a percent with two decimals. For example, 3 clicks over 120
					// accesses is 0.025, shown as "2.50%", and with maxaverage 0.05 its width is
					// "50".
					dr[1] = string.Format("{0:F2}", (avermax * 100)) + "%";
					dr[2] = width;
					day_show_average.Rows.Add(dr);
				}
			}
			this.list_day_average.DataSource = day_show_average;
			this.list_day_average.DataBind();
			#endregion
			conn.close();
		}

		private void submit_Click(object sender, System.EventArgs e) {
			// These are separate ifs, so each checked radio button causes its own ShowData call.
			if (this.All.Checked) {
				ShowData("", "");
			}
			if (this.Spec.Checked) {
				try {
					DateTime STime = Convert.ToDateTime(stime.Text);
					DateTime ETime = Convert.ToDateTime(etime.Text);
					// The range widens to whole months. It starts on day 1 of the start month and
					// ends at 23:59:59 on the last day of the end month, so an end in February of
					// a leap year ends on day 29.
					ShowData(STime.Year.ToString() + "-" + STime.Month.ToString() + "-1", ETime.Year.ToString() + "-" + ETime.Month + "-" + DateTime.DaysInMonth(ETime.Year, ETime.Month) + " 23:59:59");
				} catch {
					ShowData("", "");
				}
			}
			if (this.CurrentMonth.Checked) {
				// Covers the current month, from its first day to the last second of its last day.
				ShowData(DateTime.Now.Year + "-" + DateTime.Now.Month.ToString() + "-1", DateTime.Now.Year + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) + " 23:59:59");
			}
		}
	}
}
