/*
 * Manages the news recycle bin: JF_News rows with isdel=1 are listed page by page, and selected
 * items are either restored or removed for good. On first load Page_Load stores the bin's row
 * count in the pager and calls BindData, which fetches the current page through the sp_jfpage
 * procedure. Page changes set the new index and bind again. n_exe_Click reads the posted action
 * and the comma-separated ids. It restores by regenerating output and clearing isdel, or deletes
 * the generated files, the news row and its reviews.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.IO;

namespace SelnoVex.manageNews.News
{
	public class JF_Recycle : System.Web.UI.Page
	{
		protected inc conn;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Repeater list_delnews;
		protected System.Web.UI.WebControls.Button n_exe;
		protected Wuqi.Webdiyer.AspNetPager pager;

		#region 变量
		public string NewsID;
		#endregion

		public JF_Recycle()
		{
			conn=new inc();
		}


		#region 绑定数据
		/// <summary>
		/// Binds one page. sp_jfpage receives the table, key, column list (including a per-news
		/// review-count subquery), the filter isdel=1, the sort, and the pager's page index and
		/// size. The first result table feeds the repeater. Any exception is passed to inc.Err.
		/// </summary>
		private void BindData()
		{		
			try
			{
				conn.open();
				//对于使用存储过程的分页
				SqlDataAdapter sda = new SqlDataAdapter("sp_jfpage",conn.dbconn);
				sda.SelectCommand.CommandType=CommandType.StoredProcedure;
				sda.SelectCommand.Parameters.Add("@Tables","JF_News");
				sda.SelectCommand.Parameters.Add("@PrimaryKey","NewsID");
				sda.SelectCommand.Parameters.Add("@Fields","Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,(select count(newsid) from JF_Review b where a.NewsID=b.NewsID) as ReviewCount,InputUser");
				sda.SelectCommand.Parameters.Add("@Filter","isdel=1");
				sda.SelectCommand.Parameters.Add("@Sort","NewsID desc");
				sda.SelectCommand.Parameters.Add("@pageindex",pager.CurrentPageIndex);
				sda.SelectCommand.Parameters.Add("@pagesize",pager.PageSize);
				DataSet ds=new DataSet();
				sda.Fill(ds);
				list_delnews.DataSource=ds.Tables[0];
				list_delnews.DataBind();
				sda.Dispose();

				// The info text shows total records, page count and current page, all taken from
				// the pager.
				pager.CustomInfoText="总数：<font color=\"blue\"><b>"+pager.RecordCount.ToString()+"</b></font>";
				//  分页后显示：总数、总页数、当前页
				pager.CustomInfoText=pager.CustomInfoText+" 总页数：<font color=\"blue\"><b>"+pager.PageCount.ToString()+"</b></font>";
				pager.CustomInfoText=pager.CustomInfoText+" 当前页：<font color=\"red\"><b>"+pager.CurrentPageIndex.ToString()+"</b></font>";
                conn.close();
			}
			catch (Exception e)
			{
				inc.Err(e);
			}
		}
		#endregion

		#region 撤消操作
		/// <summary>
		/// The posted field exe chooses the action: "resume" or "del", while any other value only
		/// opens and closes the connection. delid holds the ids split on commas, and nothing
		/// happens when delid is absent.
		/// </summary>
		private void n_exe_Click(object sender, System.EventArgs e)
		{
			string exe=Request.Form["exe"];
			string delid=Request.Form["delid"];//获取批量操作的ID
			if(delid != null )
			{
				string[] dels=Regex.Split(delid,",");
				conn.open();
				switch(exe)
				{case "resume":
				ProCreate pc=new ProCreate();
				//还原操作
				for(int i=0;i<dels.Length;i++)
				{
					//评论生成
					pc.AddReview(dels[i]);
					//新闻生成
					pc.CreateNews(dels[i]);
					// After the item's reviews and news page are regenerated, isdel is set to 0 so
					// it drops out of the bin listing.
					SqlCommand sql2=new SqlCommand("update JF_News set isdel=0 where NewsID=@NewsID",conn.dbconn);
					sql2.Parameters.Add("@NewsID",dels[i]);
					sql2.ExecuteNonQuery();

				}
				pc.Dispose();
				// The script shows an alert and then reloads this page, which rebuilds the bin
				// listing from the database.
				Response.Write("<script>alert('还原新闻成功! 点击确定返回');window.location.href='JF_Recycle.aspx';</script>");
					break;
				case "del":
					for(int i=0;i<dels.Length;i++)
					{
						//获取新闻类别
						SqlCommand sql=new SqlCommand("select CategoryID from JF_News where NewsID=@NewsID",conn.dbconn);
						sql.Parameters.Add("@NewsID",dels[i]);
					    // CategoryID may be a comma-separated chain; its last entry is the
					    // category whose output settings are read.
					    string[] cid= Regex.Split(sql.ExecuteScalar().ToString(),",");
						//取出类别对应的生成路径和扩展名
					    string cpath="";
						string cext="";
						SqlCommand csql=new SqlCommand("select CategoryPath,FileExt,CategoryDir from JF_Category where CategoryID=@CategoryID",conn.dbconn);
						csql.Parameters.Add("@CategoryID",cid[cid.Length-1]);
						SqlDataReader sdr=csql.ExecuteReader();
						if(sdr.Read())
						{
						  // The output folder is CategoryDir followed by CategoryPath and a
						  // backslash. If the category row is missing, folder and extension stay
						  // empty.
						  cpath=sdr[2].ToString()+sdr[0].ToString()+"\\";
						  cext=sdr[1].ToString();
						}
						sdr.Close();
						//取相应新闻生成路径
			            SqlCommand nsql=new SqlCommand("select DatePath,FileName,InputUser from JF_News where NewsID=@NewsID",conn.dbconn);
						nsql.Parameters.Add("@NewsID",dels[i]);
						SqlDataReader nsdr=nsql.ExecuteReader();
						if(nsdr.Read())
						{
						  //删除相应的新闻文件和评论文件
						  try
						  {
						  // Deletes every file in the item's DatePath folder whose name contains
						  // FileName and ends with the category extension; for example, FileName
						  // "n123" with "htm" gives the pattern "*n123*.htm". Any file-system
						  // error, such as a missing folder, is swallowed so the rows below are
						  // still deleted.
						  DirectoryInfo di=new DirectoryInfo(cpath+nsdr["DatePath"]+"\\");
                          FileInfo[] fis=di.GetFiles("*"+nsdr["FileName"]+"*."+cext);
						  foreach (FileInfo fi in fis)
						  {
							  if (fi.Exists)
								  fi.Delete();
						  }
						  }
						  catch{}
						}
						nsdr.Close();
						
						//删除相应的新闻
						SqlCommand sql2=new SqlCommand("delete from JF_News where NewsID=@NewsID",conn.dbconn);
						sql2.Parameters.Add("@NewsID",dels[i]);
						// The rows are removed only after the files, because the file lookup above
						// reads DatePath and FileName from this news row.
						sql2.ExecuteNonQuery();
						//同时删除数据表中相应的新闻评论
						SqlCommand sql3=new SqlCommand("delete from JF_Review where NewsID=@NewsID",conn.dbconn);
						sql3.Parameters.Add("@NewsID",dels[i]);
						sql3.ExecuteNonQuery();
					}
					Response.Write("<script>alert('新闻删除成功! 点击确定返回');window.location.href='JF_Recycle.aspx';</script>");
					break;
				default:
					break;
				}
			// Closes the connection opened inside the same delid branch.
			conn.close();
			}
		}


		#endregion

		#region 翻页控件事件
		private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e) 
		{
			// RecordCount is not recomputed here; only the index changes before rebinding.
			pager.CurrentPageIndex=e.NewPageIndex;
			this.BindData();
		}
		#endregion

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
			this.n_exe.Click += new System.EventHandler(this.n_exe_Click);
			this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 确定操作
		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|recycle");//判断管理员是否有此权限(意义不大)
			// Clicking n_exe first runs the client function Operation(), and a false return
			// cancels the postback.
			n_exe.Attributes["onclick"]="javascript:return Operation();";
			//页面第一次被加载进内存?
			if (!Page.IsPostBack)
			{
				//取总记录数
				conn.open();
				// The count of bin rows becomes RecordCount, from which the pager derives its page
				// count before BindData runs.
				SqlCommand sql=new SqlCommand("select count(newsid) from JF_News where isDel=1",conn.dbconn);
				pager.RecordCount=(int)sql.ExecuteScalar();
                conn.close();
				//绑用新闻视图数据
				BindData();
			}
		}
		#endregion
	}
}
