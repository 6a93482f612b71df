/*
 * Handles the admin login form. It checks a one-use image code held in the session, then looks up
 * the user name with the encrypted password. On a match it sets the JF_NickName, JF_NewsState and
 * JF_UserName cookies and redirects by script. A matched attempt is logged to JF_Log with IsError
 * 0 and bumps LogCount; a failed lookup is logged with IsError 1 and bumps ErrLogCount, each with
 * the client address and an OS label taken from the user agent.
 */
namespace SelnoVex.manageNews.Login
{
	using System;
	using System.Data.SqlClient;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>login 的摘要说明。</summary>
	public class JF_Login : System.Web.UI.Page
	{
		protected Label chkmsg;
		protected inc conn;
		protected HtmlForm Form1;
		protected TextBox inputcode;
		protected Button login;
		protected TextBox UserName;
		protected TextBox UserPwd;

	    public JF_Login()
		{
			conn=new inc();
		}
		
		#region Web 窗体设计器生成的代码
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
			this.login.Click += new System.EventHandler(this.login_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		private void login_Click(object sender, System.EventArgs e)
		{
			String string_UserName = UserName.Text.Trim();
			// The stored UserPwd column is compared against the inc.Encrypt result, not against
			// the typed text.
			String string_UserPwd = inc.Encrypt(UserPwd.Text.Trim());
			
			String OS = "类Unix"; 
			String agent = Request.ServerVariables["http_user_agent"].ToString();
			String[] browser = agent.Split(';');
			
			// The third semicolon-separated part of the user agent, lowercased and keeping its
			// leading space, picks the OS label. A shorter agent string or any other value keeps
			// the default set above.
			switch (browser.Length > 2 ? browser[2].ToLower() : "")
			{
				case " windows 9x":
					OS = "Windows 9x/me";
					break;
				case " windows nt 5.0":
					OS = "Windows 2000";
					break;
				case " windows nt 5.1":
					OS = "Windows XP";
					break;
				case " windows nt 5.2":
					OS = "Windows 2003";
					break;
				case " cac":
					OS = "Mac";
					break;
			}
			
			
			chkmsg.Visible = true;
			
			if (Session["CheckCode"] == null)
			{
				chkmsg.Text = "您的浏览器设置已被禁用 Cookies，您必须设置浏览器允许使用 Cookies 选项后才能注册用户!";
				chkmsg.Visible = true;
				return;
			}
			
			// The code is removed before comparing, so a wrong guess also uses it up and the next
			// attempt needs a new image.
			String checkCode = Session["CheckCode"].ToString();
			Session.Remove("CheckCode");//一个验证码只能用一次
			// The compare ignores case, so typing ab3cd matches a stored AB3CD.
			if (String.Compare(checkCode, inputcode.Text, true) != 0)
			{
				chkmsg.Text = "验证码错误，请输入正确的验证码。";
				chkmsg.Visible = true;
				return;
			}

			if(string_UserName == "" || string_UserPwd == "")
			{
				chkmsg.Text = "必填字段不能留空";
				return;
			}
 			conn.open();            
			SqlCommand cmd_chk = new SqlCommand("select count(userid) from JF_User where UserName=@UserName and UserPwd=@UserPwd", conn.dbconn);
			cmd_chk.Parameters.Add("@UserName",string_UserName);
			cmd_chk.Parameters.Add("@UserPwd",string_UserPwd);
			// Proceeds only when the name and encrypted password match at least one row.
			if ((int)cmd_chk.ExecuteScalar() > 0)
			{
				SqlCommand cmd_NickName = new SqlCommand("select NickName,NewsState from JF_User where UserName=@UserName and UserPwd=@UserPwd", conn.dbconn);
				cmd_NickName.Parameters.Add("@UserName",string_UserName);
				cmd_NickName.Parameters.Add("@UserPwd",string_UserPwd);
				SqlDataReader rs = cmd_NickName.ExecuteReader();
				// If several rows match, only the first row's nickname and news state go into
				// cookies.
				if(rs.Read())
				{
					Response.Cookies["JF_NickName"].Value=rs[0].ToString();
					Response.Cookies["JF_NewsState"].Value=rs[1].ToString();
				}
				rs.Close();
				
				String url = Request.QueryString["ReturnUrl"];
				Response.Cookies["JF_UserName"].Value = string_UserName;
				Request.Cookies.Set(Response.Cookies["JF_UserName"]);//Mono 不把响应 Cookie 同步到请求

				if (Request.Cookies["JF_UserName"] == null)
				{
					chkmsg.Text = "您的浏览器设置已被禁用 Cookies，您必须设置浏览器允许使用 Cookies 选项后才能登录!";
					return;
				}

				//只回到本站的路径：以一个 "/" 开头，或不带协议的相对路径；不含反斜杠、空白和控制字符
				if(url != null && Regex.IsMatch(url, "^(?!.*[\\\\\\x00-\\x20])(/(?!/)|[^/:]+(/|$))")) 
					Response.Write("<script>window.location.href='"+HttpUtility.JavaScriptStringEncode(url)+"';</script>"); 
				else
					Response.Write("<script>window.location.href='../News/JF_News.aspx';</script>");
				
				// The redirect script above runs in the browser only after this response, so this
				// log insert and the counter update still happen in this request.
				SqlCommand cmd_Log = new SqlCommand("insert into JF_Log(UserName,LoginIP,OS,IsError,DateAndTime)"+
					"values(@UserName,@LoginIP,@OS,0,@DateAndTime)", conn.dbconn);
				cmd_Log.Parameters.Add("@UserName",string_UserName);
				cmd_Log.Parameters.Add("@LoginIP",Request.UserHostAddress.ToString());
				cmd_Log.Parameters.Add("@OS",OS);
				cmd_Log.Parameters.Add("@DateAndTime",System.DateTime.Now);
				cmd_Log.ExecuteNonQuery();
				
				SqlCommand cmd_UpdateLog = new SqlCommand("update JF_User set LogCount=LogCount+1 where UserName=@UserName", conn.dbconn);
				cmd_UpdateLog.Parameters.Add("@UserName",string_UserName);
				cmd_UpdateLog.ExecuteNonQuery();
			}		
			else
			{
				SqlCommand cmd_Log = new SqlCommand("insert into JF_Log(UserName,LoginIP,OS,IsError,ErrorPwd,DateAndTime)"+
					"values(@UserName,@LoginIP,@OS,1,@ErrorPwd,@DateAndTime)", conn.dbconn);
				cmd_Log.Parameters.Add("@UserName",string_UserName);
				cmd_Log.Parameters.Add("@LoginIP",Request.UserHostAddress.ToString());
				cmd_Log.Parameters.Add("@OS",OS);
				// Only as many asterisks as the typed password has characters are logged; a
				// 6-character password is stored as ******.
				cmd_Log.Parameters.Add("@ErrorPwd",new String('*',UserPwd.Text.Trim().Length));
				cmd_Log.Parameters.Add("@DateAndTime",System.DateTime.Now);
				cmd_Log.ExecuteNonQuery();
				
				SqlCommand cmd_UpdateLog = new SqlCommand("update JF_User set ErrLogCount=ErrLogCount+1 where UserName=@UserName", conn.dbconn);
				cmd_UpdateLog.Parameters.Add("@UserName",string_UserName);
				cmd_UpdateLog.ExecuteNonQuery();

				// HTML-encoding the echoed name keeps markup typed into the name field from
				// rendering.
				chkmsg.Text = "用户名和密码不匹配。（您提供的用户名为 "+Server.HtmlEncode(string_UserName)+"）";
			}
			conn.close(); 
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}
	}
}
