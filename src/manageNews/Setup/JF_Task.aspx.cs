/*
 * Runs the scheduled jobs stored in JF_Task. Every load of the page reads all task rows and keeps
 * those whose TaskTime equals the current hour. For each keyword found in a kept row's TaskType,
 * it calls the matching ProCreate method with IDs read from the database. Within a row the keyword
 * blocks run in a fixed order: site index, private JS, subject, news, review, category index, then
 * subcategory. The news, review and category blocks share one pattern: split TaskCategoryID on
 * commas, look up each category's parent, and build a parent,child key before acting on it.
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

namespace SelnoVex.manageNews.Setup
{
    public class JF_Task : System.Web.UI.Page
    {
        /// <summary>
        /// Created once per page instance; every generation call in Page_Load and UpIndex goes
        /// through this one object.
        /// </summary>
        ProCreate cd;
        /// <summary>
        /// Shared connection wrapper; each block below calls open before issuing commands on
        /// conn.dbconn and close after them.
        /// </summary>
        inc conn;
        public JF_Task()
        {
            cd = new ProCreate();
            conn = new inc();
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
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
        private void Page_Load(object sender, System.EventArgs e)
        {
            conn.open();
            string Action = Request.QueryString["Action"];
            string CategoryID = inc.FilterSql(Request.QueryString["CategoryID"],false,false);
            string CategoryName = Request.QueryString["CategoryName"];
            string TaskType = "";
            string TaskTime = "";
            string TaskCategoryID = "";
            // All task rows are loaded into a DataSet up front, so no reader stays open on
            // conn.dbconn while the per-task commands and readers below run on the same
            // connection.
            SqlDataAdapter reg = new SqlDataAdapter("select TaskType,TaskTime,TaskCategoryID from JF_Task", conn.dbconn);
            DataSet mydataset = new DataSet();
            reg.Fill(mydataset);
            for (int i = 0; i < mydataset.Tables[0].Rows.Count; i++)
            {
                    TaskType = mydataset.Tables[0].Rows[i]["TaskType"].ToString();
                    TaskTime =mydataset.Tables[0].Rows[i]["TaskTime"].ToString();
                    TaskCategoryID=mydataset.Tables[0].Rows[i]["TaskCategoryID"].ToString();
                    // TaskTime is compared as text with the two-digit 24-hour clock, so at 09:40
                    // only a stored "09" matches, not "9". A matching task fires on every load of
                    // the page during that hour.
                    if (DateTime.Now.ToString("HH") == TaskTime)
                    {
                        // Keywords are found by case-insensitive substring, so a TaskType such as
                        // "News,Review" triggers both the news and the review blocks for the same
                        // row.
                        if (TaskType.ToLower().IndexOf("siteindex") != -1) this.UpIndex();
                        if (TaskType.ToLower().IndexOf("privatejs") != -1)
                        {
                            conn.open();
                            SqlCommand sqlC = new SqlCommand("select PrivateJSDirPath from JF_Setup", conn.dbconn);
                            // Reads the output directory from JF_Setup; if that table is empty,
                            // ExecuteScalar returns null and the ToString call throws.
                            string dpath = sqlC.ExecuteScalar().ToString();
                            SqlDataReader rs2 = new SqlCommand("select JSFileName,JSContent from JF_PrivateJS", conn.dbconn).ExecuteReader();
                            while (rs2.Read())
                            {
                                // Each JF_PrivateJS row gives one path, passed with that row's
                                // JSContent; for example, a directory of D:\js and a JSFileName of
                                // top give D:\js\top.js.
                                string truepath = dpath + "\\" + rs2[0].ToString() + ".js";
                                cd.CreatePrivateJS(truepath, rs2[1].ToString());
                            }
                            rs2.Close();
                            conn.close();
                        }
                       
                        //生成专题
                        if (TaskType.ToLower().IndexOf("subject") != -1)
                        {
                            conn.open();
                            // Every SpecialtyNewsID in JF_SNews is passed on; this block does not
                            // read TaskCategoryID.
                            SqlDataReader rs = new SqlCommand("select SpecialtyNewsID from JF_SNews", conn.dbconn).ExecuteReader();
                            while (rs.Read()) cd.CreateSpecialty(rs[0].ToString());
                            rs.Close();
                            conn.close();
                        }
                        //生成新闻
                        if (TaskType.ToLower().IndexOf("news") != -1)//生成指定栏目 内容页
                        {
                            // TaskCategoryID holds a comma-separated list such as "3,7", and each
                            // entry is handled on its own.
                            string[] CategoryList = TaskCategoryID.Split(',');
                            conn.open();
                            for (int j = 0; j < CategoryList.Length; j++)
                            {
                                string cateid = CategoryList[j];
                                SqlCommand PaSql = new SqlCommand("select CategoryParent from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                                PaSql.Parameters.Add("@CategoryID", cateid);
                                // ExecuteScalar returns null when no JF_Category row has this ID,
                                // so unknown IDs are skipped.
                                if (PaSql.ExecuteScalar() == null) continue;
                                // A non-zero parent is prefixed to the ID: parent 2 and category 7
                                // give "2,7", while a top-level category whose parent is 0 stays
                                // "7".
                                if (PaSql.ExecuteScalar().ToString() != "0") cateid = PaSql.ExecuteScalar().ToString() + "," + cateid;
                                // CategoryID is matched against the whole key built above, so only
                                // rows holding exactly that string are found, and only those with
                                // isdel=0 and auditing=1.
                                SqlCommand sqlC0 = new SqlCommand("select NewsID from JF_News where isdel=0 and auditing=1 and CategoryID=@CategoryID", conn.dbconn);
                                sqlC0.Parameters.Add("@CategoryID",cateid);
                                SqlDataReader rs4 = sqlC0.ExecuteReader();
                                while (rs4.Read()) cd.CreateNews(rs4[0].ToString());
                                rs4.Close();
                            }
                            conn.close();
                        }
                        //生成评论
                        if (TaskType.ToLower().IndexOf("review") != -1)//生成指定栏目 评论
                        {
                            // Builds the same category key and applies the same news filter as the
                            // news block, but passes each NewsID to both AddReview and
                            // AddReviewJS, in that order.
                            string[] CategoryList = TaskCategoryID.Split(',');
                            conn.open();
                            for (int j = 0; j < CategoryList.Length; j++)
                            {
                                string cateid = CategoryList[j];
                                SqlCommand PaSql = new SqlCommand ("select CategoryParent from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                                PaSql.Parameters.Add("@CategoryID", cateid);
                                if (PaSql.ExecuteScalar() == null) continue;
                                if (PaSql.ExecuteScalar().ToString() != "0") cateid = PaSql.ExecuteScalar().ToString() + "," + cateid;
                                SqlCommand sqlC = new SqlCommand("select NewsID from JF_News where isdel=0 and auditing=1 and CategoryID=@CategoryID", conn.dbconn);
                                sqlC.Parameters.Add("@CategoryID", cateid);
                                SqlDataReader rs3 = sqlC.ExecuteReader();
                                while (rs3.Read())
                                {
                                    cd.AddReview(rs3[0].ToString());
                                    cd.AddReviewJS(rs3[0].ToString());
                                }
                                rs3.Close();
                            }
                            conn.close();
                        }//生成新闻评论结束
                        //生成栏目
                        if (TaskType.ToLower().IndexOf("indexcategory") != -1)//生成栏目首页
                        {
                            string[] CategoryList = TaskCategoryID.Split(',');
                            conn.open();
                            for (int i2 = 0; i2 < CategoryList.Length; i2++)
                            {
                                string cateid = CategoryList[i2];
                                SqlCommand PaSql = new SqlCommand("select CategoryParent from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                                PaSql.Parameters.Add("@CategoryID", cateid);
                                if (PaSql.ExecuteScalar() == null) continue;
                                if (PaSql.ExecuteScalar().ToString() != "0") cateid = PaSql.ExecuteScalar().ToString() + "," + cateid;
                                // The key built as in the news block goes to GetCategoryPro with
                                // mode 1; the subcategory block below passes the same key with
                                // mode 2.
                                cd.GetCategoryPro(cateid, 1);
                            }
                            conn.close();
                        }
                        if (TaskType.ToLower().IndexOf("subcategory") != -1)//不包含首页
                        {
                            string[] CategoryList = TaskCategoryID.Split(',');
                            conn.open();
                            for (int i2 = 0; i2 < CategoryList.Length; i2++)
                            {
                                string cateid = CategoryList[i2];
                                SqlCommand PaSql = new SqlCommand("select CategoryParent from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                                PaSql.Parameters.Add("@CategoryID", cateid);
                                if (PaSql.ExecuteScalar() == null) continue;
                                if (PaSql.ExecuteScalar().ToString() != "0") cateid = PaSql.ExecuteScalar().ToString() + "," + cateid;
                                cd.GetCategoryPro(cateid, 2);
                            }
                            conn.close();
                        }
                    }
                }
            // Runs once after every task row has been examined, whether or not any task fired.
            cd.Dispose();
            conn.close();
        }
        /// <summary>
        /// Uses only the first JF_Index row, passing its IndexPath and IndexTemplet to CreateIndex.
        /// Any exception is handed to inc.Err and the method returns, so Page_Load goes on to the
        /// remaining keyword checks.
        /// </summary>
        private void UpIndex()
        {
            try
            {
                conn.open();
                SqlCommand sqlc = new SqlCommand("select IndexPath,IndexTemplet from JF_Index", conn.dbconn);
                SqlDataReader rs = sqlc.ExecuteReader();
                // An empty JF_Index simply skips the call.
                if (rs.Read()) cd.CreateIndex(rs[0].ToString(), rs[1].ToString());
                cd.Dispose();
                rs.Close();
                conn.close();
            }
            catch (Exception e)
            {
                inc.Err(e);
            }
        }

        private void UpPage(string Action, string CategoryID)
        {
            switch (Action)
            {
                case "UpCatIndex"://生成栏目页
                    cd.GetCategoryPro(CategoryID, 1);
                    break;
                case "UpCatSub"://生成栏目分页
                    cd.GetCategoryPro(CategoryID, 2);
                    break;
                case "UpCatAll"://生成栏目页和分页
                    cd.GetCategoryPro(CategoryID, 3);
                    break;
            }
            cd.Dispose();
        }
    }
}
