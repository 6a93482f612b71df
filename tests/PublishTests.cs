/*
 * Checks the admin pages that write the site's static pages to disk, and the timer request that
 * runs scheduled tasks. Each test seeds categories carrying fixed templates, plus news, by SQL,
 * then submits an admin form or requests a URL. It checks the saved rows and the written pages,
 * read from site.Site or fetched through site.BaseUrl, by looking for text produced from the
 * templates' [JF:...] tags. Every news page lands under the 2021-03 folder, and names from
 * site.Unique keep the files of separate tests apart. JF_Index, JF_Setup and JF_Task are shared by
 * all tests, so rows there are overwritten, restored in a finally block or deleted afterward.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SelnoVex.Tests
{
	// Writing the site's pages: site index, category pages, refresh, scheduled tasks, private scripts, statistics.
	[Collection("site")]
	public class PublishTests
	{
		SiteFixture site;

		public PublishTests(SiteFixture site)
		{
			this.site = site;
		}

		// A working top-level category whose pages go to site.Site/<path>/; returns its id.
		string Category(string path, int pageSize)
		{
			site.Query("insert into JF_Category (CategoryName, CategoryRoot, CategoryParent, Orders, CompriseCategoryCount, SubCategoryCount, CategoryPath, FileExt, CategorySet, CategoryIndexTemplet, CategorySubPageTemplet, NewsTemplet, CategoryDir, CategoryDomain, PageSize, CategoryNavigation, NewsNavigation, AutoUpdate) values (@name, 1000, '0', 0, 0, 0, @path, 'htm', '120|90|0|0|||1|1|', @index, @sub, @news, @dir, @domain, @size, @nav, '', 0)",
				"@name", "栏目" + path, "@path", path,
				"@index", "<html><body>[JF:Navigation] [JF:loop NewsCount=10]<a href=\"[JF:NewsPath]\">[JF:Title]</a> [/JF:loop]<a href=\"[JF:More]\">more</a></body></html>",
				"@sub", "<html><body>[JF:loop CatNews=true]<li>[JF:Title]</li>[/JF:loop] page [JF:CurrentPage]/[JF:PageCount] of [JF:RecordCount]</body></html>",
				"@news", "<html><body><h1>[JF:Title]</h1>[JF:Content]</body></html>",
				"@dir", site.Site + "/", "@domain", site.BaseUrl + path + "/", "@size", pageSize, "@nav", "nav-" + path);
			// Looks the id up by the unique path.
			return site.Scalar("select CategoryID from JF_Category where CategoryPath=@path", "@path", path).ToString();
		}

		// An audited news item of the category, its page at <path>/2021-03/<file>.htm.
		void News(string categoryId, string title, string author, DateTime date)
		{
			// The unique FileName names the page, and InputDate sets the order and the date ranges
			// the tests filter on.
			site.Query("insert into JF_News (Title, Content, FileName, DatePath, CategoryID, InputDate, Author, Auditing, isdel) values (@title, @content, @file, '2021-03', @cat, @date, @author, 1, 0)",
				"@title", title, "@content", "text of " + title, "@file", site.Unique("f"), "@cat", categoryId, "@date", date, "@author", author);
		}

		string NewsFile(string path, string title)
		{
			// Looks the item up by title, so titles must be unique; the tests add u to each.
			string file = site.Scalar("select FileName from JF_News where Title=@t", "@t", title).ToString();
			return Path.Combine(site.Site, path, "2021-03", file + ".htm");
		}

		void SetIndex(string file, string templet)
		{
			// JF_Index holds the site index's template and path; the row is inserted when the
			// table is empty, otherwise every row is updated.
			if ((int)site.Scalar("select count(id) from JF_Index") == 0)
				site.Query("insert into JF_Index (IndexTemplet, IndexPath, AutoUpdate) values (@t, @p, 0)", "@t", templet, "@p", file);
			else
				site.Query("update JF_Index set IndexTemplet=@t, IndexPath=@p", "@t", templet, "@p", file);
		}

		static string IndexTemplet(string categoryId)
		{
			// Lists up to 20 news items of one category, each with its link and its date written
			// as Year-Month-Day.
			return "<html><head><title>Home</title></head><body>[JF:loop NewsCount=20,CategoryID=" + categoryId + "]<a href=\"[JF:NewsPath]\">[JF:Title]</a> [JF:Year]-[JF:Month]-[JF:Day]<br>[/JF:loop]</body></html>";
		}

		string Fetch(string url)
		{
			// A new HttpClient per call. The test fails with the URL and status unless the answer
			// is a success code.
			HttpResponseMessage response = new HttpClient().GetAsync(url).Result;
			Assert.True(response.IsSuccessStatusCode, url + " answers " + response.StatusCode);
			return response.Content.ReadAsStringAsync().Result;
		}

		[Fact]
		public void SiteIndexSavesTemplateAndWritesFrontPage()
		{
			string u = site.Unique(""), cat = Category("si" + u, 20);
			News(cat, "首页新闻" + u, "a", new DateTime(2021, 3, 5, 10, 0, 0));
			string file = "index_" + u + ".html";
			Browser browser = site.Admin();
			browser.Get("manageNews/News/JF_Index.aspx");
			// The form offers a path under site.Site.
			Assert.Contains(site.Site, browser.Html);
			// Saving writes the front page straight away, so it can be fetched by the next lines.
			browser.Submit("i_modify", "IndexPath", site.Site + "/" + file, "IndexTemplet", IndexTemplet(cat));
			Assert.Contains("首页更新成功", browser.Html);
			DataTable row = site.Query("select IndexPath, IndexTemplet from JF_Index");
			Assert.Equal(site.Site + "/" + file, row.Rows[0]["IndexPath"]);
			Assert.Equal(IndexTemplet(cat), row.Rows[0]["IndexTemplet"]);
			string page = Fetch(site.BaseUrl + file);
			// Links in the page use the category's domain and 2021-03 folder.
			Assert.Contains("<a href=\"" + site.BaseUrl + "si" + u + "/2021-03/", page);
			// The date tags give zero-padded parts: 2021-03-05.
			Assert.Contains(">首页新闻" + u + "</a> 2021-03-05", page);
			Assert.DoesNotContain("[JF:", page);

			// a folder that does not exist is refused and nothing is saved
			browser.Get("manageNews/News/JF_Index.aspx");
			// The form shows the saved path again.
			Assert.Equal(site.Site + "/" + file, browser.Fields()["IndexPath"]);
			// A path whose folder does not exist is refused, and the saved path stays as it was.
			browser.Submit("i_modify", "IndexPath", site.Site + "/none" + u + "/index.html", "IndexTemplet", "x");
			Assert.Contains("路径不存在", browser.Html);
			Assert.Equal(site.Site + "/" + file, site.Scalar("select IndexPath from JF_Index"));
		}

		[Fact]
		public void UpdatePageWritesCategoryPagesAndSiteIndex()
		{
			// Two items per sub page for three news items, so the sub pages split 2 + 1.
			string u = site.Unique(""), path = "up" + u, cat = Category(path, 2);
			for (int i = 1; i <= 3; i++)
				News(cat, "栏目新闻" + i + u, "a", new DateTime(2021, 3, i, 8, 0, 0));
			Browser browser = site.Admin();
			// UpCatIndex writes only the category's index.htm; the More link points at the first
			// sub page, which is not written by this action.
			browser.Get("manageNews/News/JF_UpdatePage.aspx?Action=UpCatIndex&CategoryID=" + cat + "&CategoryName=O%27Neil");
			Assert.Contains("栏目更新成功", browser.Html);
			// The CategoryName passed in is written back into the redirect script still
			// URL-escaped.
			Assert.Contains("&CategoryName=O%27Neil';", browser.Html);
			string index = Fetch(site.BaseUrl + path + "/index.htm");
			Assert.Contains("nav-" + path, index);
			Assert.Contains(">栏目新闻3" + u + "</a>", index);
			Assert.Contains("href=\"" + cat + "_1.htm\"", index);
			Assert.False(File.Exists(Path.Combine(site.Site, path, cat + "_1.htm")));

			browser.Get("manageNews/News/JF_UpdatePage.aspx?Action=UpCatSub&CategoryID=" + cat);
			string first = Fetch(site.BaseUrl + path + "/" + cat + "_1.htm");
			string second = Fetch(site.BaseUrl + path + "/" + cat + "_2.htm");
			// Newest first: page 1 holds items 3 and 2, and page 2 holds item 1, of 3 records in
			// all.
			Assert.Contains("<li>栏目新闻3" + u + "</li><li>栏目新闻2" + u + "</li> page 1/2 of 3", first);
			Assert.Contains("<li>栏目新闻1" + u + "</li> page 2/2 of 3", second);

			File.Delete(Path.Combine(site.Site, path, "index.htm"));
			File.Delete(Path.Combine(site.Site, path, cat + "_1.htm"));
			// UpCatAll writes the index and the sub pages again after both were deleted.
			browser.Get("manageNews/News/JF_UpdatePage.aspx?Action=UpCatAll&CategoryID=" + cat);
			Assert.True(File.Exists(Path.Combine(site.Site, path, "index.htm")));
			Assert.True(File.Exists(Path.Combine(site.Site, path, cat + "_1.htm")));

			string file = "index_" + u + ".html";
			SetIndex(site.Site + "/" + file, IndexTemplet(cat));
			// UpIndex writes the site index from the JF_Index row that was just set.
			browser.Get("manageNews/News/JF_UpdatePage.aspx?Action=UpIndex&CategoryID=" + cat);
			Assert.Contains("首页更新成功", browser.Html);
			Assert.Contains(">栏目新闻2" + u + "</a>", Fetch(site.BaseUrl + file));
		}

		[Fact]
		public void RefreshRewritesTickedCategoriesWithinDates()
		{
			string u = site.Unique(""), path = "rf" + u, cat = Category(path, 20), other = Category("rx" + u, 20);
			News(cat, "旧新闻" + u, "a", new DateTime(2020, 1, 5, 9, 0, 0));
			News(cat, "新新闻" + u, "a", new DateTime(2021, 3, 5, 9, 0, 0));
			News(other, "未选" + u, "a", new DateTime(2021, 3, 5, 9, 0, 0));
			// Dated in January 2020, inside the first refresh range, and holding an apostrophe and
			// quotes for the progress script.
			News(cat, "O'Neil \"说\"" + u, "a", new DateTime(2020, 1, 4, 9, 0, 0));
			Browser browser = site.Admin();
			browser.Get("manageNews/Setup/JF_RefurNews.aspx");
			Assert.Contains("value=\"" + cat + "\"", browser.Html);
			// retype 1 with a January 2020 range writes only the news pages of the ticked category
			// that fall within the dates.
			browser.Submit("s_refurnews", "retype", "1", "categoryid", cat, "stime", "2020-01-01", "etime", "2020-01-31");
			Assert.Contains("刷新新闻完成", browser.Html);
			Assert.Contains("gettitle.innerText = \"O\\u0027Neil \\\"说\\\"" + u + " \\n (1/2)\";", browser.Html);
			Assert.Contains("<h1>旧新闻" + u + "</h1>", File.ReadAllText(NewsFile(path, "旧新闻" + u)));
			Assert.False(File.Exists(NewsFile(path, "新新闻" + u)));
			Assert.False(File.Exists(Path.Combine(site.Site, path, "index.htm")));

			string file = "index_" + u + ".html";
			SetIndex(site.Site + "/" + file, IndexTemplet(cat));
			browser.Get("manageNews/Setup/JF_RefurNews.aspx");
			// Empty dates with all four kinds ticked write every news page, the category index,
			// the sub pages and the site index; the untouched category writes nothing.
			browser.Submit("s_refurnews", "retype", "1,2,3,4", "categoryid", cat, "stime", "", "etime", "");
			Assert.Contains("text of 新新闻" + u, Fetch(site.BaseUrl + path + "/2021-03/" + Path.GetFileName(NewsFile(path, "新新闻" + u))));
			Assert.Contains(">新新闻" + u + "</a>", Fetch(site.BaseUrl + path + "/index.htm"));
			Assert.Contains("<li>新新闻" + u + "</li><li>旧新闻" + u + "</li>", Fetch(site.BaseUrl + path + "/" + cat + "_1.htm"));
			Assert.Contains(">旧新闻" + u + "</a>", Fetch(site.BaseUrl + file));
			Assert.False(File.Exists(NewsFile("rx" + u, "未选" + u)));

			// a category ticked with no kind of page ticked writes nothing and ends normally
			File.Delete(Path.Combine(site.Site, path, "index.htm"));
			browser.Get("manageNews/Setup/JF_RefurNews.aspx");
			// With no kind of page ticked, the run still reports completion.
			browser.Submit("s_refurnews", "retype", null, "categoryid", cat);
			Assert.Contains("刷新新闻完成", browser.Html);
			Assert.False(File.Exists(Path.Combine(site.Site, path, "index.htm")));
		}

		[Fact]
		public void EditTaskAddsAndModifiesATask()
		{
			// The hours are 12 and 13 ahead of now, so they never match the current hour used by
			// TimerRequestRunsTasksDueThisHour.
			string u = site.Unique(""), cat = Category("ta" + u, 20), hour = DateTime.Now.AddHours(12).ToString("HH"), later = DateTime.Now.AddHours(13).ToString("HH");
			Browser browser = site.Admin();
			browser.Get("manageNews/Setup/JF_EditTask.aspx");
			Assert.Contains("value=\"" + cat + "\"", browser.Html);
			// TaskType is stored as the comma list of ticked kinds, and TaskTime as the two-digit
			// hour.
			browser.Submit("btn_TaskAdd", "TaskType", "IndexCategory,SiteIndex", "CategoryID", cat, "TaskTime", hour);
			Assert.Contains("添加成功", browser.Html);
			DataTable task = site.Query("select Tid, TaskType, TaskTime from JF_Task where TaskCategoryID=@c", "@c", cat);
			Assert.Equal("IndexCategory,SiteIndex", task.Rows[0]["TaskType"]);
			Assert.Equal(hour, task.Rows[0]["TaskTime"]);
			string tid = task.Rows[0]["Tid"].ToString();

			// The edit page ticks the saved kinds and category and selects the saved hour, in
			// either attribute order.
			browser.Get("manageNews/Setup/JF_EditTask.aspx?tid=" + tid);
			Assert.Matches("value=\"IndexCategory\" checked", browser.Html);
			Assert.Matches("value=\"" + cat + "\" checked", browser.Html);
			Assert.DoesNotMatch("value=\"News\" checked", browser.Html);
			Assert.Matches("selected=\"selected\" value=\"" + hour + "\"|value=\"" + hour + "\" selected", browser.Html);
			// Modify replaces the kinds and the hour of the same Tid.
			browser.Submit("btn_TaskModify", "TaskType", "SubCategory", "CategoryID", cat, "TaskTime", later);
			Assert.Contains("修改成功", browser.Html);
			task = site.Query("select TaskType, TaskTime, TaskCategoryID from JF_Task where Tid=" + tid);
			Assert.Equal("SubCategory", task.Rows[0]["TaskType"]);
			Assert.Equal(later, task.Rows[0]["TaskTime"]);
			site.Query("delete from JF_Task where Tid=" + tid);

			// a user without the task permission is refused
			string user = site.Unique("tu");
			// SystemSet lacks the task permission, so the edit page is refused.
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet) values(@u,'uTg4414WtrA=',@u,0,0,'','system|log')", "@u", user);
			Browser other = new Browser(site);
			other.SignIn(user, "admin");
			Assert.Contains("权限不足", other.Get("manageNews/Setup/JF_EditTask.aspx"));
			site.Query("delete from JF_User where UserName=@u", "@u", user);
		}

		[Fact]
		public void TaskManageListsAddsAndDeletesTasks()
		{
			string u = site.Unique(""), cat = Category("tm" + u, 20), hour = DateTime.Now.AddHours(12).ToString("HH");
			site.Query("insert into JF_Task (TaskType, TaskTime, TaskCategoryID) values ('IndexCategory,SubCategory', @h, @c)", "@h", hour, "@c", cat);
			Browser browser = site.Admin();
			browser.Get("manageNews/Setup/JF_TaskManage.aspx");
			// The list shows the stored kinds by their display names, and the category by its
			// name.
			Assert.Contains("栏目首页,栏目分页", browser.Html);
			Assert.Contains("栏目tm" + u, browser.Html);
			Assert.DoesNotContain("记录总数：<font color=\"blue\"><b>0<", browser.Html);
			Assert.Contains("name=\"CategoryID\" value=\"" + cat + "\"", browser.Html);

			browser.Submit("btn_taskadd", "TaskType", "News", "TaskTime", hour, "CategoryID", cat);
			Assert.Contains("添加成功", browser.Html);
			string added = site.Scalar("select max(Tid) from JF_Task where TaskType='News' and TaskCategoryID=@c", "@c", cat).ToString();

			string tid = site.Scalar("select min(Tid) from JF_Task where TaskCategoryID=@c", "@c", cat).ToString();
			browser.Get("manageNews/Setup/JF_TaskManage.aspx");
			// delid takes a comma list, so both tasks go in one submit.
			browser.Submit("btn_TaskDel", "delid", tid + "," + added);
			Assert.Contains("删除成功", browser.Html);
			Assert.Equal(0, (int)site.Scalar("select count(Tid) from JF_Task where Tid=" + tid + " or Tid=" + added));
		}

		[Fact]
		public void TimerRequestRunsTasksDueThisHour()
		{
			// the due category is a sub-category: its news and pages go by its path "parent,id"; a deleted category in the list is passed over
			string u = site.Unique(""), parent = Category("tp" + u, 20), due = Category("td" + u, 20), notDue = Category("tn" + u, 20), gone = Category("tg" + u, 20);
			// Only its id stays behind, in the task's category list below.
			site.Query("delete from JF_Category where CategoryID=" + gone);
			site.Query("update JF_Category set CategoryParent=@p where CategoryID=@c", "@p", parent, "@c", due);
			News(parent + "," + due, "定时" + u, "a", new DateTime(2021, 3, 5, 9, 0, 0));
			News(notDue, "不定时" + u, "a", new DateTime(2021, 3, 5, 9, 0, 0));
			// Due this hour, for the deleted category followed by the sub-category.
			site.Query("insert into JF_Task (TaskType, TaskTime, TaskCategoryID) values ('News,IndexCategory,SubCategory', @h, @c)", "@h", DateTime.Now.ToString("HH"), "@c", gone + "," + due);
			// Twelve hours away, so this task is never due during the test.
			site.Query("insert into JF_Task (TaskType, TaskTime, TaskCategoryID) values ('News,IndexCategory', @h, @c)", "@h", DateTime.Now.AddHours(12).ToString("HH"), "@c", notDue);

			// as Global.Fun does: a plain GET of site_url + manageNews/Setup/JF_Task.aspx, without signing in
			string siteUrl = Regex.Match(File.ReadAllText(Path.Combine(site.Site, "Web.config")), "key=\"site_url\" value=\"([^\"]*)\"").Groups[1].Value;
			Fetch(siteUrl + "manageNews/Setup/JF_Task.aspx");

			Assert.Contains("<h1>定时" + u + "</h1>", File.ReadAllText(NewsFile("td" + u, "定时" + u)));
			Assert.Contains(">定时" + u + "</a>", File.ReadAllText(Path.Combine(site.Site, "td" + u, "index.htm")));
			// The sub page's file name starts with the path "parent,due".
			Assert.Contains("<li>定时" + u + "</li>", File.ReadAllText(Path.Combine(site.Site, "td" + u, parent + "," + due + "_1.htm")));
			Assert.False(File.Exists(NewsFile("tn" + u, "不定时" + u)));
			Assert.False(File.Exists(Path.Combine(site.Site, "tn" + u, "index.htm")));
			// Cleanup, so later runs of the timer do not pick these tasks up.
			site.Query("delete from JF_Task where TaskCategoryID=@a or TaskCategoryID=@b", "@a", gone + "," + due, "@b", notDue);
		}

		[Fact]
		public void PrivateScriptsAreSetUpAddedEditedRewrittenAndDeleted()
		{
			// The JS folder and URL settings are kept and restored in the finally block.
			DataTable saved = site.Query("select PrivateJSDirPath, PrivateJSWebUrl from JF_Setup");
			string u = site.Unique(""), cat = Category("pj" + u, 20), dir = site.Site + "/js" + u, name = "pj" + u;
			News(cat, "脚本新闻" + u, "a", new DateTime(2021, 3, 5, 9, 0, 0));
			try
			{
				Browser browser = site.Admin();
				browser.Get("manageNews/Other/JF_PrivateJS.aspx");
				// Saving the settings also creates the folder.
				browser.Submit("p_btn_setup", "PrivateJSDirPath", dir, "PrivateJSWebUrl", site.BaseUrl + "js" + u + "/");
				Assert.Contains("参数设置修改成功", browser.Html);
				Assert.Equal(dir, site.Scalar("select PrivateJSDirPath from JF_Setup"));
				Assert.True(Directory.Exists(dir));

				browser.Get("manageNews/Other/JF_PrivateJS.aspx");
				// Each line of the content becomes a document.writeln call, and the loop writes
				// one line per news item.
				browser.Submit("p_add", "JSTitle", "脚本" + u, "JSFileName", name, "JSContent", "<ul>\n[JF:loop NewsCount=5,CategoryID=" + cat + "]<li>[JF:Title]</li>[/JF:loop]\n</ul>");
				Assert.Contains("自定义JS添加成功", browser.Html);
				string pid = site.Scalar("select pid from JF_PrivateJS where JSFileName=@n", "@n", name).ToString();
				string js = Fetch(site.BaseUrl + "js" + u + "/" + name + ".js");
				Assert.Contains("document.writeln(\"<ul>\");", js);
				// "</" is escaped as "<\/" inside the script strings.
				Assert.Contains("document.writeln(\"<li>脚本新闻" + u + "<\\/li>\");", js);

				browser.Get("manageNews/Other/JF_PrivateJS.aspx");
				// The list shows each script's embed tag HTML-encoded, so it is decoded before the
				// check.
				Assert.Contains("<script src='" + site.BaseUrl + "js" + u + "/" + name + ".js'></script>", System.Net.WebUtility.HtmlDecode(browser.Html));
				browser.Get("manageNews/Other/JF_PrivateJS.aspx?action=modify&pid=" + pid);
				Assert.Contains("value=\"" + name + "\"", browser.Html);
				// The new content is written to the same file name straight away.
				browser.Submit("p_modify", "JSFileName", null, "JSTitle", "改" + u, "JSContent", "<p>[JF:loop NewsCount=1,CategoryID=" + cat + "][JF:Year][/JF:loop]</p>");
				Assert.Contains("自定义JS修改成功", browser.Html);
				Assert.Equal("改" + u, site.Scalar("select JSTitle from JF_PrivateJS where pid=" + pid));
				Assert.Contains("document.writeln(\"<p>2021<\\/p>\");", File.ReadAllText(Path.Combine(dir, name + ".js")));

				File.Delete(Path.Combine(dir, name + ".js"));
				browser.Get("manageNews/Other/JF_PrivateJS.aspx");
				// update writes the checked scripts again, after the file was deleted.
				browser.Submit("p_exe", "exe", "update", "delid", pid);
				Assert.Contains("自定义JS更新成功", browser.Html);
				Assert.Contains("<p>2021<\\/p>", File.ReadAllText(Path.Combine(dir, name + ".js")));

				browser.Get("manageNews/Other/JF_PrivateJS.aspx");
				// del removes both the file and the row.
				browser.Submit("p_exe", "exe", "del", "delid", pid);
				Assert.Contains("自定义JS删除成功", browser.Html);
				Assert.False(File.Exists(Path.Combine(dir, name + ".js")));
				Assert.Equal(0, (int)site.Scalar("select count(pid) from JF_PrivateJS where pid=" + pid));
			}
			finally
			{
				site.Query("update JF_Setup set PrivateJSDirPath=@d, PrivateJSWebUrl=@w", "@d", saved.Rows[0][0], "@w", saved.Rows[0][1]);
			}
		}

		[Fact]
		public void StatCountsNewsByColumnForCategoryAndDates()
		{
			string u = site.Unique(""), cat = Category("st" + u, 20);
			News(cat, "统计1" + u, "甲" + u, new DateTime(2021, 3, 5));
			News(cat, "统计2" + u, "甲" + u, new DateTime(2021, 3, 9));
			News(cat, "统计3" + u, "乙" + u, new DateTime(2021, 3, 9));
			Browser browser = site.Admin();
			browser.Get("manageNews/Other/JF_Stat.aspx");
			// Content is not offered as a column to count by.
			Assert.DoesNotContain("value=\"Content\"", browser.Html);
			Assert.Contains("value=\"" + cat + "\"", browser.Html);
			// Author counts within the category over all dates: 甲 2, 乙 1.
			browser.Submit("s_submit", "Otype", "Author", "Category", cat, "AllDate", "on");
			Assert.Matches("甲" + u + "</td><td>2<", browser.Html);
			Assert.Matches("乙" + u + "</td><td>1<", browser.Html);

			// Category 0 with a 1–6 March range counts only 甲's item of 5 March; 乙's item of 9
			// March is left out.
			browser.Submit("s_submit", "Otype", "Author", "Category", "0", "AllDate", null, "stime", "2021-03-01", "etime", "2021-03-06");
			Assert.Matches("甲" + u + "</td><td>1<", browser.Html);
			Assert.DoesNotContain("乙" + u, browser.Html);
		}
	}
}
