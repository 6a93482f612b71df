/*
 * Admin page that creates a server directory and records it in JF_FileManage, or edits the title
 * and web address of an existing record. The query string's fid selects the mode, with "0" meaning
 * add, and ParentID selects where a new folder goes in the stored tree. On a postback, Page_Load
 * builds the full directory path and URL from the form into the g_ fields before the click
 * handlers run. f_add_Click then works out the tree values (Root, ParentID chain, CompriseCount,
 * Orders), raises ancestor counters, creates the directory and inserts the row.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.IO;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

    /// <summary>
    /// JF_EditFolder 的摘要说明。
    /// </summary>
    public class JF_EditFolder : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.TextBox FolderTitle;
        protected System.Web.UI.WebControls.TextBox FolderName;
        protected System.Web.UI.WebControls.TextBox FolderPath;
        protected System.Web.UI.WebControls.Label chkmsg;
        protected System.Web.UI.WebControls.Button f_modify;
        protected System.Web.UI.WebControls.Button f_add;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox WebUrl;
        /// <summary>
        /// fid, ParentID and path come from the query string on each request. The g_ fields are
        /// filled from the form only on postbacks.
        /// </summary>
        public string fid;
        public string g_foldertitle;
        public string g_foldername;
        public string g_folderpath;
        public string g_weburl;
        public string ParentID;
        public string path;
        protected inc conn;

        public JF_EditFolder()
        {
            conn = new inc();
        }

        private void f_add_Click(object sender, System.EventArgs e)
        {
            conn.open();
            //查找根
            int Root, Orders;
            int CompriseCount = 0;
            string sql = "select max(Root) from JF_FileManage";
            SqlCommand myCommand = new SqlCommand(sql, conn.dbconn);
            try
            {
                // On an empty table, max returns DBNull, the cast throws, and the catch starts
                // numbering at 1. The same holds for Orders below.
                Root = (int)myCommand.ExecuteScalar() + 1;
            }
            catch
            {
                Root = 1;
            }

            string sql1 = "select max(Orders) from JF_FileManage";
            SqlCommand myCommand1 = new SqlCommand(sql1, conn.dbconn);
            try
            {
                Orders = (int)myCommand1.ExecuteScalar() + 1;
            }
            catch
            {
                Orders = 1;
            }


            // A top-level folder gets a fresh Root, with ParentID 0, CompriseCount 0 and Orders 0.
            if (ParentID == "0")
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(g_folderpath);
                    // If the directory already exists, the add stops with a message and no row is
                    // inserted.
                    if (dir.Exists)
                    {
                        chkmsg.Visible = true;
                        chkmsg.Text = "目录已经存在，请更换文件夹名称";
                        conn.close();
                        return;
                    }
                    dir.Create();
                    conn.open();
                    SqlCommand mycommand = new SqlCommand("insert into JF_FileManage(FolderTitle,FolderName,FolderPath,WebUrl,Root,ParentID,SubCount,CompriseCount,Orders)values(@FolderTitle,@FolderName,@FolderPath,@WebUrl,@Root,0,0,0,0)", conn.dbconn);
                    mycommand.Parameters.Add("@FolderTitle", g_foldertitle);
                    mycommand.Parameters.Add("@FolderName", g_foldername);
                    mycommand.Parameters.Add("@FolderPath", g_folderpath);
                    mycommand.Parameters.Add("@WebUrl", g_weburl);
                    mycommand.Parameters.Add("@Root", Root);
                    mycommand.ExecuteNonQuery();
                    conn.close();
                    Response.Write("<script>alert('文件夹添加成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid=" + fid + "'</script>");
                }
                catch (Exception exp)
                {
                    inc.Err(exp);
                }
            }
            else
            {
                string sqlquery = "Select Root,ParentID,CompriseCount,Orders from JF_FileManage where FID=@ParentID";
                SqlCommand myCommand2 = new SqlCommand(sqlquery, conn.dbconn);
                myCommand2.Parameters.Add("@ParentID", ParentID);
                SqlDataReader dr = myCommand2.ExecuteReader();
                if (dr.Read())
                {
                    string sqlquery1;
                    // dr[1] is the parent's own ParentID. "0" means the parent is top-level: the
                    // new folder inherits the parent's Root, sits one level deeper, and only the
                    // parent's SubCount grows. In that case Orders keeps the table-wide max+1
                    // value.
                    if (dr[1].ToString() == "0")
                    {
                        Root = Convert.ToInt32(dr[0]);
                        CompriseCount = Convert.ToInt32(dr[2]) + 1;
                        // The reader is closed before the update because the next command uses the
                        // same connection.
                        dr.Close();
                        sqlquery1 = "update JF_FileManage set SubCount=SubCount+1 where Fid=@ParentID";
                        SqlCommand myCommand11 = new SqlCommand(sqlquery1, conn.dbconn);
                        myCommand11.Parameters.Add("@ParentID", ParentID);

                        myCommand11.ExecuteNonQuery();
                    }
                    else
                    {
                        Root = Convert.ToInt32(dr[0]);
                        // The ancestor chain becomes the parent's chain plus the parent's ID. A
                        // parent with chain "5,9" and ID 12 gives "5,9,12", and SubCount is then
                        // raised on 5, 9 and 12.
                        ParentID = dr[1].ToString() + "," + ParentID;
                        CompriseCount = Convert.ToInt32(dr[2]) + 1;
                        // The new folder goes directly after its parent in Orders.
                        Orders = Convert.ToInt16(dr[3]) + 1;
                        string[] arr = System.Text.RegularExpressions.Regex.Split(ParentID, ",");
                        dr.Close();
                        for (int i = 0; i < arr.Length; i++)
                        {
                            sqlquery1 = "update JF_FileManage set SubCount=SubCount+1 where Fid=@cid";
                            myCommand1 = new SqlCommand(sqlquery1, conn.dbconn);
                            myCommand1.Parameters.Add("@cid", arr[i]);
                            myCommand1.ExecuteNonQuery();
                        }
                        // 相应顺序值+1
                        string sql3 = "update JF_FileManage set Orders=Orders+1 where Root=@Root and Orders>=@Orders";
                        // Every folder in the same Root at or after that position moves down one
                        // to free the slot. With the parent at Orders 4, the new folder takes 5,
                        // and the former 5, 6 and onward become 6, 7 and onward.
                        SqlCommand myCommand3 = new SqlCommand(sql3, conn.dbconn);
                        myCommand3.Parameters.Add("@Root", Root);
                        myCommand3.Parameters.Add("@Orders", Orders);
                        myCommand3.ExecuteNonQuery();
                    }
                }
                dr.Close();

                //新建目录
                try
                {
                    // Same directory check as for top-level folders. g_folderpath already ends
                    // with the folder name and a separator.
                    DirectoryInfo dir = new DirectoryInfo(g_folderpath);
                    if (dir.Exists)
                    {
                        chkmsg.Visible = true;
                        chkmsg.Text = "目录已经存在，请更换文件夹名称";
                        conn.close();
                        return;
                    }
                    dir.Create();
                    conn.open();
                    // The stored ParentID is the full comma-separated chain, not only the direct
                    // parent.
                    SqlCommand mycommand = new SqlCommand("insert into JF_FileManage(FolderTitle,FolderName,FolderPath,WebUrl,Root,ParentID,SubCount,CompriseCount,Orders)values(@FolderTitle,@FolderName,@FolderPath,@WebUrl,@Root,@ParentID,0,@CompriseCount,@Orders)", conn.dbconn);
                    mycommand.Parameters.Add("@FolderTitle", g_foldertitle);
                    mycommand.Parameters.Add("@FolderName", g_foldername);
                    mycommand.Parameters.Add("@FolderPath", g_folderpath);
                    mycommand.Parameters.Add("@WebUrl", g_weburl);
                    mycommand.Parameters.Add("@Root", Root);
                    mycommand.Parameters.Add("@ParentID", ParentID);
                    mycommand.Parameters.Add("@CompriseCount", CompriseCount);
                    mycommand.Parameters.Add("@Orders", Orders);
                    mycommand.ExecuteNonQuery();
                    conn.close();
                    Response.Write("<script>alert('文件夹添加成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid=" + fid + "'</script>");
                }
                catch (Exception exp)
                {
                    inc.Err(exp);
                }
            }

            conn.close();
        }
        private void f_modify_Click(object sender, System.EventArgs e)
        {
            // WebUrl.Text is used as it is, because the postback branch of Page_Load appended the
            // folder name to g_weburl for adding. The title comes from g_foldertitle. Only the
            // title and URL are updated; the name and path stay as stored.
            g_weburl = WebUrl.Text;
            try
            {
                conn.open();
                SqlCommand mycommand = new SqlCommand("update JF_FileManage set FolderTitle=@FolderTitle,WebUrl=@WebUrl where Fid=@Fid", conn.dbconn);
                mycommand.Parameters.Add("@FolderTitle", g_foldertitle);
                mycommand.Parameters.Add("@WebUrl", g_weburl);
                mycommand.Parameters.Add("@Fid", fid);
                mycommand.ExecuteNonQuery();
                conn.close();
                Response.Write("<script>alert('文件夹修改成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid=" + fid + "'</script>");
            }
            catch (Exception exp)
            {
                inc.Err(exp);
            }
        }
        private void FolderName_TextChanged(object sender, System.EventArgs e)
        {

        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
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
            this.f_add.Click += new System.EventHandler(this.f_add_Click);
            this.f_modify.Click += new System.EventHandler(this.f_modify_Click);
            this.FolderName.TextChanged += new System.EventHandler(this.FolderName_TextChanged);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            inc.ChkPermission("system|file");
            // FilterSql processes fid and ParentID before they are used. path is used below only
            // as a null test.
            fid = inc.FilterSql(Request.QueryString["fid"], true, false);
            ParentID = inc.FilterSql(Request.QueryString["ParentID"], true, false);
            path = Request.QueryString["path"];


            if (!Page.IsPostBack)
            {
                if (fid == "0")
                {
                    f_modify.Visible = false;
                    WebUrl.Text = Request.Url.ToString().Substring(0, Request.Url.ToString().IndexOf("/", 8) + 1);
                    // A child folder starts from its parent's stored path and URL. Otherwise the
                    // path defaults to the application's physical root.
                    if (path != null && ParentID != "0")
                    {
                        initinfo();
                    }
                    else
                        FolderPath.Text = Request.PhysicalApplicationPath;
                }
                else
                {
                    f_add.Visible = false;
                    conn.open();
                    SqlCommand myCommand1 = new SqlCommand("select * from JF_FileManage where fid=@fid", conn.dbconn);
                    myCommand1.Parameters.Add("@fid", fid);
                    SqlDataReader dr = myCommand1.ExecuteReader();
                    if (dr.Read())
                    {
                        FolderTitle.Text = dr["FolderTitle"].ToString();
                        FolderName.Text = dr["FolderName"].ToString();
                        FolderPath.Text = dr["FolderPath"].ToString();
                        WebUrl.Text = dr["WebUrl"].ToString();
                        // Name and path are locked in edit mode because f_modify_Click changes
                        // only the title and URL.
                        FolderPath.Enabled = false;
                        FolderName.Enabled = false;
                    }
                    conn.close();
                }
            }
            else
            {
                g_foldertitle = FolderTitle.Text;
                g_foldername = FolderName.Text;
                // The new directory path is the base path, then the name, then the platform
                // separator. The URL is the base URL, then the name, then "/". Both feed
                // f_add_Click.
                g_folderpath = FolderPath.Text + g_foldername + Path.DirectorySeparatorChar;
                g_weburl = WebUrl.Text + g_foldername + "/";
            }
        }

        private void initinfo()
        {
            conn.open();
            SqlCommand myCommand = new SqlCommand("select FolderPath,WebUrl from JF_FileManage where fid=@ParentID", conn.dbconn);
            myCommand.Parameters.Add("@ParentID", ParentID);
            SqlDataReader dr = myCommand.ExecuteReader();
            if (dr.Read())
            {
                FolderPath.Text = dr["FolderPath"].ToString();
                WebUrl.Text = dr["WebUrl"].ToString();
            }
            conn.close();
            // The path is locked so the new folder is created under the parent's stored directory.
            FolderPath.Enabled = false;
        }
    }
}
