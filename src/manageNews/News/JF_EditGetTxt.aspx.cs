/*
 * Scrapes a news article from a remote page into an editing form, then saves the edited article as
 * a news record and generates its page. On the first request, Page_Load reads an extraction rule
 * by gid from JF_GetNews and fetches NewsUrl through inc.GetSource. It pulls out title, content,
 * author and source with regexes built from the rule's start and end markers, applies the rule's
 * replacements, and fills the category and template lists. When the form is submitted, n_add_Click
 * passes the content through inc.SaveRemoteImg, builds a date path and file name from the category
 * settings and the current time, inserts the row into JF_News, and hands the new id to
 * ProCreate.CreateNews. Both handlers share the inc connection, opening it at the start and
 * closing it on their normal path.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
namespace SelnoVex.manageNews.News
{
	public class JF_EditGetTxt : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox title;
		protected System.Web.UI.WebControls.TextBox stitle;
		protected System.Web.UI.WebControls.DropDownList category;
		protected System.Web.UI.WebControls.TextBox author;
		protected System.Web.UI.WebControls.TextBox source;
		protected System.Web.UI.WebControls.DropDownList Templet;
		protected System.Web.UI.WebControls.TextBox inputdate;
		protected System.Web.UI.WebControls.TextBox click;
		protected System.Web.UI.WebControls.RegularExpressionValidator chkclick;
		protected System.Web.UI.WebControls.CheckBox recommend;
		protected System.Web.UI.WebControls.CheckBox audit;
		protected System.Web.UI.WebControls.CheckBox notpage;
		protected System.Web.UI.WebControls.TextBox keyword;
		protected System.Web.UI.WebControls.TextBox editer;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected System.Web.UI.WebControls.DropDownList oSource;
		protected System.Web.UI.WebControls.Button n_add;
		protected System.Web.UI.WebControls.Button b_del_all;
		protected System.Web.UI.WebControls.Button b_del;
		protected System.Web.UI.WebControls.Button b_add;
		protected System.Web.UI.WebControls.Button b_add_all;
		protected System.Web.UI.WebControls.ListBox dealer;
		protected System.Web.UI.WebControls.ListBox dealer_list;
		protected System.Web.UI.WebControls.ListBox Listbox1;
		protected System.Web.UI.WebControls.ListBox Listbox2;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.Button Button4;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected FredCK.FCKeditorV2.FCKeditor content;
		/// <summary>
		/// Shared connection wrapper created in the constructor; its dbconn backs every command
		/// here and must be opened before use.
		/// </summary>
		protected inc conn;
		/// <summary>
		/// Not kept between requests by this class, so n_add_Click reads it again from the posted
		/// form field.
		/// </summary>
		public string FolderID;
		public JF_EditGetTxt()
		{
			conn= new inc();
		}
		
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Hooks up the Click and Load handlers before base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		///<summary>
		///设计器支持所需的方法 - 不要使用代码编辑器修改
		///此方法的内容。
		///</summary>
		private void InitializeComponent()
		{    
			this.n_add.Click += new System.EventHandler(this.n_add_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void n_add_Click(object sender, System.EventArgs e)
		{
			//获得图片保存路径
			string FolderPath="";
			string WebUrl="";	
			conn.open();
			// An empty value skips the folder lookup, so SaveRemoteImg receives empty FolderPath
			// and WebUrl.
			FolderID=Request.Form["FolderID"];
			if (FolderID.Length>=1)
			{
				SqlCommand mycommand=new SqlCommand("select FolderPath,WebUrl from JF_FileManage where Fid=@FolderID",conn.dbconn);
				mycommand.Parameters.Add("@FolderID",FolderID);
				SqlDataReader myreader=mycommand.ExecuteReader();
				// With no matching Fid, both values stay as empty strings.
				if (myreader.Read())
				{
					FolderPath=myreader[0].ToString();
					WebUrl=myreader[1].ToString();			
				}
				myreader.Close();
			}
			string NewsTitle=title.Text;
			string NewsSTitle=stitle.Text;
			string NewsContent=inc.SaveRemoteImg(content.Value,FolderPath,WebUrl,"");
			string NewsClick=click.Text;
			string NewsEditer=editer.Text;
			string NewsAuthor=author.Text;
			string NewsKeyWord=keyword.Text;
			bool NewsAuditing=audit.Checked;
			string NewsCategoryID=category.SelectedValue;
			DateTime NewsInputDate=DateTime.Now;
			try
			{
				// If parsing throws, NewsInputDate keeps the DateTime.Now value assigned above and
				// the exception goes to inc.Err.
				NewsInputDate=Convert.ToDateTime(inputdate.Text);
			}
			catch(Exception ex)
			{				
				inc.Err(ex);		
			}
			bool NewsRecommend=recommend.Checked;
			string NewsSource=source.Text;
			string NewsTempletID=Templet.SelectedValue.ToString();
			
			//修改生成的文件名
			string now=System.DateTime.Now.ToString();
			string NewsPageFirst=null;
			string NewsPageOthers=null;
			string CategoryItemAdd="1";
			string NewsItemAdd="1";
			string FilenameNew=null;
			string datepathNew=null;
			// The category value is either "id" or "parent,id", as built in Page_Load; the last
			// element is the category itself, so "3,17" looks up 17.
			string[] NewsCategory=System.Text.RegularExpressions.Regex.Split(NewsCategoryID, ",");
			string sqlselect="select CategoryPath,FileExt,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,PageSize,CategoryDir,CategoryDomain,CategorySet,NewsNavigation,NewsTemplet,FileExt,CategoryNavigation from JF_Category where CategoryID=@CategoryID";
			SqlCommand mycommand1=new SqlCommand(sqlselect,conn.dbconn);
			mycommand1.Parameters.Add("@CategoryID",NewsCategory[NewsCategory.Length-1]);
			SqlDataReader myreader1=mycommand1.ExecuteReader();
			if (myreader1.Read())
			{
				// CategorySet is '|'-separated and must have at least 8 segments; segments 4 to 7
				// give the page prefixes and the two placement flags.
				string[] set=myreader1[8].ToString().Split('|'); 
				string NewsCategoryroomName=set[0];
				string NewsCategorynavigation=set[1];
				string CategoryPageFirst=set[2];
				string CategoryPageOthers=set[3];
				NewsPageFirst=set[4];
				NewsPageOthers=set[5];
				CategoryItemAdd=set[6];
				NewsItemAdd=set[7];
				string CategoryPath=myreader1[0].ToString();
				string CategoryDir=myreader1["CategoryDir"].ToString();
				string NewsNavigation=myreader1["NewsNavigation"].ToString();
				string NewsTemplet=myreader1["NewsTemplet"].ToString();
				string FileExt_Category=myreader1["FileExt"].ToString();
				string CategoryNavigation=myreader1["CategoryNavigation"].ToString();
			}
			else
			{
				// An unknown category stops here, before any insert.
				Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url=" + Server.UrlEncode(Request.RawUrl) + "");
				return;
			}
			myreader1.Close();
			//生成日期格式补足0
			if (CategoryItemAdd=="1")
			{
				// A flag of "1" puts NewsPageFirst before the eight yyyyMMdd digits; any other
				// value appends it after them.
				datepathNew=NewsPageFirst+Convert.ToDateTime(now).ToString("yyyyMMdd");
			}
			else 
			{

				datepathNew=Convert.ToDateTime(now).ToString("yyyyMMdd")+NewsPageFirst;
			}
			//生成时间格式补足0
			if (NewsItemAdd=="1")
			{
				// hh is the 12-hour hour, so 01:05:09 and 13:05:09 both give "010509", with
				// NewsPageOthers placed before or after the same way as the date path.
				FilenameNew=NewsPageOthers+Convert.ToDateTime(now).ToString("hhmmss");
			}
			else 
			{
				FilenameNew=Convert.ToDateTime(now).ToString("hhmmss")+NewsPageOthers;
			}
			//文章存入数据库
			try
			{
				SqlCommand commandInsert=new SqlCommand("insert into JF_News(title,content,filename,datepath,CategoryID,InputDate,KeyWord,Author,Editer,Click,Auditing,sTitle,Recommend,Source,TempletID)values(@title,@content,@filename,@datepath,@CategoryID,@InputDate,@KeyWord,@Author,@Editer,@Click,@Auditing,@sTitle,@Recommend,@Source,@TempletID)",
					conn.dbconn);
				commandInsert.Parameters.Add("@title",NewsTitle);
				commandInsert.Parameters.Add("@content",NewsContent);
				commandInsert.Parameters.Add("@filename",FilenameNew);
				commandInsert.Parameters.Add("@datepath",datepathNew);
				// Stores the full selected value, for example "3,17", not only the final id.
				commandInsert.Parameters.Add("@CategoryID",NewsCategoryID);
				commandInsert.Parameters.Add("@InputDate",NewsInputDate);
				commandInsert.Parameters.Add("@KeyWord",NewsKeyWord);
				commandInsert.Parameters.Add("@Author",NewsAuthor);
				commandInsert.Parameters.Add("@Editer",NewsEditer);
				commandInsert.Parameters.Add("@Click",NewsClick);
				commandInsert.Parameters.Add("@Auditing",NewsAuditing);
				commandInsert.Parameters.Add("@sTitle",NewsSTitle);
				commandInsert.Parameters.Add("@Recommend",NewsRecommend);
				commandInsert.Parameters.Add("@Source",NewsSource);
				commandInsert.Parameters.Add("@TempletID",NewsTempletID);
				commandInsert.ExecuteNonQuery();
			}
			catch(Exception ex)
			{				
				// A failed insert is passed to inc.Err, and execution still goes on to the id
				// lookup.
				inc.Err(ex);
			}
			//取得本新闻ID，更新新闻画面
			SqlCommand command=new SqlCommand("select max(NewsID) from JF_News where CategoryID=@CategoryID",conn.dbconn);
			command.Parameters.Add("@CategoryID",NewsCategoryID);
			string newsid=command.ExecuteScalar().ToString();
			// ProCreate is created for this one page build and disposed before the connection
			// closes.
			ProCreate pro_created=new ProCreate();
			pro_created.CreateNews(newsid);
			pro_created.Dispose();
			conn.close();
			// Shows an alert, then closes the browser window the form was opened in.
			Response.Write("<script>alert('录入成功，点击确定关闭窗口');window.close()</script>");
		}

		/// <summary>
		/// Does all of its work only on the first request; postbacks keep the form as the user
		/// edited it.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			string mytitle=null; 
			string myAuthor=null;
			string myContent=null;
			string mysource=null;
			string newsUrl=Request.QueryString["NewsUrl"];
			// Only gid goes through inc.FilterSql; NewsUrl is passed on to inc.GetSource as it
			// arrives.
			string gid=inc.FilterSql(Request.QueryString["gid"],true,true); 
			if (!Page.IsPostBack)
			{
				// Called with true before the scrape and with false once the lists are filled.
				inc.PlasesWait(true, "正在获取数据, 请稍等...");
				conn.open();
				SqlCommand mycommand=new SqlCommand("select STitle,ETitle,SContent,EContent,SAuthor,EAuthor,SSource,ESource,Auditing,CategoryID,SAd,EAd,FolderID,CharSet from JF_GetNews where gid=@gid",conn.dbconn);
				mycommand.Parameters.Add("@gid",gid);
				SqlDataReader myreader=mycommand.ExecuteReader();
				if (myreader.Read())
				{
					// Each pattern is the processed start marker, a lazy named group, then the
					// processed end marker; the '.' groups stop at a newline.
					string g_title=inc.Regstr(myreader["STitle"].ToString())+"(?<title>.+?)"+inc.Regstr(myreader["ETitle"].ToString());
					string g_Author=inc.Regstr(myreader["SAuthor"].ToString())+"(?<Author>.+?)"+inc.Regstr(myreader["EAuthor"].ToString());
					// Content uses [\s\S] so the captured body can span several lines.
					string g_Content=inc.Regstr(myreader["SContent"].ToString())+"(?<content>[\\s\\S]+?)"+inc.Regstr(myreader["EContent"].ToString());
					string g_Source=inc.Regstr(myreader["SSource"].ToString())+"(?<Source>.+?)"+inc.Regstr(myreader["ESource"].ToString());
					string g_CategoryID=myreader["CategoryID"].ToString();
					string s_ad=inc.Regstr(myreader["SAd"].ToString());
					string o_ad=inc.Regstr(myreader["EAd"].ToString());
					string charset=myreader["CharSet"].ToString();
					FolderID=myreader["FolderID"].ToString();
					// Column 8 is Auditing; GetBoolean requires a non-null bit value.
					audit.Checked=myreader.GetBoolean(8);
					// Closed before the next queries because a SqlConnection allows only one open
					// reader by default.
					myreader.Close();
					//采集新闻
					string strResult = inc.GetSource(newsUrl, charset);
					//　获取标题
					System.Text.RegularExpressions.Match Mstitle;
					System.Text.RegularExpressions.Regex Rstitle = new System.Text.RegularExpressions.Regex(@"" + g_title + "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
					// Each loop keeps the last match, not the first; with no match the variable
					// stays null.
					for (Mstitle = Rstitle.Match(strResult); Mstitle.Success; Mstitle = Mstitle.NextMatch())
					{
						mytitle = Mstitle.Groups["title"].ToString();
					}

					//获取内容
					System.Text.RegularExpressions.Match Mscontent;
					System.Text.RegularExpressions.Regex Rscontent = new System.Text.RegularExpressions.Regex(@"" + g_Content + "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
					for (Mscontent = Rscontent.Match(strResult); Mscontent.Success; Mscontent = Mscontent.NextMatch())
					{
						// Each match replaces myContent, so only the last content match and its
						// replacements reach the editor.
						myContent = Mscontent.Groups["content"].ToString();
 						// SAd and EAd hold one entry per line; line n of SAd is paired with line n
 						// of EAd, so EAd needs at least as many lines.
 						string[] str_s_ad = s_ad.Split('\n');
						string[] str_o_ad = o_ad.Split('\n');
						for (int n = 0; n < str_s_ad.Length; n++)
						{
							System.Text.RegularExpressions.Match Msad;
							System.Text.RegularExpressions.Regex Rsad = new System.Text.RegularExpressions.Regex(@"" + str_s_ad[n] + "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
							// Ad patterns run against the whole fetched page, and each non-empty
							// hit is replaced inside the extracted content with the paired EAd
							// line.
							for (Msad = Rsad.Match(strResult); Msad.Success; Msad = Msad.NextMatch())
							{
								if (Msad.Groups[0].ToString().Length > 0)
									myContent = myContent.Replace(Msad.Groups[0].ToString(), str_o_ad[n]);
							}
						}
					}
					//获取作者
					System.Text.RegularExpressions.Match Msauthor;
					System.Text.RegularExpressions.Regex Rsauthor = new System.Text.RegularExpressions.Regex(@"" + g_Author + "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
					for (Msauthor = Rsauthor.Match(strResult); Msauthor.Success; Msauthor = Msauthor.NextMatch())
					{
						myAuthor = Msauthor.Groups["Author"].ToString();
					}
					//获取来源
					System.Text.RegularExpressions.Match Mssouece;
					System.Text.RegularExpressions.Regex Rssource = new System.Text.RegularExpressions.Regex(@"" + g_Source + "", RegexOptions.Compiled | RegexOptions.IgnoreCase);
					for (Mssouece = Rssource.Match(strResult); Mssouece.Success; Mssouece = Mssouece.NextMatch())
					{
						mysource = Mssouece.Groups["Source"].ToString();
					}

					title.Text = mytitle;
					author.Text = myAuthor;
					source.Text = mysource;
					content.Value = myContent;
					//获得栏目
					inputdate.Text = System.DateTime.Now.ToString();
					// The empty-value placeholder comes first, ahead of every category.
					category.Items.Add(new ListItem("请选择栏目", ""));
					string sql = "select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders";
					SqlDataAdapter mycommand2 = new SqlDataAdapter(sql, conn.dbconn);
					DataSet ds = new DataSet();
					mycommand2.Fill(ds);
					int myint = ds.Tables[0].Rows.Count;
					for (int i = 0; i < myint; i++)
					{
						string myrepeat = "";
						string catValue = "";
						// Indents each name with "--" per CompriseCategoryCount, so a count of 2
						// shows "----Name".
						for (int j = 0; j < Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCategoryCount"]); j++)
						{
							myrepeat += "--";
						}
						// Child categories get "parent,id", for example "3,17", which n_add_Click
						// splits to find the category itself.
						if (ds.Tables[0].Rows[i]["CategoryParent"].ToString() != "0")
							catValue = ds.Tables[0].Rows[i]["CategoryParent"].ToString() + "," + ds.Tables[0].Rows[i]["CategoryID"].ToString();
						else
							catValue = ds.Tables[0].Rows[i]["CategoryID"].ToString();
						category.Items.Add(new ListItem(myrepeat + ds.Tables[0].Rows[i]["CategoryName"].ToString(), catValue));

					}
					// Preselects only when the rule's CategoryID equals a list value exactly, so a
					// child category must be stored in its "parent,id" form.
					category.SelectedIndex = category.Items.IndexOf(category.Items.FindByValue("" + g_CategoryID + ""));
					//获得模板
					SqlDataAdapter mycommand3 = new SqlDataAdapter("select tid,title from JF_Templet order by tid desc", conn.dbconn);
					DataSet ds2 = new DataSet();
					mycommand3.Fill(ds2);
					int myint2 = ds2.Tables[0].Rows.Count;
					// "0" stands for the default template and is saved as TempletID unless another
					// template is chosen.
					Templet.Items.Add(new ListItem("默认模板", "0"));
					for (int j = 0; j < myint2; j++)
						Templet.Items.Add(new ListItem(ds2.Tables[0].Rows[j]["title"].ToString(), ds2.Tables[0].Rows[j]["tid"].ToString()));

					// The connection is closed only on this success path.
					conn.close();
					inc.PlasesWait(false, "");
				}
				else
				{
					// A missing rule sends the user to the error page with the current URL.
					Response.Redirect("../include/error.aspx?err_depict=新闻采集规则不存在&err_code=&err_url=" + Server.UrlEncode(Request.RawUrl) + "");
				}
			}
		}
	}
}
