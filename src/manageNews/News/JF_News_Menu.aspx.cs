/*
 * Builds a folder tree for the news admin as a block of JavaScript folderTree.add(...) calls in
 * treetxt, only on the first (non-postback) request. Page_Load opens the shared connection and
 * reads the current user's admin flag and category list. It widens that list with each category's
 * parent chain, emits one node per visible category, then adds the fixed tool and specialty nodes
 * that the user's permissions allow, and finally the specialty list. ChkPermission runs on the
 * same connection, so it may only be called between conn.open() and conn.close() in Page_Load.
 * Node numbers are split into ranges: fixed nodes use 1 to 10, specialties SpecialtyID + 11 and
 * categories CategoryID + 100.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.News
{
	public class JF_News_Menu : System.Web.UI.Page
	{
		inc conn=new inc();
		DataClass dc=new DataClass();

	#region 权限检测
	/// <summary>
	/// Looks up the user whose name inc.GetUserCookies returns for UserName, or an empty string
	/// when that is null. An admin is granted at once. Otherwise the permission text must occur
	/// somewhere in SystemSet as a plain substring, and a user with no row is refused. Example: a
	/// SystemSet of "system|stat,news|today" passes "news|today" but fails "system|Templet".
	/// </summary>
	private bool ChkPermission (string PermissionStr)
	{
		SqlCommand usql=new SqlCommand("select IsAdmin,CategoryID,SystemSet From JF_User where UserName=@UserName",conn.dbconn);
		usql.Parameters.Add("@UserName",inc.GetUserCookies("UserName",Request.RawUrl) ?? "");
		SqlDataReader sdr=usql.ExecuteReader();
		if (sdr.Read())
		{
			string rs=sdr["SystemSet"].ToString();
			string ss=sdr["CategoryID"].ToString();
			// An admin skips the SystemSet test and falls through to the final return true.
			if (sdr.GetBoolean(0)==true)
			{}
			else
			{
				// Closed before the early return so the shared connection is free for the next
				// command.
				sdr.Close();
				if(rs.IndexOf(PermissionStr)==-1)
					return false;
			}
		}
		else
		{
			sdr.Close();
			return false;
		}
		sdr.Close();
		return true;
	}
	#endregion

	/// <summary>
	/// Collects the generated script lines, each ending in \r\n. On postbacks nothing is appended,
	/// so it stays the empty string set in the constructor.
	/// </summary>
	public string treetxt;
	public JF_News_Menu()
	{
		treetxt="";
	}

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Everything from here to conn.close() runs only on the first request for the page.
			if (!this.Page.IsPostBack) 
			{	//1、添加子栏目
				conn.open();
				bool tAd=false;
				string tg="";
				//获得管理员类别
				SqlCommand usql = new SqlCommand("select IsAdmin,CategoryID From JF_User where UserName=@UserName", conn.dbconn);
				usql.Parameters.Add("@UserName", inc.GetUserCookies("UserName", Request.RawUrl) ?? "");
				SqlDataReader u = usql.ExecuteReader();
				if(u.Read())
				{
					// tg starts as the user's CategoryID column, a comma-separated list of
					// category ids. With no matching user, tg stays "" and tAd stays false, so
					// only permission-based nodes can appear.
					tg=u[1].ToString();
					tAd=bool.Parse(u[0].ToString());
				}
				u.Close();
                string[] pe = tg.Split(',');

            //这里循环子栏目,加入需符合新闻管理员
            for (int j = 0; j < pe.Length; j++ )
            {
                // Each assigned category's CategoryParent is appended to tg, so its ancestors also
                // pass the visibility filter and the tree can show the path down to it. Example:
                // tg "5", where category 5 has CategoryParent "1,3", becomes "5,1,3". A missing
                // row makes ExecuteScalar return null, and the exception that follows is swallowed
                // by the empty catch.
                SqlCommand sql = new SqlCommand("select CategoryParent from JF_Category where CategoryID=@CategoryID", conn.dbconn);
                sql.Parameters.Add("@CategoryID", pe[j]);
                try
                {
                    if (sql.ExecuteScalar().ToString() != "0")
                        tg += "," + sql.ExecuteScalar().ToString();
                }
                catch
                {

                }
            }
            // Split only after the loop, so the appended parents are included in the exact string
            // matching below.
            string[] tgs = tg.Split(',');
            //读数据
            DataSet ds = dc.GetDataSet("select CategoryID,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders", conn.dbconn);
            // Nodes are added in query order: CategoryRoot descending, then orders.
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // An admin sees every category. Other users see only categories whose id string
                // equals an entry of tgs.
                if (tAd)
                {
                    string TPrt = "-1";
                    string T1 = ds.Tables[0].Rows[i]["CategoryID"].ToString();
                    string T2 = ds.Tables[0].Rows[i]["CategoryName"].ToString();
                    // CategoryParent is either "0" for a top-level category or a comma-separated
                    // chain whose last entry is the direct parent. Example: CategoryID 7 with
                    // CategoryParent "2,4" becomes node 107 under node 104 and links to
                    // JF_News_Main.aspx?CategoryID=2,4,7. A top-level category 7 becomes node 107
                    // under -1 and links with CategoryID=7.
                    if (ds.Tables[0].Rows[i]["CategoryParent"].ToString() != "0")
                    {
                        string[] strs = ds.Tables[0].Rows[i]["CategoryParent"].ToString().Split(',');
                        TPrt = (System.Convert.ToInt16(strs[strs.Length - 1]) + 100).ToString();
                        T1 = ds.Tables[0].Rows[i]["CategoryParent"].ToString() + "," + T1;
                    }
                    // The name is HTML-encoded and then JavaScript-string-encoded because it sits
                    // inside a single-quoted JS literal whose text is shown as markup. In the URL
                    // it is URL-encoded instead.
                    treetxt += "folderTree.add(" + (System.Convert.ToInt16(ds.Tables[0].Rows[i]["CategoryID"]) + 100) + ", " + TPrt + ", '" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(T2)) + "', 'JF_News_Main.aspx?CategoryID=" + T1 + "&CategoryName=" + HttpUtility.UrlEncode(T2) + "','','main');\r\n";
                }
                else
                {
                    bool Ty = false;
                    string TPrt = "-1";
                    string T1 = ds.Tables[0].Rows[i]["CategoryID"].ToString();
                    string T2 = ds.Tables[0].Rows[i]["CategoryName"].ToString();
                    // Linear scan of tgs; Ty records that this category is visible to the user.
                    for (int i1 = 0; i1 < tgs.Length; i1++)
                        if (T1 == tgs[i1])
                        { Ty = true; break; }
                    if (Ty)
                    {
                        // Same parent-node and path derivation as the admin branch.
                        if (ds.Tables[0].Rows[i]["CategoryParent"].ToString() != "0")
                        {
                            string[] strs = ds.Tables[0].Rows[i]["CategoryParent"].ToString().Split(',');
                            TPrt = (System.Convert.ToInt16(strs[strs.Length - 1]) + 100).ToString();
                            T1 = ds.Tables[0].Rows[i]["CategoryParent"].ToString() + "," + T1;
                        }
                        treetxt += "folderTree.add(" + (System.Convert.ToInt16(ds.Tables[0].Rows[i]["CategoryID"]) + 100) + ", " + TPrt + ", '" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(T2)) + "', 'JF_News_Main.aspx?CategoryID=" + T1 + "&CategoryName=" + HttpUtility.UrlEncode(T2) + "','','main');\r\n";
                    }
                }

            }
            //2、添加其他链接
            if (tAd)
            {
                // Admins get both fixed groups without any check: node 10 with category management
                // (node 9) beneath it, and node 1 with children 2 to 8.
                treetxt += "folderTree.add(10, -1, '<font color=red><b>专题管理</b></font>', 'javascript:','','main');\r\n";
                treetxt += "folderTree.add(9, 10, '类别管理', 'JF_SCategory.aspx','','main','');\r\n";
                treetxt += "folderTree.add(1, -1, '<font color=green><b>辅助工具</b></font>', 'javascript:','','main');\r\n";
                treetxt += "folderTree.add(2, 1, '修改模板', '../Other/JF_ModifyTemplet.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(3, 1, '自定义JS', '../Other/JF_PrivateJS.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(4, 1, '新闻统计', '../Other/JF_Stat.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(8, 1, '刷新新闻', '../Setup/JF_RefurNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(5, 1, '今日更新的新闻', 'JF_TodayNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(6, 1, '今日未审核新闻', 'JF_TodayNotAuditNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                treetxt += "folderTree.add(7, 1, '所有未审核新闻', 'JF_AllNotAuditNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
            }
            else
            {

                // The tools folder, node 1, is emitted only when at least one of its seven child
                // permissions holds, and each child is then checked again on its own. Every
                // ChkPermission call runs a fresh user query.
                if (ChkPermission("system|Templet") || ChkPermission("system|privatejs") || ChkPermission("system|stat") || ChkPermission("system|refurbish") || ChkPermission("news|today") || ChkPermission("news|todaynotauditing") || ChkPermission("news|allauditing"))
                {
                    treetxt += "folderTree.add(1, -1, '<font color=green><b>辅助工具</b></font>', 'javascript:','','main');\r\n";
                    if (ChkPermission("system|Templet"))
                        treetxt += "folderTree.add(2, 1, '修改模板', '../Other/JF_ModifyTemplet.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                    if (ChkPermission("system|privatejs"))
                        treetxt += "folderTree.add(3, 1, '自定义JS', '../Other/JF_PrivateJS.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                    if (ChkPermission("system|stat"))
                        treetxt += "folderTree.add(4, 1, '新闻统计', '../Other/JF_Stat.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                    if (ChkPermission("system|refurbish"))
                        treetxt += "folderTree.add(8, 1, '刷新新闻', '../Setup/JF_RefurNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";

                    if (ChkPermission("news|today"))
                        treetxt += "folderTree.add(5, 1, '今日更新的新闻', 'JF_TodayNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                    if (ChkPermission("news|todaynotauditing"))
                        treetxt += "folderTree.add(6, 1, '今日未审核新闻', 'JF_TodayNotAuditNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                    if (ChkPermission("news|allauditing"))
                        treetxt += "folderTree.add(7, 1, '所有未审核新闻', 'JF_AllNotAuditNews.aspx','','main','../images/Tree/images/default.url.gif');\r\n";
                }
                // Any of the seven specialty permissions adds folder node 10. Its
                // category-management child, node 9, needs one of the three category-specialty
                // permissions.
                if (ChkPermission("specialty|addspecialty") || ChkPermission("specialty|modifyspecialty") || ChkPermission("specialty|delspecialty") || ChkPermission("specialty|updatespecialty") || ChkPermission("specialty|addcategoryspecialty") || ChkPermission("specialty|modifycategoryspecialty") || ChkPermission("specialty|delcategoryspecialty"))
                {
                    treetxt += "folderTree.add(10, -1, '<font color=red><b>专题管理</b></font>', 'javascript:','','main');\r\n";
                    if (ChkPermission("specialty|addcategoryspecialty") || ChkPermission("specialty|modifycategoryspecialty") || ChkPermission("specialty|delcategoryspecialty"))
                        treetxt += "folderTree.add(9, 10, '类别管理', 'JF_SCategory.aspx','','main','');\r\n";
                }
            }

            //3、添加专题
            if (ChkPermission("specialty|addspecialty") || ChkPermission("specialty|modifyspecialty") || ChkPermission("specialty|delspecialty") || ChkPermission("specialty|updatespecialty"))
            {
                // Specialty nodes hang under node 10. That node exists in every case that reaches
                // here: admins get it above, and the block above also tests these four
                // permissions.
                DataSet ds2 = dc.GetDataSet("select SpecialtyID,SpecialtyName from JF_SCategory order by SpecialtyID desc", conn.dbconn);
                for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
                {
                    string TPrt = "10";
                    // Node id is SpecialtyID + 11; for example, SpecialtyID 3 becomes node 14
                    // under 10. The link carries the raw SpecialtyID and the URL-encoded name.
                    string T1 = (System.Convert.ToInt16(ds2.Tables[0].Rows[i]["SpecialtyID"]) + 11).ToString();
                    string T2 = ds2.Tables[0].Rows[i]["SpecialtyName"].ToString();
                    treetxt += "folderTree.add(" + T1 + ", " + TPrt + ", '" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(T2)) + "', 'JF_SNewsMain.aspx?SpecialtyID=" + ds2.Tables[0].Rows[i]["SpecialtyID"] + "&SpecialtyName=" + HttpUtility.UrlEncode(T2) + "','','main','../images/Tree/images/default.url.gif');\r\n";
                }
            }
			// Closes the connection opened at the start of the first-load branch, after the last
			// ChkPermission call that needs it.
			conn.close();
			}
		}
	}
}
