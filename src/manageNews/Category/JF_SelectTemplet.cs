/*
 * Pop-up that lists templates of one kind and copies the chosen one's text into a field of the
 * window that opened it. The TempletType request value (CatIndex, CatSub or News) picks the SQL
 * filter used to fill the list. On click it also picks which opener field receives the text.
 * Page_Load sets the TempletType field on every request, before the click handler reads it.
 */
namespace SelnoVex.manageNews.Category
{
	using System;
	using System.Data;
	using System.Web;
	using System.Data.SqlClient;
	using System.Text.RegularExpressions;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	/// <summary>SelectTemplet 的摘要说明。</summary>
	public class JF_SelectTemplet : System.Web.UI.Page
	{
		inc conn;
		protected Button t_select;
		protected DropDownList Templet;
		
		public JF_SelectTemplet()
		{
			conn=new inc();
		}
		#region Web 窗体设计器生成的代码

		public string TempletType;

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
			this.t_select.Click += new System.EventHandler(this.t_select_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Disables the button on click and then calls the postback script itself, so the form
			// is still submitted after the button is disabled.
			t_select.Attributes.Add("onclick","this.disabled='true';"+GetPostBackEventReference(t_select));
			// This default is the CatIndex query, so a missing or unknown TempletType lists the
			// same templates as CatIndex.
			String sql="select Tid,Title from JF_Templet where TempletType='栏目首页模板'";
			TempletType=Request["TempletType"];
			switch (TempletType)
			{
				case "CatIndex":
					sql="select Tid,Title from JF_Templet where TempletType='栏目首页模板'";
					break;
				case "CatSub":
					sql="select Tid,Title from JF_Templet where TempletType='栏目分页模板'";
					break;
				case "News":
					sql="select Tid,Title from JF_Templet where TempletType='新闻模板'";
					break;
			}
			// The list is filled only on the first request; on postback the click handler reads
			// its selected value.
			if(!this.Page.IsPostBack)
			{
				conn.open();
				SqlDataAdapter da=new SqlDataAdapter(sql,conn.dbconn);
				DataSet ds=new DataSet();
				da.Fill(ds);
				int i=ds.Tables[0].Rows.Count;
				for(int j=0;j<i;j++)
				 Templet.Items.Add(new ListItem(ds.Tables[0].Rows[j]["Title"].ToString(),ds.Tables[0].Rows[j]["Tid"].ToString()));
				conn.close();
			}
		}

		private void t_select_Click(object sender, System.EventArgs e)
		{
			try
			{
				conn.open();
				String s;
				SqlCommand cmd=new SqlCommand("select Templet from JF_Templet where Tid=@Tid",conn.dbconn);
				cmd.Parameters.Add("@Tid",Templet.SelectedValue);
				String templetText=cmd.ExecuteScalar().ToString();
				// Each line becomes its own JavaScript statement below, so the text is sent line
				// by line.
				String[] lines=Regex.Split(templetText,"\n");
				// When TempletType matches none of the cases, nothing is written and the pop-up
				// stays open.
				switch (TempletType)
				{
				case "CatIndex":
					Response.Write("<script>");
					Response.Write("opener.document.Form1.CategoryIndexTemplet.value='';");
					for(int j=0;j<lines.Length;j++)
					{
						// Backslashes are doubled before the other replacements add theirs, so the
						// added backslashes are not doubled again. Escaping "/" keeps a
						// "</script>" inside the template from closing the script block. Example:
						// the line it's followed by a carriage return is written as it\'s.
						s= lines[j].Replace("\n","").Replace("\r","").Replace("\\","\\\\").Replace("/","\\/").Replace("'","\\'").Replace("\"","\\\"")+"";
						Response.Write("opener.document.Form1.CategoryIndexTemplet.value+='"+s+"';");
						// The browser receives a backslash and n inside a quoted string, which
						// JavaScript reads as a newline, restoring the break removed by the split.
						Response.Write("opener.document.Form1.CategoryIndexTemplet.value+='\\n';");
					}
					Response.Write("window.close();");
					Response.Write("</script>");
					break;
				case "CatSub":
					Response.Write("<script>");
					Response.Write("opener.document.Form1.CategorySubPageTemplet.value='';");
					for(int j=0;j<lines.Length;j++)
					{
						s= lines[j].Replace("\n","").Replace("\r","").Replace("\\","\\\\").Replace("/","\\/").Replace("'","\\'").Replace("\"","\\\"")+"";
						Response.Write("opener.document.Form1.CategorySubPageTemplet.value+='"+s+"';");
						Response.Write("opener.document.Form1.CategorySubPageTemplet.value+='\\n';");
					}
					Response.Write("window.close();");
					Response.Write("</script>");
					break;
				case "News":
					Response.Write("<script>");
					Response.Write("opener.document.Form1.NewsTemplet.value='';");
					for(int j=0;j<lines.Length;j++)
					{
						s= lines[j].Replace("\n","").Replace("\r","").Replace("\\","\\\\").Replace("/","\\/").Replace("'","\\'").Replace("\"","\\\"")+"";
						Response.Write("opener.document.Form1.NewsTemplet.value+='"+s+"';");
						Response.Write("opener.document.Form1.NewsTemplet.value+='\\n';");
					}
					Response.Write("window.close();");
					Response.Write("</script>");
					break;
				}
				conn.close();
					
			}        
			catch(Exception err)
			{
				inc.Err(err);
			}        
		}
	}
}
