/*
 * Finds and replaces, or wholly overwrites, template text stored in JF_Templet or in a chosen
 * column of chosen JF_Category rows. First load binds all categories to list_category. On submit,
 * the TempletType value picks the target: OhterTemplet means every JF_Templet row, and any other
 * value names the category column to change. Chosen categories come from the posted categoryid
 * field as a comma-separated ID list. With all checked, objText replaces the whole text; otherwise
 * each occurrence of souText becomes objText.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace SelnoVex.manageNews.Other
{
	public class JF_ModifyTemplet : System.Web.UI.Page
	{
		inc conn = new inc();
		protected System.Web.UI.WebControls.TextBox objText;
		protected System.Web.UI.WebControls.TextBox souText;
		protected System.Web.UI.WebControls.DropDownList TempletType;
		protected System.Web.UI.WebControls.Button t_submit;
		protected System.Web.UI.WebControls.Repeater list_category;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.CheckBox all;
	
		/// <summary>
		/// souText is hidden when whole replacement is chosen, since it is then not used.
		/// </summary>
		private void all_CheckedChanged(object sender, System.EventArgs e)
		{
			if (all.Checked) souText.Visible=false;
			else souText.Visible=true;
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.all.CheckedChanged+=new System.EventHandler(this.all_CheckedChanged);
			this.t_submit.Click += new System.EventHandler(this.t_submit_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 主程序区
		private void Page_Load(object sender, System.EventArgs e)
		{
			//验证权限
			inc.ChkPermission("system|Templet");
			this.t_submit.Attributes["onclick"]="javascript:return chkModifyTemplet();";

			//绑定栏目
			if (!Page.IsPostBack)
			{
				conn.open();
				string comstr = "select CategoryID,CompriseCategoryCount,SubCategoryCount,CategoryName,CategoryParent,CategoryDate from JF_Category order by CategoryRoot desc,orders";
				SqlCommand cmd =new SqlCommand(comstr,conn.dbconn);
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				DataSet ds = new DataSet();
				adapter.Fill(ds);
				this.list_category.DataSource = ds;
				this.list_category.DataBind();
				conn.close();
			}
		}
		private void t_submit_Click(object sender, System.EventArgs e)
		{
			string TId = TempletType.SelectedValue;
			conn.open();
			if (TId=="OhterTemplet")
			{
				SqlCommand cmd =new SqlCommand("select Tid,Templet from JF_Templet",conn.dbconn);
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				DataSet ds = new DataSet();
				adapter.Fill(ds);

				DataColumnCollection dc=ds.Tables[0].Columns;
				ds.Tables[0].PrimaryKey = new DataColumn[]{dc["Tid"]};

				for (int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					// With all checked, each pass runs an update without a WHERE, setting every
					// row's Templet to objText.
					if (all.Checked)
					{
						string t = objText.Text;
						SqlCommand cmd2 = new SqlCommand("update JF_Templet Set Templet=@Templet",conn.dbconn);
						cmd2.Parameters.Add("@Templet",t);
						cmd2.ExecuteNonQuery();
					}
					else
					{
						// Replace swaps every occurrence, e.g. souText "a" and objText "o" turn
						// "banana" into "bonono"; an empty souText makes Replace throw
						// ArgumentException.
						string o = ds.Tables[0].Rows[i]["Templet"].ToString().Replace(souText.Text,objText.Text);
						SqlCommand cmd2 = new SqlCommand("update JF_Templet Set Templet=@Templet where Tid=@Tid",conn.dbconn);
						cmd2.Parameters.Add("@Templet",o);
						cmd2.Parameters.Add("@Tid",ds.Tables[0].Rows[i]["Tid"]);
						cmd2.ExecuteNonQuery();
					}
				}
			}
			else
			{
				string sCategoryID=Request.Form["categoryid"];
				// With no category posted, nothing changes and no message is written.
				if (sCategoryID==null)
				{
					conn.close();
					return;
				}
				string[] CategoryID=System.Text.RegularExpressions.Regex.Split(sCategoryID,",");
				// TId is a column name and cannot be a parameter, so QuoteColumn brackets it; the
				// values still go in as parameters.
				string column = QuoteColumn(TId);
				foreach (string id in CategoryID)
				{
					if (all.Checked)
					{
						string comstr = "update JF_Category set "+column+"=@Content where CategoryID=@CategoryID";
						SqlCommand cmd = new SqlCommand(comstr,conn.dbconn);
						cmd.Parameters.Add("@Content",objText.Text);
						cmd.Parameters.Add("@CategoryID",id);
						cmd.ExecuteNonQuery();
					}
					else
					{
						SqlCommand cmd =new SqlCommand("select "+column+" From JF_Category where CategoryID=@CategoryID",conn.dbconn);
						cmd.Parameters.Add("@CategoryID",id);
						// Each category's value is read, replaced in memory and written back; a
						// missing category gives a null scalar and ToString throws.
						string o = cmd.ExecuteScalar().ToString().Replace(souText.Text,objText.Text);
						SqlCommand cmd1 = new SqlCommand("update JF_Category set "+column+"=@t where CategoryID=@CategoryID",conn.dbconn);
						cmd1.Parameters.Add("@t",o);
						cmd1.Parameters.Add("@CategoryID",id);
						cmd1.ExecuteNonQuery();
					}				
				}
			}
			conn.close();
			Response.Write("<script>alert('修改成功,点击确定返回!');window.location.href='JF_ModifyTemplet.aspx'</script>");
		}

		/// <summary>
		/// Brackets a name and doubles any closing bracket inside it, e.g. a]b becomes [a]]b], so
		/// the name stays one identifier.
		/// </summary>
		private static string QuoteColumn(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}
		#endregion
	}
}
