/*
 * Adds a user, or edits the one chosen by the UserID query value, for callers whose JF_User row
 * has isAdmin set. On the first request Page_Load either loads the chosen user into the boxes and
 * the g_ fields and style, or checks the "user|add" permission for a new user; it then binds the
 * category list. On a postback Page_Load copies the posted values into the g_ fields. The add or
 * modify handler, which ASP.NET raises after Load, then writes them to JF_User.
 */
namespace SelnoVex.manageNews.User
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;
    /// <summary>
    /// 用户编辑
    /// </summary>
    public class JF_EditUser : System.Web.UI.Page
    {
        #region variant
        /// <summary>
        /// g_SystemSet starts as "" so it is never null on a first request; style starts as
        /// "DISPLAY: none", and Page_Load clears it only for a loaded non-admin user.
        /// </summary>
        public JF_EditUser(){
            conn = new inc();
            g_SystemSet="";
            style="DISPLAY: none";
        }
        #endregion
        #region webcontrols
        protected System.Web.UI.WebControls.TextBox UserName;
        protected System.Web.UI.WebControls.TextBox UserPwd;
        protected System.Web.UI.WebControls.TextBox con_UserPwd;
        public string UserID;
        protected inc conn;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox NickName;
        protected System.Web.UI.WebControls.Label modifypwd;

        protected System.Web.UI.WebControls.Panel permission;
        protected System.Web.UI.WebControls.Repeater list_category;
        protected System.Web.UI.WebControls.Button u_add;
        protected System.Web.UI.WebControls.Button u_modify;
        protected System.Web.UI.WebControls.CheckBox NewsState;
        #endregion

        #region 代码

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
            this.u_add.Click += new System.EventHandler(this.u_add_Click);
            this.u_modify.Click += new System.EventHandler(this.u_modify_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            conn.open();
            SqlCommand mycomm = new SqlCommand("select isAdmin from JF_User where UserName=@UserName",conn.dbconn);
            mycomm.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
            // Any caller whose isAdmin does not read as "True" is sent by script to their own info
            // page, and Response.End stops the page there.
            if (mycomm.ExecuteScalar().ToString()!="True")
            {
                Response.Write("<script>window.location.href='JF_EditMyinfo.aspx'</script>");
                conn.close();
                Response.End();
            }
			
            u_modify.Attributes["onclick"]="javascript:return CheckUser('2');";
            u_add.Attributes["onclick"]="javascript:return CheckUser('1');";
			UserID = inc.FilterSql(Request.QueryString["UserID"],true,false);

            // Load runs before the button events, so these fields hold the posted values by the
            // time u_add_Click or u_modify_Click reads them.
            if (Page.IsPostBack) //吧页面原来的所有信息都收集起来
            {
                g_UserName=UserName.Text;
                g_NickName=NickName.Text;
                g_UserPwd=UserPwd.Text;
                g_SystemSet=Request.Form["SystemSet"];
                // Unchecked boxes post nothing, so a missing SystemSet or CategoryID becomes ""
                // instead of null. Several checked boxes with one name post as a single
                // comma-joined string.
                if (g_SystemSet==null) g_SystemSet="";
                // IsAdmin may stay null, and Convert.ToBoolean in the handlers turns null into
                // false. Any value other than true or false, in any letter case, throws.
                g_IsAdmin=Request.Form["IsAdmin"];
                g_CategoryID=Request.Form["CategoryID"];
                if (g_CategoryID==null) g_CategoryID="";
            }
            else
            {
                if (UserID!="0")
                {
					u_add.Visible=false;
					UserName.Enabled=false;
					SqlCommand command = new SqlCommand("select UserName,SystemSet,IsAdmin,CategoryID,NickName,NewsState from JF_User where UserID=@UserID",conn.dbconn);
					command.Parameters.Add("@UserID",UserID);
					SqlDataReader read = command.ExecuteReader();
					if (read.Read()) //找到符合UserID的记录
					{
						UserName.Text=read[0].ToString();
						NickName.Text=read["NickName"].ToString();
						g_SystemSet=read["SystemSet"].ToString();
						g_IsAdmin=read["IsAdmin"].ToString();
						// style is cleared only when the loaded user is not an admin, so the part
						// of the markup that uses it is shown.
						if (g_IsAdmin=="False") style=""; //此用户不是管理员，则需要权限
						g_CategoryID=read["CategoryID"].ToString();
                        // bool.Parse accepts only true/false text and throws on anything else,
                        // including the "" that a null column gives.
                        NewsState.Checked=bool.Parse(read["NewsState"].ToString());
					}
					else
						Response.Write("<script>alert('您未登录或登录超时!');top.window.location.href='../Login/JF_Login.aspx'</script>");
					read.Close();
				}
				else
				{
					inc.ChkPermission("user|add");
					u_modify.Visible=false;
				}
				SqlCommand mycomm2 = new SqlCommand("select CategoryID,CompriseCategoryCount,SubCategoryCount,CategoryName,CategoryParent,CategoryDate from JF_Category order by CategoryRoot desc,orders",conn.dbconn);
				SqlDataAdapter mydata2 = new SqlDataAdapter(mycomm2);
				DataSet myset2 = new DataSet();
				mydata2.Fill(myset2);
				list_category.DataSource=myset2;
				list_category.DataBind();
			}
			conn.close();
        }
        #endregion

		/// <summary>
		/// Returns "checked" when CategoryID equals one whole entry of the list, otherwise "". With
		/// "3,7,12", "7" gives "checked" but "1" gives "", because entries are compared whole; a
		/// null list gives "".
		/// </summary>
		public string selcat(string AllCategoryID, string CategoryID)
		{
			if (AllCategoryID==null) return "";
			String res="";
			string[] cats=Regex.Split(AllCategoryID,",");
			foreach(string s in cats)
			{
				if (s==CategoryID)
					return "checked";
			}
			return res;
		}

		#region 变量
		public string style;
		public string g_UserName;
		public string g_NickName;
		public string g_UserPwd;
		public string g_SystemSet;
		public string g_IsAdmin;
		public string g_CategoryID;
		#endregion
		private void u_add_Click(object sender, System.EventArgs e)
		{
			conn.open();
			SqlCommand mycomm = new SqlCommand("select count(userid) from JF_User where UserName=@UserName",conn.dbconn);
			// g_UserName was copied from the box in Page_Load; a name already in JF_User stops the
			// insert and sends the browser back.
			mycomm.Parameters.Add("@UserName",g_UserName);
			if ((int)mycomm.ExecuteScalar()>0)
			{
				Response.Write("<script>alert('用户名已经存在,请重新输入用户名');history.back()</script>");
				return;
			}
			
			SqlCommand mycomm1 = new SqlCommand("insert into JF_User(UserName,UserPwd,SystemSet,IsAdmin,CategoryID,NickName,NewsState)values(@UserName,@UserPwd,@SystemSet,@IsAdmin,@CategoryID,@NickName,@NewsState)",conn.dbconn);
			mycomm1.Parameters.Add("@UserName",g_UserName);
			mycomm1.Parameters.Add("@UserPwd",inc.Encrypt(g_UserPwd));
			mycomm1.Parameters.Add("@SystemSet",g_SystemSet);
			mycomm1.Parameters.Add("@IsAdmin",Convert.ToBoolean(g_IsAdmin));
			mycomm1.Parameters.Add("@CategoryID",g_CategoryID);
			mycomm1.Parameters.Add("@NickName",g_NickName);
            mycomm1.Parameters.Add("@NewsState", NewsState.Checked);			
			mycomm1.ExecuteNonQuery();
			Response.Write("<script>alert('用户添加成功，点击确定返回!');window.location.href='JF_User.aspx'</script>");
			conn.close();		
		}

		private void u_modify_Click(object sender, System.EventArgs e)
		{
            conn.open();
			// The general fields are written first. The password update follows only when a new
			// password was typed, so an empty box keeps the old one; UserName is never written.
			string sqlstr1="update JF_User set SystemSet=@SystemSet,IsAdmin=@IsAdmin,CategoryID=@CategoryID,NickName=@NickName,NewsState=@NewsState where UserID=@UserID";
			SqlCommand mycomm1 = new SqlCommand(sqlstr1,conn.dbconn);
			mycomm1.Parameters.Add("@SystemSet",g_SystemSet);
			mycomm1.Parameters.Add("@IsAdmin",Convert.ToBoolean(g_IsAdmin));
			mycomm1.Parameters.Add("@CategoryID",g_CategoryID);
			mycomm1.Parameters.Add("@NickName",g_NickName);
            mycomm1.Parameters.Add("@NewsState", NewsState.Checked);
			mycomm1.Parameters.Add("@UserID",UserID);
			mycomm1.ExecuteNonQuery();
			if (g_UserPwd!="")
			{
				string sqlstr2="update JF_User set UserPwd=@UserPwd where UserID=@UserID";
				SqlCommand mycomm2 = new SqlCommand(sqlstr2,conn.dbconn);
				mycomm2.Parameters.Add("@UserPwd",inc.Encrypt(g_UserPwd));
				mycomm2.Parameters.Add("@UserID",UserID);
				mycomm2.ExecuteNonQuery();
			}
			Response.Write("<script>alert('用户修改成功，点击确定返回!');window.location.href='JF_User.aspx'</script>");
			conn.close();
		}
	}
}
