/*
 * Drives the admin pages for subjects and news collection through a signed-in Browser, then checks
 * the results in three places: database rows, files under the site copy, and later page HTML. The
 * helper methods insert rows straight into the tables to set up a case, then return the new id
 * looked up by a name from site.Unique, so tests sharing one database do not collide. Collection
 * rules point at OtherSite, whose pages are built from the same token that names the rule and
 * category. That lets tests predict titles such as "文章一 " plus the token.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace SelnoVex.Tests
{
	// Special subjects (JF_SCategory, JF_SNewsMain, JF_EditSNews, JF_SubjectNews) and collecting news
	// from another site (JF_GetNews, JF_EditGetNews, JF_GetListNews, JF_EditGetTxt).
	[Collection("site")]
	public class SubjectTests
	{
		SiteFixture site;
		Browser browser;
		/// <summary>
		/// Static, so one listener serves every test in the class; its background thread runs until
		/// the test process ends.
		/// </summary>
		static OtherSite other = new OtherSite();

		public SubjectTests(SiteFixture site)
		{
			this.site = site;
			// xunit builds a new instance for each test, so each test signs in with a fresh
			// Browser of its own.
			browser = new Browser(site);
			browser.SignIn("admin", "admin");
		}

		// A news category as a row, its files under the web root.
		string Category(string name)
		{
			// CategoryDir is the site root, so a category named n writes its pages under
			// site.Site/n. The template holds only [JF:Title] and [JF:Content], so the tests later
			// find the title and content in the generated files.
			site.Query("insert into JF_Category(CategoryName,CategoryRoot,CategoryPath,FileExt,CategorySet,NewsTemplet,CategoryDir,CategoryDomain,PageSize) values(@n,1,@n,'htm','120|90|0|0|||1|1|','<html><body><h1>[JF:Title]</h1>[JF:Content]</body></html>',@d,@u,20)",
				"@n", name, "@d", site.Site + "/", "@u", site.BaseUrl + name + "/");
			// The id comes back as text because the page query strings and the other helpers take
			// it in that form.
			return site.Scalar("select CategoryID from JF_Category where CategoryName=@n", "@n", name).ToString();
		}

		string SubjectCategory(string name)
		{
			// DirPath is the site root with a trailing slash, so subject pages of a subject
			// category named n are written under site.Site/n.
			site.Query("insert into JF_SCategory(SpecialtyName,DirName,DirPath,WebPath,Remark,FileExt) values(@n,@n,@d,@u,'','htm')",
				"@n", name, "@d", site.Site + "/", "@u", site.BaseUrl + name + "/");
			return site.Scalar("select SpecialtyID from JF_SCategory where SpecialtyName=@n", "@n", name).ToString();
		}

		string SubjectPage(string specialtyID, string name, string content)
		{
			// FileName is set equal to Title, so the lookup by FileName finds the row just
			// inserted; the name must therefore be unique.
			site.Query("insert into JF_SNews(Title,Editer,Content,FileName,SpecialtyID) values(@n,'',@c,@n,@s)", "@n", name, "@c", content, "@s", specialtyID);
			return site.Scalar("select SpecialtyNewsID from JF_SNews where FileName=@n", "@n", name).ToString();
		}

		string News(string category, string title, string subjects)
		{
			// subjects is the comma-prefixed list of SpecialtyNewsID values the news belongs to,
			// such as ",7" or ",7,9", or empty for none.
			site.Query("insert into JF_News(Title,Content,FileName,DatePath,CategoryID,Auditing,SpecialtyNewsID) values(@t,'text',@t,'d',@c,1,@s)", "@t", title, "@c", category, "@s", subjects);
			return site.Scalar("select NewsID from JF_News where Title=@t", "@t", title).ToString();
		}

		// A collection rule over the other site's pages under t/.
		string Rule(string t, string category, string folder, bool audit, bool isOver)
		{
			// The start and end markers match what OtherSite.Page and Article emit: li items hold
			// article links, div class next holds the next list page, p class pages holds an
			// article's next page, and h1/em/cite wrap title, author and source. The ad markers
			// are empty. CharSet gb2312 matches what OtherSite serves for tokens not starting with
			// u.
			site.Query("insert into JF_GetNews(Title,CategoryID,GetCount,FolderID,Auditing,IsOver,ListUrl,SNextPage,ENextPage,SNewsUrl,ENewsUrl,STitle,ETitle,SContent,EContent,SAuthor,EAuthor,SSource,ESource,SNewsNextPage,ENewsNextPage,SAd,EAd,CharSet,Remark)"
				+ " values(@t,@c,10,@f,@a,@o,@u,'<div class=\"next\">','</div>','<li>','</li>','<h1>','</h1>','<!--begin-->','<!--end-->','<em>','</em>','<cite>','</cite>','<p class=\"pages\">','</p>','','','gb2312','')",
				"@t", "rule" + t, "@c", category, "@f", folder, "@a", audit, "@o", isOver, "@u", other.Url + t + "/list.htm");
			return site.Scalar("select gid from JF_GetNews where Title=@t", "@t", "rule" + t).ToString();
		}

		[Fact]
		public void SubjectCategoryAddMakesFolderAndIsListed()
		{
			string name = site.Unique("s");
			browser.Get("manageNews/News/JF_SCategory.aspx");
			// The add form must already show the site root with a trailing slash in DirPath before
			// anything is typed.
			Assert.Equal(site.Site + "/", browser.Fields()["DirPath"]);
			// DirName, not the display name, names the folder whose creation is checked next.
			browser.Submit("s_add", "CategoryName", "专题" + name, "DirName", name, "WebPath", site.BaseUrl + name + "/", "Remark", "备注");
			Assert.True(Directory.Exists(Path.Combine(site.Site, name)));
			DataRow row = site.Query("select * from JF_SCategory where DirName=@n", "@n", name).Rows[0];
			Assert.Equal("专题" + name, row["SpecialtyName"]);
			Assert.Equal(site.Site + "/", row["DirPath"]);
			Assert.Equal("htm", row["FileExt"]);
			Assert.Contains("JF_SNewsMain.aspx?SpecialtyID=" + row["SpecialtyID"] + "\">专题" + name + "</a>", browser.Get("manageNews/News/JF_SCategory.aspx"));
			Assert.Contains("'JF_SNewsMain.aspx?SpecialtyID=" + row["SpecialtyID"] + "&SpecialtyName=" + System.Web.HttpUtility.UrlEncode("专题" + name) + "'", browser.Get("manageNews/News/JF_News_Menu.aspx"));
			string odd = SubjectCategory("O'Neil<" + name);
			// A name with an apostrophe and a less-than sign. In the menu script the display text
			// must come out HTML-encoded (&#39;, &lt;) and the query value URL-encoded with
			// lowercase hex (%27, %3c).
			Assert.Contains("'O&#39;Neil&lt;" + name + "', 'JF_SNewsMain.aspx?SpecialtyID=" + odd + "&SpecialtyName=O%27Neil%3c" + name + "'", browser.Get("manageNews/News/JF_News_Menu.aspx"));
		}

		[Fact]
		public void SubjectCategoryModifyChangesNameWebPathAndRemark()
		{
			string name = site.Unique("s");
			string id = SubjectCategory(name);
			browser.Get("manageNews/News/JF_SCategory.aspx?action=modify&SpecialtyID=" + id);
			Assert.Equal(name, browser.Fields()["CategoryName"]);
			// DirName is not sent, and the last assert checks that the folder name stays as
			// created.
			browser.Submit("s_modify", "CategoryName", "改" + name, "WebPath", "http://example.invalid/" + name + "/", "Remark", "新备注");
			DataRow row = site.Query("select * from JF_SCategory where SpecialtyID=@id", "@id", id).Rows[0];
			Assert.Equal("改" + name, row["SpecialtyName"]);
			Assert.Equal("http://example.invalid/" + name + "/", row["WebPath"]);
			Assert.Equal("新备注", row["Remark"]);
			Assert.Equal(name, row["DirName"]);
		}

		[Fact]
		public void SubjectCategoryDeleteTakesItsSubjectPages()
		{
			string id = SubjectCategory(site.Unique("s"));
			SubjectPage(id, site.Unique("p"), "a");
			SubjectPage(id, site.Unique("p"), "b");
			// Delete is a plain GET with action=del; it must remove the subject category row and
			// every subject page row under it.
			browser.Get("manageNews/News/JF_SCategory.aspx?action=del&SpecialtyID=" + id);
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_SCategory where SpecialtyID=@id", "@id", id));
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_SNews where SpecialtyID=@id", "@id", id));
		}

		[Fact]
		public void SubjectCategoryListPagesThroughPostBack()
		{
			string first = SubjectCategory(site.Unique("s"));
			// With 21 categories the first one created is not on page one. The trailing quote in
			// link keeps SpecialtyID=1 from matching SpecialtyID=12 and the like. Page two is
			// reached by posting back what the pager's __doPostBack('pager','2') link would send.
			for (int i = 0; i < 20; i++)
				SubjectCategory(site.Unique("s"));
			string link = "JF_SNewsMain.aspx?SpecialtyID=" + first + "\"";
			Assert.DoesNotContain(link, browser.Get("manageNews/News/JF_SCategory.aspx"));
			Assert.Contains("__doPostBack('pager','2')", browser.Html);
			Assert.Contains(link, browser.PostBack("pager", "2"));
		}

		[Fact]
		public void SubjectPageAddWritesFileAndModifyRewritesIt()
		{
			string name = site.Unique("s");
			string id = SubjectCategory(name);
			string file = Path.Combine(site.Site, name, "p1.htm");
			browser.Get("manageNews/News/JF_EditSNews.aspx?SpecialtyID=" + id);
			// A new subject page's default file name starts with "zt@", and the editor is
			// preloaded with the subject-news loop tag.
			Assert.StartsWith("zt@", browser.Fields()["SubjectFileName"]);
			Assert.Contains("[JF:loop NewsType=ztnews,NewsCount=20]", browser.Html);
			// File name p1 with the category's htm extension puts the page at
			// site.Site/name/p1.htm.
			Assert.Contains("专题添加成功", browser.Submit("n_add", "title", "专题页", "editer", "编辑甲", "SubjectFileName", "p1", "Content", "<p>第一版</p>"));
			Assert.Contains("<p>第一版</p>", File.ReadAllText(file));
			string page = site.Scalar("select SpecialtyNewsID from JF_SNews where SpecialtyID=@id and FileName='p1'", "@id", id).ToString();

			browser.Get("manageNews/News/JF_EditSNews.aspx?action=modify&SpecialtyID=" + id + "&SpecialtyNewsID=" + page);
			Assert.Equal("专题页", browser.Fields()["title"]);
			Assert.Contains("专题修改成功", browser.Submit("n_modify", "title", "专题页改", "Content", "<p>第二版</p>"));
			Assert.Contains("<p>第二版</p>", File.ReadAllText(file));
			Assert.Equal("专题页改", site.Scalar("select Title from JF_SNews where SpecialtyNewsID=@id", "@id", page));

			// the modify button asks for the permission that the form asked for
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet,LogCount,ErrLogCount) values(@n,'QFHps79XGLP5R2enPydqmQ==',@n,1,0,'','subject|modify',0,0)", "@n", name);
			Browser user = new Browser(site);
			user.SignIn(name, "admin888");
			user.Get("manageNews/News/JF_EditSNews.aspx?action=modify&SpecialtyID=" + id + "&SpecialtyNewsID=" + page);
			// The permission is taken away after the form has loaded but before the button is
			// pressed. The postback must check it again, refuse with 权限不足 and leave the title as
			// it was.
			site.Query("update JF_User set SystemSet='' where UserName=@n", "@n", name);
			Assert.Contains("权限不足", user.Submit("n_modify", "title", "越权"));
			Assert.Equal("专题页改", site.Scalar("select Title from JF_SNews where SpecialtyNewsID=@id", "@id", page));
		}

		[Fact]
		public void SubjectPagesListRewriteAndDelete()
		{
			string name = site.Unique("s");
			string id = SubjectCategory(name);
			// The helper writes only the row, so the file p{name}.htm does not exist until the
			// rewrite below creates it from the stored content.
			string page = SubjectPage(id, "p" + name, "<p>旧</p>");
			string file = Path.Combine(site.Site, name, "p" + name + ".htm");
			Assert.Contains(site.BaseUrl + name + "/p" + name + ".htm", browser.Get("manageNews/News/JF_SNewsMain.aspx?SpecialtyID=" + id));
			// s_exe with exe=rewrite regenerates the page file for each id ticked in delid.
			Assert.Contains("专题重写成功", browser.Submit("s_exe", "exe", "rewrite", "delid", page));
			Assert.Contains("<p>旧</p>", File.ReadAllText(file));

			// A GET with action=del must remove both the generated file and the row.
			browser.Get("manageNews/News/JF_SNewsMain.aspx?action=del&SpecialtyID=" + id + "&SpecialtyNewsID=" + page);
			Assert.False(File.Exists(file));
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_SNews where SpecialtyNewsID=@id", "@id", page));
		}

		[Fact]
		public void NewsFormAttachesNewsThatTheSubjectPageListsAndDetachRemovesThem()
		{
			string t = site.Unique("");
			string cat = Category("c" + t);
			string id = SubjectCategory("s" + t);
			// The page lists news through a loop over subject news. News rows belong to subjects
			// through the comma list in SpecialtyNewsID.
			string page = SubjectPage(id, "p" + t, "[JF:loop NewsType=ztnews,NewsCount=20]<li>[JF:Title]</li>[/JF:loop]");
			string second = SubjectPage(id, "q" + t, "");
			string kept = News(cat, "留下" + t, "," + page);
			// The id list ",{page}1" starts with page's id; for page 7 it would be ",71". The page
			// must not list this news, so membership is by whole id, not by prefix.
			News(cat, "其他" + t, "," + page + "1");
			browser.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cat + "&CategoryName=c" + t);
			// Each a1 press adds one subject from List_NotSubject to the form, so after two
			// presses the saved news holds ",page,second".
			browser.Submit("a1", "List_NotSubject", "," + page);
			browser.Submit("a1", "List_NotSubject", "," + second);
			browser.Submit("n_add", "title", "移出" + t, "Content", "正文");
			string news = site.Scalar("select NewsID from JF_News where Title=@t", "@t", "移出" + t).ToString();
			Assert.Equal("," + page + "," + second, site.Scalar("select SpecialtyNewsID from JF_News where NewsID=@id", "@id", news));
			string file = Path.Combine(site.Site, "s" + t, "p" + t + ".htm");
			// Saving the news regenerates the subject page, and the new news appears before the
			// older one that was already attached.
			Assert.Contains("<li>移出" + t + "</li><li>留下" + t + "</li>", File.ReadAllText(file));
			Assert.DoesNotContain("其他" + t, File.ReadAllText(file));

			string html = browser.Get("manageNews/News/JF_SubjectNews.aspx?SpecialtyNewsID=" + page);
			Assert.Contains("移出" + t, html);
			Assert.Contains("留下" + t, html);
			Assert.DoesNotContain("其他" + t, html);
			// n_exe detaches the ticked news from this subject only: its list keeps ",second", the
			// other news is untouched, and the page file is written again without it.
			browser.Submit("n_exe", "delid", news);
			Assert.Equal("," + second, site.Scalar("select SpecialtyNewsID from JF_News where NewsID=@id", "@id", news));
			Assert.Equal("," + page, site.Scalar("select SpecialtyNewsID from JF_News where NewsID=@id", "@id", kept));
			Assert.DoesNotContain("移出" + t, File.ReadAllText(file));
			Assert.Contains("<li>留下" + t + "</li>", File.ReadAllText(file));
		}

		// The two lists' pagers were never wired and never had a total.
		[Fact]
		public void SubjectListsPageThroughPostBack()
		{
			string t = site.Unique("");
			string id = SubjectCategory("s" + t);
			string cat = Category("c" + t);
			string first = SubjectPage(id, "p" + t, "");
			string news = News(cat, "n" + t, "," + first);
			// Twenty-one subject pages and twenty-one news attached to first push the first of
			// each list off page one.
			for (int i = 0; i < 20; i++)
			{
				SubjectPage(id, site.Unique("p"), "");
				News(cat, site.Unique("n"), "," + first);
			}
			// Checkbox markup for a row; the closing quote added in the asserts keeps an id from
			// matching a longer id that starts with it.
			string box = "name=\"delid\" value=\"";
			Assert.DoesNotContain(box + first + "\"", browser.Get("manageNews/News/JF_SNewsMain.aspx?SpecialtyID=" + id));
			Assert.Contains("__doPostBack('pager','2')", browser.Html);
			Assert.Contains(box + first + "\"", browser.PostBack("pager", "2"));
			Assert.DoesNotContain(box + news + "\"", browser.Get("manageNews/News/JF_SubjectNews.aspx?SpecialtyNewsID=" + first));
			Assert.Contains("__doPostBack('pager','2')", browser.Html);
			Assert.Contains(box + news + "\"", browser.PostBack("pager", "2"));
		}

		[Fact]
		public void AddRefusesAFolderOrAFileNameInUse()
		{
			string name = site.Unique("s");
			// The folder exists before the add, so the page must refuse with 目录已经存在 and write no
			// row.
			Directory.CreateDirectory(Path.Combine(site.Site, name));
			browser.Get("manageNews/News/JF_SCategory.aspx");
			Assert.Contains("目录已经存在", browser.Submit("s_add", "CategoryName", name, "DirName", name));
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_SCategory where DirName=@n", "@n", name));

			string id = SubjectCategory(site.Unique("s"));
			SubjectPage(id, "p" + name, "<p>原来</p>");
			browser.Get("manageNews/News/JF_EditSNews.aspx?SpecialtyID=" + id);
			// A second subject page with a file name already used must be refused, leaving exactly
			// one row with that name.
			Assert.Contains("专题文件名已经存在", browser.Submit("n_add", "title", "重名", "SubjectFileName", "p" + name, "Content", "x"));
			Assert.Equal(1, (int)site.Scalar("select count(*) from JF_SNews where FileName=@n", "@n", "p" + name));
		}

		[Fact]
		public void RuleAddAndModify()
		{
			string t = site.Unique("");
			string cat = Category("c" + t);
			// gid=0 opens the rule form empty, for adding.
			browser.Get("manageNews/News/JF_EditGetNews.aspx?gid=0");
			// Only the named fields are filled. Auditing "on" is a ticked box, stored as true, and
			// IsOver, left out, is stored false.
			Assert.Contains("采集规则添加成功", browser.Submit("g_add", "Title", "规则" + t, "CategoryID", cat, "GetCount", "5", "Auditing", "on",
				"ListUrl", other.Url + t + "/list.htm", "SNewsUrl", "<li>", "ENewsUrl", "</li>", "CharSet", "utf-8"));
			DataRow row = site.Query("select * from JF_GetNews where Title=@t", "@t", "规则" + t).Rows[0];
			Assert.Equal(cat, row["CategoryID"]);
			Assert.Equal(5, row["GetCount"]);
			Assert.Equal(true, row["Auditing"]);
			Assert.Equal(false, row["IsOver"]);
			Assert.Equal("<li>", row["SNewsUrl"]);
			Assert.Equal("utf-8", row["CharSet"]);

			browser.Get("manageNews/News/JF_EditGetNews.aspx?gid=" + row["gid"]);
			Assert.Equal("</li>", browser.Fields()["ENewsUrl"]);
			// Fields not named keep the values loaded into the form, so ENewsUrl, CategoryID and
			// the empty SNextPage must come back unchanged while the two flags flip.
			Assert.Contains("采集规则修改成功", browser.Submit("g_modify", "Title", "规则改" + t, "Auditing", null, "IsOver", "on"));
			row = site.Query("select * from JF_GetNews where gid=@g", "@g", row["gid"]).Rows[0];
			Assert.Equal("规则改" + t, row["Title"]);
			Assert.Equal(false, row["Auditing"]);
			Assert.Equal(true, row["IsOver"]);
			Assert.Equal("</li>", row["ENewsUrl"]);
			Assert.Equal("", row["SNextPage"]);
			Assert.Equal(cat, row["CategoryID"]);
		}

		[Fact]
		public void RuleListAndDelete()
		{
			string t = site.Unique("");
			string gid = Rule(t, Category("c" + t), "0", false, false);
			Assert.Contains("JF_GetListNews.aspx?gid=" + gid + "\"", browser.Get("manageNews/News/JF_GetNews.aspx"));
			// Deleting a rule is a GET on the list page with its gid.
			Assert.Contains("模板删除成功", browser.Get("manageNews/News/JF_GetNews.aspx?gid=" + gid));
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_GetNews where gid=@g", "@g", gid));
		}

		[Fact]
		public void RunRuleListsArticlesAndImportsTheTickedOnes()
		{
			string t = site.Unique("");
			string cat = Category("c" + t);
			// A file-folder row under the site copy. A rule given this Fid downloads pictures into
			// that folder and points their src at its WebUrl.
			site.Query("insert into JF_FileManage(FolderTitle,FolderName,FolderPath,WebUrl,Root) values(@n,@n,@p,@u,1)", "@n", "f" + t, "@p", site.Site + "/f" + t + "/", "@u", site.BaseUrl + "f" + t + "/");
			string folder = site.Scalar("select Fid from JF_FileManage where FolderName=@n", "@n", "f" + t).ToString();
			string gid = Rule(t, cat, folder, true, false);
			string at = other.Url + t + "/";
			// The run reads list.htm, follows the next-page link to list2.htm and offers every
			// article as a checkbox value. Relative a1.htm, root-relative /t/a2.htm and list2's
			// a3.htm are made absolute against the other site, and the absolute https link to a4
			// is kept as written.
			string html = browser.Get("manageNews/News/JF_GetListNews.aspx?gid=" + gid);
			Assert.Contains("value=\"" + at + "a1.htm\"", html);
			Assert.Contains("value=\"" + at + "a2.htm\"", html);
			Assert.Contains("value=\"" + at + "a3.htm\"", html);
			Assert.Contains("value=\"https://127.0.0.2/" + t + "/a4.htm\"", html);
			// Only the two ticked URLs, joined by a comma in url, are imported.
			Assert.Contains("新闻采集录入成功", browser.Submit("n_input", "url", at + "a1.htm," + at + "a3.htm"));

			DataTable rows = site.Query("select * from JF_News where CategoryID=@c order by NewsID", "@c", cat);
			Assert.Equal(2, rows.Rows.Count);
			DataRow news = rows.Rows[0];
			Assert.Equal("文章一 " + t, news["Title"]);
			Assert.Equal("作者一", news["Author"]);
			Assert.Equal("来源一", news["Source"]);
			Assert.Equal(true, news["Auditing"]);
			Assert.Equal("采集程序", news["InputUser"]);
			Assert.Equal("文章三 " + t, rows.Rows[1]["Title"]);
			string content = (string)news["Content"];
			Assert.Contains("<p>第一页</p>", content);
			// a1's stored content is its first page, then [JF:Page], then the text of a1_2.htm,
			// fetched through the link inside the pages markers.
			Assert.EndsWith("[JF:Page]<p>第二页</p>", content);
			Assert.Contains("src=\"" + site.BaseUrl + "f" + t + "/", content);
			string[] pictures = Directory.GetFiles(Path.Combine(site.Site, "f" + t));
			// a1's one picture is saved once, byte for byte; a3 has no picture.
			Assert.Single(pictures);
			Assert.Equal(OtherSite.Gif, File.ReadAllBytes(pictures[0]));
			// Generated pages sit under the category folder and DatePath; the second page of the
			// article gets the suffix _2.
			string page = Path.Combine(site.Site, "c" + t, (string)news["DatePath"], (string)news["FileName"]);
			Assert.Contains("<p>第一页</p>", File.ReadAllText(page + ".htm"));
			Assert.Contains("<p>第二页</p>", File.ReadAllText(page + "_2.htm"));
		}

		// The skip stopped after the first new title.
		[Fact]
		public void RunRuleSkipsEveryTitleAlreadyThere()
		{
			string t = site.Unique("");
			string cat = Category("c" + t);
			// An article three already exists, so of a1, a3 and a4 only a1 and a4 may be added. a4
			// comes after the skipped title, so the run must keep going past it.
			News(cat, "文章三 " + t, "");
			string at = other.Url + t + "/";
			browser.Get("manageNews/News/JF_GetListNews.aspx?gid=" + Rule(t, cat, "0", false, false));
			browser.Submit("n_input", "url", at + "a1.htm," + at + "a3.htm," + at + "a4.htm");
			Assert.Equal(1, (int)site.Scalar("select count(*) from JF_News where Title=@t", "@t", "文章一 " + t));
			Assert.Equal(1, (int)site.Scalar("select count(*) from JF_News where Title=@t", "@t", "文章三 " + t));
			// Folder "0" means no picture folder, so both relative src values are only made
			// absolute against the article's URL.
			Assert.Equal("<img src=\"" + at + "pic.gif\"><img src=\"" + at + "pic.gif\">", site.Scalar("select Content from JF_News where Title=@t", "@t", "文章四 " + t));
		}

		[Fact]
		public void NewsFormCollectsOneArticleWithItsNextPage()
		{
			string t = site.Unique("");
			string cat = Category("c" + t);
			string gid = Rule(t, cat, "0", false, false);
			// NewsUrl with a gid fills the news form from one article, using the rule's markers
			// and preselecting its category.
			browser.Get("manageNews/News/JF_EditNews.aspx?NewsUrl=" + Uri.EscapeDataString(other.Url + t + "/a1.htm") + "&gid=" + gid);
			var fields = browser.Fields();
			Assert.Equal("文章一 " + t, fields["title"]);
			Assert.Equal("作者一", fields["author"]);
			Assert.Equal("来源一", fields["source"]);
			Assert.Equal(cat, fields["rCategory"]);
			// Without a folder, the picture stays on the other site but its src becomes absolute,
			// and the next page is joined after [JF:Page].
			Assert.Equal("<p>第一页</p><img src=\"" + other.Url + t + "/pic.gif\">[JF:Page]<p>第二页</p>", fields["Content"]);
			Assert.Contains("录入成功", browser.Submit("n_add"));
			DataRow news = site.Query("select * from JF_News where Title=@t", "@t", "文章一 " + t).Rows[0];
			Assert.Equal(cat, news["CategoryID"]);
			Assert.Equal("作者一", news["Author"]);
			Assert.EndsWith("[JF:Page]<p>第二页</p>", (string)news["Content"]);
			browser.Get("manageNews/News/JF_EditNews.aspx?NewsUrl=" + Uri.EscapeDataString(other.Url + t + "/a4.htm") + "&gid=" + gid);
			// Two identical src values must each be made absolute exactly once.
			Assert.Equal("<img src=\"" + other.Url + t + "/pic.gif\"><img src=\"" + other.Url + t + "/pic.gif\">", browser.Fields()["Content"]);
		}

		[Fact]
		public void EditGetTxtCollectsOneArticleAndSavesIt()
		{
			// the rule as JF_EditGetNews writes it, over an article in utf-8
			string t = site.Unique("u");
			string cat = Category("c" + t);
			browser.Get("manageNews/News/JF_EditGetNews.aspx?gid=0");
			// With SAd ADV123 and EAd 广告, the asserts below expect ADV123 in the collected content
			// to come out as 广告.
			browser.Submit("g_add", "Title", "rule" + t, "CategoryID", cat, "Auditing", "on", "CharSet", "utf-8", "STitle", "<h1>", "ETitle", "</h1>",
				"SContent", "<!--begin-->", "EContent", "<!--end-->", "SAuthor", "<em>", "EAuthor", "</em>", "SSource", "<cite>", "ESource", "</cite>", "SAd", "ADV123", "EAd", "广告");
			string gid = site.Scalar("select gid from JF_GetNews where Title=@t", "@t", "rule" + t).ToString();
			browser.Get("manageNews/News/JF_EditGetTxt.aspx?gid=" + gid + "&NewsUrl=" + Uri.EscapeDataString(other.Url + t + "/a2.htm"));
			var fields = browser.Fields();
			Assert.Equal("文章二 " + t, fields["title"]);
			Assert.Equal("作者二", fields["author"]);
			Assert.Equal("来源二", fields["source"]);
			Assert.Equal("<p>第二篇 广告</p>", fields["content"]);
			Assert.Equal(cat, fields["category"]);
			// The audit box is expected to start ticked because the rule was saved with Auditing
			// on.
			Assert.Equal("on", fields["audit"]);
			Assert.Contains("录入成功", browser.Submit("n_add"));
			DataRow news = site.Query("select * from JF_News where Title=@t", "@t", "文章二 " + t).Rows[0];
			Assert.Equal("<p>第二篇 广告</p>", news["Content"]);
			Assert.Equal(true, news["Auditing"]);
			Assert.Equal(cat, news["CategoryID"]);
			Assert.Contains("第二篇 广告", File.ReadAllText(Path.Combine(site.Site, "c" + t, (string)news["DatePath"], news["FileName"] + ".htm")));
		}
	}

	// The other site that the rules collect from, on another loopback address (the site treats
	// pictures on its own host, 127.0.0.1, as its own): a list page with a next list page, and
	// articles, one with a next page and a picture, one with a picture twice, in gb2312 under /<token>/ (utf-8 where the token starts with u).
	class OtherSite
	{
		public string Url;
		/// <summary>
		/// The bytes served for any path ending in pic.gif; tests compare downloaded picture files
		/// with them.
		/// </summary>
		public static readonly byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");

		public OtherSite()
		{
			// Registering the code-page provider makes gb2312 available to Encoding.GetEncoding in
			// .NET Core.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			TcpListener probe = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
			probe.Start();
			Url = "http://127.0.0.2:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(Url);
			listener.Start();
			Thread thread = new Thread(() =>
			{
				while (true)
				{
					// GetContext blocks until a request arrives, so requests are answered one at a
					// time.
					HttpListenerContext context = listener.GetContext();
					// The first segment is the token and the last is the file name; for example,
					// /abc/a1_2.htm gives abc and a1_2.htm.
					string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
					byte[] body = path[path.Length - 1] == "pic.gif" ? Gif : Encoding.GetEncoding(path[0].StartsWith("u") ? "utf-8" : "gb2312").GetBytes(Page(path[0], path[path.Length - 1]));
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		static string Page(string t, string name)
		{
			switch (name)
			{
				case "list.htm":
					return "<html><body><ul><li><a href=\"a1.htm\">一</a></li><li><a href=\"/" + t + "/a2.htm\">二</a></li><li><a href=\"https://127.0.0.2/" + t + "/a4.htm\">四</a></li></ul><div class=\"next\"><a href=\"list2.htm\">下一页</a></div></body></html>";
				case "list2.htm":
					return "<html><body><ul><li><a href=\"a3.htm\">三</a></li></ul></body></html>";
				case "a1.htm":
					return Article(t, "一", "<p>第一页</p><img src=\"pic.gif\">", "<p class=\"pages\"><a href=\"a1_2.htm\">2</a></p>");
				case "a1_2.htm":
					return Article(t, "一", "<p>第二页</p>", "");
				case "a4.htm":
					return Article(t, "四", "<img src=\"pic.gif\"><img src=\"pic.gif\">", "");
				case "a2.htm":
					return Article(t, "二", "<p>第二篇 ADV123</p>", "");
				// Any other name, a3.htm included, returns article three.
				default:
					return Article(t, "三", "<p>第三篇</p>", "");
			}
		}

		static string Article(string t, string n, string content, string pages)
		{
			// The layout follows the rule's markers: h1 holds "文章" plus n, a space and the token;
			// em holds the author; cite holds the source; the comment markers surround the
			// content; and the pages block comes after the end marker.
			return "<html><body><h1>文章" + n + " " + t + "</h1><em>作者" + n + "</em><cite>来源" + n + "</cite><!--begin-->" + content + "<!--end-->" + pages + "</body></html>";
		}
	}
}
