/*
 * Creates or edits one special-topic record in JF_SNews from a web form, then regenerates that
 * topic's output through ProCreate.CreateSpecialty. Page_Load runs first on every request and
 * reads the record id and topic id from the query. On the first visit it either fills the form
 * from the database (action=modify) or proposes a file name. On a postback it copies the text
 * boxes into the g_ fields. The add and modify click handlers run after Page_Load and read those
 * g_ fields; on success each calls UpSpecialty and sends a script that returns to
 * JF_SNewsMain.aspx.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_EditSNews 的摘要说明。
	/// </summary>
	public class JF_EditSNews : System.Web.UI.Page
	{
		public JF_EditSNews()
		{
			conn = new inc();
		}
		private inc conn;
		protected System.Web.UI.WebControls.TextBox SubjectFileName;
		protected System.Web.UI.WebControls.TextBox title;
		protected System.Web.UI.WebControls.TextBox editer;
		protected System.Web.UI.WebControls.TextBox Content;
		protected System.Web.UI.WebControls.Button n_modify;
		protected System.Web.UI.WebControls.Button n_add;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		public string SpecialtyID;
		public string g_Title;
		public string g_Editer;
		public string g_Content;
		public string SpecialtyNewsID;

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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.n_add.Click += new System.EventHandler(this.n_add_Click);
			this.n_modify.Click += new System.EventHandler(this.n_modify_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void n_add_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("subject|add");
			conn.open();
			string SubjectName;
			SubjectName=this.SubjectFileName.Text;
			System.Data.SqlClient.SqlCommand pageConnCMD;
			// File names must be unique within one topic (SpecialtyID); the same name under
			// another topic passes this count.
			pageConnCMD=new System.Data.SqlClient.SqlCommand("select count(SpecialtyNewsID) from JF_SNews where FileName=@FileName and SpecialtyID=@SpecialtyID",conn.dbconn);
			pageConnCMD.Parameters.Add("@FileName",SubjectName);
			pageConnCMD.Parameters.Add("@SpecialtyID",this.SpecialtyID);
			if(Convert.ToInt32(pageConnCMD.ExecuteScalar())>0)
			{
				// On a duplicate, the script sends the browser back to the filled form, and the
				// connection is closed before returning without inserting.
				Response.Write("<script>alert('专题文件名已经存在，请更换!');history.back();</script>");
				conn.close();
				return;
			}
			pageConnCMD=new System.Data.SqlClient.SqlCommand("insert into JF_SNews(Title,Editer,Content,FileName,SpecialtyID)values(@Title,@Editer,@Content,@FileName,@SpecialtyID)",conn.dbconn);
			pageConnCMD.Parameters.Add("@Title",this.g_Title);
			pageConnCMD.Parameters.Add("@Editer",this.g_Editer);
			pageConnCMD.Parameters.Add("@Content",this.g_Content);
			pageConnCMD.Parameters.Add("@FileName",SubjectName);
			pageConnCMD.Parameters.Add("@SpecialtyID",this.SpecialtyID);
			pageConnCMD.ExecuteNonQuery();
			// The new row's id is taken as the highest SpecialtyNewsID in the whole table, not
			// filtered by topic, and is passed to UpSpecialty for regeneration.
			pageConnCMD=new System.Data.SqlClient.SqlCommand("select SpecialtyNewsID from JF_SNews order by SpecialtyNewsID desc",conn.dbconn);
			this.UpSpecialty(pageConnCMD.ExecuteScalar().ToString());
			conn.close();
			Response.Write("<script>alert('专题添加成功，点击确定键返回!');window.location.href='JF_SNewsMain.aspx?SpecialtyID="+SpecialtyID+"'</script>");
		}

		private void n_modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("subject|modify");
			conn.open();
			System.Data.SqlClient.SqlCommand pageConnCMD;
			// FileName is left out of the update, which matches the file-name box that Page_Load
			// disables in modify mode.
			pageConnCMD=new System.Data.SqlClient.SqlCommand("update JF_SNews set Title=@Title,Editer=@Editer,Content=@Content where SpecialtyNewsID=@SpecialtyNewsID",conn.dbconn);
			pageConnCMD.Parameters.Add("@Title",this.g_Title);
			pageConnCMD.Parameters.Add("@Editer",this.g_Editer);
			pageConnCMD.Parameters.Add("@Content",this.g_Content);
			pageConnCMD.Parameters.Add("@SpecialtyNewsID",this.SpecialtyNewsID);
			pageConnCMD.ExecuteNonQuery();
			conn.close();
			// Regeneration uses the record id read from the query string in Page_Load.
			this.UpSpecialty(SpecialtyNewsID);
			Response.Write("<script>alert('专题修改成功，点击确定键返回!');window.location.href='JF_SNewsMain.aspx?SpecialtyID="+SpecialtyID+"'</script>");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			this.SpecialtyNewsID= inc.FilterSql(Request["SpecialtyNewsID"],true,false);
			this.SpecialtyID=inc.FilterSql(Request["SpecialtyID"],true,true);
			// The client functions Modify() and chkSubject() run before the postback; a false
			// return from onclick stops the form from submitting.
			this.n_modify.Attributes["onclick"]="javascript:return Modify();";
			this.n_add.Attributes["onclick"]="javascript:return chkSubject();";
			string action=this.Request["action"];
			if(!this.Page.IsPostBack)
			{
				conn.open();

				if(action=="modify")
				{
					inc.ChkPermission("subject|modify");
					this.n_modify.Visible=true;
					this.n_add.Visible=false;
					System.Data.SqlClient.SqlCommand pageConnCMD;
					pageConnCMD=new System.Data.SqlClient.SqlCommand("select * from JF_SNews where SpecialtyNewsID=@SpecialtyNewsID",conn.dbconn);
					pageConnCMD.Parameters.Add("@SpecialtyNewsID",this.SpecialtyNewsID);
					System.Data.SqlClient.SqlDataReader pageConnDR=pageConnCMD.ExecuteReader();
					if(pageConnDR.Read())
					{
						this.title.Text = pageConnDR["title"].ToString();
						this.editer.Text = pageConnDR["Editer"].ToString();
						this.Content.Text = pageConnDR["Content"].ToString();
						this.SubjectFileName.Text=pageConnDR["FileName"].ToString();
					}
					pageConnDR.Close();
					// Once a record exists its file name is fixed, so the box is shown but cannot
					// be edited.
					this.SubjectFileName.Enabled=false;
				}
				else
				{
					// New topics default to "zt@" plus the hhmmss time, and hh is the 12-hour
					// clock, so 15:04:05 gives zt@030405; the duplicate check in n_add_Click
					// rejects a clash within one topic.
					this.SubjectFileName.Text="zt@"+System.DateTime.Now.ToString("hhmmss");
				}

				conn.close();
			}
			else
			{                
				// The submitted text is copied here because Page_Load runs before the button Click
				// events, which insert or update these g_ values.
				this.g_Title=this.title.Text;
				this.g_Editer=this.editer.Text;
				this.g_Content=this.Content.Text;
			}
		}

		/// <summary>
		/// Wraps one ProCreate use: create it, call CreateSpecialty with the record id, then
		/// Dispose it.
		/// </summary>
		private void UpSpecialty(string snid)
		{
			ProCreate pc=new ProCreate();
			pc.CreateSpecialty(snid);
			pc.Dispose();           
		}
	}
}
