/*
 * Collects news articles from remote sites using a rule row in JF_GetNews, chosen by the gid query
 * value. On the first visit, Page_Load fetches the rule's list page and any next-list pages it
 * links to. It then extracts the article links found between the configured start and end markers
 * and binds them as title/URL rows to list_getnews. Posting the chosen URLs runs n_input_Click,
 * which downloads each article and cuts out its title, author, source and body with the rule's
 * markers. It then rewrites relative links through chkImgUrl and chkurl, replaces ad text and
 * stores the article with the sp_jfnewsdata procedure. Progress is streamed to the browser as
 * small scripts that set the text of an element named gettitle.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_GetListNews 的摘要说明。
	/// </summary>
	public class JF_GetListNews : System.Web.UI.Page
	{
		public JF_GetListNews()
		{
			conn = new inc();
		}
		protected inc conn;
		protected System.Web.UI.WebControls.Repeater list_news;
		protected System.Web.UI.WebControls.Repeater list_getnews;
		protected System.Web.UI.WebControls.Button n_input;
		protected System.Web.UI.WebControls.DropDownList category;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		public string gid;
		/// <summary>
		/// Makes every img src in txt absolute with chkurl. For each match, the src text is
		/// replaced inside the matched tag, and that tag text is then replaced throughout txt, so
		/// identical tags are rewritten together.
		/// </summary>
		public string chkImgUrl(string txt,string DomainUrla,string DomainUrlb)
		{
			string picpath;
			Regex imgReg = new Regex(@"<img.*?src\s*=\s*(""|')?(?<src>.*?)(""|')?(\s|>)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			for (Match match = imgReg.Match(txt); match.Success; match = match.NextMatch())
			{
				picpath= match.Groups["src"].ToString();
				txt=txt.Replace(match.Value,match.Value.Replace(picpath,chkurl(picpath,DomainUrla,DomainUrlb)));
			}
			return txt;
		}
		private static string JsString(string s)
		{
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			foreach(char c in s)
			{
				if(c<0x20||c=='"'||c=='\''||c=='\\'||c=='<'||c=='>'||c=='&'||c=='\u2028'||c=='\u2029')
					sb.Append("\\u"+((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
		public string chkurl(string txt,string DomainUrla,string DomainUrlb)
		{
			if(txt.IndexOf("http://")==0||txt.IndexOf("https://")==0)
			{
				txt=txt;
			}
			else if(txt.IndexOf("/")==0)
			{
				txt=DomainUrlb+txt;
			}
			else
			{
				txt=DomainUrla+"/"+txt;
			}
			return txt;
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
			this.n_input.Click += new System.EventHandler(this.n_input_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void n_input_Click(object sender, System.EventArgs e)
		{
			inc.PlasesWait(true,"正在录入数据, 请稍等...");
			// The posted url field holds the selected article addresses separated by commas; when
			// the field is absent, the wait display is switched off and nothing is collected.
			string conString=Request.Form["url"];
			string CharSet="gb2312";
			string FolderID="";
			string FolderPath="";
			string WebUrl="";
			bool isAuditing=false;
			bool IsOver=false;
			bool SkipSame=false;
			if(conString==null)
			{
				inc.PlasesWait(false,"");
				return;
			}
			string[] conlist=Regex.Split(conString,",");
			conn.open();
			string patternTitle,patternTitlea;//标题
			string patternContent,patternContenta;//正文
			string patternAuthor,patternAuthora;//作者
			string patternSource,patternSourcea;//来源
			string patternNewsNextPage,patternNewsNextPagea;//多页标记
			string patternAd,patternAda;//广告
			string CategoryID;

			System.Data.SqlClient.SqlCommand cmd;
			cmd=new System.Data.SqlClient.SqlCommand("select STitle,ETitle,SContent,EContent,SAuthor,EAuthor,SSource,ESource,SNewsNextPage,ENewsNextPage,SAd,EAd,CharSet,CategoryID,FolderID,IsOver,Auditing from JF_GetNews where gid=@gid",conn.dbconn);
			cmd.Parameters.Add("@gid",this.gid);
			System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
			if(dr.Read())
			{
				//获取相匹配字符串
				patternTitle=inc.Regstr(dr["STitle"].ToString());
				patternTitlea=inc.Regstr(dr["ETitle"].ToString());
				patternContent=inc.Regstr(dr["SContent"].ToString());
				patternContenta=inc.Regstr(dr["EContent"].ToString());
				patternAuthor=inc.Regstr(dr["SAuthor"].ToString());
				patternAuthora=inc.Regstr(dr["EAuthor"].ToString());
				patternSource=inc.Regstr(dr["SSource"].ToString());
				patternSourcea=inc.Regstr(dr["ESource"].ToString());
				patternNewsNextPage=inc.Regstr(dr["SNewsNextPage"].ToString());
				patternNewsNextPagea=inc.Regstr(dr["ENewsNextPage"].ToString());
				patternAd=inc.Regstr(dr["SAd"].ToString());
				patternAda=inc.Regstr(dr["EAd"].ToString());
				CharSet=dr["CharSet"].ToString();
				CategoryID=dr["CategoryID"].ToString();
				FolderID=dr["FolderID"].ToString();
				IsOver=Boolean.Parse(dr["IsOver"].ToString());
				// When the rule's IsOver flag is false, SkipSame makes each article look up its
				// title in JF_News, and IsOver is then reset per article to true only for new
				// titles; when the flag is true, every titled article is stored without that
				// lookup.
				SkipSame=!IsOver;
				isAuditing=Boolean.Parse(dr["Auditing"].ToString());
			}
			else
			{
				// Without a rule row the request goes to the error page; Response.Redirect(string)
				// ends the response, so the return is only a fallback.
				Response.Redirect("../include/error.aspx?err_depict=新闻采集规则不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
				return;
			}
			dr.Close();
			//保存目录
			if(FolderID!="0")
			{
				// A FolderID of "0" means no save folder; otherwise the FolderPath and WebUrl read
				// here are later passed to inc.SaveRemoteImg for each article body.
				System.Data.SqlClient.SqlCommand cmdf=new System.Data.SqlClient.SqlCommand("select FolderPath,WebUrl from JF_FileManage where Fid=@FolderID",conn.dbconn);
				cmdf.Parameters.Add("@FolderID",FolderID);
				System.Data.SqlClient.SqlDataReader drf=cmdf.ExecuteReader();
				if(drf.Read())
				{
					FolderPath=drf[0].ToString();
					WebUrl=drf[1].ToString();
				}
				drf.Close();
			}
			//文件名
			string CreateDate=System.DateTime.Now.ToString();
			string ExtName=null;
			string DateName=null;
			string NameType="1";
			string DateType="1";
			//得到栏目
			string[] CategoryLists=Regex.Split(CategoryID,",");//栏目列表
			//获取栏目信息
			string strs="select CategoryPath,FileExt,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,PageSize,CategoryDir,CategoryDomain,CategorySet,NewsNavigation,NewsTemplet,FileExt,CategoryNavigation from JF_Category where CategoryID=@CategoryID";
			System.Data.SqlClient.SqlCommand cmdc=new System.Data.SqlClient.SqlCommand(strs,conn.dbconn);
			cmdc.Parameters.Add("@CategoryID",CategoryLists[CategoryLists.Length-1]);
			System.Data.SqlClient.SqlDataReader drc=cmdc.ExecuteReader();
			string CategoryPath,CategoryDir;
			if(drc.Read())
			{
				// CategorySet must split into at least eight |-separated parts. Part 4 is the
				// folder affix and part 5 the file-name affix; part 6 sets where the folder affix
				// goes and part 7 where the file-name affix goes.
				string[] CategorySet=drc[8].ToString().Split('|');
				ExtName=CategorySet[5];
				DateName=CategorySet[4];
				DateType=CategorySet[7];
				NameType=CategorySet[6];
				CategoryPath=drc[0].ToString();
				CategoryDir=drc["CategoryDir"].ToString();

			}
			else
			{
				Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
				return;
			}
			drc.Close();
			//文件名以及目录
			string FileName,DateFileName;
			// A flag of "1" puts the affix before the stamp, and any other value puts it after.
			// The folder uses a yyyyMMdd stamp and the file a 12-hour hhmmss stamp, so ExtName "n"
			// with DateType "1" at 15:04:05 gives n030405.
			if(NameType=="1")
				DateFileName=DateName+Convert.ToDateTime(CreateDate).ToString("yyyyMMdd");
			else
				DateFileName=Convert.ToDateTime(CreateDate).ToString("yyyyMMdd")+DateName;
			if(DateType=="1")
				FileName=ExtName+Convert.ToDateTime(CreateDate).ToString("hhmmss");
			else
				FileName=Convert.ToDateTime(CreateDate).ToString("hhmmss")+ExtName;
			ProCreate pc=new ProCreate();
			// One dated folder under CategoryDir+CategoryPath is created for the whole batch
			// before any article is fetched.
			pc.CreateDir(CategoryDir+CategoryPath+@"\"+DateFileName);
			for (int i=0;i<conlist.Length;i++)
			{
				// Each article's file name is the batch name plus its list position (n0304050,
				// n0304051, …), so names within one batch differ.
				string CreateFileName=FileName+i;
				string l=conlist[i];
				string newsTitle="";
				string newsauthor="";
				string NewsContent="";
				string newssource="";
				string srcCode=inc.GetSource(l,CharSet);
				string webUrl=l;
				string fileNowWeb;
				if(webUrl.LastIndexOf("/")<8)
				{
					fileNowWeb=webUrl;
				}
				else
				{
					fileNowWeb=webUrl.Substring(0,webUrl.Length-(webUrl.Length-webUrl.LastIndexOf("/")));
				}
				string domain;
				try
				{
					// With no slash after the scheme, IndexOf returns -1 and Substring throws, so
					// the catch falls back to the whole URL.
					domain=webUrl.Substring(0,webUrl.IndexOf("/",8));
				}
				catch
				{
					domain=webUrl;
				}
				// Each field loop keeps the last match, so when a marker pair occurs several times
				// the final occurrence wins; a field with no match stays empty.
				Regex r = new Regex(patternTitle+"(?<title>.+?)"+patternTitlea,RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (Match m = r.Match(srcCode); m.Success; m = m.NextMatch())
					newsTitle=m.Groups["title"].ToString();
				// The flushes push the progress script out at once, and JsString keeps the title
				// inside the quoted string.
				Response.Flush();
				Response.Write("<script>gettitle.innerText = \""+JsString(newsTitle)+"  ("+(i+1)+"/"+conlist.Length+")\";</script>");
				Response.Flush();
				r = new Regex(patternAuthor+"(?<Author>.+?)"+patternAuthora,RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (Match m = r.Match(srcCode); m.Success; m = m.NextMatch())
					newsauthor=m.Groups["Author"].ToString();
				r = new Regex(patternSource+"(?<Source>.+?)"+patternSourcea,RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (Match m= r.Match(srcCode); m.Success; m = m.NextMatch())
					newssource=m.Groups["Source"].ToString();
				if(SkipSame)
				{
					//略过重复
					System.Data.SqlClient.SqlCommand cmdsame;
					cmdsame=new System.Data.SqlClient.SqlCommand("select count(newsid) from JF_News where Title=@Title",conn.dbconn);
					cmdsame.Parameters.Add("@Title",newsTitle);
					if(Convert.ToInt32(cmdsame.ExecuteScalar())>0)
						IsOver=false;
					else
						IsOver=true;
				}
				// Articles whose title pattern found nothing are skipped entirely.
				if(newsTitle.Length>0)
				{
					if(IsOver)
					{
						// [\s\S] lets the body span lines; as with the title, the last content
						// match is the one kept.
						r= new Regex(patternContent+"(?<Content>[\\s\\S]+?)"+patternContenta,RegexOptions.IgnoreCase|RegexOptions.Compiled);
						for (Match m = r.Match(srcCode); m.Success; m = m.NextMatch())
						{
							NewsContent=chkImgUrl(m.Groups["Content"].ToString(),fileNowWeb,domain);
							// Ad patterns and their replacements are paired line by line, so
							// patternAda needs a line j for every line j of patternAd.
							string[] patternAds=patternAd.Split('\n');
							string[] patternAdas=patternAda.Split('\n');
							for(int j=0;j<patternAds.Length;j++)
							{
								Regex rs= new Regex(@""+patternAds[j]+"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
								// Empty matches are skipped because String.Replace throws
								// ArgumentException for an empty search string.
								for (Match ms = rs.Match(NewsContent); ms.Success; ms = ms.NextMatch())
									if(ms.Groups[0].ToString().Length>0)NewsContent=NewsContent.Replace(ms.Groups[0].ToString(),patternAdas[j]);
							}
							if(FolderID!="0")
							{
								NewsContent=inc.SaveRemoteImg(NewsContent,FolderPath,WebUrl,i.ToString());
							}
						}
						if(patternNewsNextPage.Length>0&&patternNewsNextPagea.Length>0)
						{
							string nextPageUrl="";
							// Next-page links are the a tags between the next-page markers. Their
							// hrefs are made absolute against the first page and joined with a
							// trailing |, which leaves an empty last item that the j loop bound
							// excludes.
							string ptn=patternNewsNextPage+@"(?<HTML><a[^>]*href\s*=\s*[\""\']?(?<href>[^\""'>\s]*)[\""\']?[^>]*>(?<title>[^<]+|.*?)?</a\s*>)"+patternNewsNextPagea;
							Regex regex = new Regex(ptn, RegexOptions.IgnoreCase|RegexOptions.Compiled);
							for (Match m = regex.Match(srcCode); m.Success; m = m.NextMatch())
							{
								nextPageUrl=nextPageUrl+chkurl(m.Groups["href"].ToString(),fileNowWeb,domain)+"|";
							}
							string[] nextPageUrls=nextPageUrl.Split('|');
							for (int j=0;j<nextPageUrls.Length-1;j++)
							{
								string nextPage;
								nextPage=inc.GetSource(nextPageUrls[j].Trim(),CharSet);
								r= new Regex(patternContent+"(?<Content>[\\s\\S]+?)"+patternContenta,RegexOptions.IgnoreCase|RegexOptions.Compiled);
								for (Match m = r.Match(nextPage); m.Success; m = m.NextMatch())
								{
									string content=chkImgUrl(m.Groups["Content"].ToString(),fileNowWeb,domain);
									string[] patternAds=patternAd.Split('\n');
									string[] patternAdas=patternAda.Split('\n');
									for(int k=0;k<patternAds.Length;k++)
									{
										Regex rs= new Regex(""+patternAds[k]+"",RegexOptions.IgnoreCase|RegexOptions.Compiled);
										for (Match ms = rs.Match(content); ms.Success; ms = ms.NextMatch())
											if(ms.Groups[0].ToString().Length>0)content=content.Replace(ms.Groups[0].ToString(),patternAdas[k]);
									}
									// Each extra page's body is appended after a [JF:Page] marker,
									// so the stored content holds all pages in order.
									NewsContent=NewsContent+"[JF:Page]"+content;
								}
							}
						}
						//录入
						try
						{
							System.Data.SqlClient.SqlCommand cmdc2;
							// Fields the collector does not fill are sent as empty strings or "0",
							// and the rule's Auditing flag is passed through.
							cmdc2=new System.Data.SqlClient.SqlCommand("sp_jfnewsdata",conn.dbconn);
							cmdc2.CommandType=CommandType.StoredProcedure;
							cmdc2.Parameters.Add("@title",newsTitle);
							cmdc2.Parameters.Add("@Content",NewsContent);
							cmdc2.Parameters.Add("@filename",CreateFileName);
							cmdc2.Parameters.Add("@datepath",DateFileName);
							cmdc2.Parameters.Add("@CategoryID",CategoryID);
							cmdc2.Parameters.Add("@InputDate",System.DateTime.Now);
							cmdc2.Parameters.Add("@KeyWord","");
							cmdc2.Parameters.Add("@Author",newsauthor);
							cmdc2.Parameters.Add("@Editer","");
							cmdc2.Parameters.Add("@Click","0");
							cmdc2.Parameters.Add("@Auditing",isAuditing);
							cmdc2.Parameters.Add("@sTitle","");
							cmdc2.Parameters.Add("@Recommend","0");
							cmdc2.Parameters.Add("@Source",newssource);
							cmdc2.Parameters.Add("@TitleColor","");
							cmdc2.Parameters.Add("@sTitleColor","");
							cmdc2.Parameters.Add("@TempletID","0");
							cmdc2.Parameters.Add("@InputUser","采集程序");
							cmdc2.Parameters.Add("@NotPage","0");
							cmdc2.Parameters.Add("@SpecialtyNewsID","");
							cmdc2.Parameters.Add("@TitleNews","");
							cmdc2.Parameters.Add("@ObjUrl","");
							cmdc2.Parameters.Add("@PicPath","");
							cmdc2.Parameters.Add("@PicDepict","");
							cmdc2.Parameters.Add("@NewsRate","");
							cmdc2.Parameters.Add("@SqlType","NewsAdd");
							cmdc2.ExecuteNonQuery();
							// The new article's id is read back as the highest NewsID for the same
							// CategoryID string, and pc.CreateNews generates its page only when
							// the rule's Auditing flag is set.
							System.Data.SqlClient.SqlCommand cmnewsid=new System.Data.SqlClient.SqlCommand("select max(NewsID) from JF_News where CategoryID=@CategoryID",conn.dbconn);
							cmnewsid.Parameters.Add("@CategoryID",CategoryID);
							string newsid=cmnewsid.ExecuteScalar().ToString();
							if(isAuditing)pc.CreateNews(newsid);
						}
						catch(Exception ex){inc.Err(ex);}
					}
				}
			}
			pc.Dispose();
			conn.close();
			inc.PlasesWait(false,"");
			Response.Write("<script>alert('新闻采集录入成功!\\n点击确定返回');window.location.href='JF_GetListNews.aspx?gid="+this.gid+"';</script>");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("gather|get");
			// gid is read on every request, before the postback test, because n_input_Click needs
			// it to reload the rule.
			this.gid=inc.FilterSql(Request.QueryString["gid"],true,true);
			// 在此处放置用户代码以初始化页面
			if(!this.Page.IsPostBack)
			{
				inc.PlasesWait(true,"正在获取数据, 请稍等...");
				conn.open();
				string charSet="gb2312";
				int getCount=10;
				System.Data.SqlClient.SqlCommand cmd;
				cmd=new System.Data.SqlClient.SqlCommand("select ListUrl,SNewsUrl,ENewsUrl,GetCount,SNextPage,ENextPage,CharSet from JF_GetNews where gid=@gid",conn.dbconn);
				cmd.Parameters.Add("@gid",gid);
				System.Data.SqlClient.SqlDataReader dr=cmd.ExecuteReader();
				if(dr.Read())
				{
					string listUrl,fileWebNow,domain;
					//获取规则
					listUrl=dr["ListUrl"].ToString();
					string patternSNewsUrl=inc.Regstr(dr["SNewsUrl"].ToString());
					string patternENewsUrl=inc.Regstr(dr["ENewsUrl"].ToString());
					// GetCount caps how many article links are collected; the reader finds the
					// column although the name's case differs.
					getCount=Convert.ToInt32(dr["getcount"]);
					string patternSNextPage=inc.Regstr(dr["SNextPage"].ToString());
					string patternENextPage=inc.Regstr(dr["ENextPage"].ToString());
					charSet=dr["CharSet"].ToString();
					//判断
					if(listUrl.LastIndexOf("/")<8)
					{
						fileWebNow=listUrl;
					}
					else
					{
						fileWebNow=listUrl.Substring(0,listUrl.Length-(listUrl.Length-listUrl.LastIndexOf("/")));
					}
					try
					{
						domain=listUrl.Substring(0,listUrl.IndexOf("/",8));
					}
					catch
					{
						domain=listUrl;
					}
					string urlSrc=inc.GetSource(listUrl,charSet);
					// listUrl becomes a |-terminated list of pages to read, starting with the
					// rule's list page; Split then leaves an empty last item that the Length-1
					// loop bound excludes.
					listUrl=listUrl+"|";
					//判断下一页是否存在
					if(patternSNextPage.Length>0&&patternENextPage.Length>0)
					{
						string ptn=patternSNextPage+@"(?<HTML><a[^>]*href\s*=\s*[\""\']?(?<href>[^\""'>\s]*)[\""\']?[^>]*>(?<title>[^<]+|.*?)?</a\s*>)"+patternENextPage;
						Regex regNext = new Regex(ptn, RegexOptions.IgnoreCase|RegexOptions.Compiled);
						for (Match m = regNext.Match(urlSrc); m.Success; m = m.NextMatch())
						{
							string nextUrl=chkurl(m.Groups["href"].ToString(),fileWebNow,domain);
							// A next-list link is added only if its raw href text is not already
							// anywhere in the accumulated string, so a repeated link is read once.
							if(listUrl.IndexOf(m.Groups["href"].ToString())==-1)
								listUrl=listUrl+nextUrl+"|";
						}
					}
					string[] listUrls=listUrl.Split('|');
					// n counts rows across all list pages. The cap is checked after each row is
					// added, and break leaves only the current page's match loop; for example,
					// with getCount 3, a page with five links adds three rows.
					int n=1;
					DataTable dt=new DataTable();
					dt.Columns.Add("Title",typeof(string));
					dt.Columns.Add("Url",typeof(string));
					string ptnNewsUrl=patternSNewsUrl+@"(?<HTML><a[^>]*href\s*=\s*[\""\']?(?<href>[^\""'>\s]*)[\""\']?[^>]*>(?<title>[^<]+|.*?)?</a\s*>)"+patternENewsUrl;
					for (int i=0;i<listUrls.Length-1;i++)
					{
						Response.Flush();
						Response.Write("<script>gettitle.innerText = \"正在获得列表源码\";</script>");
						Response.Flush();
						string getNewsListSrc=inc.GetSource(listUrls[i],charSet);
						Regex regNewsURL = new Regex(ptnNewsUrl, RegexOptions.IgnoreCase|RegexOptions.Compiled);
						for (Match m = regNewsURL.Match(getNewsListSrc); m.Success; m = m.NextMatch())
						{
							string m1=m.Groups["href"].ToString();
							string m1title=m.Groups["title"].ToString();
							m1=chkurl(m1,fileWebNow,domain);
							DataRow dr1=dt.NewRow();
							dr1[0]=m1title.ToString();
							dr1[1]=m1.ToString();
							dt.Rows.Add(dr1);
							if(n>=getCount)
							{
								break;
							}
							n++;
						}
					}
					conn.close();
					this.list_getnews.DataSource=dt;
					this.list_getnews.DataBind();
					// Clearing happens after DataBind, which has already built the repeater's
					// items.
					dt.Clear();
				}
				else
				{
					// With no rule row, the request goes to the error page and carries the current
					// URL.
					Response.Redirect("../include/error.aspx?err_depict=新闻采集规则不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
				}
				inc.PlasesWait(false,"");
			}
		}
	}
}
