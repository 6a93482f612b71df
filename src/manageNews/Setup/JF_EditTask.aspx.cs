/*
 * Adds or edits one row of JF_Task through a single form. On first load the tid query value picks
 * add or modify mode, the existing row fills the form when modifying, and the category list is
 * bound. On postback Page_Load copies the submitted task type, category IDs and selected time into
 * the g_ fields. The add and modify click handlers then write those fields with parameterised SQL,
 * so they rely on Page_Load having run first in the same request. Both handlers end by sending
 * script that alerts and returns to JF_TaskManage.aspx.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	public class JF_EditTask : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btn_TaskAdd;
		protected System.Web.UI.WebControls.Button btn_TaskModify;
		protected inc conn;
		/// <summary>
		/// Set in Page_Load only on postback; a missing request value becomes an empty string, and
		/// the time comes from the drop-down's selected value.
		/// </summary>
		public string g_CategoryID;
		public string g_TaskTime;
		public string g_TaskType;
		protected System.Web.UI.WebControls.Repeater list_category;
		protected System.Web.UI.WebControls.Panel permission;
		protected System.Web.UI.WebControls.DropDownList TaskTime;
		/// <summary>
		/// Values of the stored task, read on first load in modify mode; both start empty so that
		/// add mode pre-selects nothing.
		/// </summary>
		public string TaskType;
		public string TCategoryID;
		public string tid;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		public JF_EditTask()
		{
			TCategoryID = "";
			TaskType = "";

			conn = new inc();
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.btn_TaskAdd.Click += new System.EventHandler(this.btn_TaskAdd_Click);
			this.btn_TaskModify.Click += new System.EventHandler(this.btn_TaskModify_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btn_TaskAdd_Click(object sender, System.EventArgs e)
		{
			conn.open();
			SqlCommand mycommand=new SqlCommand("insert into JF_Task(TaskType,TaskTime,TaskCategoryID)values(@TaskType,@TaskTime,@TaskCategoryID)", conn.dbconn);
			mycommand.Parameters.Add("@TaskType", g_TaskType);
			mycommand.Parameters.Add("@TaskTime", g_TaskTime);
			mycommand.Parameters.Add("@TaskCategoryID", g_CategoryID);
			mycommand.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('添加成功!点击确定返回');window.location.href='JF_TaskManage.aspx'</script>");
		}

		private void btn_TaskModify_Click(object sender, System.EventArgs e)
		{
			conn.open();
			SqlCommand mycommand=new SqlCommand("update JF_Task set TaskType=@TaskType,TaskTime=@TaskTime,TaskCategoryID=@TaskCategoryID where Tid=@Tid", conn.dbconn);
			mycommand.Parameters.Add("@TaskType", g_TaskType);
			mycommand.Parameters.Add("@TaskTime", g_TaskTime);
			mycommand.Parameters.Add("@TaskCategoryID", g_CategoryID);
			mycommand.Parameters.Add("@Tid", tid);
			mycommand.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('修改成功!点击确定返回');window.location.href='JF_TaskManage.aspx'</script>");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|taskmanage");
			tid = inc.FilterSql(Request["tid"],true,false);
			conn.open();
			if (!this.Page.IsPostBack)
			{
				// Any tid other than "0" means an existing task is being edited: the modify button
				// replaces the add button and the stored values are loaded.
				if (tid!="0")
				{
					btn_TaskModify.Visible = true;
					btn_TaskAdd.Visible = false;
					SqlCommand tmod_sql = new SqlCommand("select * from JF_Task where Tid=@Tid",conn.dbconn);
					tmod_sql.Parameters.Add("@Tid", tid);
					SqlDataReader tmod_sr = tmod_sql.ExecuteReader();
					if (tmod_sr.Read())
					{
						TCategoryID = tmod_sr["TaskCategoryID"].ToString();
						TaskType = tmod_sr["TaskType"].ToString();
						// Selects the item whose value equals the stored TaskTime; when none
						// matches, FindByValue gives null, IndexOf gives -1 and no item ends up
						// selected.
						TaskTime.SelectedIndex = TaskTime.Items.IndexOf(TaskTime.Items.FindByValue(""+tmod_sr["TaskTime"].ToString()+""));
					}
					tmod_sr.Close();
				}
		
				SqlCommand mycommand=new SqlCommand("select CategoryID,CompriseCategoryCount,SubCategoryCount,CategoryName,CategoryParent,CategoryDate from JF_Category order by CategoryRoot desc,orders", conn.dbconn);
				SqlDataAdapter mda = new SqlDataAdapter(mycommand);
				DataSet ds = new DataSet();
				mda.Fill(ds);
				list_category.DataSource =ds;
				list_category.DataBind();
			}
			else
			{
				// Read from the raw request rather than a server control, so a missing value is
				// turned into an empty string before the handlers store it.
				g_TaskType = Request["TaskType"];
				if (g_TaskType == null)
				{
					g_TaskType = "";
				}
				g_CategoryID = Request["CategoryID"];
				if (g_CategoryID == null)
				{
					g_CategoryID = "";
				}
				g_TaskTime = TaskTime.SelectedValue;
			}
			conn.close();
		}

		
		
		/// <summary>
		/// Returns "checked" when CategoryID equals one whole entry of the comma-separated
		/// AllCategoryID, otherwise an empty string; selcat("3,12","12") gives "checked" but
		/// selcat("3,12","1") does not, because entries are compared whole rather than by
		/// substring.
		/// </summary>
		public string selcat(string AllCategoryID, string CategoryID)
		{
			if (AllCategoryID == null)
			{
				return "";
			}
			string ret = "";
			foreach(string i in AllCategoryID.Split(','))
			{
				if (i == CategoryID)
				{
					return "checked";
				}
			}
			return ret;
		}
	}
}
