/*
 * Admin page that counts news items grouped by a chosen field, optionally narrowed to one category
 * and a date range. On first load it checks the stat permission, sets both dates to today and
 * fills the category dropdown as an indented tree. The submit handler builds a filtered, grouped
 * count query and binds its rows to the repeater, which receives the columns otype and total.
 */
namespace SelnoVex.manageNews.Other
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Wuqi.Webdiyer ;

	/// <summary>
	///		JF_Stat 的摘要说明。
	/// </summary>
	public class JF_Stat : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox stime;
		protected System.Web.UI.WebControls.DropDownList Otype;
		protected System.Web.UI.WebControls.Button s_submit;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private inc conn;
		protected System.Web.UI.WebControls.TextBox etime;
		protected System.Web.UI.WebControls.Repeater list_stat;
		protected System.Web.UI.WebControls.DropDownList Category;
		protected System.Web.UI.WebControls.CheckBox AllDate;
	
		public JF_Stat()
		{
			conn=new inc();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.s_submit.Click += new System.EventHandler(this.s_submit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, EventArgs e)
		{
			// Runs on every request, postbacks included, before any data is loaded.
			inc.ChkPermission("system|stat");
			if(!Page.IsPostBack)
			{
				stime.Text=DateTime.Now.ToString("yyyy-MM-dd");
				etime.Text=stime.Text;
				conn.open();
				// Rows are ordered by CategoryRoot descending, then by orders, and the dropdown
				// lists them in that order.
				SqlDataAdapter myCommand = new SqlDataAdapter("select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders", conn.dbconn);
				DataSet ds = new DataSet(); 
				myCommand.Fill(ds); 
				int i=ds.Tables[0].Rows.Count;
				// The value "0" is the no-filter choice that s_submit_Click checks for.
				Category.Items.Add(new ListItem("所有栏目","0"));
				for(int i_form=0;i_form<i;i_form++)
				{
					string str="";
					string str_pid="";
					if(ds.Tables[0].Rows[i_form]["CategoryParent"].ToString()!="0")
						str_pid=ds.Tables[0].Rows[i_form]["CategoryParent"].ToString()+",";//加上父层ID
					// Each level of CompriseCategoryCount adds "--" to the label, so a count of 2
					// gives "----Name".
					for(int j=0;j<Convert.ToInt16(ds.Tables[0].Rows[i_form]["CompriseCategoryCount"]);j++)
						str+="--";
					// A child item's value has its parent ID in front of its own ID, so parent 3
					// and child 7 give "3,7". A top-level item's value is just its ID.
					Category.Items.Add(new ListItem(str + ds.Tables[0].Rows[i_form]["CategoryName"].ToString(),str_pid+ds.Tables[0].Rows[i_form]["CategoryID"].ToString()));
				}
				conn.close();
			}
		}

		private void s_submit_Click(object sender, System.EventArgs e)
		{
			conn.open();
			string otype=Otype.SelectedValue;
			string nclass=Category.SelectedValue;
			string whereis="";
			// The date clause is joined with " and " when a category clause already exists. "where
			// CategoryID=@CategoryID" is 27 characters, so the Length>10 test picks that branch;
			// otherwise the date clause starts its own where.
			if(nclass!="0")
				whereis="where CategoryID=@CategoryID";
			if(!AllDate.Checked)
				if(whereis.Length>10)
					whereis=whereis + " and InputDate>=@stime and InputDate<=@etime";
				else
					whereis=" where InputDate>=@stime and InputDate<=@etime";
			string sql="select "+otype+" as otype,count(NewsID) as total from JF_News "+whereis+" group by "+otype+"";

			SqlCommand myCommand=new SqlCommand(sql,conn.dbconn);
			if(nclass!="0")
				myCommand.Parameters.Add("@CategoryID",nclass);
			// Parameters are added under the same conditions that put their placeholders into the
			// SQL, so the two must stay in step.
			if(!AllDate.Checked)
			{
				myCommand.Parameters.Add("@stime",stime.Text);
				myCommand.Parameters.Add("@etime",etime.Text+" 23:59:59");//截止日整天都算
			}
			SqlDataReader dr=myCommand.ExecuteReader();

			// The repeater reads from the open reader during DataBind, so the reader and the
			// connection are closed only afterwards.
			list_stat.DataSource=dr;
			list_stat.DataBind();
			dr.Close();
			conn.close();
		}
	}
}
