/*
 * Adds or edits one gather rule row in JF_GetNews. The gid query value picks the mode: "0" means
 * add, and any other value loads that row for editing. On the first GET, Page_Load fills the
 * category and folder lists, shows only the button for the current mode and, when editing, copies
 * the stored row into the controls. On a postback, Page_Load instead copies the controls into the
 * g_ fields. Load runs before the button click events, so g_add_Click and g_modify_Click then
 * write those fields to the table through parameters.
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

namespace SelnoVex.manageNews.News
{
    public class JF_EditGetNews : System.Web.UI.Page
    {
        protected CheckBox Auditing;
        protected DropDownList CategoryID;
        protected DropDownList CharSet;
        protected TextBox EAd;
        protected TextBox EAuthor;
        protected TextBox EContent;
        protected TextBox ENewsNextPage;
        protected TextBox ENewsUrl;
        protected TextBox ENextPage;
        protected TextBox ESource;
        protected TextBox ETitle;
        protected DropDownList FolderID;
        protected HtmlForm Form1;
        protected Button g_add;
        protected Button g_modify;
        protected TextBox GetCount;
        protected CheckBox IsOver;
        protected TextBox ListUrl;
        protected TextBox Remark;
        protected TextBox SAd;
        protected TextBox SAuthor;
        protected TextBox SContent;
        protected TextBox SNewsNextPage;
        protected TextBox SNewsUrl;
        protected TextBox SNextPage;
        protected TextBox SSource;
        protected TextBox STitle;
        protected TextBox Title;
        /// <summary>
        /// Form values for the rule. Page_Load fills them only on a postback and the click handlers
        /// read them; on a first GET they stay null.
        /// </summary>
        public string g_Title, g_GetCount, g_ListUrl, g_SNextPage, g_ENextPage, g_SNewsUrl, g_ENewsUrl, g_STitle, g_ETitle, g_SContent, g_EContent, g_SAuthor, g_EAuthor, g_SSource, g_ESource, g_SNewsNextPage, g_ENewsNextPage, g_SAd, g_EAd, g_Remark, g_CategoryID, g_FolderID, g_CharSet;
        public bool g_Auditing, g_IsOver;
        /// <summary>
        /// Rule id from the query string. It is re-read on every request, including the postback,
        /// so the modify handler updates the row named by the current URL.
        /// </summary>
        public string gid;
        protected inc conn;
        DataClass dc;
        public JF_EditGetNews()
        {
            conn = new inc();
            dc = new DataClass();
        }
        /// <summary>
        /// Checks the add permission again at click time, then saves only when every validator on
        /// the page passed. Otherwise nothing is written and no message is shown.
        /// </summary>
        private void g_add_Click(object sender, System.EventArgs e)
        {
            inc.ChkPermission("gather|add");
            if (Page.IsValid)
            {
                try
                {
                    conn.open();
                    // Each column is bound to the matching g_ field that Page_Load set earlier in
                    // this request. Auditing and IsOver go in as booleans and the rest as strings.
                    SqlCommand objInsertCmd = new SqlCommand("insert into JF_GetNews(Title,CategoryID,GetCount,FolderID,Auditing,IsOver,ListUrl,SNextPage,ENextPage,SNewsUrl,ENewsUrl,STitle,ETitle,SContent,EContent,SAuthor,EAuthor,SSource,ESource,SNewsNextPage,ENewsNextPage,SAd,EAd,CharSet,Remark)values(@Title,@CategoryID,@GetCount,@FolderID,@Auditing,@IsOver,@ListUrl,@SNextPage,@ENextPage,@SNewsUrl,@ENewsUrl,@STitle,@ETitle,@SContent,@EContent,@SAuthor,@EAuthor,@SSource,@ESource,@SNewsNextPage,@ENewsNextPage,@SAd,@EAd,@CharSet,@Remark)", conn.dbconn);
                    objInsertCmd.Parameters.Add("@Title", g_Title);
                    objInsertCmd.Parameters.Add("@CategoryID", g_CategoryID);
                    objInsertCmd.Parameters.Add("@GetCount", g_GetCount);
                    objInsertCmd.Parameters.Add("@FolderID", g_FolderID);
                    objInsertCmd.Parameters.Add("@Auditing", g_Auditing);
                    objInsertCmd.Parameters.Add("@IsOver", g_IsOver);
                    objInsertCmd.Parameters.Add("@ListUrl", g_ListUrl);
                    objInsertCmd.Parameters.Add("@SNextPage", g_SNextPage);
                    objInsertCmd.Parameters.Add("@ENextPage", g_ENextPage);
                    objInsertCmd.Parameters.Add("@SNewsUrl", g_SNewsUrl);
                    objInsertCmd.Parameters.Add("@ENewsUrl", g_ENewsUrl);
                    objInsertCmd.Parameters.Add("@STitle", g_STitle);
                    objInsertCmd.Parameters.Add("@ETitle", g_ETitle);
                    objInsertCmd.Parameters.Add("@SContent", g_SContent);
                    objInsertCmd.Parameters.Add("@EContent", g_EContent);
                    objInsertCmd.Parameters.Add("@SAuthor", g_SAuthor);
                    objInsertCmd.Parameters.Add("@EAuthor", g_EAuthor);
                    objInsertCmd.Parameters.Add("@SSource", g_SSource);
                    objInsertCmd.Parameters.Add("@ESource", g_ESource);
                    objInsertCmd.Parameters.Add("@SNewsNextPage", g_SNewsNextPage);
                    objInsertCmd.Parameters.Add("@ENewsNextPage", g_ENewsNextPage);
                    objInsertCmd.Parameters.Add("@SAd", g_SAd);
                    objInsertCmd.Parameters.Add("@EAd", g_EAd);
                    objInsertCmd.Parameters.Add("@CharSet", g_CharSet);
                    objInsertCmd.Parameters.Add("@Remark", g_Remark);
                    objInsertCmd.ExecuteNonQuery();
                    conn.close();
                    // On success a script alert sends the browser back to the rule list. On
                    // failure the exception goes to inc.Err and this redirect is never written.
                    Response.Write("<script>alert('采集规则添加成功! 点击确定返回');window.location.href='JF_GetNews.aspx'</script>");
                }
                catch (Exception err)
                {
                    inc.Err(err);
                }
            }
        }
        /// <summary>
        /// Same flow as g_add_Click, but it checks the modify permission and updates the row whose
        /// gid Page_Load read from the query string.
        /// </summary>
        private void g_modify_Click(object sender, System.EventArgs e)
        {
            inc.ChkPermission("gather|modify");
            if (Page.IsValid)
            {
                try
                {
                    conn.open();
                    // The where clause limits the update to that gid. If no row has it,
                    // ExecuteNonQuery changes nothing and the success alert still shows.
                    SqlCommand objInsertCmd = new SqlCommand("update JF_GetNews set Title=@Title,CategoryID=@CategoryID,GetCount=@GetCount,FolderID=@FolderID,Auditing=@Auditing,IsOver=@IsOver,ListUrl=@ListUrl,SNextPage=@SNextPage,ENextPage=@ENextPage,SNewsUrl=@SNewsUrl,ENewsUrl=@ENewsUrl,STitle=@STitle,ETitle=@ETitle,SContent=@SContent,EContent=@EContent,SAuthor=@SAuthor,EAuthor=@EAuthor,SSource=@SSource,ESource=@ESource,SNewsNextPage=@SNewsNextPage,ENewsNextPage=@ENewsNextPage,SAd=@SAd,EAd=@EAd,CharSet=@CharSet,Remark=@Remark where gid=@gid", conn.dbconn);
                    objInsertCmd.Parameters.Add("@Title", g_Title);
                    objInsertCmd.Parameters.Add("@CategoryID", g_CategoryID);
                    objInsertCmd.Parameters.Add("@GetCount", g_GetCount);
                    objInsertCmd.Parameters.Add("@FolderID", g_FolderID);
                    objInsertCmd.Parameters.Add("@Auditing", g_Auditing);
                    objInsertCmd.Parameters.Add("@IsOver", g_IsOver);
                    objInsertCmd.Parameters.Add("@ListUrl", g_ListUrl);
                    objInsertCmd.Parameters.Add("@SNextPage", g_SNextPage);
                    objInsertCmd.Parameters.Add("@ENextPage", g_ENextPage);
                    objInsertCmd.Parameters.Add("@SNewsUrl", g_SNewsUrl);
                    objInsertCmd.Parameters.Add("@ENewsUrl", g_ENewsUrl);
                    objInsertCmd.Parameters.Add("@STitle", g_STitle);
                    objInsertCmd.Parameters.Add("@ETitle", g_ETitle);
                    objInsertCmd.Parameters.Add("@SContent", g_SContent);
                    objInsertCmd.Parameters.Add("@EContent", g_EContent);
                    objInsertCmd.Parameters.Add("@SAuthor", g_SAuthor);
                    objInsertCmd.Parameters.Add("@EAuthor", g_EAuthor);
                    objInsertCmd.Parameters.Add("@SSource", g_SSource);
                    objInsertCmd.Parameters.Add("@ESource", g_ESource);
                    objInsertCmd.Parameters.Add("@SNewsNextPage", g_SNewsNextPage);
                    objInsertCmd.Parameters.Add("@ENewsNextPage", g_ENewsNextPage);
                    objInsertCmd.Parameters.Add("@SAd", g_SAd);
                    objInsertCmd.Parameters.Add("@EAd", g_EAd);
                    objInsertCmd.Parameters.Add("@CharSet", g_CharSet);
                    objInsertCmd.Parameters.Add("@Remark", g_Remark);
                    objInsertCmd.Parameters.Add("@gid", gid);
                    objInsertCmd.ExecuteNonQuery();
                    conn.close();
                    Response.Write("<script>alert('采集规则修改成功! 点击确定返回');window.location.href='JF_GetNews.aspx'</script>");
                }
                catch (Exception err)
                {
                    inc.Err(err);
                }
            }
        }
        private void InitializeComponent()
        {
            this.g_add.Click += new System.EventHandler(this.g_add_Click);
            this.g_modify.Click += new System.EventHandler(this.g_modify_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        /// <summary>
        /// The click and Load handlers are attached here so they exist before those events fire in
        /// the same request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The filtered value is compared with "0" below: that value selects add mode and any
            // other selects modify mode.
            gid = inc.FilterSql(Request.QueryString["gid"], true, false);
            // One connection serves the list queries and the row read, and it is closed at the end
            // of Page_Load. The click handlers open it again for their own command.
            conn.open();
            if (!Page.IsPostBack)
            {
                #region 栏目列表
                // The prompt item carries an empty value, so it is the item submitted when the
                // user leaves the choice unchanged.
                CategoryID.Items.Add(new ListItem("请选择栏目", ""));
                DataSet ds_category = dc.GetDataSet("select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders", conn.dbconn);
                int categoryCount = ds_category.Tables[0].Rows.Count;
                for (int i = 0; i < categoryCount; i++)
                {
                    string strShow = "";
                    string strPath = "";
                    // Each level of CompriseCategoryCount adds a "--" prefix to the shown name, so
                    // a value of 1 shows "--Name".
                    for (int j = 0; j < Convert.ToInt16(ds_category.Tables[0].Rows[i]["CompriseCategoryCount"]); j++)
                        strShow += "--";
                    // Unlike the audit list, every value here is a complete path. For example, a
                    // child gives "5,12" and a top-level category gives "12". Stored rules are
                    // matched against this exact string when a rule is loaded for editing.
                    if (ds_category.Tables[0].Rows[i]["CategoryParent"].ToString() != "0")
                        strPath = ds_category.Tables[0].Rows[i]["CategoryParent"].ToString() + "," + ds_category.Tables[0].Rows[i]["CategoryID"].ToString();
                    else
                        strPath = ds_category.Tables[0].Rows[i]["CategoryID"].ToString();
                    CategoryID.Items.Add(new ListItem(strShow + ds_category.Tables[0].Rows[i]["CategoryName"].ToString(), strPath));
                }
                #endregion
                #region 文件夹存档
                // Folders are listed with the same "--" indent for each CompriseCount level, and
                // each item's value is its Fid.
                DataSet ds_folder = dc.GetDataSet("select Fid,CompriseCount,FolderTitle,FolderPath from JF_FileManage order by Root desc,orders", conn.dbconn);
                // Value "0" is the option not to save remote images. It is added before the folder
                // loop, so it is listed first.
                FolderID.Items.Add(new ListItem("不保存远程图片", "0"));
                int folderCount = ds_folder.Tables[0].Rows.Count;
                for (int i = 0; i < folderCount; i++)
                {
                    string strShow = "";
                    for (int j = 0; j < Convert.ToInt16(ds_folder.Tables[0].Rows[i]["CompriseCount"]); j++)
                        strShow += "--";
                    FolderID.Items.Add(new ListItem(strShow + ds_folder.Tables[0].Rows[i]["FolderTitle"].ToString(), ds_folder.Tables[0].Rows[i]["Fid"].ToString()));
                }
                #endregion

                // Each mode checks its own permission and hides the other button. The onclick
                // script runs chkGetNews in the browser, and a false result cancels the postback.
                if (gid != "0")
                {
                    inc.ChkPermission("gather|modify");
                    g_modify.Attributes["onclick"] = "return chkGetNews('modify');";
                    g_add.Visible = false;
                    SqlCommand cmd = new SqlCommand("select * from JF_GetNews where gid=@gid", conn.dbconn);
                    cmd.Parameters.Add("@gid", gid);
                    SqlDataReader drc = cmd.ExecuteReader();
                    // If no row has this gid, the controls stay empty while the page remains in
                    // modify mode.
                    if (drc.Read())
                    {
                        Title.Text = drc["Title"].ToString();
                        GetCount.Text = drc["GetCount"].ToString();
                        // A bit column reads back as "True" or "False", which bool.Parse accepts.
                        // A NULL reads back as an empty string, which bool.Parse rejects with a
                        // FormatException.
                        Auditing.Checked = bool.Parse(drc["Auditing"].ToString());
                        IsOver.Checked = bool.Parse(drc["IsOver"].ToString());
                        ListUrl.Text = drc["ListUrl"].ToString();
                        SNextPage.Text = drc["SNextPage"].ToString();
                        ENextPage.Text = drc["ENextPage"].ToString();
                        SNewsUrl.Text = drc["SNewsUrl"].ToString();
                        ENewsUrl.Text = drc["ENewsUrl"].ToString();
                        STitle.Text = drc["STitle"].ToString();
                        ETitle.Text = drc["ETitle"].ToString();
                        SContent.Text = drc["SContent"].ToString();
                        EContent.Text = drc["EContent"].ToString();
                        SAuthor.Text = drc["SAuthor"].ToString();
                        EAuthor.Text = drc["EAuthor"].ToString();
                        SSource.Text = drc["SSource"].ToString();
                        ESource.Text = drc["ESource"].ToString();
                        SNewsNextPage.Text = drc["SNewsNextPage"].ToString();
                        ENewsNextPage.Text = drc["ENewsNextPage"].ToString();
                        SAd.Text = drc["SAd"].ToString();
                        EAd.Text = drc["EAd"].ToString();
                        Remark.Text = drc["Remark"].ToString();
                        // Stored values must equal an item value exactly. When FindByValue finds
                        // nothing, IndexOf returns -1 for that list.
                        FolderID.SelectedIndex = FolderID.Items.IndexOf(FolderID.Items.FindByValue("" + drc["FolderID"].ToString() + ""));
                        CategoryID.SelectedIndex = CategoryID.Items.IndexOf(CategoryID.Items.FindByValue("" + drc["CategoryID"].ToString() + ""));
                        CharSet.SelectedIndex = CharSet.Items.IndexOf(CharSet.Items.FindByValue("" + drc["CharSet"].ToString() + ""));
                    }
                }
                else
                {
                    inc.ChkPermission("gather|add");
                    g_modify.Visible = false;
                    g_add.Attributes["onclick"] = "javascript:return chkGetNews();";
                }
            }
            else
            {//修改参数
                // Only Title and GetCount are trimmed; the other text values keep any spaces as
                // typed. SelectedValue gives the category path string and the folder Fid, with "0"
                // for not saving remote images.
                g_Title = Title.Text.Trim();
                g_CategoryID = CategoryID.SelectedValue;
                g_GetCount = GetCount.Text.Trim();
                g_FolderID = FolderID.SelectedValue;
                g_Auditing = Auditing.Checked;
                g_IsOver = IsOver.Checked;
                g_ListUrl = ListUrl.Text;
                g_SNextPage = SNextPage.Text;
                g_ENextPage = ENextPage.Text;
                g_SNewsUrl = SNewsUrl.Text;
                g_ENewsUrl = ENewsUrl.Text;
                g_STitle = STitle.Text;
                g_ETitle = ETitle.Text;
                g_SContent = SContent.Text;
                g_EContent = EContent.Text;
                g_SAuthor = SAuthor.Text;
                g_EAuthor = EAuthor.Text;
                g_SSource = SSource.Text;
                g_ESource = ESource.Text;
                g_SNewsNextPage = SNewsNextPage.Text;
                g_ENewsNextPage = ENewsNextPage.Text;
                g_SAd = SAd.Text;
                g_EAd = EAd.Text;
                g_Remark = Remark.Text;
                g_CharSet = CharSet.SelectedValue;
            }
            conn.close();
        }
    }
}
