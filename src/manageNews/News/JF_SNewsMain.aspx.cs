/*
 * Admin page that lists the topic entries (JF_SNews) of one category, given by SpecialtyID in the
 * query, and deletes or rebuilds them. BindData pages through the entries joined with their
 * category's WebPath and FileExt. For each id, del removes the generated file on disk, the link
 * from JF_News and the JF_SNews row. Deletion comes either from action=del on a first load or from
 * the s_exe button with the checked ids in delid, which can instead pass each id to
 * ProCreate.CreateSpecialty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using Wuqi.Webdiyer;

namespace SelnoVex.manageNews.News
{
	public class JF_SNewsMain : System.Web.UI.Page
	{
		public string SpecialtyID;
		protected System.Web.UI.WebControls.Button s_exe;
		protected AspNetPager pager;
		protected Repeater list_snews;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		inc conn;
		public JF_SNewsMain()
		{
			conn=new inc();
		}

		private void BindData() 
		{
			conn.open();

			SqlCommand myComm=new SqlCommand("select a.*,b.WebPath,b.FileExt from JF_SNews a inner join JF_SCategory b on a.SpecialtyID=b.SpecialtyID where a.SpecialtyID=@SpecialtyID order by SpecialtyNewsID desc",conn.dbconn);
			myComm.Parameters.Add("@SpecialtyID",SpecialtyID);
			SqlDataAdapter da0=new SqlDataAdapter(myComm);
			DataSet da1=new DataSet();
			da0.Fill(da1,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"url");
			list_snews.DataSource=da1.Tables["url"] ;
			list_snews.DataBind();
			// Reuses the same command and its @SpecialtyID parameter for the count that drives the
			// pager.
			myComm.CommandText="select count(SpecialtyNewsID) from JF_SNews where SpecialtyID=@SpecialtyID";
			pager.RecordCount=Convert.ToInt32(myComm.ExecuteScalar());
			
			pager.CustomInfoText="记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText+=" 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";
			
			conn.close();
		}
		
		/// <summary>
		/// Takes a comma list of entry ids and expects conn to be open already; null does nothing.
		/// It returns at the first id with no matching row, leaving later ids untouched.
		/// </summary>
		private void del(string id)
		{
			if(id!=null)
			{
				string[] ids=Regex.Split(id,",");
				for(int i=0;i<ids.Length;i++)	 
				{
					SqlCommand myComm=new SqlCommand("select a.FileName,b.FileExt,b.DirPath,b.DirName from JF_SNews a inner join JF_SCategory b on a.SpecialtyID=b.SpecialtyID where a.SpecialtyNewsID=@SpecialtyNewsID",conn.dbconn);
					myComm.Parameters.Add("@SpecialtyNewsID",ids[i]);
					SqlDataReader sdr=myComm.ExecuteReader();
					if(!sdr.Read())
						return;
					string filename=sdr["FileName"].ToString() ;
					string fileext=sdr["FileExt"].ToString() ;
					string dirpath=sdr["DirPath"].ToString() ;
					string dirname=sdr["DirName"].ToString() ;
					sdr.Close();
					try
					{
						// DirPath is joined to DirName with no separator, so it must end in one.
						// Example: D:\web\, topic, 12 and html give D:\web\topic\12.html.
						string path=dirpath+dirname+"\\"+filename+"."+fileext;
						FileInfo fif=new FileInfo(path);
						// File errors are swallowed, so the database rows are still removed when
						// the file cannot be deleted.
						if(fif.Exists)
							fif.Delete();
					}
					catch
					{}
					// Only JF_News rows whose whole SpecialtyNewsID equals this id are reset to
					// '0'.
					SqlCommand myComm3=new SqlCommand("update JF_News set SpecialtyNewsID='0' where SpecialtyNewsID=@SpecialtyNewsID",conn.dbconn);
					myComm3.Parameters.Add("@SpecialtyNewsID",ids[i]);
					myComm3.ExecuteNonQuery();
					SqlCommand myComm2=new SqlCommand("delete from JF_SNews where SpecialtyNewsID=@SpecialtyNewsID",conn.dbconn);
					myComm2.Parameters.Add("@SpecialtyNewsID",ids[i]);
					myComm2.ExecuteNonQuery();
				}
			}
		}

		private void InitializeComponent()
		{    
			this.s_exe.Click += new System.EventHandler(this.s_exe_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			string SpecialtyNewsID=inc.FilterSql(Request["SpecialtyNewsID"],true,false);
			SpecialtyID=inc.FilterSql(Request["SpecialtyID"],true,false);
			s_exe.Attributes["onclick"]="javascript:return Operation();";

			string action=Request["action"];
			if(!Page.IsPostBack)
			{
				conn.open();
				switch (action)
				{
					case "del":
						inc.ChkPermission("subject|del");
						// SpecialtyNewsID from the query may hold one id or a comma list; conn was
						// opened just above, as del requires.
						del(SpecialtyNewsID);
						Response.Write("<script>alert('专题删除成功，点击确定键返回!');window.location.href='JF_SNewsMain.aspx?SpecialtyID=" + SpecialtyID +"'</script>");
						break;
				}
				conn.close();
				BindData();
			}
		}
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			this.pager.CurrentPageIndex =e.NewPageIndex;
			this.BindData();
		}

		private void s_exe_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("subject|update");
			// exe picks the action and delid holds the checked ids, comma separated; nothing
			// happens when delid is absent.
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];
			if(delid!=null)
			{
				string[] ids=Regex.Split(delid,",");
				ProCreate cr=new ProCreate();
				switch (exe)
				{
					case "rewrite":
						// CreateSpecialty is called once per id, and conn is not opened for this
						// branch.
						for(int i=0;i<ids.Length;i++)
							cr.CreateSpecialty(ids[i]);
						Response.Write("<script>alert('专题重写成功! 点击确定返回');window.location.href='JF_SNewsMain.aspx?SpecialtyID=" + SpecialtyID + "'</script>");
						break;
					case "del":
						conn.open();
						del(delid);
						conn.close();
						Response.Write("<script>alert('专题删除成功! 点击确定返回');window.location.href='JF_SNewsMain.aspx?SpecialtyID=" + SpecialtyID + "'</script>");
						break;
				}
			}
		}
	}
}
