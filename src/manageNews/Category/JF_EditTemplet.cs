/*
 * Add-or-edit form for one JF_Templet row, chosen by the tid query value: "0" means add, and any
 * other value loads that row and switches to modify. On postback, Page_Load copies the title,
 * content, remark and type controls into the g_ fields. ASP.NET raises Load before button click
 * events, so t_add_Click and t_modify_Click read those fields rather than the controls. An empty
 * title or content ends the response inside Page_Load, so neither click handler runs then.
 */
namespace SelnoVex.manageNews.Category
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	/// <summary>edittemplet 的摘要说明。</summary>
	public class JF_EditTemplet : System.Web.UI.Page
	{
		protected inc conn;
		protected HtmlForm Form1;
		protected TextBox Remark;
		protected Button t_add;
		protected Button t_modify;
		protected TextBox Templet;
		protected DropDownList TempletType;
		protected TextBox Title;
		
		public JF_EditTemplet()
		{
			conn=new inc();	
		}
		#region Web 窗体设计器生成的代码

		/// <summary>
		/// Filled only on postback by Page_Load; the click handlers write these values to the
		/// database.
		/// </summary>
		public String g_text;
		public String g_title;
		public String g_remark;
		public String g_TempletType;
		public String tid;

		override protected void OnInit(EventArgs e)
		{
			//
			// Web 窗体设计器所必需的
			//
			InitializeComponent();
			base.OnInit(e);
		}		
		/// <summary>设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.t_add.Click += new System.EventHandler(this.t_add_Click);
			this.t_modify.Click += new System.EventHandler(this.t_modify_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			t_add.Attributes["onclick"]="javascript:return chkTemplet();";
			t_modify.Attributes["onclick"]="javascript:return chkTemplet();Modify();";
			// Read again on every request, including postbacks, so t_modify_Click gets the row key
			// from the query string.
			tid=inc.FilterSql(Request.QueryString["tid"],true,false);//判断非法
			if (!this.Page.IsPostBack)
			{
				if(tid!="0")
				{
					inc.ChkPermission("templet|modify");
					// In modify mode the add button is hidden, and in add mode the modify button
					// is, so each request offers one action.
					t_add.Visible=false;
					conn.open();
					SqlCommand cmd=new SqlCommand("select * from JF_Templet where tid=@tid",conn.dbconn);
					cmd.Parameters.Add("@tid",tid);
					SqlDataReader rs=cmd.ExecuteReader();
					if (rs.Read())
					{
						Title.Text=rs["title"].ToString();
						Templet.Text=rs["Templet"].ToString();
						Remark.Text=rs["remark"].ToString();
						g_TempletType=rs["TempletType"].ToString();
					}
					rs.Close();
					conn.close();

					// Selects the list item whose value equals the stored TempletType, after the
					// reader and connection are already closed.
					TempletType.SelectedIndex=TempletType.Items.IndexOf(TempletType.Items.FindByValue(""+(g_TempletType)+""));
				}
				else
				{
					t_modify.Visible=false;
				}
			}
			else
			{
				g_title = Title.Text.Trim();
				g_text = Templet.Text;
				g_remark = Remark.Text;
				g_TempletType = TempletType.SelectedValue;
				
				// Only the title is trimmed, so content made only of spaces counts as non-empty
				// here.
				if((g_title.Length == 0) || (g_text.Length == 0))
				{
					Response.Write("<script>alert('模板的标题、模板内容不能为空');history.back()</script>");
					Response.End();
				}
			}	
		}

		private void t_add_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("templet|add");
			try
			{
				conn.open();                
				SqlCommand cmd=new SqlCommand("insert into JF_Templet(title,Templet,TempletType,remark)"
											+"values(@title,@text,@TempletType,@remark)",conn.dbconn);
				cmd.Parameters.Add("@title",g_title);
				cmd.Parameters.Add("@text",g_text);
				cmd.Parameters.Add("@TempletType",g_TempletType);
				cmd.Parameters.Add("@remark",g_remark);
				cmd.ExecuteNonQuery();
				conn.close();
				Response.Write("<script>alert('模板添加成功! 点击确定返回');window.location.href='JF_Templet.aspx'</script>");
			}
			catch(Exception err)
			{
				inc.Err(err);
			}        
		}

		private void t_modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("templet|modify");
			try
			{
				conn.open();
				// Overwrites all four editable columns of the row whose key came from the query
				// string.
				SqlCommand cmd=new SqlCommand("update JF_Templet set Title=@title,Templet=@text,TempletType=@TempletType,Remark=@remark where tid=@tid",conn.dbconn);
				cmd.Parameters.Add("@title",g_title);
				cmd.Parameters.Add("@text",g_text);
				cmd.Parameters.Add("@TempletType",g_TempletType);
				cmd.Parameters.Add("@remark",g_remark);
				cmd.Parameters.Add("@tid",tid);
				cmd.ExecuteNonQuery();
				conn.close();
				Response.Write("<script>alert('模板修改成功! 点击确定返回');window.location.href='JF_Templet.aspx'</script>");
			}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}
	}
}
