/*
 * Each test builds its own categories, news rows and users straight in the database through
 * SiteFixture, using names from site.Unique. It then drives the admin pages through a Browser and
 * checks both the rows and the static .htm files under site.Site. Category, Row and User are the
 * setup helpers; News and PagePath read back a row and the file its page should be in. Category
 * points each directory at site.Site and each domain at site.BaseUrl plus the path, so a written
 * page sits at PagePath and can also be fetched over HTTP.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace SelnoVex.Tests
{
	// News admin: add, edit, remote pictures, the news lists and their bulk actions, the
	// recycle bin, and the static pages ProCreate writes from the category's news template.
	[Collection("site")]
	public class NewsTests
	{
		SiteFixture site;
		/// <summary>
		/// News page template; written pages are checked for the fragment
		/// &lt;h1&gt;title&lt;/h1&gt;&lt;p&gt;by author from source&lt;/p&gt; it produces.
		/// </summary>
		const string Template = "<html><head><title>[JF:Title]</title></head><body><h1>[JF:Title]</h1><p>by [JF:Author] from [JF:Source]</p>[JF:Content]</body></html>";
		/// <summary>
		/// Used for the category index, its subpages and the subject page: a loop over news
		/// rendered as linked titles.
		/// </summary>
		const string Loop = "<html><body>[JF:loop NewsCount=10]<a href=\"[JF:NewsPath]\">[JF:Title]</a>[/JF:loop]</body></html>";

		public NewsTests(SiteFixture site)
		{
			this.site = site;
		}

		// An administrator of its own (the seeded admin's sign-in log is left to the login tests).
		Browser Admin()
		{
			string name;
			return User("", "", out name, 1);
		}

		// A working category; its pages go to site.Site/<path>/.
		string Category(string path)
		{
			// Settings are fixed: page size 20, htm pages, Loop for the index and subpages,
			// Template for each news page; the CategorySet string is passed through as it stands.
			site.Query("insert into JF_Category (CategoryName, CategoryRoot, CategoryParent, Orders, CompriseCategoryCount, SubCategoryCount, CategoryPath, FileExt, CategorySet, CategoryIndexTemplet, CategorySubPageTemplet, NewsTemplet, CategoryDir, CategoryDomain, PageSize, CategoryNavigation, NewsNavigation, AutoUpdate) values (@n, 1, '0', 0, 0, 0, @p, 'htm', '120|90|0|0|d|nf|1|1|', @l, @l, @t, @dir, @dom, 20, '', '', 0)",
				"@n", "cat" + path, "@p", path, "@l", Loop, "@t", Template, "@dir", site.Site + "/", "@dom", site.BaseUrl + path + "/");
			// The new ID is found again by its unique path, taking max in case an earlier row
			// shares it.
			return site.Scalar("select max(CategoryID) from JF_Category where CategoryPath=@p", "@p", path).ToString();
		}

		string Row(string cid, string title, bool audited, string user = "admin", int daysAgo = 0)
		{
			// The unique file name is both the page's name and the key used to read the new NewsID
			// back.
			string file = site.Unique("f");
			// DatePath is always d1 here, and InputDate is now minus daysAgo, which decides
			// whether a row counts as today's.
			site.Query("insert into JF_News (Title, Content, FileName, DatePath, CategoryID, Author, Source, Auditing, InputUser, InputDate) values (@t, '<p>text</p>', @f, 'd1', @c, 'au', 'src', @a, @u, @d)",
				"@t", title, "@f", file, "@c", cid, "@a", audited, "@u", user, "@d", DateTime.Now.AddDays(-daysAgo));
			return site.Scalar("select NewsID from JF_News where FileName=@f", "@f", file).ToString();
		}

		DataRow News(string id)
		{
			// int.Parse lets only a number into the concatenated SQL; a missing row gives null,
			// which the hard-delete check relies on.
			DataTable t = site.Query("select * from JF_News where NewsID=" + int.Parse(id));
			return t.Rows.Count == 0 ? null : t.Rows[0];
		}

		string PagePath(string path, DataRow row)
		{
			// Site root, category path, date folder, then file name plus .htm, the same layout the
			// pages are written with.
			return Path.Combine(site.Site, path, (string)row["DatePath"], row["FileName"] + ".htm");
		}

		string List(string path)
		{
			// Every call creates a new category; callers pull its ID back out of the returned URL.
			return "manageNews/News/JF_News_Main.aspx?CategoryID=" + Category(path) + "&CategoryName=cat" + path;
		}

		[Fact]
		public void AddNewsWritesThePageOfAnAuditedItemOnly()
		{
			string path = site.Unique("na"), cid = Category(path), title = "Added " + path;
			// A subject (a JF_SCategory row with a JF_SNews page named subject) rendered with
			// Loop. Adding news tagged with it must rewrite zt<path>/subject.htm so that it shows
			// the new title.
			site.Query("insert into JF_SCategory (SpecialtyName, DirName, DirPath, WebPath, Remark, FileExt) values (@n, @n, @d, '', '', 'htm')", "@n", "zt" + path, "@d", site.Site + "/");
			site.Query("insert into JF_SNews (Title, Editer, Content, FileName, SpecialtyID) select @n, '', @c, 'subject', max(SpecialtyID) from JF_SCategory where DirName=@n", "@n", "zt" + path, "@c", Loop);
			string subject = site.Scalar("select SpecialtyNewsID from JF_SNews where Title=@n", "@n", "zt" + path).ToString();
			Browser b = Admin();
			b.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cid + "&CategoryName=cat" + path);
			// Two postbacks put rate 3 and the subject into the form's lists before the add; both
			// are stored as comma-prefixed lists.
			b.Submit("btn_RateAdd", "list_NewsRateNot", ",3");
			b.Submit("a1", "List_NotSubject", "," + subject);
			b.Submit("n_add", "title", title, "Content", "<p>Body " + path + "</p>", "author", "Writer", "source", "Agency", "keyword", "k1", "audit", "on");
			Assert.Contains("新闻添加成功", b.Html);
			DataRow row = site.Query("select * from JF_News where Title=@t", "@t", title).Rows[0];
			Assert.Equal(false, row["isdel"]);
			Assert.Equal(true, row["Auditing"]);
			Assert.Equal(b.Cookie("JF_UserName"), row["InputUser"]);
			Assert.Matches("^nf\\d{6}$", (string)row["FileName"]);
			Assert.Matches("^d\\d{8}$", (string)row["DatePath"]);
			Assert.Equal(",3", row["NewsRate"]);
			Assert.Equal("," + subject, row["SpecialtyNewsID"]);
			Assert.Contains(title, File.ReadAllText(Path.Combine(site.Site, "zt" + path, "subject.htm")));
			// The page is also fetched over HTTP through the category's domain to show it is
			// served, not just written.
			string page = b.Get(site.BaseUrl + path + "/" + row["DatePath"] + "/" + row["FileName"] + ".htm");
			Assert.Equal(HttpStatusCode.OK, b.Status);
			Assert.Contains("<h1>" + title + "</h1><p>by Writer from Agency</p>", page);
			Assert.Contains("Body " + path, page);

			// another category: items added in the same second get the same file name (hhmmss)
			string other = "Hidden " + path, path2 = site.Unique("nn"), cid2 = Category(path2);
			b.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cid2 + "&CategoryName=cat" + path2);
			// Null for audit leaves the item unaudited, and the checks below expect no page file
			// for it.
			b.Submit("n_add", "title", other, "Content", "<p>x</p>", "audit", null);
			row = site.Query("select * from JF_News where Title=@t", "@t", other).Rows[0];
			Assert.Equal(false, row["Auditing"]);
			Assert.Equal(cid2, row["CategoryID"]);
			Assert.False(File.Exists(PagePath(path2, row)));
		}

		[Fact]
		public void EditNewsUpdatesTheRowAndWritesThePageAgain()
		{
			string path = site.Unique("ne"), cid = Category(path);
			string id = Row(cid, "Before " + path, true);
			Browser b = Admin();
			b.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cid + "&CategoryName=cat" + path + "&NewsID=" + id);
			// Opening with a NewsID fills the form from the row and offers only the modify button.
			Assert.Equal("Before " + path, b.Fields()["title"]);
			Assert.DoesNotContain("name=\"n_add\"", b.Html);
			b.Submit("n_modify", "title", "After " + path, "Content", "<p>Changed text</p>", "author", "Editor2");
			Assert.Contains("新闻修改成功", b.Html);
			DataRow row = News(id);
			Assert.Equal("After " + path, row["Title"]);
			Assert.Equal("Editor2", row["Author"]);
			string page = File.ReadAllText(PagePath(path, row));
			Assert.Contains("<h1>After " + path + "</h1>", page);
			Assert.Contains("Changed text", page);
		}

		// A 64x48 solid blue 24-bit BMP, and whether a BMP holds any pixel that is not that blue.
		static byte[] BlueBmp()
		{
			// The image is 54 header bytes (a 14-byte file header plus a 40-byte info header) and
			// 64*48*3 = 9216 pixel bytes, 9270 in all. A row of 64*3 = 192 bytes is already a
			// multiple of four, so no row padding is needed.
			byte[] b = new byte[54 + 64 * 48 * 3];
			b[0] = (byte)'B'; b[1] = (byte)'M';
			// Header fields at their BMP offsets: file size at 2, pixel data offset at 10, info
			// header size at 14, width at 18, height at 22, one plane at 26 and 24 bits per pixel
			// at 28.
			BitConverter.GetBytes(b.Length).CopyTo(b, 2);
			BitConverter.GetBytes(54).CopyTo(b, 10);
			BitConverter.GetBytes(40).CopyTo(b, 14);
			BitConverter.GetBytes(64).CopyTo(b, 18);
			BitConverter.GetBytes(48).CopyTo(b, 22);
			BitConverter.GetBytes((short)1).CopyTo(b, 26);
			BitConverter.GetBytes((short)24).CopyTo(b, 28);
			// Pixels are stored blue, green, red, so setting only every third byte to 255 leaves
			// each pixel pure blue.
			for (int i = 54; i < b.Length; i += 3)
				b[i] = 255;
			return b;
		}

		static bool Marked(byte[] b)
		{
			// The stride comes from the bit depth, 24 / 8 = 3, and the walk starts at the pixel
			// data offset, 54 for BlueBmp. Any nonzero green or red byte means something was drawn
			// over the blue.
			int step = BitConverter.ToInt16(b, 28) / 8;
			for (int i = BitConverter.ToInt32(b, 10); i + 2 < b.Length; i += step)
				if (b[i + 1] != 0 || b[i + 2] != 0)
					return true;
			return false;
		}

		[Fact]
		public void RemotePicturesAreSavedWithEachWatermarkType()
		{
			// Next(20000) gives 0 to 19999, so the port lies between 8000 and 27999.
			int port = 8000 + new Random().Next(20000);
			HttpListener server = new HttpListener();
			server.Prefixes.Add("http://localhost:" + port + "/");
			server.Start();
			// dot is served for any path ending .gif; every other path gets the blue BMP.
			byte[] picture = BlueBmp(), dot = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
			Task.Run(() =>
			{
				// GetContext blocks until a request arrives and throws once Stop is called; the
				// empty catch swallows that so the loop can end on IsListening.
				while (server.IsListening)
				{
					try
					{
						HttpListenerContext c = server.GetContext();
						byte[] body = c.Request.Url.AbsolutePath.EndsWith(".gif") ? dot : picture;
						c.Response.OutputStream.Write(body, 0, body.Length);
						c.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			});
			string path = site.Unique("nr"), cid = Category(path);
			// The current word watermark is kept for the finally block, and the test sets its own
			// text.
			object word = site.Scalar("select WordWatermark from JF_Setup");
			site.Query("update JF_Setup set WordWatermark='SelnoVex'");
			Browser b = Admin();
			try
			{
				// Each watermark type gets a new folder as RemoteImageSavePath, set by its Fid, so
				// each pass looks only at its own saved files.
				foreach (string type in new string[] { "0", "1", "2" })
				{
					string folder = site.Unique("img");
					site.Query("insert into JF_FileManage (FolderTitle, FolderName, FolderPath, WebUrl, Root, ParentID, SubCount, CompriseCount, Orders) values (@n, @n, @p, @u, 1, '0', 0, 0, 0)",
						"@n", folder, "@p", site.Site + "/" + folder + "/", "@u", site.BaseUrl + folder + "/");
					site.Query("update JF_Setup set WatermarkType=@t, RemoteImageSavePath=(select max(Fid) from JF_FileManage where FolderName=@n)", "@t", type, "@n", folder);
					string title = "Picture " + type + " " + path;
					b.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cid + "&CategoryName=cat" + path);
					// The content points at both pictures on the local server; the add must
					// download them and rewrite each src to the folder's WebUrl.
					b.Submit("n_add", "title", title, "Content", "<p><img src=\"http://localhost:" + port + "/pic.bmp\" border=0><img src=\"http://localhost:" + port + "/dot.gif\" border=0></p>", "audit", null);
					string content = (string)site.Scalar("select Content from JF_News where Title=@t", "@t", title);
					// A saved name is twelve digits followed by the picture's position in the
					// content: 1 for the BMP and 2 for the GIF.
					Match m = Regex.Match(content, Regex.Escape(site.BaseUrl + folder + "/") + "(\\d{12}1\\.bmp)");
					Assert.True(m.Success, content);
					byte[] saved = File.ReadAllBytes(Path.Combine(site.Site, folder, m.Groups[1].Value));
					// Only the timestamped name may be written; a file named by the bare position
					// would fail here.
					Assert.False(File.Exists(Path.Combine(site.Site, folder, "1")));
					// Type 0 keeps the bytes untouched; types 1 and 2 must change at least one
					// pixel, as Marked checks.
					if (type == "0")
						Assert.Equal(picture, saved);
					else
						Assert.True(Marked(saved), "no watermark with type " + type);
					// a picture 50 pixels wide or less, or in indexed colour, is kept as it came
					Match small = Regex.Match(content, Regex.Escape(site.BaseUrl + folder + "/") + "(\\d{12}2\\.gif)");
					Assert.Equal(dot, File.ReadAllBytes(Path.Combine(site.Site, folder, small.Groups[1].Value)));
				}
			}
			finally
			{
				// Watermark type and save path are set to 0, and the word watermark goes back to
				// the value kept earlier. Stopping the listener ends the serving loop.
				site.Query("update JF_Setup set WatermarkType='0', RemoteImageSavePath=0, WordWatermark=@w", "@w", word);
				server.Stop();
			}
		}

		[Fact]
		public void NewsListPagesAndKeepsTheSearchWhenPaging()
		{
			string path = site.Unique("nl");
			// 21 matching rows and 3 others, all unaudited, in a fresh category.
			string url = List(path), cid = Regex.Match(url, "CategoryID=(\\d+)").Groups[1].Value;
			for (int i = 0; i < 21; i++)
				Row(cid, "match " + path + " " + i, false);
			for (int i = 0; i < 3; i++)
				Row(cid, "other " + path + " " + i, false);
			Browser b = Admin();
			b.Get(url);
			// 24 rows at page size 20: page one shows 20 delid boxes and page two the remaining 4.
			Assert.Contains("总数：<font color=\"blue\"><b>24</b>", b.Html);
			Assert.Equal(20, Regex.Matches(b.Html, "name=\"delid\"").Count);
			b.PostBack("pager", "2");
			Assert.Equal(4, Regex.Matches(b.Html, "name=\"delid\"").Count);

			b.Get(url);
			// The search answers with a script carrying Key and Field rather than the list itself,
			// so the test follows it by hand.
			b.Submit("p_search", "Field", "Title", "key", "match");
			Assert.Contains("Key=match&Field=Title", b.Html);
			b.Get(url + "&Key=match&Field=Title");
			Assert.Contains("总数：<font color=\"blue\"><b>21</b>", b.Html);
			Assert.DoesNotContain("other " + path, b.Html);
			// The 21 matches split 20 + 1, and the first inserted match is the one left for page
			// two.
			b.PostBack("pager", "2");
			Assert.Equal(1, Regex.Matches(b.Html, "name=\"delid\"").Count);
			Assert.Contains("match " + path + " 0<", b.Html);
			Assert.DoesNotContain("other " + path, b.Html);

			// a name and a key with an apostrophe stay inside the script's address
			string named = "manageNews/News/JF_News_Main.aspx?CategoryID=" + cid + "&CategoryName=O%27Neil";
			b.Get(named);
			// Both the category name from the query and the key come back percent-encoded in the
			// redirect, the apostrophe as %27.
			Assert.Contains("Key=O%27Neil&Field=Title&CategoryID=" + cid + "&CategoryName=O%27Neil';", b.Submit("p_search", "Field", "Title", "key", "O'Neil"));
			Assert.Contains("&CategoryName=O%27Neil';", b.Get(named + "&Action=DelNews&NewsID=" + Row(cid, "Gone " + path, false)));
		}

		[Fact]
		public void NewsListBulkActionsAndSingleDelete()
		{
			string path = site.Unique("nb"), target = site.Unique("nt");
			string url = List(path), cid = Regex.Match(url, "CategoryID=(\\d+)").Groups[1].Value, tid = Category(target);
			string id = Row(cid, "Bulk " + path, false);
			string page = PagePath(path, News(id));
			Browser b = Admin();
			// Each action reloads the list first, then submits it with this one item ticked and
			// the target category named.
			Action<string> exe = delegate (string action)
			{
				b.Get(url);
				b.Submit("n_exe", "exe", action, "delid", id, "category", tid);
			};
			// Auditing writes the page and unauditing removes it. recrnews writes it again
			// although the item is unaudited. move changes CategoryID and takes the page from the
			// old category to the new one.
			exe("audit");
			Assert.Contains("新闻审核成功", b.Html);
			Assert.Equal(true, News(id)["Auditing"]);
			Assert.Contains("<h1>Bulk " + path + "</h1>", File.ReadAllText(page));
			exe("deaudit");
			Assert.Equal(false, News(id)["Auditing"]);
			Assert.False(File.Exists(page));
			exe("recrnews");
			Assert.True(File.Exists(page));
			exe("recommend");
			Assert.Equal(true, News(id)["Recommend"]);
			exe("unrecommend");
			Assert.Equal(false, News(id)["Recommend"]);
			exe("move");
			Assert.Contains("新闻转移成功", b.Html);
			Assert.Equal(tid, News(id)["CategoryID"]);
			Assert.False(File.Exists(page));
			Assert.True(File.Exists(PagePath(target, News(id))));

			string other = Row(cid, "Other " + path, true);
			b.Get(url);
			b.Submit("n_exe", "exe", "recrnews", "delid", other);
			Assert.True(File.Exists(PagePath(path, News(other))));
			b.Get(url);
			// Bulk delete is a soft delete: isdel becomes true and the page file is removed.
			b.Submit("n_exe", "exe", "del", "delid", other);
			Assert.Contains("新闻删除成功", b.Html);
			Assert.Equal(true, News(other)["isdel"]);
			Assert.False(File.Exists(PagePath(path, News(other))));

			string single = Row(cid, "Single " + path, false);
			b.Get(url);
			// The list carries a single-item delete link for the row, which the GET below follows.
			Assert.Contains("Action=DelNews&NewsID=" + single + "&", b.Html);
			b.Get(url + "&Action=DelNews&NewsID=" + single);
			Assert.Contains("新闻删除成功", b.Html);
			Assert.Equal(true, News(single)["isdel"]);
		}

		[Fact]
		public void TodaysAndUnauditedListsSearchPageAndAct()
		{
			string tag = site.Unique("td"), path = site.Unique("nd"), cid = Category(path);
			// Two rows from today and one from three days ago, all tagged so that searching on the
			// tag limits each list to them.
			string today = Row(cid, tag + " today audited", true);
			string open = Row(cid, tag + " today open", false);
			string old = Row(cid, tag + " old open", false, "admin", 3);
			Browser b = Admin();
			string search = "?Key=" + tag + "&Field=Title";
			b.Get("manageNews/News/JF_TodayNews.aspx" + search);
			// Expected counts: the today list shows both today rows (2), today's unaudited list
			// only the open one (1), and all unaudited both open rows (2).
			Assert.Contains("总数：<font color=\"blue\"><b>2</b>", b.Html);
			Assert.Contains(tag + " today audited", b.Html);
			Assert.Contains(tag + " today open", b.Html);
			b.Get("manageNews/News/JF_TodayNotAuditNews.aspx" + search);
			Assert.Contains("总数：<font color=\"blue\"><b>1</b>", b.Html);
			Assert.Contains(tag + " today open", b.Html);
			b.Get("manageNews/News/JF_AllNotAuditNews.aspx" + search);
			Assert.Contains("总数：<font color=\"blue\"><b>2</b>", b.Html);
			Assert.Contains(tag + " old open", b.Html);
			Assert.DoesNotContain(tag + " today audited", b.Html);

			// Acting from the all-unaudited list audits the old row and writes its page.
			b.Submit("n_exe", "exe", "audit", "delid", old);
			Assert.Contains("执行成功", b.Html);
			Assert.Equal(true, News(old)["Auditing"]);
			Assert.True(File.Exists(PagePath(path, News(old))));
			b.Get("manageNews/News/JF_TodayNotAuditNews.aspx" + search);
			b.Submit("n_exe", "exe", "del", "delid", open);
			Assert.Equal(true, News(open)["isdel"]);
			b.Get("manageNews/News/JF_TodayNews.aspx" + search);
			b.Submit("n_exe", "exe", "recommend", "delid", today);
			Assert.Equal(true, News(today)["Recommend"]);
			string name;
			// A user limited to this category with news|today and news|modify may recommend a row
			// of its own but not the admin's.
			Browser u = User(cid, "news|today,news|modify", out name);
			string mine = Row(cid, "Mine " + path, false, name);
			u.Get("manageNews/News/JF_TodayNews.aspx");
			u.Submit("n_exe", "exe", "recommend", "delid", mine);
			Assert.Equal(true, News(mine)["Recommend"]);
			u.Get("manageNews/News/JF_TodayNews.aspx");
			u.Submit("n_exe", "exe", "unrecommend", "delid", today);
			Assert.Contains("权限不足", u.Html);
			Assert.Equal(true, News(today)["Recommend"]);

			// Once old is audited and open deleted, all-unaudited holds just these 20 new rows.
			// Today holds them plus the audited row, 21, and that audited row is alone on page
			// two.
			for (int i = 0; i < 20; i++)
				Row(cid, tag + " more " + i, false);
			b.Get("manageNews/News/JF_AllNotAuditNews.aspx" + search);
			Assert.Contains("总数：<font color=\"blue\"><b>20</b>", b.Html);
			b.Get("manageNews/News/JF_TodayNews.aspx" + search);
			Assert.Contains("总数：<font color=\"blue\"><b>21</b>", b.Html);
			b.PostBack("pager", "2");
			Assert.Equal(1, Regex.Matches(b.Html, "name=\"delid\"").Count);
			Assert.Contains(tag + " today audited", b.Html);

			// each list's search stays on that list, with the key whole
			foreach (string list in new string[] { "JF_TodayNews.aspx", "JF_TodayNotAuditNews.aspx", "JF_AllNotAuditNews.aspx" })
			{
				b.Get("manageNews/News/" + list);
				Assert.Contains("='" + list + "?Key=O%27Neil&Field=Title'", b.Submit("p_search", "Field", "Title", "key", "O'Neil"));
			}
		}

		[Fact]
		public void RecycleBinRestoresAndDeletesForGood()
		{
			string path = site.Unique("nc"), cid = Category(path);
			string back = Row(cid, "Back " + path, true), gone = Row(cid, "Gone " + path, true);
			// Setting isdel directly puts both rows in the recycle bin.
			site.Query("update JF_News set isdel=1 where NewsID in (" + back + "," + gone + ")");
			// Stale page and comment files are written for gone so the hard delete can be seen
			// removing both; the comment page sits beside the page as comment_<FileName>_1.htm.
			string file = PagePath(path, News(gone)), comment = Path.Combine(Path.GetDirectoryName(file), "comment_" + News(gone)["FileName"] + "_1.htm");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "old");
			File.WriteAllText(comment, "old");
			Browser b = Admin();
			string edited = Row(cid, "Edited " + path, false);
			site.Query("update JF_News set isdel=1 where NewsID=" + edited);
			b.Get("manageNews/News/JF_Recycle.aspx");
			Assert.Contains("Back " + path, b.Html);
			// The recycle list links each row to the edit form with FromUrl=JF_Recycle.aspx, and
			// submitting modify from there restores the row.
			b.Get("manageNews/News/" + Regex.Match(b.Html, "JF_EditNews[^\"]*NewsID=" + edited + "&FromUrl=JF_Recycle.aspx").Value);
			b.Submit("n_modify");
			Assert.Contains("还原新闻成功", b.Html);
			Assert.Equal(false, News(edited)["isdel"]);
			b.Get("manageNews/News/JF_Recycle.aspx");
			// resume clears isdel and writes the page again from the template.
			b.Submit("n_exe", "exe", "resume", "delid", back);
			Assert.Contains("还原新闻成功", b.Html);
			Assert.Equal(false, News(back)["isdel"]);
			Assert.Contains("<h1>Back " + path + "</h1>", File.ReadAllText(PagePath(path, News(back))));
			b.Get("manageNews/News/JF_Recycle.aspx");
			// del in the recycle bin removes the row outright, so News returns null. It also
			// deletes the page and comment files, while the restored row's page stays.
			b.Submit("n_exe", "exe", "del", "delid", gone);
			Assert.Contains("新闻删除成功", b.Html);
			Assert.Null(News(gone));
			Assert.False(File.Exists(file));
			Assert.False(File.Exists(comment));
			Assert.True(File.Exists(PagePath(path, News(back))));
		}

		// A signed-in user with the categories and permissions given, an administrator or not.
		Browser User(string categories, string permissions, out string name, int admin = 0)
		{
			name = site.Unique("u");
			// The name doubles as nickname; NewsState and IsAdmin both take admin; CategoryID
			// holds the allowed categories and SystemSet the comma-separated permissions.
			site.Query("insert into JF_User (UserName, UserPwd, NickName, NewsState, IsAdmin, CategoryID, SystemSet, LogCount, ErrLogCount) values (@n, 'QFHps79XGLP5R2enPydqmQ==', @n, @a, @a, @c, @s, 0, 0)",
				"@n", name, "@a", admin, "@c", categories, "@s", permissions);
			Browser b = new Browser(site);
			b.SignIn(name, "admin888");
			return b;
		}

		[Fact]
		public void ActingOnAnotherUsersNewsNeedsTheHePermission()
		{
			string path = site.Unique("nh"), cid = Category(path), name;
			// With only news|del, deleting another user's row is refused and deleting one's own
			// succeeds; adding news|he|del then allows the other.
			Browser b = User(cid, "news|del", out name);
			string mine = Row(cid, "Mine " + path, false, name), theirs = Row(cid, "Theirs " + path, false);
			string del = "manageNews/News/JF_News_Main.aspx?CategoryID=" + cid + "&Action=DelNews&NewsID=";
			b.Get(del + theirs);
			Assert.Contains("权限不足", b.Html);
			Assert.Equal(false, News(theirs)["isdel"]);
			b.Get(del + mine);
			Assert.Equal(true, News(mine)["isdel"]);
			site.Query("update JF_User set SystemSet='news|del,news|he|del' where UserName=@n", "@n", name);
			b.Get(del + theirs);
			Assert.Contains("新闻删除成功", b.Html);
			Assert.Equal(true, News(theirs)["isdel"]);

			// recommending and the edit form's buttons ask for the permissions the edit form's page asks for
			string other = Row(cid, "Other " + path, false);
			b.Get("manageNews/News/JF_News_Main.aspx?CategoryID=" + cid);
			Assert.Contains("权限不足", b.Submit("n_exe", "exe", "recommend", "delid", other));
			Assert.Equal(false, News(other)["Recommend"]);
			// The form is loaded with add and he|modify, and the rights are cut to news|modify
			// before submitting. The refusal therefore has to come from a check made when the
			// button is pressed.
			Action<string, string, string> revoked = delegate (string form, string button, string title)
			{
				site.Query("update JF_User set SystemSet='news|add,news|he|modify' where UserName=@n", "@n", name);
				b.Get("manageNews/News/JF_EditNews.aspx?CategoryID=" + cid + form);
				site.Query("update JF_User set SystemSet='news|modify' where UserName=@n", "@n", name);
				Assert.Contains("权限不足", b.Submit(button, "title", title));
			};
			revoked("&NewsID=" + other, "n_modify", "Changed " + path);
			Assert.Equal("Other " + path, News(other)["Title"]);
			revoked("", "n_add", "Added " + path);
			// No row with the added title exists, so the refused add wrote nothing.
			Assert.Equal(0, site.Query("select NewsID from JF_News where Title=@t", "@t", "Added " + path).Rows.Count);
		}

		[Fact]
		public void CategoryOutsideTheUsersListIsRefused()
		{
			string path = site.Unique("nu"), cid = Category(path), outside = Category(site.Unique("nv")), name;
			Row(outside, "Outside " + path, false);
			Row(cid, "Inside " + path, false);
			// Only cid is allowed and no permissions are given: the other category's list is
			// refused and its rows never shown.
			Browser b = User(cid, "", out name);
			b.Get("manageNews/News/JF_News_Main.aspx?CategoryID=" + outside);
			Assert.Contains("权限不足", b.Html);
			Assert.DoesNotContain("Outside " + path, b.Html);
			b.Get("manageNews/News/JF_News_Main.aspx?CategoryID=" + cid);
			Assert.Contains("Inside " + path, b.Html);
		}
	}
}
