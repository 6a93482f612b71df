/*
 * Backs an admin page that edits the home page settings (a template, an output file path and an
 * auto-update flag) kept in the JF_Index table. Page_Load passes "other|index" to
 * inc.ChkPermission on every request and, on first load, fills the form from the first JF_Index
 * row and shows the application's physical path plus "index.html" as a default path. The save
 * button checks that the folder of the entered path exists, then updates or inserts the settings
 * row and closes the connection. It then hands the trimmed path and the template to
 * ProCreate.CreateIndex and reloads the page through a script alert.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SelnoVex.manageNews.News
{
    /// <summary>
    /// JF_Index 的摘要说明。
    /// </summary>
    public class JF_Index : System.Web.UI.Page
    {
        protected inc conn;
        protected System.Web.UI.WebControls.Label d_ip;
        protected System.Web.UI.WebControls.TextBox IndexTemplet;
        protected System.Web.UI.WebControls.TextBox IndexPath;
        protected System.Web.UI.WebControls.Label default_indexpath;
        protected System.Web.UI.WebControls.Button i_modify;
        protected System.Web.UI.WebControls.CheckBox AutoUpdate;
        protected System.Web.UI.WebControls.Label chkmsg;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;

        public JF_Index()
        {
            conn = new inc();
        }

        private void i_modify_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The folder is the text before the last slash or backslash, so
                // "D:\site\index.html" is checked as "D:\site". A path with no separator, or an
                // empty box, makes LastIndexOfAny return -1, so Substring throws and the catch
                // below shows the path alert.
                if (System.IO.Directory.Exists(IndexPath.Text.Substring(0, IndexPath.Text.LastIndexOfAny("\\/".ToCharArray()))))
                {
                    conn.open();
                    SqlCommand cmd_count = new SqlCommand("select count(id) from JF_Index", conn.dbconn);
                    // The UPDATE has no WHERE clause, so the table is kept as one settings row:
                    // existing rows are overwritten, and a row is inserted only when the table is
                    // empty.
                    if ((int)cmd_count.ExecuteScalar() > 0)
                    {
                        SqlCommand cmd = new SqlCommand("update JF_Index set IndexTemplet=@IndexTemplet,IndexPath=@IndexPath,AutoUpdate=@AutoUpdate", conn.dbconn);
                        cmd.Parameters.Add("@IndexTemplet", IndexTemplet.Text);
                        cmd.Parameters.Add("@IndexPath", IndexPath.Text.Trim());
                        cmd.Parameters.Add("@AutoUpdate", AutoUpdate.Checked);
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        SqlCommand cmd = new SqlCommand("insert into JF_Index(IndexTemplet,IndexPath,AutoUpdate)values(@IndexTemplet,@IndexPath,@AutoUpdate)", conn.dbconn);
                        cmd.Parameters.Add("@IndexTemplet", IndexTemplet.Text);
                        cmd.Parameters.Add("@IndexPath", IndexPath.Text.Trim());
                        cmd.Parameters.Add("@AutoUpdate", AutoUpdate.Checked);
                        cmd.ExecuteNonQuery();
                    }
                    conn.close();

                    // This runs only after the settings are saved and the connection is closed.
                    ProCreate cd = new ProCreate();
                    cd.CreateIndex(IndexPath.Text.Trim(), IndexTemplet.Text);
                    cd.Dispose();
                    Response.Write ("<script>alert('首页模板修改成功!\\n首页更新成功!\\n\\n点击确定返回');window.location.href='JF_Index.aspx'</script>");
                }
                else
                {
                    chkmsg.Visible = true;
                    chkmsg.Text = "路径不存在，请重新填写";
                }
            }
            catch (Exception ex)
            {
                // Any failure in the try, including database or CreateIndex errors, lands here
                // with the same path alert.
                Response.Write("<script>alert('路径填写有误,请重新填写！');</script>");
            }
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
            this.i_modify.Click += new System.EventHandler(this.i_modify_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            i_modify.Attributes["onclick"] = "javascript:return chkIndex();";
            inc.ChkPermission("other|index");
            // Load runs before the click handler, so the message is hidden on every request and
            // shown again only when the save handler finds no folder.
            chkmsg.Visible = false;
            if (!this.IsPostBack)
            {
                d_ip.Text = Request.PhysicalApplicationPath;
                default_indexpath.Text = d_ip.Text + "index.html";
                conn.open();
                SqlDataReader dr_index = new SqlCommand("select * from JF_Index", conn.dbconn).ExecuteReader();
                if (dr_index.Read())
                {
                    IndexTemplet.Text = dr_index["IndexTemplet"].ToString();
                    IndexPath.Text = dr_index["IndexPath"].ToString();
                    // A NULL AutoUpdate value would make this cast throw.
                    AutoUpdate.Checked = (bool)dr_index["AutoUpdate"];
                }
                dr_index.Close();
                conn.close();
            }
        }
    }
}
