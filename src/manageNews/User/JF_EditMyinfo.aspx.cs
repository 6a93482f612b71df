/*
 * Lets the signed-in user view and change their own nickname and password. The user is found each
 * time through inc.GetUserCookies("UserName", Request.RawUrl), never from the form, so the
 * read-only name box plays no part in choosing the row. On the first request Page_Load fills the
 * boxes from JF_User. On a save, u_modify_Click writes the new password only when one was typed
 * and always rewrites the nickname.
 */
namespace SelnoVex.manageNews.User
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// 我的信息
    /// </summary>
    public class JF_EditMyinfo : System.Web.UI.Page
    {
        #region webcontrols
        protected System.Web.UI.WebControls.TextBox UserName;
        protected System.Web.UI.WebControls.TextBox UserPwd;
        protected System.Web.UI.WebControls.TextBox con_UserPwd;
        protected inc conn;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox NickName;
        protected System.Web.UI.WebControls.Label modifypwd;
        protected System.Web.UI.WebControls.Button u_modify;
        #endregion

        public JF_EditMyinfo(){ conn = new inc();}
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
            this.u_modify.Click += new System.EventHandler(this.u_modify_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Filling only on the first request keeps the values the user posts back from being
            // overwritten before the click handler reads them.
            if (! Page.IsPostBack)
            {
                conn.open();
                System.Data.SqlClient.SqlCommand mycomm = new System.Data.SqlClient.SqlCommand("select UserName,NickName from JF_User where UserName=@UserName",conn.dbconn);
                mycomm.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
                System.Data.SqlClient.SqlDataReader myread = mycomm.ExecuteReader();
                if (myread.Read())
                {
                    UserName.Text=myread[0].ToString();
                    UserName.ReadOnly=true;
                    NickName.Text=myread["NickName"].ToString();
                }
                else
                    Response.Write("<script>alert(\"抱歉！未找到该用户! ^_^ \");window.location.href='JF_User.aspx';</script>");
                myread.Close();
                conn.close();
            }
        }
        #endregion

        private void u_modify_Click(object sender, System.EventArgs e)
        {
            string mynickname=NickName.Text;
            string myp=UserPwd.Text;
            conn.open();
            // An empty password box leaves the stored password as it is; a typed one goes through
            // inc.Encrypt before it is stored.
            if (myp!="")
            {
                string sqlstr="update JF_User set UserPwd=@UserPwd where UserName=@UserName";
                System.Data.SqlClient.SqlCommand mycomm = new System.Data.SqlClient.SqlCommand(sqlstr,conn.dbconn);
                mycomm.Parameters.Add("@UserPwd",inc.Encrypt(myp));
                mycomm.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
                mycomm.ExecuteNonQuery();				
            }
            // The nickname is rewritten on every save, so clearing the box stores an empty
            // nickname.
            System.Data.SqlClient.SqlCommand mycomm1 = new System.Data.SqlClient.SqlCommand("update JF_User set NickName=@NickName where UserName=@UserName",conn.dbconn);
            mycomm1.Parameters.Add("@NickName",mynickname);
            mycomm1.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
            mycomm1.ExecuteNonQuery();
            conn.close();
            Response.Write("<script>alert('修改成功，点击确定返回!');window.location.href='JF_EditMyinfo.aspx'</script>");
        }
    }
}
