/*
 * Administers the JF_Task rows that the scheduled task page runs. It lists the rows a page at a
 * time next to the full category list, inserts a new row from the posted form, and deletes the
 * rows whose IDs are posted in delid. Page_Load checks the permission and binds once, and later
 * pages are bound through pager_PageChanged. e2z and id2name turn a row's stored TaskType and
 * TaskCategoryID into display text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

namespace SelnoVex.manageNews.Setup
{
    public class JF_TaskManage : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button btn_taskadd;
        protected System.Web.UI.WebControls.Button btn_TaskDel;
        protected System.Web.UI.WebControls.Button btn_taskmodify;

        protected ProCreate cd;
        protected inc conn;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Repeater list_category;
        protected System.Web.UI.WebControls.Repeater list_editor;
        protected System.Web.UI.WebControls.Repeater list_task;
        protected Wuqi.Webdiyer.AspNetPager pager;
        protected System.Web.UI.WebControls.DropDownList TaskTime;

        public JF_TaskManage()
        {
            conn = new inc();
            cd = new ProCreate();
        }

        /// <summary>
        /// Counts all rows for the pager, then fills only the current page in descending Tid order.
        /// For example, with PageSize 10 on page 3, Fill skips 20 records and keeps at most 10.
        /// Categories are bound in full, ordered by CategoryRoot descending and then by orders.
        /// </summary>
        private void BindData()
        {
            conn.open();
            pager.RecordCount = (int)new SqlCommand("select count(Tid) from JF_Task", conn.dbconn).ExecuteScalar();
            SqlCommand sqlc = new SqlCommand("select * from JF_Task order by Tid desc", conn.dbconn);
            SqlDataAdapter adapter = new SqlDataAdapter(sqlc);
            DataSet MyDataSet = new DataSet();
            adapter.Fill(MyDataSet, pager.PageSize * (pager.CurrentPageIndex - 1), pager.PageSize, "url");
            this.list_task.DataSource = MyDataSet.Tables["url"];
            this.list_task.DataBind();
            DataSet CategorySet = new DataSet();
            new SqlDataAdapter("select CategoryID,CategoryName from JF_Category order by CategoryRoot desc,orders", conn.dbconn).Fill(CategorySet);
            this.list_category.DataSource = CategorySet;
            this.list_category.DataBind();
            pager.CustomInfoText = "记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
            pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
            pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
            conn.close();
        }
        private void btn_taskadd_Click(object sender, System.EventArgs e)
        {
            conn.open();
            // Request checks both form and query values. Several posted inputs sharing the name
            // CategoryID or TaskType arrive joined with commas, such as "3,7", which is the form
            // the task runner splits on commas.
            string TaskType = Request["TaskType"];
            string CategoryID =Request["CategoryID"];
            // When tasks run, this value is compared as text with DateTime.Now.ToString("HH"), so
            // the dropdown values must use the same two-digit form, such as "09", for a task to
            // ever match.
            string TaskTime = this.TaskTime.SelectedValue;
            SqlCommand SqlC = new SqlCommand("insert into JF_Task(TaskType,TaskTime,TaskCategoryID)values(@TaskType,@TaskTime,@TaskCategoryID)", conn.dbconn);
            SqlC.Parameters.Add("@TaskType", TaskType);
            SqlC.Parameters.Add("@TaskTime", TaskTime);
            SqlC.Parameters.Add("@TaskCategoryID",CategoryID);
            SqlC.ExecuteNonQuery ();
            conn.close ();
            Response.Write ("<script>alert('添加成功!点击确定返回');window.location.href='JF_TaskManage.aspx'</script>");
         }

        private void btn_TaskDel_Click(object sender, System.EventArgs e)
        {
            // delid is null when no checkbox was posted; nothing is then deleted and no script is
            // written. Otherwise it is split on commas and each Tid is deleted by its own
            // parameterised command.
            string mydelid = Request.Form ["delid"];
                if (mydelid != null)
                {
                    string[] tmp_del = Regex.Split(mydelid, ",");
                    conn.open();
                    for (int i = 0; i < tmp_del.Length; i++)
                    {
                        SqlCommand SqlC = new SqlCommand("delete from JF_Task where Tid=@Tid", conn.dbconn);
                        SqlC.Parameters.Add("@Tid", tmp_del[i]);
                        SqlC.ExecuteNonQuery();
                    }
                    conn.close();
                    // The current page query value is URL-encoded into the redirect so the list
                    // reopens on the same page.
                    Response.Write("<script>alert('删除成功!点击确定返回');window.location.href='JF_TaskManage.aspx?page=" + HttpUtility.UrlEncode(Request.QueryString["page"]) + "'</script>");
                }
        }
        /// <summary>
        /// Maps stored task keywords to display labels by plain replacement; for example,
        /// "News,Review" becomes "新闻,评论".
        /// </summary>
        public string e2z(string txt)
        {
           return  txt.Replace("News", "新闻").Replace("Review", "评论").Replace("IndexCategory", "栏目首页").Replace("SubCategory", "栏目分页").Replace("SiteIndex", "网站首页").Replace("Subject", "专题").Replace("PrivateJS","自定义JS");
        }
        /// <summary>
        /// Looks up the CategoryName for each comma-separated ID and appends it with a trailing
        /// space, so "3,7" yields both names followed by spaces. It does not open conn itself, so
        /// it needs the connection already open. Any exception, including a missing ID whose null
        /// scalar fails on ToString, is swallowed and the names gathered so far are returned.
        /// </summary>
        public string id2name(string txt)
        {
            string catename = "";
            try
            {
                string[] CategoryList = txt.Split(',');
                for (int j = 0; j < CategoryList.Length;j++ )
                {
                    SqlCommand sqlC0 = new SqlCommand("select CategoryName from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                    sqlC0.Parameters.Add("@CategoryID", CategoryList[j]);
                    catename += sqlC0.ExecuteScalar().ToString () + " ";
                }
            }
            catch
            {
            }
            return catename;
        }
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
            this.btn_taskadd.Click += new System.EventHandler(this.btn_taskadd_Click);
            this.btn_TaskDel.Click += new System.EventHandler(this.btn_TaskDel_Click);
            this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The permission check runs on every request, postbacks included, before any binding.
            inc.ChkPermission("system|taskmanage");
            // Postbacks from the add and delete buttons do not rebind here; those handlers end by
            // writing a script that sends the browser back to this page.
            if (!Page.IsPostBack) this.BindData();
        }
        private void pager_PageChanged(object src,Wuqi.Webdiyer.PageChangedEventArgs e)
        {
            // The new index must be set before BindData, which derives the number of skipped
            // records from CurrentPageIndex.
            pager.CurrentPageIndex = e.NewPageIndex;
            this.BindData();
        }

    }
}
