/*
 * Drives the public pages of the running site through a Browser and the SiteFixture shared by the
 * "site" collection. Each test seeds its own rows in JF_Category, JF_News, JF_Review,
 * JF_VoteClass, JF_Vote or JF_Setup by SQL, requests a page, and checks the returned script or
 * HTML, the rows left behind, or the files written under site.Site. Names from site.Unique keep
 * tests apart in the shared database. Tests that change a JF_Setup column keep the old value and
 * put it back in a finally block. Redirects are checked by pulling the window.location.href target
 * out of the script a page returns.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace SelnoVex.Tests
{
	// The public site: prev/next, clicks, search, reviews and their admin pages, polls; the way to sign-in.
	[Collection("site")]
	public class PublicTests
	{
		/// <summary>
		/// Fixture shared by every class of the collection; its database and site folder outlive
		/// each test, so rows added here are not rolled back.
		/// </summary>
		SiteFixture site;

		public PublicTests(SiteFixture site)
		{
			this.site = site;
		}

		// A working category whose pages are written under the site and served from it.
		string Category(out string path)
		{
			// The unique path serves as the name, as CategoryPath and as the folder under the
			// site. With CategoryDomain set to BaseUrl + path + "/", news links read BaseUrl +
			// path + "/20240101/" + FileName + ".htm".
			path = site.Unique("pub");
			site.Query("insert into JF_Category (CategoryName,CategoryRoot,CategoryParent,Orders,CompriseCategoryCount,SubCategoryCount,CategoryPath,FileExt,CategorySet,CategoryDir,CategoryDomain,PageSize,AutoUpdate) values (@n,1,'0',0,0,0,@p,'htm','120|90|0|0|||1|1|',@d,@u,20,0)",
				"@n", path, "@p", path, "@d", site.Site + "/", "@u", site.BaseUrl + path + "/");
			// Reads back the id the database assigned, found by the path, which is unique per
			// call.
			return site.Scalar("select CategoryID from JF_Category where CategoryPath=@p", "@p", path).ToString();
		}

		/// <summary>
		/// Every row gets DatePath 20240101 and a unique FileName, which is how its identity NewsID
		/// is found again. Passing audited 0 or deleted 1 makes rows that search has to skip.
		/// </summary>
		int News(string categoryId, string title, string content, int audited = 1, int deleted = 0)
		{
			string file = site.Unique("n");
			site.Query("insert into JF_News (Title,Content,FileName,DatePath,CategoryID,Auditing,isdel) values (@t,@c,@f,'20240101',@cat,@a,@d)",
				"@t", title, "@c", content, "@f", file, "@cat", categoryId, "@a", audited, "@d", deleted);
			return Convert.ToInt32(site.Scalar("select NewsID from JF_News where FileName=@f", "@f", file));
		}

		DataRow NewsRow(int id)
		{
			return site.Query("select * from JF_News where NewsID=@id", "@id", id).Rows[0];
		}

		object Setting(string column, object value)
		{
			// Reads the column from JF_Setup and then sets it on every row; the caller keeps the
			// returned value to restore it later. The column name goes straight into the SQL, so
			// only fixed names are passed.
			object old = site.Scalar("select " + column + " from JF_Setup");
			site.Query("update JF_Setup set " + column + "=@v", "@v", value);
			return old;
		}

		// Links the site writes name the host without the port.
		string Local(string url)
		{
			return Regex.Replace(url, "^http://127\\.0\\.0\\.1/+", site.BaseUrl);
		}

		static string ScriptTarget(string html)
		{
			// Returns "" when the page holds no such redirect, because a failed match has an empty
			// group; tests use that to assert that there was no redirect.
			return Regex.Match(html, "window\\.location\\.href='([^']*)'").Groups[1].Value;
		}

		[Fact]
		public void ReadNewsGoesToNeighbourAndWritesTitle()
		{
			string path;
			// The three items are added in order, so first, second and third follow each other by
			// NewsID within the category.
			string cat = Category(out path);
			int first = News(cat, "第一条", "");
			int second = News(cat, "第二条", "");
			int third = News(cat, "第三条", "");
			Browser browser = new Browser(site);
			string link = "readnews.aspx?CategoryID=" + cat + "&NewsID=";
			// next from the first item and prev from the third both redirect to the second item's
			// static page.
			Assert.Equal(site.BaseUrl + path + "/20240101/" + NewsRow(second)["FileName"] + ".htm", ScriptTarget(browser.Get(link + first + "&OType=next")));
			Assert.Equal(site.BaseUrl + path + "/20240101/" + NewsRow(second)["FileName"] + ".htm", ScriptTarget(browser.Get(link + third + "&OType=prev")));
			// ShowTitle=true writes the neighbour's title with document.write instead of
			// redirecting.
			Assert.Equal("document.write('第三条');", browser.Get(link + second + "&OType=next&ShowTitle=true").Trim());
			int linked = News(cat, "链接新闻", "");
			// A TitleNews item with an ObjUrl redirects to that address rather than to a page of
			// the site.
			site.Query("update JF_News set TitleNews=1,ObjUrl='http://example.com/x.htm' where NewsID=@id", "@id", linked);
			Assert.Equal("http://example.com/x.htm", ScriptTarget(browser.Get(link + third + "&OType=next")));
			// Going next from the newest item of the category finds no neighbour and sends the
			// visitor back.
			Assert.Contains("history.back()", browser.Get(link + linked + "&OType=next"));
			// prev from the oldest item writes an empty title.
			Assert.Equal("document.write('');", browser.Get(link + first + "&OType=prev&ShowTitle=true").Trim());
			int quoted = News(cat, "O'Neil", "");
			Assert.Equal("document.write('O\\u0027Neil');", browser.Get(link + linked + "&OType=next&ShowTitle=true").Trim());
			// The doubled apostrophe is the SQL literal form of a single one in the stored ObjUrl.
			site.Query("update JF_News set TitleNews=1,ObjUrl='http://example.com/O''Neil.htm' where NewsID=@id", "@id", quoted);
			Assert.Equal("http://example.com/O\\u0027Neil.htm", ScriptTarget(browser.Get(link + linked + "&OType=next")));
		}

		[Fact]
		public void FunctionCountsClicksAndReviews()
		{
			string path;
			int id = News(Category(out path), "点击", "");
			Browser browser = new Browser(site);
			// A plain request writes nothing, yet it still counts a click; the show request counts
			// another and writes the total, so Click reaches 2.
			Assert.Equal("", browser.Get("function.aspx?NewsID=" + id).Trim());
			Assert.Equal("document.write(2)", browser.Get("function.aspx?NewsID=" + id + "&otype=show").Trim());
			Assert.Equal(2, Convert.ToInt32(NewsRow(id)["Click"]));
			site.Query("insert into JF_Review (NewsID,ReviewName,ReviewContent,FromIP) values (@id,'a','b','127.0.0.1')", "@id", id);
			// recount writes the number of reviews (one row was inserted) and, as the next line
			// checks, adds no click.
			Assert.Equal("document.write(1)", browser.Get("function.aspx?action=recount&NewsID=" + id).Trim());
			Assert.Equal(2, Convert.ToInt32(NewsRow(id)["Click"]));
		}

		static int Rows(string html)
		{
			// Counts result links by their target attribute; the counts asserted below take one
			// such attribute per listed news item.
			return Regex.Matches(html, "target=\"_blank\"").Count;
		}

		[Fact]
		public void SearchListsAuditedUndeletedNewsHoldingTheKeyword()
		{
			string path;
			string cat = Category(out path);
			// The "++" makes the keyword need escaping (EscapeDataString gives %2B%2B) and checks
			// that it is matched as literal text.
			string kw = site.Unique("kw") + "++";
			int inTitle = News(cat, "标题" + kw, "");
			int inContent = News(cat, "其他", "<p>内容" + kw + "</p>");
			// These two also hold the keyword in their titles; an unaudited or deleted item must
			// not be counted, which keeps Total at 1.
			News(cat, kw + "未审核", "", 0);
			News(cat, kw + "已删除", "", 1, 1);
			Browser browser = new Browser(site);
			string html = browser.Get("search.aspx?keyword=" + Uri.EscapeDataString(kw));
			Assert.Contains("<span id=\"Total\">1</span>", html);
			Assert.Contains(site.BaseUrl + path + "/20240101/" + NewsRow(inTitle)["FileName"] + ".htm", html);
			// The keyword is wrapped in a red font tag inside the listed title.
			Assert.Contains("标题<font color='red'>" + kw + "</font>", html);
			Assert.Equal(1, Rows(html));
			// content=True also searches Content, so the item whose keyword sits among HTML tags
			// is found too.
			html = browser.Get("search.aspx?keyword=" + Uri.EscapeDataString(kw) + "&content=True");
			Assert.Contains("<span id=\"Total\">2</span>", html);
			Assert.Contains((string)NewsRow(inContent)["FileName"], html);
			Assert.Equal(2, Rows(html));
			html = browser.Get("search.aspx?keyword=" + site.Unique("none"));
			Assert.Contains("<span id=\"Total\">0</span>", html);
			Assert.Equal(0, Rows(html));
		}

		[Fact]
		public void SearchKeepsItsConditionOnLaterPages()
		{
			string path;
			string cat = Category(out path);
			string kw = site.Unique("pg");
			int oldest = News(cat, kw + " 0", "");
			// 21 matching items in all. The first page shows 20, so the second page holds only the
			// oldest, since results come newest first.
			for (int i = 1; i <= 20; i++)
				News(cat, kw + " " + i, "");
			Browser browser = new Browser(site);
			Assert.Equal(20, Rows(browser.Get("search.aspx?keyword=" + kw)));
			// The postback to page 2 must keep the keyword condition; otherwise other categories'
			// news would appear and Total would change.
			string html = browser.PostBack("pager", "2");
			Assert.Equal(1, Rows(html));
			Assert.Contains((string)NewsRow(oldest)["FileName"], html);
			Assert.Contains("<span id=\"Total\">21</span>", html);
		}

		[Fact]
		public void SearchBoxesGoToTheNewSearchSpacedBySearchTime()
		{
			// Searches must now be at least 60 seconds apart.
			object old = Setting("SearchTime", 60);
			try
			{
				Browser browser = new Browser(site);
				browser.Get("search.aspx");
				string html = browser.Submit("top_btn", "top_txt", "C++ 新闻", "top_content", "on");
				// The top box redirects to a query string in which the keyword is form-encoded
				// (lowercase hex, "+" for a space) and the ticked box adds content=True.
				Assert.Equal("?keyword=C%2b%2b+%e6%96%b0%e9%97%bb&content=True", ScriptTarget(html));
				browser.Get("search.aspx" + ScriptTarget(html));
				// The result page fills the top box and its checkbox again from the query.
				Assert.Equal("C++ 新闻", browser.Fields()["top_txt"]);
				Assert.Equal("on", browser.Fields()["top_content"]);
				// A second search right after the first is refused with an alert naming the
				// interval, and no redirect is written.
				html = browser.Submit("bot_btn", "bot_txt", "其他");
				Assert.Contains("alert('每次搜索时间间隔 60 秒 ')", html);
				Assert.Equal("", ScriptTarget(html));
			}
			finally
			{
				Setting("SearchTime", old);
			}
		}

		[Fact]
		public void SearchWithFullTextSendsContainsAsWordMatch()
		{
			string path;
			string cat = Category(out path);
			string kw = site.Unique("ft");
			int word = News(cat, "全文 " + kw + " 检索", "");
			int content = News(cat, "正文", "alpha " + kw + " beta");
			// With full-text search turned on, the keyword is given as a whole word surrounded by
			// spaces in both the title and the content.
			object old = Setting("SearchFullTxt", 1);
			try
			{
				Browser browser = new Browser(site);
				string html = browser.Get("search.aspx?keyword=" + kw);
				// A search of titles alone finds only the titled item; content=True adds the one
				// whose body holds the word.
				Assert.Equal(1, Rows(html));
				Assert.Contains((string)NewsRow(word)["FileName"], html);
				html = browser.Get("search.aspx?keyword=" + kw + "&content=True");
				Assert.Equal(2, Rows(html));
				Assert.Contains((string)NewsRow(content)["FileName"], html);
			}
			finally
			{
				Setting("SearchFullTxt", old);
			}
		}
			/// <summary>
			/// The page template lists up to 10 reviews as name|IP|content and carries the review
			/// form in its [JF:Review] block; the script template below lists 5 reviews for the .js
			/// file.
			/// </summary>
			const string ReviewPage = "<html><body><h1>[JF:Title]</h1>[JF:loop ReviewCount=10]<p>[JF:ReviewName]|[JF:ReviewIP]|[JF:Content]</p>[/JF:loop]"
			+ "[JF:Review]<input name=\"ReviewName\"><textarea name=\"ReviewContent\"></textarea><input type=\"submit\" value=\"发表\">[/JF:Review]</body></html>";
		const string ReviewScript = "[JF:loop ReviewCount=5]<p>[JF:ReviewName]: [JF:Content]</p>[/JF:loop]";

		// Runs the test with the review templates set, and puts the settings back after.
		void WithReviewTemplets(Action test)
		{
			object page = Setting("ReviewTemplet", ReviewPage);
			object script = Setting("NewsReviewTemplet", ReviewScript);
			try
			{
				test();
			}
			finally
			{
				Setting("ReviewTemplet", page);
				Setting("NewsReviewTemplet", script);
			}
		}

		// Posts a form as a page outside the site would (a generated page's review or poll form).
		string Post(Browser browser, string url, params string[] form)
		{
			// form holds names and values in turn, so an odd length throws on form[i + 1]; a
			// repeated name keeps its last value.
			System.Collections.Generic.Dictionary<string, string> fields = new System.Collections.Generic.Dictionary<string, string>();
			for (int i = 0; i < form.Length; i += 2)
				fields[form[i]] = form[i + 1];
			// The post goes through the browser's own HttpClient, so any DefaultRequestHeaders set
			// on it, such as the Referrer from PostReview, go along too.
			return browser.Client.PostAsync(url, new System.Net.Http.FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
		}

		string PostReview(Browser browser, string referrer, params string[] form)
		{
			// A default header stays on this client for every later request, until it is set
			// again.
			browser.Client.DefaultRequestHeaders.Referrer = new Uri(referrer);
			return Post(browser, site.BaseUrl + "add_review.aspx", form);
		}

		[Fact]
		public void AddReviewStoresItAndWritesTheReviewPages()
		{
			WithReviewTemplets(delegate
			{
				string path;
				int id = News(Category(out path), "评论新闻", "");
				string file = (string)NewsRow(id)["FileName"];
				string folder = site.BaseUrl + path + "/20240101/";
				Browser browser = new Browser(site);
				// add_review.aspx takes the referrer's folder as the place of the review pages.
				string html = PostReview(browser, folder + file + ".htm", "NewsID", id.ToString(), "ReviewName", "张三", "ReviewContent", "很好");
				Assert.Contains("alert('评论添加成功!')", html);
				// Redirects to the first review page beside the news page:
				// comment_<FileName>_1.htm.
				Assert.Equal(folder + "comment_" + file + "_1.htm", ScriptTarget(html));
				DataRow review = site.Query("select * from JF_Review where NewsID=@id", "@id", id).Rows[0];
				Assert.Equal("张三", review["ReviewName"]);
				Assert.Equal("很好", review["ReviewContent"]);
				Assert.Equal("127.0.0.1", review["FromIP"]);
				// The .js listing is written alongside the page, from the script template.
				Assert.Contains("张三: 很好", browser.Get(folder + "comment_" + file + ".js"));

				// The review page carries the form again: post a second review from it.
				html = browser.Get(folder + "comment_" + file + "_1.htm");
				// The last part of the stored IP is shown as "*".
				Assert.Contains("<p>张三|127.0.0.*|很好</p>", html);
				// Links in the written page name the host without the port, the doubled slash
				// first, so they are rewritten before Submit posts the form to the test server.
				browser.Html = html.Replace("http://127.0.0.1//", site.BaseUrl).Replace("http://127.0.0.1/", site.BaseUrl);
				browser.Client.DefaultRequestHeaders.Referrer = browser.Url;
				// Posts the form found in the written review page, with the page itself as the
				// referrer.
				html = browser.Submit(null, "ReviewName", "李四", "ReviewContent", "同意");
				Assert.Equal(folder + "comment_" + file + "_1.htm", ScriptTarget(html));
				html = browser.Get(folder + "comment_" + file + "_1.htm");
				// The newer review is listed above the older one.
				Assert.True(html.IndexOf("李四|") < html.IndexOf("张三|"));
				Assert.Equal(2, site.Query("select * from JF_Review where NewsID=@id", "@id", id).Rows.Count);

				// Reviews kept from an IPv6 or no address; a browser that sends no referrer, or comes from a folder with an apostrophe.
				site.Query("insert into JF_Review (NewsID,ReviewName,ReviewContent,FromIP) values (@id,'v6','六','2001:db8::1')", "@id", id);
				site.Query("insert into JF_Review (NewsID,ReviewName,ReviewContent,FromIP) values (@id,'none','空','')", "@id", id);
				string[] form = { "NewsID", id.ToString(), "ReviewName", "王五", "ReviewContent", "不错" };
				// With no referrer, the success alert is followed by history.back() instead of a
				// redirect.
				Assert.Contains("alert('评论添加成功!');history.back()", Post(new Browser(site), site.BaseUrl + "add_review.aspx", form));
				html = browser.Get(folder + "comment_" + file + "_1.htm");
				// An IPv6 address is masked after its last colon; an empty address shows as
				// nothing.
				Assert.Contains("<p>v6|2001:db8::*|六</p>", html);
				Assert.Contains("<p>none||空</p>", html);
				Assert.Contains("window.location.href='" + site.BaseUrl + "O\\u0027Neil/comment_" + file + "_1.htm'", PostReview(new Browser(site), site.BaseUrl + "O'Neil/x.htm", form));

				// Templates without the loop tag write the pages without a list.
				Setting("ReviewTemplet", "<h1>[JF:Title]</h1>");
				Setting("NewsReviewTemplet", "<b>[JF:Title]</b>");
				Assert.Contains("评论添加成功", PostReview(browser, folder + file + ".htm", form));
				Assert.Contains("<h1>评论新闻</h1>", browser.Get(folder + "comment_" + file + "_1.htm"));
				// In the .js file "</" is written as "<\/", so the closing tag shows escaped.
				Assert.Contains("<b>评论新闻<\\/b>", browser.Get(folder + "comment_" + file + ".js"));
			});
		}

		[Fact]
		public void AddReviewRefusesAFilteredWord()
		{
			string word = site.Unique("坏");
			// A comma-separated list of refused words; the unique word sits between two others.
			object old = Setting("FiltrationWord", "甲," + word + ",乙");
			try
			{
				string path;
				int id = News(Category(out path), "过滤", "");
				string html = PostReview(new Browser(site), site.BaseUrl + path + "/20240101/x.htm", "NewsID", id.ToString(), "ReviewName", "王五", "ReviewContent", "说" + word + "了");
				// Content holding a listed word is refused, and no review row is stored.
				Assert.Contains("alert('包含有非法字符，请返回')", html);
				Assert.Equal(0, site.Query("select * from JF_Review where NewsID=@id", "@id", id).Rows.Count);
			}
			finally
			{
				Setting("FiltrationWord", old);
			}
		}

		int Review(int newsId, string name)
		{
			site.Query("insert into JF_Review (NewsID,ReviewName,ReviewContent,FromIP) values (@id,@n,'内容','10.1.2.3')", "@id", newsId, "@n", name);
			// The newest ReviewID of the news is taken as the one just inserted.
			return Convert.ToInt32(site.Scalar("select max(ReviewID) from JF_Review where NewsID=@id", "@id", newsId));
		}

		[Fact]
		public void ReviewAdminListsAndDeletesReviews()
		{
			WithReviewTemplets(delegate
			{
				string path;
				int id = News(Category(out path), site.Unique("评论管理"), "");
				// The review page is read from disk, so its path is built from site.Site rather
				// than the URL.
				string comments = Path.Combine(site.Site, path, "20240101", "comment_" + NewsRow(id)["FileName"] + "_1.htm");
				int gone = Review(id, "甲评");
				Review(id, "乙评");
				Review(id, "丙评");
				Browser browser = new Browser(site);
				browser.SignIn("admin", "admin");

				string html = browser.Get("manageNews/News/JF_ReviewManage.aspx?NewsID=" + id);
				// The admin list for one news item shows its total of 3 and a checkbox per
				// ReviewID.
				Assert.Contains("总数：<font color=\"blue\"><b>3</b>", html);
				Assert.Contains("value=\"" + gone + "\"", html);
				// Deleting a single review also rewrites the review page without it.
				html = browser.Submit("delall", "delid", gone.ToString());
				Assert.Contains("评论删除成功", html);
				Assert.Equal(2, site.Query("select * from JF_Review where NewsID=@id", "@id", id).Rows.Count);
				string written = File.ReadAllText(comments);
				Assert.DoesNotContain("甲评", written);
				Assert.Contains("乙评", written);

				html = browser.Get("manageNews/News/JF_Review.aspx");
				// Newlines are removed so ".*" can span the cells between the checkbox and the
				// review count of 2.
				Assert.Matches("value=\"" + id + "\">.*" + NewsRow(id)["Title"] + ".*\\s*<td>2</td>", html.Replace("\n", ""));
				Assert.Contains("JF_ReviewManage.aspx?NewsID=" + id, html);
				// This page's checkboxes carry NewsIDs, so the delete removes every review of that
				// news item and rewrites its page.
				html = browser.Submit("delall", "delid", id.ToString());
				Assert.Contains("评论删除成功", html);
				Assert.Equal(0, site.Query("select * from JF_Review where NewsID=@id", "@id", id).Rows.Count);
				Assert.DoesNotContain("乙评", File.ReadAllText(comments));
			});
		}
			DataTable Options(string voteClassId)
		{
			// Ordered by ID, so the rows come in the order the options were added.
			return site.Query("select * from JF_Vote where VoteClassID=@v order by ID", "@v", voteClassId);
		}

		[Fact]
		public void VoteAdminAddsModifiesAndDeletesPolls()
		{
			string title = site.Unique("投票");
			Browser browser = new Browser(site);
			browser.SignIn("admin", "admin");
			browser.Get("manageNews/Other/JF_Vote.aspx");
			// remotecode's values hold a raw '>' that Browser.Fields misreads; a browser would post them whole.
			string html = browser.Submit("v_add", "remotecode", null, "VoteTitle", title, "Votetype", "checkbox", "VoteOper", "甲,乙,,,", "StatCount", "0,3,0,0,0");
			Assert.Contains("投票增加成功", html);
			DataRow poll = site.Query("select * from JF_VoteClass where Title=@t", "@t", title).Rows[0];
			string vid = poll["VoteClassID"].ToString();
			Assert.Equal("checkbox", poll["Type"]);
			DataTable options = Options(vid);
			Assert.Equal(2, options.Rows.Count);
			Assert.Equal("乙", options.Rows[1]["VoteOper"]);
			Assert.Equal(3, Convert.ToInt32(options.Rows[1]["StatCount"]));

			html = browser.Get("manageNews/Other/JF_Vote.aspx");
			// The poll list shows the title, the type, a date and the sum of the option counts,
			// here 3.
			Assert.Matches("<td>" + title + "</td>\\s*<td>checkbox</td>\\s*<td>[^<]+</td>\\s*<td>3</td>", html);
			// Each poll's embed code is a script tag loading vote.aspx for that poll.
			Assert.Contains("value=\"&lt;script src=&#39;http://127.0.0.1//vote.aspx?VoteClassID=" + vid + "&#39;>&lt;/script>\">" + title + "</option>", html);

			html = browser.Get("manageNews/Other/JF_Vote.aspx?action=modify&VoteClassID=" + vid);
			Assert.Contains("name=\"OldVoteOper\" value=\"乙\"", html);
			string ids = options.Rows[0]["ID"] + "," + options.Rows[1]["ID"];
			// OldID, OldVoteOper and OldStatCount edit existing options position by position. The
			// emptied second name removes 乙, and VoteOper adds 丙 with a count of 1, which keeps
			// the total at two rows.
			html = browser.Submit("v_modify", "remotecode", null, "VoteTitle", title + "改", "Votetype", "radio", "OldID", ids, "OldVoteOper", "甲改,", "OldStatCount", "5,3", "VoteOper", "丙,", "StatCount", "1,0");
			Assert.Contains("投票修改成功", html);
			Assert.Equal("radio", site.Scalar("select Type from JF_VoteClass where VoteClassID=@v", "@v", vid));
			Assert.Equal(title + "改", site.Scalar("select Title from JF_VoteClass where VoteClassID=@v", "@v", vid));
			options = Options(vid);
			Assert.Equal(2, options.Rows.Count);
			Assert.Equal("甲改", options.Rows[0]["VoteOper"]);
			Assert.Equal(5, Convert.ToInt32(options.Rows[0]["StatCount"]));
			Assert.Equal("丙", options.Rows[1]["VoteOper"]);
			Assert.Equal(1, Convert.ToInt32(options.Rows[1]["StatCount"]));

			// Deleting a poll also removes all of its options.
			html = browser.Get("manageNews/Other/JF_Vote.aspx?action=del&VoteClassID=" + vid);
			Assert.Contains("投票删除成功", html);
			Assert.Equal(0, site.Query("select * from JF_VoteClass where VoteClassID=@v", "@v", vid).Rows.Count);
			Assert.Equal(0, Options(vid).Rows.Count);

			// a poll saved without options gets its first ones by modify
			browser.Get("manageNews/Other/JF_Vote.aspx");
			// An all-blank VoteOper saves the poll with no options at all.
			browser.Submit("v_add", "remotecode", null, "VoteTitle", title, "Votetype", "radio", "VoteOper", ",,,,", "StatCount", "0,0,0,0,0");
			vid = site.Scalar("select VoteClassID from JF_VoteClass where Title=@t", "@t", title).ToString();
			browser.Get("manageNews/Other/JF_Vote.aspx?action=modify&VoteClassID=" + vid);
			Assert.Contains("投票修改成功", browser.Submit("v_modify", "remotecode", null, "VoteTitle", title, "Votetype", "radio", "VoteOper", "丁,", "StatCount", "2,0"));
			Assert.Equal("丁", Options(vid).Rows[0]["VoteOper"]);
			// Cleanup, so the poll title does not stay in the shared database.
			browser.Get("manageNews/Other/JF_Vote.aspx?action=del&VoteClassID=" + vid);
		}

		[Fact]
		public void StatCountsTheNewsOfTheWholeEndDay()
		{
			string author = site.Unique("作者");
			// InputDate is left to the table, so the row is dated by the database and must still
			// be counted by the default statistics.
			site.Query("insert into JF_News(Title,CategoryID,Content,Author) values(@a,'1','x',@a)", "@a", author);
			Browser browser = site.Admin();
			browser.Get("manageNews/Other/JF_Stat.aspx");
			Assert.Contains("<td>" + author + "</td><td>1</td>", browser.Submit("s_submit", "Otype", "Author"));
			// Cleanup of the item, which belongs to category 1 rather than to a category of this
			// test.
			site.Query("delete from JF_News where Author=@a", "@a", author);
		}

		[Fact]
		public void VoteWritesTheFormAndShowVoteCountsTicks()
		{
			string title = site.Unique("民调");
			site.Query("insert into JF_VoteClass (Title,Type,DateAndTime) values (@t,'radio',getdate())", "@t", title);
			string vid = site.Scalar("select VoteClassID from JF_VoteClass where Title=@t", "@t", title).ToString();
			// The third option holds double quotes to check their escaping in the written script.
			foreach (string oper in new string[] { "好", "中", "\"差\"" })
				site.Query("insert into JF_Vote (VoteOper,VoteClassID,StatCount) values (@o,@v,0)", "@o", oper, "@v", vid);
			DataTable options = Options(vid);
			Browser browser = new Browser(site);
			string script = browser.Get("vote.aspx?VoteClassID=" + vid);
			// The form posts to showvote.aspx, with the host written without the port.
			Assert.Contains("action='http://127.0.0.1//showvote.aspx?VoteClassID=" + vid + "'", script);
			Assert.Contains("<input type='radio' name='id' value='" + options.Rows[1]["ID"] + "'>中<BR>", script);
			// The quotes come back as \" inside the JavaScript string.
			Assert.Contains("'>\\\"差\\\"<BR>", script);
			Assert.Contains("document.write(javastr);", script);
			// Without a VoteClassID the script still carries this poll's title.
			Assert.Contains(title, browser.Get("vote.aspx"));

			// Local maps the form's action to the test server; voting for the middle option counts
			// one vote.
			string html = Post(browser, Local("http://127.0.0.1//showvote.aspx?VoteClassID=" + vid), "id", options.Rows[1]["ID"].ToString());
			Assert.Contains(title, html);
			Assert.Contains("<span id=\"Total\">1</span>", html);
			// Only the chosen option's count moves, from 0 to 1.
			Assert.Equal(new int[] { 0, 1, 0 }, new int[] { Convert.ToInt32(Options(vid).Rows[0]["StatCount"]), Convert.ToInt32(Options(vid).Rows[1]["StatCount"]), Convert.ToInt32(Options(vid).Rows[2]["StatCount"]) });
		}

		[Fact]
		public void SignedOutVisitorGoesToSignInWithTheWholeAddress()
		{
			string html = new Browser(site).Get("manageNews/News/JF_TodayNews.aspx?Key=O'Neil&Field=Title");
			// The ReturnUrl holds the whole path and query, encoded with lowercase hex, the
			// apostrophe as %27.
			Assert.Contains("top.window.location.href='../Login/JF_Login.aspx?ReturnUrl=%2fmanageNews%2fNews%2fJF_TodayNews.aspx%3fKey%3dO%27Neil%26Field%3dTitle'", html);
		}
	}
}
