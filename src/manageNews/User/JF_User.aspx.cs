/*
 * Shows all users a page at a time and deletes one when asked, for admins only. Page_Load checks
 * the caller's isAdmin value and stores the caller's name in view state on the first request. It
 * accepts a posted UserID only on a postback whose current name matches that stored name. A
 * deletion is refused when it would remove the last row of JF_User. BindData recounts the users
 * and binds the newest-first page.
 */
namespace SelnoVex.manageNews.User
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public class JF_User : System.Web.UI.Page
    {
        /// <summary>
        /// UserID starts as null, and Page_Load always sets it, to "0" when no deletion is asked
        /// for.
        /// </summary>
        public JF_User(){conn = new inc();UserID=null;}

        #region webcontrols
        protected inc conn;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        public string UserID;
        protected Wuqi.Webdiyer.AspNetPager pager;
        protected System.Web.UI.WebControls.Repeater list_user;
        #endregion

        private void BindData()
        {
            conn.open();
            System.Data.SqlClient.SqlCommand cnt_user = new System.Data.SqlClient.SqlCommand("select count(UserID) from JF_User",conn.dbconn);
            // Recounting on every bind keeps the pager's total and page count right after a
            // deletion.
            pager.RecordCount =(int) cnt_user.ExecuteScalar();
            System.Data.SqlClient.SqlCommand mycomm = new System.Data.SqlClient.SqlCommand("select * from JF_User order by UserID desc",conn.dbconn);
            System.Data.SqlClient.SqlDataAdapter mydata = new System.Data.SqlClient.SqlDataAdapter(mycomm);
            DataSet myset = new DataSet();
            // Fill skips PageSize*(CurrentPageIndex-1) rows and takes PageSize rows: with PageSize
            // 20 on page 2 it binds rows 21 to 40, highest UserID first.
            mydata.Fill(myset,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"news");
            list_user.DataSource=myset.Tables[0];
            list_user.DataBind();
            pager.CustomInfoText="总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
            pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
            pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
            conn.close();
        }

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
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            conn.open();
            System.Data.SqlClient.SqlCommand mycomm = new System.Data.SqlClient.SqlCommand("select isAdmin from JF_User where UserName=@UserName",conn.dbconn);
            mycomm.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl));
            if (mycomm.ExecuteScalar().ToString()!="True")
            {
                Response.Write("<script>window.location.href='JF_EditMyinfo.aspx'</script>");
                conn.close();
                // Response.End stops the request here, so a non-admin gets no listing and no
                // deletion.
                Response.End();
            }
            // 删除用户须是本页为当前用户生成的回发：视图状态带校验码，别的页面伪造不了其中的用户名
            if (!Page.IsPostBack) ViewState["UserName"] = inc.GetUserCookies("UserName",Request.RawUrl);
            // A first request, or a postback after the signed-in name changed, yields "0", which
            // skips the deletion block.
            UserID = Page.IsPostBack && inc.GetUserCookies("UserName",Request.RawUrl).Equals(ViewState["UserName"]) ? inc.FilterSql(Request.Form["UserID"],true,false) : "0";
            if (UserID!="0")
            {
                System.Data.SqlClient.SqlDataAdapter mydata = new System.Data.SqlClient.SqlDataAdapter("select Userid from JF_User",conn.dbconn);
                DataSet myset = new DataSet();
                mydata.Fill(myset);
                // Exactly one row means the only user would be deleted; the handler releases its
                // objects and returns without binding the list.
                if (myset.Tables[0].Rows.Count==1)
                {
                    mydata.Dispose();
                    myset.Dispose();
                    conn.close();
                    Response.Write("<script>alert(\"抱歉！这是最后一个用户，因此您不能删除! ^_^ \");window.location.href='JF_User.aspx';</script>");
                    return;
                }
                mydata.Dispose();
                myset.Dispose();
                string sqlstr="delete from JF_User where UserID=@UserID";
                System.Data.SqlClient.SqlCommand mycomm1 = new System.Data.SqlClient.SqlCommand(sqlstr,conn.dbconn);
                mycomm1.Parameters.Add("@UserID",UserID);
                mycomm1.ExecuteNonQuery();
                conn.close();
                // After a deletion the reply script reloads JF_User.aspx, and the code below still
                // closes conn and binds the list.
                Response.Write("<script>window.location.href='JF_User.aspx';</script>");
            }
            conn.close();
            BindData();
        }
        #endregion
    }
}
