/*
 * Lists, for one ad, how many 'access' log rows came from each AccessIP. It also keeps the largest
 * per-IP count in the public field maxtotal. ShowData runs the grouped query twice on one
 * connection. The first reader only scans for the maximum; a fresh reader from the same command is
 * then bound to the list_ip Repeater. submit_Click picks all-time, a chosen day range, or today.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SelnoVex.manageNews.Ads
{
	/// <summary>
	/// JF_Ads_IP_Depict 的摘要说明。
	/// </summary>
	public class JF_Ads_IP_Depict : System.Web.UI.Page
	{
		public string AdsID;
		public string AdsCategoryID;
		protected System.Web.UI.WebControls.Label AdsName;
		protected System.Web.UI.WebControls.Repeater list_ip;
		protected System.Web.UI.WebControls.RadioButton All;
		protected System.Web.UI.WebControls.RadioButton Spec;
		protected System.Web.UI.WebControls.TextBox stime;
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Button submit;
		protected System.Web.UI.WebControls.RadioButton Today;
		

		inc conn =new inc();
		/// <summary>
		/// Highest per-IP access count from the first reader pass; stays 0 when the ad has no
		/// matching log rows.
		/// </summary>
		public int maxtotal=0;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			inc.ChkPermission("ads|show");
			if(!Page.IsPostBack)
			{
				ShowData("","");
			}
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

			SqlCommand SqlCommand1;
			SqlDataReader MyDataReader;
			SqlDataReader MyDataReader2;
			string temp="";
			if (SDate!="" && EDate!="")
			{
				// Unlike the hourly page, these bounds are inclusive and written into the SQL text
				// as quoted strings rather than passed as parameters.
				temp=" and AccessTime>='" + SDate + "' and AccessTime<='" + EDate + "'"; 
			}

			AdsID=inc.FilterSql(Request["AdsID"],true,true);
			AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,true);
			conn.open();
			SqlCommand cmd=new SqlCommand("select AdsName from JF_Ads where AdsID=@AdsID",conn.dbconn);
			cmd.Parameters.Add("@AdsID",AdsID);
			AdsName.Text=cmd.ExecuteScalar().ToString();
			
            //查询出IP及访问量
			SqlCommand1=new SqlCommand("select AccessIP,count(*) as total from JF_AdsLog where AdsID=@AdsID and OpType='access' " + temp + " group by AccessIP",conn.dbconn);
			SqlCommand1.Parameters.Add("@AdsID",AdsID);
			MyDataReader=SqlCommand1.ExecuteReader();

			while (MyDataReader.Read())
			{
				// count(*) returns int, so the column casts directly.
				if ((int)MyDataReader[1]>maxtotal)
					this.maxtotal=(int)MyDataReader[1];
			}
		
			// The first reader has to be closed before the command runs again, since a
			// SqlConnection allows one open reader unless multiple active result sets are turned
			// on.
			MyDataReader.Close();
			MyDataReader2=SqlCommand1.ExecuteReader();
			list_ip.DataSource=MyDataReader2;
			// The Repeater reads every row during DataBind, which is why closing the connection
			// only afterwards still works.
			list_ip.DataBind();
			conn.close();
		}

		private void submit_Click(object sender, System.EventArgs e)
		{
			//查询所有时间的数据
			if (All.Checked)
			{
				ShowData("","");
			}

			//查询指定时间范围  
			if (Spec.Checked)
			{

				try
				{
					DateTime stimes=Convert.ToDateTime(stime.Text);
					DateTime etimes=Convert.ToDateTime(etime.Text);
					// The chosen days, as for 今日: from the start of the first day to the last second
					// of the last day.
					ShowData(stimes.ToString("yyyy-MM-dd") ,etimes.ToString("yyyy-MM-dd") + " 23:59:59");
				}
				catch
				{
					// If either date fails to parse, the page falls back to showing all-time data.
					ShowData("","");
				}
			}

			//查询当天数据  
			if (Today.Checked)
			{
				// Range is today 00:00:00 through 23:59:59, and both ends count because this page
				// compares inclusively.
				DateTime endtime=System.DateTime.Today.AddSeconds(86399);
				ShowData(System.DateTime.Today.ToString(),endtime.ToString());
			}

			
		}
	}
}
