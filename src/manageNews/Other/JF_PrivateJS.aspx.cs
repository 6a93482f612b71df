/*
 * Manages custom JavaScript snippets: each JF_PrivateJS row holds a title, content and file name,
 * and its content is also written to name.js in a folder saved in JF_Setup. Page_Load calls
 * inc.ChkPermission. On first load it fills the setup boxes, a picker of script tags, the edit
 * form when action is modify, and the paged list. Postbacks copy the title, content and file name
 * boxes into the g_ fields that the add and modify handlers read. A setup button saves the web URL
 * and folder, and a batch button deletes selected snippets or rewrites their files.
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
using System.IO;

namespace SelnoVex.manageNews.Other
{
	public class JF_PrivateJS : System.Web.UI.Page
	{
		inc conn =new inc();
		ProCreate cd = new ProCreate();
		protected Wuqi.Webdiyer.AspNetPager pager;
		/// <summary>
		/// Read from Request["pid"], which searches query string and form, through inc.FilterSql on
		/// every load; modify uses it to load and update the row.
		/// </summary>
		public string pid;
		protected System.Web.UI.WebControls.Panel add;
		protected System.Web.UI.WebControls.Repeater list_privatejs;
		protected System.Web.UI.WebControls.Panel modify;
		/// <summary>
		/// g_JSTitle, g_JSContent and g_JSFileName are filled only on postback, from the matching
		/// text boxes, and stay null on first load.
		/// </summary>
		public string g_JSTitle;
		public string g_JSContent;
		public string g_JSFileName;
		public string DirPath;
		protected System.Web.UI.WebControls.DropDownList CodeJSTitle;
		protected System.Web.UI.WebControls.TextBox RemoteCode;
		protected System.Web.UI.WebControls.TextBox PrivateJSWebUrl;
		protected System.Web.UI.WebControls.TextBox JSFileName;
		protected System.Web.UI.WebControls.TextBox PrivateJSDirPath;
		protected System.Web.UI.WebControls.TextBox JSContent;
		protected System.Web.UI.WebControls.Label state;
		protected System.Web.UI.WebControls.Label ExamplesDirPath;
		protected System.Web.UI.WebControls.Label ExamplesWebUrl;
		protected System.Web.UI.WebControls.TextBox JSTitle;
		protected System.Web.UI.WebControls.Button p_modify;
		protected System.Web.UI.WebControls.Button p_add;
		protected System.Web.UI.WebControls.Button p_btn_setup;
		protected System.Web.UI.WebControls.Button p_exe;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
	
		#region BindData
		private void BindData()
		{
			conn.open();
			SqlCommand cmd = new SqlCommand("select count(pid) from JF_PrivateJS",conn.dbconn);
			pager.RecordCount = (int)cmd.ExecuteScalar();			
			
			SqlCommand cmd1 = new SqlCommand("select * from JF_PrivateJS a order by pid desc",conn.dbconn);
			SqlDataAdapter adapter = new SqlDataAdapter(cmd1);
			DataSet ds = new DataSet();
			// Skips PageSize*(CurrentPageIndex-1) rows of the pid-descending list and keeps
			// PageSize, e.g. page 2 with PageSize 10 shows rows 11 to 20.
			adapter.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"news");
				
			this.list_privatejs.DataSource = ds.Tables[0];
			this.list_privatejs.DataBind();

			pager.CustomInfoText = "总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() +"</b></font>";
			pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			conn.close();
		}
		#endregion

		#region WebForm1
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{    
			this.p_modify.Click+=new System.EventHandler(this.p_modify_Click);
			this.p_add.Click += new System.EventHandler(this.p_add_Click);
			this.p_exe.Click +=new System.EventHandler(this.p_exe_Click);
			this.pager.PageChanged+=new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);//翻页
			this.p_btn_setup.Click += new System.EventHandler(this.p_btn_setup_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 主程序区
		private void p_add_Click(object sender, System.EventArgs e)
		{
			try
			{
				// CreateDirectory leaves an existing folder as is; an invalid path stops the add
				// before any database work.
				Directory.CreateDirectory(PrivateJSDirPath.Text);
			}
			catch 
			{
				Response.Write("<script>alert('参数设置中《文件夹路径》填写有误,请重新填写！');history.back();</script>");
				return;
			}
			conn.open();
			// Each name maps to one .js file in the shared folder, so a duplicate file name is
			// rejected before insert.
			SqlCommand cmd2 = new SqlCommand("select count(pid) from JF_PrivateJS where JSFileName=@JSFileName",conn.dbconn);
			cmd2.Parameters.Add("@JSFileName",g_JSFileName);
			if ((int)cmd2.ExecuteScalar()>0)
			{
				conn.close();
				Response.Write("<script>alert('JS文件名已经存在，请更换!');history.back();</script>");
				return;
			}
			SqlCommand cmd =new SqlCommand("insert into JF_PrivateJS(JSTitle,JSContent,JSFileName)values(@JSTitle,@JSContent,@JSFileName)",conn.dbconn);
			cmd.Parameters.Add("@JSTitle",g_JSTitle);
			cmd.Parameters.Add("@JSContent",g_JSContent);
			cmd.Parameters.Add("@JSFileName",g_JSFileName);
			cmd.ExecuteNonQuery();
			conn.close();
			// The file goes to the folder typed in the form, as folder\name.js.
			string FilePath=PrivateJSDirPath.Text+"\\"+g_JSFileName+".js";
			cd.CreatePrivateJS(FilePath,g_JSContent);
			cd.Dispose();
			Response.Write("<script>alert('自定义JS添加成功，点击确定键返回!');window.location.href='JF_PrivateJS.aspx'</script>");
		}

		private void p_btn_setup_Click(object sender, System.EventArgs e)
		{
			string u=PrivateJSWebUrl.Text;
			string p=PrivateJSDirPath.Text;		
			try
			{
				if (!Directory.Exists(p)) Directory.CreateDirectory(p);
			}
			catch
			{
				Response.Write("<script>alert('文件夹路径填写有误,请重新填写！');history.back();</script>");
				return;
			}
			conn.open();
			// No WHERE clause, so every JF_Setup row gets the new URL and folder.
			SqlCommand cmd =new SqlCommand("update JF_Setup set PrivateJSWebUrl=@PrivateJSWebUrl,PrivateJSDirPath=@PrivateJSDirPath",conn.dbconn);
			cmd.Parameters.Add("@PrivateJSWebUrl",u);
			cmd.Parameters.Add("@PrivateJSDirPath",p);
			cmd.ExecuteNonQuery();
			conn.close();
			Response.Write("<script>alert('参数设置修改成功，点击确定键返回!');window.location.href='JF_PrivateJS.aspx'</script>");
		}

		private void p_exe_Click(object sender, System.EventArgs e)
		{
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];
			// With no delid posted, the handler does nothing and writes no message.
			if (delid!=null)
			{
				string[] devid=System.Text.RegularExpressions.Regex.Split(delid,",");
				conn.open();
				int i;
				
				SqlCommand cmd2 = new SqlCommand("select PrivateJSDirPath from JF_Setup",conn.dbconn);
				// Deletes use the folder saved in JF_Setup, while updates below write to the
				// folder in the form box.
				string dirpath = cmd2.ExecuteScalar().ToString();

				switch (exe) 
				{
					case "del":
						for (i=0;i<devid.Length;i++)
						{
							SqlCommand cmd = new SqlCommand("select JSFileName from JF_PrivateJS where pid=@pid",conn.dbconn);
							cmd.Parameters.Add("@pid",devid[i]);
							// The file is removed when present, then the row; a pid with no row
							// gives a null scalar and ToString throws.
							string FileName=dirpath+"\\"+cmd.ExecuteScalar().ToString()+".js";
							if (File.Exists(FileName)) File.Delete(FileName);
							SqlCommand cmd1 = new SqlCommand("delete from JF_PrivateJS where pid=@pid",conn.dbconn);
							cmd1.Parameters.Add("@pid",devid[i]);
							cmd1.ExecuteNonQuery();
						}
						Response.Write("<script>alert('自定义JS删除成功! 点击确定返回');window.location.href='JF_PrivateJS.aspx';</script>");
						break;
					case "update":
						for (i=0;i<devid.Length;i++)
						{
							SqlCommand cmd = new SqlCommand("select JSFileName,JSContent from JF_PrivateJS where pid=@pid",conn.dbconn);
							cmd.Parameters.Add("@pid",devid[i]);
							SqlDataReader dr = cmd.ExecuteReader();
							// Rewrites the file for each row returned, from the content stored in
							// the database.
							while (dr.Read())
							{
								string PrivateJSRealFileName = PrivateJSDirPath.Text+"\\"+dr[0].ToString()+".js";
								cd.CreatePrivateJS(PrivateJSRealFileName,dr[1].ToString());
							}
							dr.Close();
						}
						cd.Dispose();
						Response.Write("<script>alert('自定义JS更新成功! 点击确定返回');window.location.href='JF_PrivateJS.aspx';</script>");
						break;
				}
				conn.close();
			}
		}


		private void p_modify_Click(object sender, System.EventArgs e)
		{
			conn.open();
			SqlCommand cmd =new SqlCommand("update JF_PrivateJS set JSTitle=@JSTitle,JSContent=@JSContent where pid=@pid",conn.dbconn);
			cmd.Parameters.Add("@JSTitle",g_JSTitle);
			cmd.Parameters.Add("@JSContent",g_JSContent);
			cmd.Parameters.Add("@pid",pid);
			cmd.ExecuteNonQuery();
			conn.close();
			
			// Overwrites folder\name.js for the name held in the JSFileName box, which modify mode
			// disables so it cannot be edited.
			string PrivateJSRealFileName=PrivateJSDirPath.Text+"\\"+g_JSFileName+".js";
			cd.CreatePrivateJS(PrivateJSRealFileName,g_JSContent);
			cd.Dispose();
			Response.Write("<script>alert('自定义JS修改成功，点击确定键返回!');window.location.href='JF_PrivateJS.aspx'</script>");
		}
		#endregion
	
		#region 获取页面事件
		private void Page_Load(object sender, System.EventArgs e)
		{
			//验证权限
			inc.ChkPermission("system|privatejs");

			this.p_add.Attributes["onclick"]="javascript:return chkPrivateJS();";//提交验证
			this.p_btn_setup.Attributes["onclick"]="javascript:return chkPrivateJSSetup();";//提交验证

			// Choosing a snippet calls the client-side drop2text to put its script tag into
			// RemoteCode.
			this.CodeJSTitle.Attributes["onchange"]="drop2text(RemoteCode,this.options[this.selectedIndex].value)";//获取js代码
			string action = Request["action"];
			pid = inc.FilterSql(Request["pid"],true,false);

			if (!Page.IsPostBack)
			{
				conn.open();
				// Suggested values: the site's /js/ URL and the js folder under the application's
				// physical path.
				ExamplesWebUrl.Text = "建议使用: http://"+Request.Url.Host.ToString()+"/js/";				
				ExamplesDirPath.Text = "建议使用: "+Request.PhysicalApplicationPath.ToString()+"js";

				SqlCommand cmd = new SqlCommand("select PrivateJSDirPath,PrivateJSWebUrl from JF_Setup",conn.dbconn);
				SqlDataReader dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					this.PrivateJSDirPath.Text=dr[0].ToString();
					DirPath = dr[0].ToString();
 					this.PrivateJSWebUrl.Text=dr[1].ToString();
				}
				dr.Close();

				//绑定自定义调用代码JS文件
				SqlDataAdapter adapter = new SqlDataAdapter("select JSFileName,JSTitle from JF_PrivateJS",conn.dbconn);
				DataSet ds = new DataSet();
				adapter.Fill(ds);
				int iRow = ds.Tables[0].Rows.Count;
				this.CodeJSTitle.Items.Add(new ListItem("请选择JS",""));
				for(int i=0; i<iRow; i++)
				{
					// Each item value is a script tag whose src is the saved web URL plus file
					// name plus .js, e.g. /js/ and menu give '/js/menu.js'; the URL needs its
					// trailing slash.
					this.CodeJSTitle.Items.Add(new ListItem(ds.Tables[0].Rows[i]["JSTitle"].ToString(),"<script src='"+PrivateJSWebUrl.Text.Trim()+ds.Tables[0].Rows[i]["JSFileName"].ToString()+".js'></script>"));
				}

				// In modify mode the add button is hidden, the modify button shown, the file name
				// locked, and the pid row fills the form. Otherwise a default name is built from
				// the 12-hour time, e.g. 3:04:05 PM gives Private_js_030405, so it can repeat and
				// is then rejected by p_add_Click.
				if (action=="modify")
				{
					this.state.Text="修改自定义JS";
					this.JSFileName.Enabled=false;
					this.p_add.Visible=false;
					this.p_modify.Visible=true;

					SqlCommand cmd1 = new SqlCommand("select * from JF_PrivateJS where pid=@pid",conn.dbconn);
					cmd1.Parameters.Add("@pid",pid);
					SqlDataReader dr1 = cmd1.ExecuteReader();
					if (dr1.Read())
					{
						JSTitle.Text = dr1["JSTitle"].ToString();
						JSContent.Text = dr1["JSContent"].ToString();
						JSFileName.Text = dr1["JSFileName"].ToString();
					}
					dr1.Close();
				}
				else
					JSFileName.Text="Private_js_"+System.DateTime.Now.ToString("hhmmss");

				conn.close();
				// BindData opens the connection itself, so it runs after this close.
				BindData();
			}
			else
			{
				// Load precedes control events, so the click handlers see these values.
				g_JSTitle = JSTitle.Text;
				g_JSContent = JSContent.Text;
				g_JSFileName = JSFileName.Text;
			}
		}
		#endregion

		#region 翻页
		private void pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
		{
			// Stored first because BindData derives the skipped rows from CurrentPageIndex.
			pager.CurrentPageIndex = e.NewPageIndex;
			BindData();
		}
		#endregion
	}
}
