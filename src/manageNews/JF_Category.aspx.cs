/*
 * Lists categories one page at a time. On a first request whose query string carries a CategoryID
 * other than "0", it deletes that category first. Page_Load runs the deletion and takes the total
 * row count from sp_jfpage to size the pager. It closes the connection before BindData reopens it
 * to fetch the current page. On postbacks only the page change rebinds.
 */
namespace SelnoVex.manageNews {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Text.RegularExpressions;
	using System.Data.OleDb;

	/// <summary>
	/// manage_category 的摘要说明。
	/// </summary>
	public class JF_Category : System.Web.UI.Page {
		protected inc conn;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Repeater list_category;
		protected Wuqi.Webdiyer.AspNetPager pager;

		public JF_Category() {
			conn = new inc();
		}

		//数据绑定 
		private void BindData() {
			// Fetches only the pager's current page, pager.PageSize rows, sorted by CategoryRoot
			// descending and then by orders. The summary text uses the RecordCount set in
			// Page_Load.
			conn.open();
			SqlDataAdapter sda =
			new SqlDataAdapter("sp_jfpage", conn.dbconn);
			sda.SelectCommand.CommandType = CommandType.StoredProcedure;
			sda.SelectCommand.Parameters.Add("@Tables", "JF_Category");
			sda.SelectCommand.Parameters.Add("@PrimaryKey", "CategoryID");
			sda.SelectCommand.Parameters.Add("@Fields", "CategoryID,CompriseCategoryCount,SubCategoryCount,CategoryName,CategoryParent,CategoryDate,AutoUpdate,CategoryPath");
			sda.SelectCommand.Parameters.Add("@Sort", "CategoryRoot desc,orders");
			sda.SelectCommand.Parameters.Add("@pageindex", pager.CurrentPageIndex);
			sda.SelectCommand.Parameters.Add("@pagesize", pager.PageSize);

			DataSet ds = new DataSet();
			sda.Fill(ds);

			list_category.DataSource = ds.Tables[0];
			list_category.DataBind();
			sda.Dispose();


			//统计
			pager.CustomInfoText = "栏目总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";

			conn.close();
		}

		#region Web 窗体设计器生成的代码
		//override OnInit
		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: 该调用是 ASP+ Windows 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent() {
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e) {
			if (!this.Page.IsPostBack) {
				try {
					conn.open();
					string CategoryID = inc.FilterSql(Request.QueryString["CategoryID"], false, false);
					string CategoryParent = inc.FilterSql(Request.QueryString["CategoryParent"], false, false);
					if (CategoryID != "0") {
						// Only the delete path calls ChkPermission, with the key "category|del".
						inc.ChkPermission("category|del");
						// CategoryParent is a comma-separated list of ancestor ids, and each one
						// loses one from SubCategoryCount. A value of "0" splits into the single
						// item "0".
						string[] Categoryparent = Regex.Split(CategoryParent, ",");
						for (int i = 0; i < Categoryparent.Length; i++) {
							string subCategory = "update JF_Category set SubCategoryCount=SubCategoryCount-1 where CategoryID=@x";
							SqlCommand cmdsubCategory = new SqlCommand(subCategory, conn.dbconn);
							cmdsubCategory.Parameters.Add("@x", Categoryparent[i]);
							cmdsubCategory.ExecuteNonQuery();
						}
						string CategoryAll;
						// The ancestors and the id are joined, so parents "1,4" and id "9" give
						// "1,4,9". That text is bound as the single @s_CategoryID value.
						if (CategoryParent != "0") CategoryAll = CategoryParent + "," + CategoryID;
						else CategoryAll = CategoryID;
						string delnews = "Delete from JF_News where CategoryID=@s_CategoryID";
						SqlCommand cmddelnews = new SqlCommand(delnews, conn.dbconn);
						cmddelnews.Parameters.Add("@s_CategoryID", CategoryAll);
						cmddelnews.ExecuteNonQuery();
						string Category = "delete from JF_Category where Categoryid=@CategoryID";
						SqlCommand cmdCategory = new SqlCommand(Category, conn.dbconn);
						cmdCategory.Parameters.Add("@CategoryID", CategoryID);
						cmdCategory.ExecuteNonQuery();
						// The alert reloads this page without a query string.
						Response.Write("<script>alert('栏目删除成功! 点击确定返回');window.location.href='JF_Category.aspx'</script>");
					}
					SqlCommand cmdrows = new SqlCommand("sp_jfpage", conn.dbconn);
					cmdrows.CommandType = CommandType.StoredProcedure;
					cmdrows.Parameters.Add("@Tables", "JF_Category");
					cmdrows.Parameters.Add("@PrimaryKey", "CategoryID");
					// With @docount set, the scalar result is used as the pager's total record
					// count.
					cmdrows.Parameters.Add("@docount", true);
					pager.RecordCount = (int)cmdrows.ExecuteScalar();
					conn.close();
					BindData();
				} catch (Exception err) {
					// Any failure in the delete or the listing goes to inc.Err.
					inc.Err(err);
				}
			}
		}

		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) {
			// The new index must be set before BindData, which reads it.
			pager.CurrentPageIndex = e.NewPageIndex;
			BindData();
		}

	}
}
