/*
 * Loads one advertisement row by its ID into edit fields, and on submit writes the edited fields
 * back to the same row. Page_Load runs on every request: it resolves the ID from the request and
 * attaches digit-only filters to the size boxes. It fills the boxes only on the first request, so
 * the values the user typed are still there when the click handler reads them. After the update
 * the handler closes this popup and reloads the window that opened it.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.Ads
{
	public class JF_EditAds : System.Web.UI.Page
	{
		protected TextBox AdsName,Height,Width,MediaUrl,ObjUrl,Remark;
		private inc conn;
        public string AdsID;
		protected System.Web.UI.WebControls.Button Ads_modify;
		protected System.Web.UI.WebControls.RadioButtonList AdsType;

		public JF_EditAds()
		{
			conn = new inc();
		}

		private void InitializeComponent()
		{
			this.Ads_modify.Click += new System.EventHandler(this.Ads_modify_Click);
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
			// The keyup and paste handlers remove every non-digit in the browser, so typing "12px"
			// leaves "12" before the value is posted.
			Height.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')";
			Height.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			Width.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')";
			Width.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			inc.ChkPermission("ads|modify");
            // The ID is taken from the request on every load, including the postback, because the
            // click handler's update reads this field.
            AdsID = inc.FilterSql(Request["AdsID"],true,true);
			if (!Page.IsPostBack)
			{
				conn.open();
				SqlCommand comm=new SqlCommand("select * from JF_Ads where AdsID=@AdsID",conn.dbconn);
                comm.Parameters.Add("@AdsID", AdsID);
				SqlDataReader dr=comm.ExecuteReader();
				// If no row matches, the controls keep their markup defaults.
				if (dr.Read())
				{
					AdsName.Text=dr["AdsName"].ToString();
					Height.Text=dr["Height"].ToString();
					Width.Text=dr["Width"].ToString();
					MediaUrl.Text=dr["MediaUrl"].ToString();
					ObjUrl.Text=dr["ObjUrl"].ToString();
					Remark.Text=dr["Remark"].ToString();
					AdsType.SelectedValue=dr["AdsType"].ToString();
				}
				dr.Close();
				conn.close();
			}
		}

		private void Ads_modify_Click(object sender, System.EventArgs e)
		{
			// These locals shadow the controls of the same names; Width and Height go to their
			// parameters as strings, not numbers.
			string AdsName=this.AdsName.Text;
			string AdsType=this.AdsType.SelectedValue;
			string MediaUrl=this.MediaUrl.Text;
			string ObjUrl=this.ObjUrl.Text;
			string Remark=this.Remark.Text;
			string Width=this.Width.Text;
			string Height=this.Height.Text;
			conn.open();
			SqlCommand comm = new SqlCommand("update JF_Ads set AdsName=@AdsName,AdsType=@AdsType,Height=@Height,Width=@Width,MediaUrl=@MediaUrl,ObjUrl=@ObjUrl,Remark=@Remark where AdsID=@AdsID",conn.dbconn);
			comm.Parameters.Add("@AdsName", AdsName);
			comm.Parameters.Add("@AdsType", AdsType);
			comm.Parameters.Add("@Height", Height);
			comm.Parameters.Add("@Width", Width);
			comm.Parameters.Add("@MediaUrl", MediaUrl);
			comm.Parameters.Add("@ObjUrl", ObjUrl);
			comm.Parameters.Add("@Remark", Remark);
			comm.Parameters.Add("@AdsID", AdsID);
			comm.ExecuteNonQuery();
			conn.close();
			// The script shows an alert, reloads the opener window so it reflects the change, and
			// closes this popup.
			Response.Write("<script>alert('操作成功!点击确定键关闭窗口');opener.window.location.reload();window.close();</script>");
		}
	}
}
