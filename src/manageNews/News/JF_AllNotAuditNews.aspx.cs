/*
 * Lists news rows that are not deleted and not yet audited, one page at a time, and lets an
 * operator search them or run a batch action on them. Page_Load checks the permission and turns
 * the Key and Field query values into an extra SQL condition kept in ssql. On the first GET it
 * also fills the search boxes and the category list, then calls BindData. Paging reruns BindData
 * with the same condition, because the condition is rebuilt from the query string on each request.
 * The search button reloads this page with new query values, and the action button passes posted
 * form fields to the ProCreate instance held in cd.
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
using System.Text.RegularExpressions;

namespace SelnoVex.manageNews.News
{
    public class JF_AllNotAuditNews : System.Web.UI.Page
    {
        protected DropDownList category;
        protected DropDownList Field;
        protected HtmlForm Form1;
        protected TextBox key;
        protected Repeater list_news;
        protected Button n_exe;
        protected Button p_search;
        protected Wuqi.Webdiyer.AspNetPager pager;
        inc conn;
        ProCreate cd;
        DataClass dc;
        public string ssql;
        string skey;
        public JF_AllNotAuditNews()
        {
            conn = new inc();
            cd = new ProCreate();
            dc = new DataClass();
            ssql = "";
        }
        #region 绑定数据 函数
        private void BindData()
        {
            try
            {
                conn.open();
                string s_sql;
                // The review count comes from a correlated subquery run for each row. ssql sits
                // between the fixed filter and the ordering, and ordering by NewsID desc lists the
                // highest IDs first.
                s_sql = "select Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount,InputUser from JF_News a where isdel=0 and a.Auditing=0 " + ssql + " order by NewsID desc";
                SqlCommand cmd = new SqlCommand(s_sql, conn.dbconn);
                // @Key is added even when ssql names no @Key, as happens when no Field value
                // matched.
                cmd.Parameters.Add("@Key", skey == null ? "" : skey);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                // The first Fill reads every matching row only for the row count it returns, and
                // that count drives PageCount.
                pager.RecordCount = da.Fill(new DataSet());
                DataSet ds = new DataSet();
                // The second Fill skips earlier pages and keeps at most one page of rows. For
                // PageSize 20 on page 3 it starts at record 40 and takes up to 20 rows.
                da.Fill(ds, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "news");
                list_news.DataSource = ds.Tables[0];
                list_news.DataBind();
                // The info line shows the RecordCount counted above and the PageCount it gives.
                pager.CustomInfoText = "总数：<font color=\"blue\"><b>" + pager.RecordCount + "</b></font>";
                pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
                pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
                conn.close();
            }
            catch (Exception err)
            {
                // Any failure sends the browser to the error page with the message, stack trace
                // and current URL, each URL-encoded so it fits in the query string.
                Response.Redirect("../include/error.aspx?err_depict=" + Server.UrlEncode(err.Message) + "&err_code=" + Server.UrlEncode(err.StackTrace) + "&err_url=" + Server.UrlEncode(Request.RawUrl) + "");
            }
        }
        #endregion
        #region 得到此文章目录的域名或扩展名 函数
        /// <summary>
        /// Takes a comma path such as "5,12" and looks up only its last ID, 12. Returns the domain
        /// when otype is true and the file extension otherwise; both are empty when no category
        /// matches. The command runs on conn.dbconn, so conn must already be open.
        /// </summary>
        public string getCategory(string CategoryID, bool otype)
        {
            string iDomain = "", iDomainFileExt = "";
            string[] substr0 = Regex.Split(CategoryID, ",");
            SqlCommand cmd = new SqlCommand("select CategoryDomain,FileExt from JF_Category where CategoryID=@CategoryID", conn.dbconn);
            cmd.Parameters.Add("@CategoryID", substr0[substr0.Length - 1]);
            SqlDataReader drc = cmd.ExecuteReader();
            if (drc.Read())
            {
                iDomain = drc[0].ToString();
                iDomainFileExt = drc[1].ToString();
            }
            drc.Close();
            if (otype) return iDomain;
            else return iDomainFileExt;
        }
        #endregion
        #region 得到此文章目录名称 函数
        /// <summary>
        /// Uses the last ID of the path, as getCategory does. When no row matches, ExecuteScalar
        /// returns null and the ToString call throws.
        /// </summary>
        public string getCategoryName(string CategoryID)
        {
            string[] substr0 = Regex.Split(CategoryID, ",");
            SqlCommand cmd = new SqlCommand("select CategoryName from JF_Category where CategoryID=@CategoryID", conn.dbconn);
            cmd.Parameters.Add("@CategoryID", substr0[substr0.Length - 1]);
            return cmd.ExecuteScalar().ToString();
        }
        #endregion
        private void InitializeComponent()
        {
            this.p_search.Click += new System.EventHandler(this.p_search_Click);
            this.n_exe.Click += new System.EventHandler(this.n_exe_Click);
            this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        /// <summary>
        /// InitializeComponent attaches the button, pager and Load handlers, which must be in place
        /// before those events fire in the same request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }
        #region 执行修改、评论、审核、移动等操 作 按 钮 事 件
        /// <summary>
        /// exe and delid are read from raw posted form fields, not from server controls. The target
        /// category is the selected list value, which is "parent," plus the ID for a child and just
        /// the ID at the top level. The reply script shows an alert and reloads the page without
        /// query values, so any search is dropped.
        /// </summary>
        private void n_exe_Click(object sender, System.EventArgs e)
        {
            string exe = Request.Form["exe"];
            string del = Request.Form["delid"];
            string iCategoryID = category.SelectedValue;
            conn.open();
            cd.Execute(exe, del, iCategoryID);
            cd.Dispose();
            conn.close();
            Response.Write("<script>alert('执行成功，点击确定返回!');window.location.href='JF_AllNotAuditNews.aspx';</script>");
        }
        #endregion
        #region 查 询 按 钮 事 件
        private void p_search_Click(object sender, System.EventArgs e)
        {
            string key = this.key.Text;
            string Field = this.Field.SelectedValue;
            // The key is URL-encoded first and then escaped so it fits inside a JavaScript string
            // literal. The search opens this page again with the key and field in its address.
            Response.Write("<script>window.location.href='JF_AllNotAuditNews.aspx?Key=" + HttpUtility.JavaScriptStringEncode(Server.UrlEncode(key)) + "&Field=" + HttpUtility.JavaScriptStringEncode(Server.UrlEncode(Field)) + "';</script>");
        }
        #endregion
        #region 加 载 事 件 
        private void Page_Load(object sender, System.EventArgs e)
        {
            inc.ChkPermission("news|allauditing");
            // Operation() runs in the browser before the postback, and returning false from it
            // cancels the click.
            n_exe.Attributes["onclick"] = "javascript:return Operation();";
            // The search fragment is built on every request, so paging keeps it; the search
            // boxes and the category list are filled only on the first GET.
            string Key = Request.QueryString["Key"];
            string gField = inc.FilterSql(Request.QueryString["Field"], false, false);
            skey = Key;
            // A Field that matches no case, or a missing Field, adds no condition, so every
            // unaudited row is listed. Title and Content use a contains match, while InputUser and
            // InputDate need an exact match.
            switch (gField)
            {
                case "Title":
                    ssql += " and Title like '%' + @Key + '%'";
                    break;
                case "Content":
                    ssql += " and Content like '%' + @Key + '%'";
                    break;
                case "InputUser":
                    ssql += " and InputUser=@Key";
                    break;
                case "All":
                    ssql += " and (InputUser=@Key or PicDepict like '%' + @Key + '%' or Title like '%' + @Key + '%' or Content like '%' + @Key + '%')";
                    break;
                case "InputDate":
                    ssql += " and InputDate=@Key";
                    break;
            }
            // On a postback the method stops here. A pager click rebinds in pager_PageChanged, and
            // the action button ends with a reload.
            if (Page.IsPostBack) return;
            key.Text = Key;
            Field.SelectedIndex = Field.Items.IndexOf(Field.Items.FindByValue(gField));
            #region 栏目列表
            conn.open();
            DataSet ds = dc.GetDataSet("select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders", conn.dbconn);
            int rowCount = ds.Tables[0].Rows.Count;
            for (int i = 0; i < rowCount; i++)
            {
                string strShow = "";
                string strPath = "";
                // Each level of CompriseCategoryCount adds a "--" prefix, so a value of 2 shows
                // "----Name".
                for (int j = 0; j < Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCategoryCount"]); j++)
                    strShow += "--";

                // A child row stores "parent," followed by its ID. A top-level row, whose
                // CategoryParent is "0", stores only its ID.
                if (ds.Tables[0].Rows[i]["CategoryParent"].ToString() != "0")
                    strPath = ds.Tables[0].Rows[i]["CategoryParent"].ToString() + ",";
                category.Items.Add(new ListItem(strShow + ds.Tables[0].Rows[i]["CategoryName"].ToString(), strPath + ds.Tables[0].Rows[i]["CategoryID"]));
            }
            conn.close();
            #endregion 栏目列表
            BindData();
        }
        #endregion
        #region 当前页改变事件，调用bind函数
        private void pager_PageChanged(Object src, Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // The new index must be set before BindData, because BindData uses CurrentPageIndex to
            // choose the rows.
            this.pager.CurrentPageIndex = e.NewPageIndex;
            BindData();
        }
        #endregion
    }
}
