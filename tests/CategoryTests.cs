/*
 * Drives the admin pages for news categories, templates, menus and the dashboard, checking
 * database rows, folders created under site.Site, and page markup. Helpers insert users,
 * categories and templates directly as rows, either to set up state or to mirror what the forms
 * write. A category tree shares one CategoryRoot; CategoryParent lists ancestor ids ("0" for a top
 * category); CompriseCategoryCount is the depth; and SubCategoryCount counts descendants.
 * MaxRoot()+1 gives each test a fresh root, so its trees stay apart from those of other tests.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace SelnoVex.Tests
{
	// Admin frames and menus, news categories and templates.
	[Collection("site")]
	public class CategoryTests
	{
		/// <summary>
		/// The running site and its database, handed in by xUnit from the collection fixture.
		/// </summary>
		SiteFixture site;

		public CategoryTests(SiteFixture site)
		{
			this.site = site;
		}

		// A user signed in with password admin888 (stored as inc.Encrypt gives it).
		Browser User(string name, bool isAdmin, string categoryId, string systemSet)
		{
			// IsAdmin sets the admin flag, CategoryID lists the categories the user manages, and
			// SystemSet holds the permission tokens checked by the pages. Sign-in passes the
			// captcha through SignIn.
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet,LogCount,ErrLogCount) values(@n,'QFHps79XGLP5R2enPydqmQ==',@n,1,@a,@c,@s,0,0)",
				"@n", name, "@a", isAdmin, "@c", categoryId, "@s", systemSet);
			Browser browser = new Browser(site);
			browser.SignIn(name, "admin888");
			return browser;
		}

		// A category written as a row, as the category form would write it.
		int Category(string name, int root, string parent, int depth, int subCount)
		{
			// The depth fills both Orders and CompriseCategoryCount. CategoryDir is the site
			// folder, and CategoryDomain is the base URL plus the name. The id is read back by
			// name, so the name must be unique.
			site.Query("insert into JF_Category(CategoryName,CategoryRoot,CategoryParent,Orders,CompriseCategoryCount,SubCategoryCount,CategoryPath,FileExt,CategorySet,CategoryDir,CategoryDomain,PageSize,AutoUpdate) values(@n,@r,@p,@d,@d,@s,@n,'htm','120|90|0|0|||1|1|',@dir,@dom,20,0)",
				"@n", name, "@r", root, "@p", parent, "@d", depth, "@s", subCount, "@dir", site.Site + "/", "@dom", site.BaseUrl + name + "/");
			return Convert.ToInt32(site.Scalar("select CategoryID from JF_Category where CategoryName=@n", "@n", name));
		}

		int MaxRoot()
		{
			// max() over an empty table gives DBNull, which is taken as 0, so the first root
			// handed out is 1.
			object max = site.Scalar("select max(CategoryRoot) from JF_Category");
			return max is DBNull || max == null ? 0 : Convert.ToInt32(max);
		}

		DataRow CategoryRow(string name)
		{
			// Rows[0] throws if no category has that name.
			return site.Query("select * from JF_Category where CategoryName=@n", "@n", name).Rows[0];
		}

		int Templet(string title, string type, string text)
		{
			// The id is read back by title, so titles must be unique.
			site.Query("insert into JF_Templet(title,Templet,TempletType,remark) values(@t,@x,@y,'')", "@t", title, "@x", text, "@y", type);
			return Convert.ToInt32(site.Scalar("select tid from JF_Templet where title=@t", "@t", title));
		}

		[Fact]
		public void FramesetAndDashboard()
		{
			string name = site.Unique("dash");
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet,LogCount,ErrLogCount) values(@n,'QFHps79XGLP5R2enPydqmQ==',@n,1,0,'','',0,0)", "@n", name);
			Browser browser = new Browser(site);
			// One failed and one successful sign-in, so the dashboard shows one entry of each kind
			// for this user, and its name appears in two rows.
			browser.SignIn(name, "wrong");
			browser.SignIn(name, "admin888");
			// After sign-in, the response points on to the news frameset.
			Assert.Contains("../News/JF_News.aspx", browser.Html);

			browser.Get("manageNews/News/JF_News.aspx");
			Assert.Contains("<frame name=\"menu\" src=\"JF_News_Menu.aspx\">", browser.Html);
			Assert.Contains("<frame name=\"main\" src=\"JF_Main.aspx\">", browser.Html);

			string html = browser.Get("manageNews/News/JF_Main.aspx");
			// Expected counts are read from the database at check time. Collection tests do not
			// run in parallel, so the counts cannot change in between.
			Assert.Contains("新闻总数</td><td><span id=\"NewsCount\">" + site.Scalar("select count(newsid) from JF_News") + "<", html);
			Assert.Contains("栏目总数</td><td><span id=\"CatCount\">" + site.Scalar("select count(CategoryID) from JF_Category") + "<", html);
			Assert.Contains("<span id=\"LogCount\">1<", html);
			Assert.Contains("<span id=\"ErrLogCount\">1<", html);
			Assert.Equal(2, Regex.Matches(html, "<td>" + name + "</td>").Count);
			Assert.Matches("成功</td>[\\s\\S]*失败</td>", html);
		}

		[Fact]
		public void NewsMenuListsTheCategoriesTheUserManages()
		{
			string u = site.Unique("");
			int root = MaxRoot() + 1;
			int a = Category("menua" + u, root, "0", 0, 1);
			int a1 = Category("menua1" + u, root, a.ToString(), 1, 0);
			int b = Category("menub" + u, root + 1, "0", 0, 0);
			// The apostrophe and angle brackets check that the menu escapes names both in the text
			// and in the link.
			int c = Category("menu'<c>" + u, root + 2, "0", 0, 0);

			Browser admin = site.Admin();
			string html = admin.Get("manageNews/News/JF_News_Menu.aspx");
			Assert.Contains("<script src=\"../images/Tree/tree.js\"></script>", html);
			// A node id is the category id plus 100, and -1 marks a top node.
			Assert.Contains("folderTree.add(" + (a + 100) + ", -1, 'menua" + u + "', 'JF_News_Main.aspx?CategoryID=" + a + "&CategoryName=menua" + u + "','','main');", html);
			// A child node hangs under its parent's node id, and its link carries the whole id
			// path "a,a1".
			Assert.Contains("folderTree.add(" + (a1 + 100) + ", " + (a + 100) + ", 'menua1" + u + "', 'JF_News_Main.aspx?CategoryID=" + a + "," + a1 + "&CategoryName=menua1" + u + "','','main');", html);
			Assert.Contains("'menub" + u + "'", html);
			// In the text the name is HTML-encoded, while in the query string it is URL-encoded
			// with lowercase hex.
			Assert.Contains("folderTree.add(" + (c + 100) + ", -1, 'menu&#39;&lt;c&gt;" + u + "', 'JF_News_Main.aspx?CategoryID=" + c + "&CategoryName=menu%27%3cc%3e" + u + "','','main');", html);
			Assert.Contains("'../Setup/JF_RefurNews.aspx'", html);
			Assert.Contains("'../Other/JF_ModifyTemplet.aspx'", html);
			Assert.Contains("folderTree.draw();", html);
			Assert.Contains("<span id=\"Top1_NickName\">admin</span>", html);
			Assert.Contains("<span id=\"Foot1_copyinfo\">", html);

			// A user sees the categories listed in JF_User.CategoryID and their parents, and the links its SystemSet allows.
			html = User("menuu" + u, false, a1.ToString(), "system|Templet").Get("manageNews/News/JF_News_Menu.aspx");
			Assert.Contains("'menua" + u + "'", html);
			Assert.Contains("'menua1" + u + "'", html);
			Assert.DoesNotContain("'menub" + u + "'", html);
			Assert.Contains("'../Other/JF_ModifyTemplet.aspx'", html);
			Assert.DoesNotContain("JF_RefurNews.aspx", html);
		}

		// Adds a category at the form: a change of the path or the parent posts back and fills in folder and domain.
		void AddCategory(Browser browser, string parent, string name, string path, params string[] fields)
		{
			// The posting order matters: the ParentID postback lets the server fill in folder and
			// domain from the parent, and Submit then posts the form from that response, including
			// those filled-in values.
			browser.Get("manageNews/Category/JF_EditCategory.aspx");
			browser.PostBack("ParentID", "", "ParentID", parent, "CategoryName", name, "CategoryPath", path);
			browser.Submit("add", fields);
			Assert.Contains("栏目添加成功", browser.Html);
		}

		[Fact]
		public void AddTopChildAndGrandchildCategories()
		{
			string u = site.Unique("");
			Browser browser = site.Admin();
			int root = MaxRoot() + 1;
			browser.Get("manageNews/Category/JF_EditCategory.aspx");
			// A new form offers the site folder with a trailing slash.
			Assert.Equal(site.Site + "/", browser.Fields()["CategoryDir"]);
			// without client script the form's validators still stop the add: no name, nothing added
			Assert.DoesNotContain("栏目添加成功", browser.Submit("add", "CategoryName", "", "CategoryPath", "none" + u));
			Assert.False(Directory.Exists(Path.Combine(site.Site, "none" + u)));
			Assert.Equal(0, (int)site.Scalar("select count(*) from JF_Category where CategoryPath=@p", "@p", "none" + u));
			// The CategoryPath postback fills the domain as the base URL plus the path plus "/",
			// and builds the navigation.
			browser.PostBack("CategoryPath", "", "CategoryName", "top" + u, "CategoryPath", "top" + u);
			Assert.Equal(site.BaseUrl + "top" + u + "/", browser.Fields()["CategoryDomain"]);
			Assert.Contains("首页</a> >> top" + u, browser.Fields()["CatNavigation"]);
			browser.Submit("add", "FileExt", "htm", "PageSize", "15", "ThumbWidth", "150", "ThumbHeight", "100", "MarkReview", "on",
				"DateNameInd", "d", "DateNameInd_Pos", "2", "FileNameInd", "f", "CategoryIndexTemplet", "<b>index</b>", "CategorySubPageTemplet", "sub",
				"NewsTemplet", "news", "AutoUpdate", "on");
			Assert.Contains("栏目添加成功", browser.Html);
			Assert.Contains("JF_Category.aspx", browser.Html);
			DataRow top = CategoryRow("top" + u);
			Assert.Equal(root, Convert.ToInt32(top["CategoryRoot"]));
			Assert.Equal("0", top["CategoryParent"]);
			Assert.Equal(0, Convert.ToInt32(top["Orders"]));
			Assert.Equal(0, Convert.ToInt32(top["CompriseCategoryCount"]));
			// Read against the posted values: ThumbWidth, ThumbHeight, MarkReview on, MarkIndex
			// off, DateNameInd, FileNameInd and DateNameInd_Pos. The final 1 is left as in the
			// default.
			Assert.Equal("150|100|1|0|d|f|2|1|", top["CategorySet"]);
			Assert.Equal("htm", top["FileExt"]);
			Assert.Equal(15, Convert.ToInt32(top["PageSize"]));
			Assert.Equal("<b>index</b>", top["CategoryIndexTemplet"]);
			Assert.Equal("sub", top["CategorySubPageTemplet"]);
			Assert.Equal("news", top["NewsTemplet"]);
			Assert.True((bool)top["AutoUpdate"]);
			Assert.Equal(site.Site + "/", top["CategoryDir"]);
			Assert.Equal(site.BaseUrl + "top" + u + "/", top["CategoryDomain"]);
			// A successful add also creates the category's folder on disk.
			Assert.True(Directory.Exists(Path.Combine(site.Site, "top" + u)));
			// a folder that is there already: the add is refused, nothing added
			browser.Get("manageNews/Category/JF_EditCategory.aspx");
			// The path names a folder that already exists, so the add is refused and the count
			// stays at 1.
			Assert.Contains("目录名已存在", browser.Submit("add", "CategoryName", "again" + u, "CategoryPath", "top" + u, "CategoryDomain", site.BaseUrl + "top" + u + "/"));
			Assert.Equal(1, (int)site.Scalar("select count(*) from JF_Category where CategoryPath=@p", "@p", "top" + u));
			int topId = Convert.ToInt32(top["CategoryID"]);

			// A child of a top-level category goes after every category's Orders.
			int orders = Convert.ToInt32(site.Scalar("select max(Orders) from JF_Category")) + 1;
			AddCategory(browser, topId.ToString(), "child" + u, "child" + u, "FileExt", "htm", "PageSize", "20");
			DataRow child = CategoryRow("child" + u);
			Assert.Equal(topId.ToString(), child["CategoryParent"]);
			Assert.Equal(root, Convert.ToInt32(child["CategoryRoot"]));
			Assert.Equal(orders, Convert.ToInt32(child["Orders"]));
			Assert.Equal(1, Convert.ToInt32(child["CompriseCategoryCount"]));
			// The child gets the form's default settings, not a copy of its parent's.
			Assert.Equal("120|90|0|0|||1|1|", child["CategorySet"]);
			// The child's domain and folder nest under its parent's.
			Assert.Equal(site.BaseUrl + "top" + u + "/child" + u + "/", child["CategoryDomain"]);
			Assert.True(Directory.Exists(Path.Combine(site.Site, "top" + u, "child" + u)));
			int childId = Convert.ToInt32(child["CategoryID"]);

			// A grandchild goes right after its parent and lists both ancestors.
			AddCategory(browser, childId.ToString(), "grand" + u, "grand" + u, "FileExt", "htm", "PageSize", "20");
			DataRow grand = CategoryRow("grand" + u);
			Assert.Equal(topId + "," + childId, grand["CategoryParent"]);
			// orders+1: the grandchild goes straight after the child.
			Assert.Equal(orders + 1, Convert.ToInt32(grand["Orders"]));
			Assert.Equal(2, Convert.ToInt32(grand["CompriseCategoryCount"]));
			Assert.True(Directory.Exists(Path.Combine(site.Site, "top" + u, "child" + u, "grand" + u)));
			// The top category counts both descendants, and the child counts one.
			Assert.Equal(2, Convert.ToInt32(CategoryRow("top" + u)["SubCategoryCount"]));
			Assert.Equal(1, Convert.ToInt32(CategoryRow("child" + u)["SubCategoryCount"]));
			Assert.Equal(0, Convert.ToInt32(grand["SubCategoryCount"]));
		}

		[Fact]
		public void EditCategoryAndItsSubcategoriesTemplates()
		{
			string u = site.Unique("");
			int root = MaxRoot() + 1;
			int top = Category("etop" + u, root, "0", 0, 2);
			int child = Category("echild" + u, root, top.ToString(), 1, 1);
			Category("egrand" + u, root, top + "," + child, 2, 0);

			Browser browser = site.Admin();
			browser.Get("manageNews/Category/JF_EditCategory.aspx?CategoryID=" + child);
			Assert.Equal("echild" + u, browser.Fields()["CategoryName"]);
			// In edit mode the path is disabled and there is no add button.
			Assert.Matches("<input[^>]*name=\"CategoryPath\"[^>]*disabled", browser.Html);
			Assert.DoesNotContain("name=\"add\"", browser.Html);
			// The browser does not post the disabled path, folder and parent.
			browser.Submit("modify", "CategoryPath", null, "CategoryDir", null, "ParentID", null, "CategoryName", "echanged" + u,
				"NewsTemplet", "new news", "CategoryIndexTemplet", "new index", "ThumbWidth", "80", "MarkIndex", "on", "UpdateSubCategory", "on");
			Assert.Contains("栏目修改成功", browser.Html);
			DataRow row = CategoryRow("echanged" + u);
			Assert.Equal("new news", row["NewsTemplet"]);
			// From the default "120|90|0|0|||1|1|", only the width (80) and MarkIndex (1) change.
			Assert.Equal("80|90|0|1|||1|1|", row["CategorySet"]);
			Assert.Equal(site.Site + "/", row["CategoryDir"]);
			Assert.Equal("new index", CategoryRow("egrand" + u)["CategoryIndexTemplet"]);
			// The parent category is left untouched.
			Assert.Equal("", CategoryRow("etop" + u)["NewsTemplet"].ToString());
		}

		[Fact]
		public void CategoryListPagesAndDeletesACategoryWithoutChildren()
		{
			string u = site.Unique("");
			int root = MaxRoot() + 1;
			// Twenty-one top categories with rising roots. The list puts higher roots first, 20 to
			// a page: list20 down to list1 fill page 1 and list0 moves to page 2.
			for (int i = 0; i <= 20; i++)
				Category("list" + i + "x" + u, root + i, "0", 0, 0);
			Browser browser = site.Admin();
			string html = browser.Get("manageNews/Category/JF_Category.aspx");
			Assert.Contains("list20x" + u, html);
			Assert.Contains("list1x" + u, html);
			Assert.DoesNotContain("list0x" + u, html);
			html = browser.PostBack("pager", "2");
			Assert.Contains("list0x" + u, html);
			Assert.DoesNotContain("list1x" + u, html);
			Assert.Contains("当前页：<font color=\"red\"><b>2</b>", html);
			// Cleared so that these rows do not shift later lists.
			site.Query("delete from JF_Category where CategoryName like @n", "@n", "list%x" + u);

			// Deleting a child counts its parents down and takes its news with it.
			int top = Category("dtop" + u, MaxRoot() + 1, "0", 0, 2);
			// MaxRoot() now returns top's root, so the child and grandchild join its tree.
			int child = Category("dchild" + u, MaxRoot(), top.ToString(), 1, 1);
			int grand = Category("dgrand" + u, MaxRoot(), top + "," + child, 2, 0);
			// The news row's CategoryID holds the full id path down to the grandchild.
			site.Query("insert into JF_News(Title,CategoryID,Content) values(@t,@c,'x')", "@t", "dnews" + u, "@c", top + "," + child + "," + grand);
			html = browser.Get("manageNews/Category/JF_Category.aspx");
			// The child still has a subcategory, so it has no delete link.
			Assert.DoesNotContain("CategoryID=" + child + "&", html);
			Match link = Regex.Match(html, "<a href='(\\?action=del&CategoryID=" + grand + "&CategoryParent=[^']*)' onclick=\"return Del\\(\\)\">");
			Assert.True(link.Success);
			html = browser.Get("manageNews/Category/JF_Category.aspx" + link.Groups[1].Value);
			Assert.Contains("栏目删除成功", html);
			Assert.Equal(0, site.Query("select * from JF_Category where CategoryID=@c", "@c", grand).Rows.Count);
			Assert.Equal(0, site.Query("select * from JF_News where Title=@t", "@t", "dnews" + u).Rows.Count);
			// Deleting the grandchild lowers each ancestor's count by one: top goes from 2 to 1
			// and child from 1 to 0.
			Assert.Equal(1, Convert.ToInt32(CategoryRow("dtop" + u)["SubCategoryCount"]));
			Assert.Equal(0, Convert.ToInt32(CategoryRow("dchild" + u)["SubCategoryCount"]));
		}

		[Fact]
		public void TemplatesAddEditListAndDelete()
		{
			string u = site.Unique("");
			Browser browser = site.Admin();
			browser.Get("manageNews/Category/JF_EditTemplet.aspx");
			Assert.DoesNotContain("name=\"t_modify\"", browser.Html);
			// t_modify is absent on the add page, so t_add is the button to post.
			browser.Submit("t_add", "Title", "tpl" + u, "TempletType", "新闻模板", "Templet", "<html>" + u + "</html>", "Remark", "r" + u);
			Assert.Contains("模板添加成功", browser.Html);
			DataRow row = site.Query("select * from JF_Templet where title=@t", "@t", "tpl" + u).Rows[0];
			Assert.Equal("新闻模板", row["TempletType"]);
			Assert.Equal("<html>" + u + "</html>", row["Templet"]);
			string tid = row["tid"].ToString();

			string html = browser.Get("manageNews/Category/JF_Templet.aspx");
			Assert.Contains("<a href=\"JF_EditTemplet.aspx?tid=" + tid + "\">", html);
			Assert.Contains("tpl" + u, html);

			browser.Get("manageNews/Category/JF_EditTemplet.aspx?tid=" + tid);
			Assert.Equal("tpl" + u, browser.Fields()["Title"]);
			Assert.Equal("新闻模板", browser.Fields()["TempletType"]);
			browser.Submit("t_modify", "Title", "tpl2" + u, "TempletType", "栏目分页模板", "Templet", "changed");
			Assert.Contains("模板修改成功", browser.Html);
			row = site.Query("select * from JF_Templet where tid=@t", "@t", tid).Rows[0];
			Assert.Equal("tpl2" + u, row["title"]);
			Assert.Equal("栏目分页模板", row["TempletType"]);
			Assert.Equal("changed", row["Templet"]);

			// A plain GET with tid on the list page deletes that template.
			html = browser.Get("manageNews/Category/JF_Templet.aspx?tid=" + tid);
			Assert.Contains("模板删除成功", html);
			Assert.Equal(0, site.Query("select * from JF_Templet where tid=@t", "@t", tid).Rows.Count);
		}

		[Fact]
		public void TemplateWithoutTitleIsNotAdded()
		{
			Browser browser = site.Admin();
			string text = site.Unique("notitle");
			browser.Get("manageNews/Category/JF_EditTemplet.aspx");
			browser.Submit("t_add", "Title", "", "Templet", text);
			// An empty title is refused with a message, and no row is written.
			Assert.Contains("模板的标题、模板内容不能为空", browser.Html);
			Assert.Equal(0, site.Query("select * from JF_Templet where Templet like @t", "@t", text).Rows.Count);
		}

		[Fact]
		public void PickTemplateIntoCategoryForm()
		{
			string u = site.Unique("");
			// The text contains double quotes, an apostrophe, a slash, a CRLF and a closing tag,
			// to test the escaping in the pick script.
			int tid = Templet("pick" + u, "新闻模板", "<p class=\"a\">it's</p>\r\n<a href='/x'>" + u + "</a>");
			Templet("other" + u, "栏目首页模板", "x");
			Browser browser = site.Admin();
			string form = browser.Get("manageNews/Category/JF_EditCategory.aspx");
			Assert.Matches("<form name=\"Form1\"[\\s\\S]*<textarea[^>]*id=\"NewsTemplet\"", form);
			Assert.Contains("JF_SelectTemplet.aspx?TempletType=", form);

			string html = browser.Get("manageNews/Category/JF_SelectTemplet.aspx?TempletType=News");
			Assert.Contains("<option value=\"" + tid + "\">pick" + u + "</option>", html);
			Assert.DoesNotContain("other" + u, html);
			// The script clears the opener's textarea and then appends the template line by line
			// with '\n' between lines; quotes are backslash-escaped and "</" becomes "<\/" so the
			// script is not closed early.
			html = browser.Submit("t_select", "Templet", tid.ToString());
			Assert.Contains("opener.document.Form1.NewsTemplet.value='';", html);
			Assert.Contains("opener.document.Form1.NewsTemplet.value+='<p class=\\\"a\\\">it\\'s<\\/p>';opener.document.Form1.NewsTemplet.value+='\\n';", html);
			Assert.Contains("opener.document.Form1.NewsTemplet.value+='<a href=\\'\\/x\\'>" + u + "<\\/a>';", html);
			Assert.Contains("window.close();", html);
		}

		[Fact]
		public void ModifyTempletReplacesInTemplatesAndChosenCategories()
		{
			string u = site.Unique("");
			int one = Templet("mod1" + u, "新闻模板", "a [old" + u + "] b");
			// Both occurrences in one template are replaced.
			int two = Templet("mod2" + u, "栏目首页模板", "[old" + u + "][old" + u + "]");
			int root = MaxRoot() + 1;
			int cat = Category("modc" + u, root, "0", 0, 0);
			int other = Category("modo" + u, root + 1, "0", 0, 0);
			// Both categories hold the unbracketed text; only the chosen one should change.
			site.Query("update JF_Category set NewsTemplet=@t where CategoryID=@a or CategoryID=@b", "@t", "x old" + u + " y", "@a", cat, "@b", other);

			Browser browser = site.Admin();
			browser.Get("manageNews/Other/JF_ModifyTemplet.aspx");
			Assert.Contains("<input type=\"checkbox\" name=\"categoryid\" value=\"" + cat + "\">", browser.Html);
			// With this TempletType the replacement runs over JF_Templet: souText is the text
			// searched for and objText replaces it.
			browser.Submit("t_submit", "TempletType", "OhterTemplet", "souText", "[old" + u + "]", "objText", "new");
			Assert.Contains("修改成功", browser.Html);
			Assert.Equal("a new b", site.Scalar("select Templet from JF_Templet where tid=@t", "@t", one));
			Assert.Equal("newnew", site.Scalar("select Templet from JF_Templet where tid=@t", "@t", two));

			browser.Get("manageNews/Other/JF_ModifyTemplet.aspx");
			// NewsTemplet with one ticked categoryid changes that category only.
			browser.Submit("t_submit", "TempletType", "NewsTemplet", "categoryid", cat.ToString(), "souText", "old" + u, "objText", "new");
			Assert.Equal("x new y", CategoryRow("modc" + u)["NewsTemplet"]);
			Assert.Equal("x old" + u + " y", CategoryRow("modo" + u)["NewsTemplet"]);
		}

		[Fact]
		public void UserWithoutTheTokenIsRefused()
		{
			string u = site.Unique("");
			int cat = Category("perm" + u, MaxRoot() + 1, "0", 0, 0);
			// The user holds category|modify and templet|add but no token for adding a category,
			// so the add form is refused while the edit form of an existing category is allowed.
			Browser browser = User("perm" + u, false, "", "category|modify,templet|add");
			string html = browser.Get("manageNews/Category/JF_EditCategory.aspx");
			Assert.Contains("权限不足", html);
			Assert.DoesNotContain("name=\"add\"", html);
			html = browser.Get("manageNews/Category/JF_EditCategory.aspx?CategoryID=" + cat);
			Assert.DoesNotContain("权限不足", html);
			Assert.Contains("name=\"modify\"", html);
		}
	}
}
