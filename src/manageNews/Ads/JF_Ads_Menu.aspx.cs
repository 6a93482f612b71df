/*
 * Builds the text of JavaScript calls in treetxt, one folderTree.add call per JF_AdsCategory row,
 * in descending category id order. Each call adds a node under parent 3 that opens
 * JF_AdsManage.aspx for that category in the 'main' frame. ScriptText escapes database values
 * before they are placed inside single-quoted script strings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.Ads
{
	/// <summary>
	/// JF_Ads_Menu的摘要说明。
	/// </summary>
	public class JF_Ads_Menu : System.Web.UI.Page
	{
		inc conn = new inc();
		public string treetxt;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				conn.open();
				//广告类型
				SqlCommand cmd=new SqlCommand("select * from JF_AdsCategory order by AdsCategoryID desc",conn.dbconn);
				SqlDataAdapter adapter=new SqlDataAdapter(cmd);
				DataSet ds=new DataSet();
				adapter.Fill(ds);
				for (int i=0;i<ds.Tables[0].Rows.Count;i++)
				{
					// The node id is string concatenation, not addition: category 12 becomes "12"
					// followed by "6", so the node id is 126.
					treetxt=treetxt+"folderTree.add("+ds.Tables[0].Rows[i]["AdsCategoryID"] + 6 + ", 3, '" + ScriptText(ds.Tables[0].Rows[i]["CategoryName"]) + "','JF_AdsManage.aspx?AdsCategoryID=" + ScriptText(ds.Tables[0].Rows[i]["AdsCategoryID"]) + "','','main','../images/Tree/images/default.url.gif');\n" ;
				}
				conn.close();
			}
}

		private static string ScriptText(object value)
		{
			string text=HttpUtility.HtmlEncode(Convert.ToString(value));
			StringBuilder sb=new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (c=='\\' || c=='\'' || c=='"' || c=='<' || c=='>' || c=='&' || c<' ' || c=='\u2028' || c=='\u2029')
					sb.AppendFormat("\\u{0:x4}",(int)c);
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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
	}
}
