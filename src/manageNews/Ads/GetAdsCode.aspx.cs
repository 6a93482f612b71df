/*
 * Fills a drop-down with every ad category, and each item's value is an IFRAME snippet that embeds
 * showad.aspx for that category at its stored width and height. Choosing an item passes the code
 * box and the snippet to the client-side drop2text function. The list is rebuilt on every request.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace SelnoVex.manageNews.Ads
{
	public class JF_GetAdsCode : System.Web.UI.Page
	{
		protected DropDownList category;
		protected TextBox code;
		protected Label Title;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		private inc conn;

		public JF_GetAdsCode()
		{
			conn = new inc();
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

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
		#endregion
						
		private void Page_Load(object sender, System.EventArgs e)
		{
			conn.open();
			category.Attributes["onchange"] = "drop2text(code,this.options[this.selectedIndex].value)";
			// The address uses the current host and application path, so the snippet points back
			// at this site's showad.aspx.
			string showad = "http://" + Request.Url.Host + Request.ApplicationPath + "/showad.aspx";
			SqlDataAdapter adp=new SqlDataAdapter("select CategoryName,Width,Height,AdsCategoryID from JF_AdsCategory order by AdsCategoryID desc",conn.dbconn);
			DataSet ds=new DataSet();
			adp.Fill(ds);
			// The placeholder comes first with an empty value, and the categories follow from the
			// highest AdsCategoryID down.
			category.Items.Add(new ListItem("请选择类别名",""));
			for(int i=0;i<ds.Tables[0].Rows.Count;i++)
			{
				// For a row with AdsCategoryID 5, Width 468 and Height 60, the value ends
				// "?AdsCategoryID=5' width=468 height=60></IFRAME>".
				category.Items.Add(new ListItem(ds.Tables[0].Rows[i]["CategoryName"].ToString(),"<IFRAME marginHeight=0 marginWidth=0 noResize scrolling=no frameBorder=0 src='"+showad+"?AdsCategoryID="+ds.Tables[0].Rows[i]["AdsCategoryID"]+"' width="+ds.Tables[0].Rows[i]["Width"]+" height="+ds.Tables[0].Rows[i]["Height"]+"></IFRAME>"));
			}
			conn.close();
		}
	}
}
