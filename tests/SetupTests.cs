/*
 * Drives the news admin's setup and user pages through signed-in Browser sessions against the
 * shared SiteFixture, then checks the returned HTML together with the JF_ database rows and the
 * files on disk. AddFolder, Upload/PostFile, PickList and AddLog create the folders, uploads, list
 * entries and log rows each test needs, named with site.Unique so tests on the same site don't
 * clash. Tests that change the single JF_Setup row save it first with SaveSetup and put it back in
 * a finally block with RestoreSetup. Bmp builds black bitmaps to upload, and Pixel reads colours
 * back to check watermarks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace SelnoVex.Tests
{
	// Site settings, upload folders and files, users, the sign-in log and the editor, source and link lists.
	[Collection("site")]
	public class SetupTests
	{
		/// <summary>
		/// Shared fixture injected by xUnit for the "site" collection; supplies the base URL, the
		/// web root path (site.Site), database queries and signed-in admin browsers.
		/// </summary>
		SiteFixture site;

		public SetupTests(SiteFixture site)
		{
			this.site = site;
		}

		// Adds a folder at JF_EditFolder.aspx (a top folder under the web root when parent is "0"); returns its Fid.
		string AddFolder(Browser b, string parent, string name)
		{
			// The page is opened first so that Submit posts this form's own fields. Only a top
			// folder (parent "0") is posted with FolderPath and WebUrl; a child folder is posted
			// with its title and name only.
			b.Get("manageNews/Setup/JF_EditFolder.aspx?ParentID=" + parent + "&path=1");
			if (parent == "0")
				b.Submit("f_add", "FolderTitle", name + "标题", "FolderName", name, "FolderPath", site.Site + "/", "WebUrl", site.BaseUrl);
			else
				b.Submit("f_add", "FolderTitle", name + "标题", "FolderName", name);
			// The title is always the name plus a fixed suffix, which later tests search for in
			// listings.
			Assert.Contains("文件夹添加成功", b.Html);
			// Looks the new row up by FolderName, so the name must match one row; every caller
			// passes a site.Unique name.
			return site.Scalar("select Fid from JF_FileManage where FolderName=@n", "@n", name).ToString();
		}

		// Posts a file as multipart data: to the page's form with the fields shown (form != null) or to a bare URL.
		string PostFile(Browser b, string url, string field, string name, string type, byte[] data, Dictionary<string, string> form)
		{
			// A null form adds no text parts, so the request carries only the file part;
			// WindowUpload and the connector are posted this way.
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in form ?? new Dictionary<string, string>())
				content.Add(new StringContent(f.Value), f.Key);
			ByteArrayContent file = new ByteArrayContent(data);
			// The declared content type is whatever the caller passes, independent of the bytes;
			// the thumbnail test relies on this.
			file.Headers.ContentType = new MediaTypeHeaderValue(type);
			content.Add(file, field, name);
			// A relative url is resolved against BaseUrl, while an absolute one, as Upload passes,
			// is used as it stands. The post goes through the browser's own HttpClient but
			// bypasses its page methods, so callers read the body from the return value rather
			// than b.Html.
			return b.Client.PostAsync(new Uri(new Uri(site.BaseUrl), url), content).Result.Content.ReadAsStringAsync().Result;
		}

		// Uploads at JF_UploadFile.aspx (already opened in b) with the shown fields plus the values given.
		string Upload(Browser b, string name, string type, byte[] data, params string[] nameValues)
		{
			// Starts from the fields of the page open in b, so its hidden form state goes along,
			// and adds the upload button's name so the page sees that button as pressed.
			Dictionary<string, string> form = b.Fields();
			form["f_upfile"] = "上传";
			// nameValues are name/value pairs that override or add fields; an odd count throws
			// when it reads past the end.
			for (int i = 0; i < nameValues.Length; i += 2)
				form[nameValues[i]] = nameValues[i + 1];
			// The post goes to the first form's action attribute, resolved against the current
			// page's URL.
			string action = Browser.Attribute(Regex.Match(b.Html, "<form[^>]*>").Value, "action");
			return PostFile(b, new Uri(b.Url, action).ToString(), "upfile1", name, type, data, form);
		}

		[Fact]
		public void SettingsPageShowsAndSavesTheSettingsRow()
		{
			Browser b = site.Admin();
			string folder = AddFolder(b, "0", site.Unique("rs"));
			// Keeps the current settings row so the finally block can put it back whatever the
			// assertions do.
			DataRow old = SaveSetup();
			try
			{
				b.Get("manageNews/Setup/JF_Setup.aspx");
				// Before saving, the page shows the character set as utf-8.
				Assert.Equal("utf-8", b.Fields()["CharSet"]);
				string domain = site.Unique("dom");
				// SaveFid takes the new folder's Fid, and WatermarkType is posted as the name of
				// the word watermark choice.
				b.Submit("s_modify", "YourDomain", domain, "RegisterNO", "", "FileSize", "321", "FileType", "jpg,txt", "PhotoNews", "<img src=pic.gif>",
					"FiltrationWord", "坏词,bad", "SaveFid", folder, "ReviewTemplet", "评论页", "NewsReviewTemplet", "新闻评论", "WatermarkType", "WordWatermark",
					"WatermarkWord", "水印", "CharSet", "gb2312", "SearchTime", "7", "SearchFullTxt", "true", "PageWordCount", "1500");
				Assert.Contains("修改成功", b.Html);
				DataRow r = SaveSetup();
				// The saved row shows how fields map to columns: SaveFid lands in
				// RemoteImageSavePath as an int, the word watermark choice is stored as "1",
				// SearchFullTxt as a bool, and the number fields as ints.
				Assert.Equal(new object[] { domain, 321, "jpg,txt", "<img src=pic.gif>", "坏词,bad", int.Parse(folder), "评论页", "水印", "1", "新闻评论", "gb2312", 7, true, 1500 },
					new object[] { r["YourDomain"], r["FileSize"], r["FileType"], r["PhotoNews"], r["FiltrationWord"], r["RemoteImageSavePath"], r["ReviewTemplet"],
						r["WordWatermark"], r["WatermarkType"].ToString(), r["NewsReviewTemplet"], r["CharSet"], r["SearchTime"], r["SearchFullTxt"], r["PageWordCount"] });
				// Saving updates the single row rather than adding another.
				Assert.Equal(1, site.Query("select * from JF_Setup").Rows.Count);

				b.Get("manageNews/Setup/JF_Setup.aspx");
				Dictionary<string, string> shown = b.Fields();
				Assert.Equal(new[] { domain, folder, "WordWatermark", "gb2312", "true" }, new[] { shown["YourDomain"], shown["SaveFid"], shown["WatermarkType"], shown["CharSet"], shown["SearchFullTxt"] });
				// Reloaded with the word watermark type, the page's script makes the watermark
				// text row visible.
				Assert.Contains("tr_WordWatermark.style.display=\"\"", b.Html);
			}
			finally
			{
				RestoreSetup(old);
			}
		}

		[Fact]
		public void SettingsFullTextButtonsReportDoneThoughTheStandInRefusesTheProcedures()
		{
			Browser b = site.Admin();
			// Each button is pressed on a freshly loaded page, and each must answer with its
			// success message.
			b.Get("manageNews/Setup/JF_Setup.aspx");
			b.Submit("btn_StartFullTxt");
			Assert.Contains("全文索引建立成功", b.Html);
			b.Get("manageNews/Setup/JF_Setup.aspx");
			b.Submit("btn_StopFullTxt");
			Assert.Contains("全文索引删除成功", b.Html);
		}

		[Fact]
		public void EditFolderAddsTopChildAndGrandchildFoldersAndModifiesOne()
		{
			Browser b = site.Admin();
			// Reads the highest Root before adding; it is DBNull when JF_FileManage is empty.
			object maxRoot = site.Scalar("select max(Root) from JF_FileManage");
			string top = site.Unique("top");
			string topFid = AddFolder(b, "0", top);
			Assert.True(Directory.Exists(Path.Combine(site.Site, top)));
			DataRow t = Folder(topFid);
			// A top folder takes the next Root (e.g. max 4 gives 5, an empty table gives 1),
			// ParentID "0", zero counts and Orders, and a WebUrl of the base URL plus its name and
			// a slash.
			Assert.Equal(new object[] { (maxRoot is DBNull ? 0 : Convert.ToInt32(maxRoot)) + 1, "0", 0, 0, 0, site.BaseUrl + top + "/" },
				new object[] { t["Root"], t["ParentID"].ToString(), t["SubCount"], t["CompriseCount"], t["Orders"], t["WebUrl"] });

			// The child's Orders is expected to be one above the highest Orders in the whole table
			// at the time it is added.
			int maxOrders = Convert.ToInt32(site.Scalar("select max(Orders) from JF_FileManage"));
			string child = site.Unique("child");
			string childFid = AddFolder(b, topFid, child);
			Assert.True(Directory.Exists(Path.Combine(site.Site, top, child)));
			DataRow c = Folder(childFid);
			// The child shares the top folder's Root, has depth 1 in CompriseCount and a WebUrl
			// nested under the parent's.
			Assert.Equal(new object[] { t["Root"], topFid, 1, maxOrders + 1, site.BaseUrl + top + "/" + child + "/" },
				new object[] { c["Root"], c["ParentID"].ToString(), c["CompriseCount"], c["Orders"], c["WebUrl"] });

			string grand = site.Unique("grand");
			DataRow g = Folder(AddFolder(b, childFid, grand));
			Assert.True(Directory.Exists(Path.Combine(site.Site, top, child, grand)));
			// ParentID holds the whole ancestor chain joined by commas, CompriseCount is the depth
			// (2), and Orders follows straight after the child's.
			Assert.Equal(new object[] { t["Root"], topFid + "," + childFid, 2, (int)c["Orders"] + 1 },
				new object[] { g["Root"], g["ParentID"].ToString(), g["CompriseCount"], g["Orders"] });
			// SubCount counts every descendant: the top folder has 2 (child and grandchild), the
			// child 1.
			Assert.Equal(new object[] { 2, 1 }, new object[] { Folder(topFid)["SubCount"], Folder(childFid)["SubCount"] });

			b.Get("manageNews/Setup/JF_EditFolder.aspx?ParentID=0&path=1");
			// Adding a top folder under a name that exists already gives the exists message and
			// leaves exactly one row.
			b.Submit("f_add", "FolderTitle", "again", "FolderName", top, "FolderPath", site.Site + "/", "WebUrl", site.BaseUrl);
			Assert.Contains("目录已经存在", b.Html);
			Assert.Equal(1, site.Query("select Fid from JF_FileManage where FolderName=@n", "@n", top).Rows.Count);

			b.Get("manageNews/Setup/JF_EditFolder.aspx?fid=" + childFid);
			Assert.Equal(child, b.Fields()["FolderName"]);
			// Modifying posts only a new title and WebUrl; FolderName is first checked to show the
			// stored value.
			b.Submit("f_modify", "FolderTitle", "改名" + child, "WebUrl", site.BaseUrl + "moved/");
			Assert.Contains("文件夹修改成功", b.Html);
			c = Folder(childFid);
			Assert.Equal(new object[] { "改名" + child, site.BaseUrl + "moved/" }, new object[] { c["FolderTitle"], c["WebUrl"] });
		}

		[Fact]
		public void FileManagerListsRenamesAndDeletesFilesAndFolders()
		{
			Browser b = site.Admin();
			string name = site.Unique("fm");
			string fid = AddFolder(b, "0", name);
			string sub = site.Unique("fs");
			string subFid = AddFolder(b, fid, sub);
			string dir = Path.Combine(site.Site, name);
			// Files are written directly into the folder's directory, so the manager has to find
			// them on disk.
			File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
			File.WriteAllText(Path.Combine(dir, "b.txt"), "b");

			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fid);
			Assert.Contains(">a.txt<", b.Html);
			Assert.Contains(sub + "标题", b.Html);
			// Files with no specific icon are listed with the default icon, and the test also
			// checks that this icon is served as a GIF.
			Assert.Contains("src=\"../images/file/icons/default.icon.gif\"", b.Html);
			// CurrentPath is built from folder titles, not directory names.
			Assert.Equal("/" + name + "标题/", b.Fields()["CurrentPath"]);
			Assert.Equal("GIF8", Encoding.ASCII.GetString(b.GetBytes("manageNews/images/file/icons/default.icon.gif"), 0, 4));

			// Renaming works through the query string alone, with no form post.
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fid + "&action=rename&FileName=a.txt&NewFileName=c.txt");
			Assert.Contains("改名成功", b.Html);
			Assert.True(File.Exists(Path.Combine(dir, "c.txt")) && !File.Exists(Path.Combine(dir, "a.txt")));

			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fid);
			// Delete is an image button, so it is posted by its click coordinates (del.x/del.y)
			// with no named submit button; DelFileName holds the ticked file.
			b.Submit(null, "del.x", "1", "del.y", "1", "DelFileName", "b.txt");
			Assert.Contains("删除成功", b.Html);
			Assert.False(File.Exists(Path.Combine(dir, "b.txt")));

			// A query-string delete of a file is checked only on disk.
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fid + "&action=del&FileName=c.txt");
			Assert.False(File.Exists(Path.Combine(dir, "c.txt")));

			// Deleting a subfolder by FolderID removes both its directory and its row and leaves
			// the parent directory in place.
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fid + "&action=del&FolderID=" + subFid);
			Assert.False(Directory.Exists(Path.Combine(dir, sub)));
			Assert.Equal(0, site.Query("select Fid from JF_FileManage where Fid=@f", "@f", int.Parse(subFid)).Rows.Count);
			Assert.True(Directory.Exists(dir));
		}

		[Fact]
		public void FileManagerDeletesATickedFolderWithItsChildrenButNotItsLaterSibling()
		{
			Browser b = site.Admin();
			string top = AddFolder(b, "0", site.Unique("dt"));
			string a = AddFolder(b, top, site.Unique("da"));
			string a1 = AddFolder(b, a, site.Unique("da1"));
			// The later sibling is added after the ticked folder's own child, so it comes after
			// that branch in the tree.
			string later = AddFolder(b, top, site.Unique("db"));
			string laterPath = Folder(later)["FolderPath"].ToString();
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + top);
			b.Submit(null, "del.x", "1", "del.y", "1", "DelFolderID", a);
			Assert.Contains("删除成功", b.Html);
			// Ticking folder a removes a and its child a1 from the table.
			Assert.Equal(0, site.Query("select Fid from JF_FileManage where Fid=@a or Fid=@a1", "@a", int.Parse(a), "@a1", int.Parse(a1)).Rows.Count);
			Assert.Equal(2, site.Query("select Fid from JF_FileManage where Fid=@t or Fid=@l", "@t", int.Parse(top), "@l", int.Parse(later)).Rows.Count);
			// The parent and the later sibling keep their rows, and the sibling's directory is
			// still there; backslashes in the stored FolderPath are turned into forward slashes
			// before the check.
			Assert.True(Directory.Exists(laterPath.Replace('\\', '/')));
		}

		[Fact]
		public void FileManagerCopiesAndCutsFilesIntoAnotherFolder()
		{
			Browser b = site.Admin();
			string from = site.Unique("cf"), to = site.Unique("ct");
			string fromFid = AddFolder(b, "0", from), toFid = AddFolder(b, "0", to);
			File.WriteAllText(Path.Combine(site.Site, from, "x.txt"), "x");
			File.WriteAllText(Path.Combine(site.Site, from, "y.txt"), "y");

			// paste with nothing copied or cut yet only shows the folder again
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + toFid);
			// Paste is also an image button; with nothing copied it must still answer 200.
			b.Submit(null, "pas.x", "1", "pas.y", "1");
			Assert.Equal(System.Net.HttpStatusCode.OK, b.Status);

			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fromFid);
			// Copy records the ticked file name; the choice is kept between requests, so the paste
			// below, in a new page of another folder, can use it.
			b.Submit(null, "copy.x", "1", "copy.y", "1", "DelFileName", "x.txt");
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + toFid);
			b.Submit(null, "pas.x", "1", "pas.y", "1");
			Assert.Equal("x", File.ReadAllText(Path.Combine(site.Site, to, "x.txt")));
			// After a copy the source file is still in place.
			Assert.True(File.Exists(Path.Combine(site.Site, from, "x.txt")));

			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + fromFid);
			b.Submit(null, "cut.x", "1", "cut.y", "1", "DelFileName", "y.txt");
			b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + toFid);
			b.Submit(null, "pas.x", "1", "pas.y", "1");
			Assert.Equal("y", File.ReadAllText(Path.Combine(site.Site, to, "y.txt")));
			// After a cut the source file is gone and only the target keeps it.
			Assert.False(File.Exists(Path.Combine(site.Site, from, "y.txt")));
			Assert.Contains(">y.txt<", b.Get("manageNews/Setup/JF_FileManage.aspx?fid=" + toFid));
			// pasting again: what was cut has moved already
			b.Submit(null, "pas.x", "1", "pas.y", "1");
			Assert.Equal(System.Net.HttpStatusCode.OK, b.Status);
		}

		[Fact]
		public void UploadSavesAllowedFilesAndRefusesOtherTypesAndLargeFiles()
		{
			Browser b = site.Admin();
			string name = site.Unique("up");
			string fid = AddFolder(b, "0", name);
			string dir = Path.Combine(site.Site, name);
			DataRow old = SaveSetup();
			try
			{
				// A FileSize of 1 lets the 5-byte file through and refuses the 2048-byte one
				// below; only txt and png are allowed, and WatermarkType 0 adds no watermark.
				SetSetup("FileSize=1,FileType='txt,png',WatermarkType='0'");
				b.Get("manageNews/Setup/JF_UploadFile.aspx?Fid=" + fid);
				// The page carries the folder id from the query string in a FolderID field.
				Assert.Equal(fid, b.Fields()["FolderID"]);
				string r = Upload(b, "note.txt", "text/plain", Encoding.ASCII.GetBytes("hello"));
				Assert.Contains("文件上传成功", r);
				string[] saved = Directory.GetFiles(dir);
				Assert.Single(saved);
				// Without NotReName the file is saved as today's date (yyyyMMdd), nine more
				// digits, a 0 and the original extension.
				Assert.Matches("^" + DateTime.Now.ToString("yyyyMMdd") + "\\d{9}0\\.txt$", Path.GetFileName(saved[0]));
				Assert.Equal("hello", File.ReadAllText(saved[0]));

				Assert.Contains("当前文件格式拒绝上传", Upload(b, "run.exe", "application/octet-stream", new byte[10]));
				Assert.Contains("大于系统设定值", Upload(b, "big.txt", "text/plain", new byte[2048]));
				// Refused uploads leave the folder exactly as it was.
				Assert.Equal(saved, Directory.GetFiles(dir));

				// With NotReName ticked the file keeps the name it was sent with.
				Upload(b, "keep.txt", "text/plain", Encoding.ASCII.GetBytes("kept"), "NotReName", "on");
				Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "keep.txt")));
			}
			finally
			{
				RestoreSetup(old);
			}
		}

		[Fact]
		public void UploadForTheNewsPictureMakesAThumbnailAndFillsThePictureField()
		{
			Browser b = site.Admin();
			string name = site.Unique("th");
			string fid = AddFolder(b, "0", name);
			// otype=picpath asks for the news picture field to be filled in, and
			// ThumbWidth/ThumbHeight give the thumbnail box; the page then offers CreateSmallImg.
			b.Get("manageNews/Setup/JF_UploadFile.aspx?Fid=" + fid + "&otype=picpath&ThumbWidth=40&ThumbHeight=30");
			Assert.True(b.Fields().ContainsKey("CreateSmallImg"));
			// a picture sent as image/jpeg (its bytes are a BMP): the thumbnail is a JPEG of 40x20
			string r = Upload(b, "pic.jpg", "image/jpeg", Bmp(200, 100));
			// The reply is a script that sets Form1.picpath to the thumbnail's address.
			string url = Regex.Match(r, "Form1\\.picpath\\.value='([^']*)'").Groups[1].Value;
			Assert.StartsWith(site.BaseUrl + name + "/Thumb_", url);
			byte[] thumb = b.GetBytes(url);
			// Finds the first JPEG SOF0 marker (FF C0); the range stops 9 bytes short of the end
			// so that sof + 8 is always inside the array.
			int sof = Enumerable.Range(0, thumb.Length - 9).First(i => thumb[i] == 0xFF && thumb[i + 1] == 0xC0);
			// The file starts with FF D8, and after the marker the height sits at bytes 5–6 and
			// the width at 7–8, big-endian. A 200x100 picture fitted into 40x30 keeps its 2:1
			// shape, so the thumbnail is 40x20.
			Assert.Equal(new[] { 0xFF, 0xD8, 40, 20 }, new[] { thumb[0], thumb[1], thumb[sof + 7] * 256 + thumb[sof + 8], thumb[sof + 5] * 256 + thumb[sof + 6] });

			// the original name kept: the field gets its address as a whole
			b.Get("manageNews/Setup/JF_UploadFile.aspx?Fid=" + fid + "&otype=picpath");
			Assert.Contains("picpath.value='" + site.BaseUrl + name + "/Thumb_O\\u0027Neil.jpg'", Upload(b, "O'Neil.jpg", "image/jpeg", Bmp(20, 20), "NotReName", "on"));
		}

		[Fact]
		public void UploadDrawsTheTextOrTheImageWatermark()
		{
			Browser b = site.Admin();
			string name = site.Unique("wm");
			string fid = AddFolder(b, "0", name);
			string dir = Path.Combine(site.Site, name);
			DataRow old = SaveSetup();
			try
			{
				// WatermarkType 1 draws WordWatermark as text onto uploaded images.
				SetSetup("FileType='bmp,gif',WatermarkType='1',WordWatermark='WWWW'");
				b.Get("manageNews/Setup/JF_UploadFile.aspx?Fid=" + fid);
				Upload(b, "text.bmp", "image/bmp", Bmp(200, 60), "NotReName", "on");
				byte[] text = File.ReadAllBytes(Path.Combine(dir, "text.bmp"));
				// Counts pixels with red above 128 in the box x 10–79, y 10–29; on an all-black
				// image only drawn text can light them.
				int lit = 0;
				for (int x = 10; x < 80; x++)
					for (int y = 10; y < 30; y++)
						if (Pixel(text, x, y)[0] > 128)
							lit++;
				Assert.True(lit > 20, "white text pixels: " + lit);

				SetSetup("WatermarkType='0'");
				// The manager's default icon is reused as the watermark picture.
				byte[] mark = File.ReadAllBytes(Path.Combine(site.Site, "manageNews/images/file/icons/default.icon.gif"));
				b.Get("manageNews/Setup/JF_UploadFile.aspx?otype=watermark");
				// otype=watermark saves the upload as images/watermark/watermark.gif, unchanged,
				// and reloads the opener page.
				Assert.Contains("opener.location.reload()", Upload(b, "mark.gif", "image/gif", mark));
				Assert.Equal(mark, File.ReadAllBytes(Path.Combine(site.Site, "manageNews/images/watermark/watermark.gif")));

				// WatermarkType 2 draws that picture instead of text.
				SetSetup("WatermarkType='2'");
				b.Get("manageNews/Setup/JF_UploadFile.aspx?Fid=" + fid);
				Upload(b, "image.bmp", "image/bmp", Bmp(100, 80), "NotReName", "on");
				byte[] image = File.ReadAllBytes(Path.Combine(dir, "image.bmp"));
				// The point reads 8 pixels into a 16-pixel square placed 5 pixels from the right
				// and bottom edges: (87, 67) on the 100x80 image.
				Assert.Equal(new[] { 208, 216, 232 }, Pixel(image, 100 - 16 - 5 + 8, 80 - 16 - 5 + 8));
				// A point far from the watermark stays black.
				Assert.Equal(new[] { 0, 0, 0 }, Pixel(image, 10, 10));
			}
			finally
			{
				RestoreSetup(old);
			}
		}

		[Fact]
		public void WindowUploadSavesThePostedFileAndAnswersTheEditor()
		{
			Browser b = site.Admin();
			string name = site.Unique("wu");
			string fid = AddFolder(b, "0", name);
			DataRow old = SaveSetup();
			try
			{
				// Same limits as the upload test; WindowUpload reads these settings as well.
				SetSetup("FileSize=1,FileType='txt'");
				string r = PostFile(b, "WindowUpload.aspx?Fid=" + fid, "NewFile", "doc.txt", "text/plain", Encoding.ASCII.GetBytes("doc"), null);
				// The editor gets OnUploadCompleted(0, address, file name, empty).
				Match m = Regex.Match(r, "window\\.parent\\.OnUploadCompleted\\(0,'([^']*)','([^']*)',''\\)");
				Assert.True(m.Success, r);
				// Saved names here are the date and nine digits with no trailing 0 before the
				// extension.
				Assert.Matches("^" + DateTime.Now.ToString("yyyyMMdd") + "\\d{9}\\.txt$", m.Groups[2].Value);
				Assert.Equal(site.BaseUrl + name + "/" + m.Groups[2].Value, m.Groups[1].Value);
				Assert.Equal("doc", File.ReadAllText(Path.Combine(site.Site, name, m.Groups[2].Value)));
				// Code 203 answers a refused type, and 204 a file over FileSize.
				Assert.Contains("OnUploadCompleted(203,", PostFile(b, "WindowUpload.aspx?Fid=" + fid, "NewFile", "x.exe", "application/octet-stream", new byte[1], null));
				Assert.Contains("OnUploadCompleted(204,", PostFile(b, "WindowUpload.aspx?Fid=" + fid, "NewFile", "x.txt", "text/plain", new byte[2048], null));
			}
			finally
			{
				RestoreSetup(old);
			}
		}

		[Fact]
		public void FileBrowserConnectorAnswersFoldersFilesAndCreatesAndUploads()
		{
			Browser b = site.Admin();
			string top = site.Unique("fb"), child = site.Unique("fc");
			string fid = AddFolder(b, "0", top);
			string childFid = AddFolder(b, fid, child);
			string dir = Path.Combine(site.Site, top);
			File.WriteAllText(Path.Combine(dir, "f.txt"), "f");
			// Every request below adds its command to this URL, which selects the top folder.
			string url = "FileBrowserConnector.aspx?Fid=" + fid + "&Command=";

			string x = b.Get(url + "GetFoldersAndFiles");
			Assert.Contains("<CurrentFolder path=\"", x);
			Assert.Contains("url=\"" + site.BaseUrl + top + "/\"", x);
			// Folders are listed by directory name, title and Fid; the created one below has no
			// row and was not made yet.
			Assert.Contains("<Folders><Folder name=\"" + child + "\" Title=\"" + child + "标题\" id=\"" + childFid + "\" /></Folders>", x);
			Assert.Contains("<File name=\"f.txt\" size=\"1\" />", x);
			Assert.Contains("<Folder name=\"" + child + "\"", b.Get(url + "GetFolders"));
			Assert.Contains("<File name=\"f.txt\"", b.Get(url + "GetFiles"));
			// GetAllFolders marks a child's title with a "--" prefix.
			Assert.Contains("<Folder Title=\"--" + child + "标题\" id=\"" + childFid + "\" />", b.Get(url + "GetAllFolders"));

			// Error 0 means the folder was created.
			Assert.Contains("<Error number=\"0\" />", b.Get(url + "CreateFolder&NewFolderName=made"));
			Assert.True(Directory.Exists(Path.Combine(dir, "made")));
			// A name that climbs out with ../ is refused with error 102, and nothing appears
			// beside the top folder.
			Assert.Contains("<Error number=\"102\" />", b.Get(url + "CreateFolder&NewFolderName=../" + top + "out"));
			Assert.False(Directory.Exists(Path.Combine(site.Site, top + "out")));

			string r = PostFile(b, url + "FileUpload", "NewFile", "up.txt", "text/plain", Encoding.ASCII.GetBytes("up"), null);
			// The connector's upload reply gives only the saved name, which follows the same date
			// pattern.
			Match m = Regex.Match(r, "OnUploadCompleted\\(0,'([^']*)'\\)");
			Assert.True(m.Success, r);
			Assert.Matches("^" + DateTime.Now.ToString("yyyyMMdd") + "\\d{9}\\.txt$", m.Groups[1].Value);
			Assert.Equal("up", File.ReadAllText(Path.Combine(dir, m.Groups[1].Value)));
		}

		// Add, list, modify (page?key=id) and delete (ticked delid) on one of the pick-list pages; fields: add name, add path, modify name, modify path.
		DataRow PickList(string page, string table, string key, string nameCol, string buttons, string fields)
		{
			// buttons holds the add, modify and delete button names; fields holds the add name,
			// add path, modify name and modify path fields, where an empty path means the page has
			// none.
			string[] btn = buttons.Split(','), f = fields.Split(',');
			string n = site.Unique("pl"), url = "manageNews/Setup/" + page;
			Browser b = site.Admin();
			b.Get(url);
			// Where the page has no path field, the path value goes into a dummy "x" field so the
			// argument list keeps its shape.
			b.Submit(btn[0], f[0], n, f[1] == "" ? "x" : f[1], "http://example.com/" + n);
			Assert.Contains("添加成功", b.Html);
			// The new row's key is found by its unique name.
			string id = site.Scalar("select " + key + " from " + table + " where " + nameCol + "=@n", "@n", n).ToString();
			Assert.Contains(">" + n + "<", b.Get(url));
			// Adding the same name again must be reported as existing.
			b.Submit(btn[0], f[0], n);
			Assert.Contains("已经存在", b.Html);

			// Opening the page with the key in the query string loads that row into the modify
			// fields.
			b.Get(url + "?" + key + "=" + id);
			Assert.Equal(n, b.Fields()[f[2]]);
			b.Submit(btn[1], f[2], n + "m", f[3] == "" ? "x" : f[3], "http://example.org/");
			Assert.Contains("修改成功", b.Html);
			// This row, read after the modify, is returned to the caller once the delete below
			// succeeds.
			DataRow r = site.Query("select * from " + table + " where " + key + "=@i", "@i", int.Parse(id)).Rows[0];
			Assert.Equal(n + "m", r[nameCol]);

			b.Get(url);
			// Deletion posts the ticked id in delid.
			b.Submit(btn[2], "delid", id);
			Assert.Contains("删除成功", b.Html);
			Assert.Null(site.Scalar("select " + key + " from " + table + " where " + key + "=@i", "@i", int.Parse(id)));
			return r;
		}

		[Fact]
		public void EditorListAddsModifiesAndDeletesNames()
		{
			// The editor page has no path fields, hence the empty entries.
			PickList("JF_Editor.aspx", "JF_Editor", "id", "EditorName", "e_add,e_modify,e_del", "EditorName,,m_EditorName,");
		}

		[Fact]
		public void SourceListAddsModifiesAndDeletesSources()
		{
			// The returned row shows that the modify also stored the new path.
			Assert.Equal("http://example.org/", PickList("JF_FromManage.aspx", "JF_FromManage", "FromID", "FromName", "f_add,f_modify,f_del", "FromName,FromPath,f_FromName,f_FromPath")["FromPath"]);
		}

		[Fact]
		public void LinkListAddsModifiesAndDeletesKeywordLinks()
		{
			Assert.Equal("http://example.org/", PickList("JF_UrlManage.aspx", "JF_UrlManage", "urlid", "UrlName", "u_add,u_modify,u_del", "UrlName,UrlPath,u_UrlName,u_UrlPath")["UrlPath"]);
		}

		void AddLog(string user, int count)
		{
			// Inserts count rows for user stamped with the database's current time; each is a
			// separate query.
			for (int i = 0; i < count; i++)
				site.Query("insert into JF_Log(UserName,LoginIP,OS,IsError,DateAndTime) values(@u,'127.0.0.1','Linux',0,getdate())", "@u", user);
		}

		[Fact]
		public void SignInLogListsAllOrOneUserAndDeletesTickedOrAll()
		{
			string u = site.Unique("lu"), v = site.Unique("lv");
			AddLog(u, 2);
			AddLog(v, 1);
			Browser b = site.Admin();
			b.Get("manageNews/Setup/JF_LogManage.aspx");
			Assert.Contains(">" + u + "<", b.Html);
			Assert.Contains(">" + v + "<", b.Html);
			// Choosing a user in the list produces a link that filters the log by that name.
			b.Submit("l_sel", "list_user", "admin");
			Assert.Contains("JF_LogManage.aspx?UserName=admin", b.Html);

			b.Get("manageNews/Setup/JF_LogManage.aspx?UserName=" + u);
			// Filtered by u, the page shows both of u's rows and none of v's.
			Assert.Equal(2, Regex.Matches(b.Html, ">" + u + "<").Count);
			Assert.DoesNotContain(v, b.Html);
			string lid = site.Scalar("select max(lid) from JF_Log where UserName=@u", "@u", u).ToString();
			// Ticks only the newest of u's rows, so exactly one is left afterwards.
			b.Submit("l_del", "delid", lid);
			Assert.Contains("日志删除成功", b.Html);
			Assert.Equal(1, site.Query("select lid from JF_Log where UserName=@u", "@u", u).Rows.Count);

			b.Get("manageNews/Setup/JF_LogManage.aspx");
			// Delete-all removes every log row, including both test users'.
			b.Submit("l_delall");
			Assert.Contains("日志全部删除成功", b.Html);
			Assert.Equal(0, site.Query("select lid from JF_Log where UserName=@u or UserName=@v", "@u", u, "@v", v).Rows.Count);
		}

		[Fact]
		public void SignInLogPagerCountsTheRowsAndPagesThroughTheQueryString()
		{
			string u = site.Unique("lp");
			AddLog(u, 21);
			Browser b = site.Admin();
			b.Get("manageNews/Setup/JF_LogManage.aspx?UserName=" + u);
			// All 21 rows are counted, but the first page shows 20 and links to page 2.
			Assert.Contains("记录总数：<font color=\"blue\"><b>21</b>", b.Html);
			Assert.Equal(20, Regex.Matches(b.Html, ">" + u + "<").Count);
			Assert.Contains("page=2", b.Html);
			b.Get("manageNews/Setup/JF_LogManage.aspx?UserName=" + u + "&page=2");
			// The second page holds the single remaining row.
			Assert.Equal(1, Regex.Matches(b.Html, ">" + u + "<").Count);
			// The rows are removed here rather than in a finally block, so a failed assertion
			// leaves them in the log.
			site.Query("delete from JF_Log where UserName=@u", "@u", u);
		}

		[Fact]
		public void EditUserAddsAndModifiesAUserWithPermissionsAndCategories()
		{
			Browser b = site.Admin();
			b.Get("manageNews/User/JF_EditUser.aspx");
			// The edit page offers 63 SystemSet permission boxes.
			Assert.Equal(63, Regex.Matches(b.Html, "name=\"SystemSet\"").Count);
			string u = site.Unique("us");
			b.Submit("u_add", "UserName", u, "UserPwd", "pw1", "con_UserPwd", "pw1", "NickName", "nick", "IsAdmin", "False",
				"SystemSet", "system|log,system|editor", "CategoryID", "3,5", "NewsState", "on");
			Assert.Contains("用户添加成功", b.Html);
			DataRow r = site.Query("select * from JF_User where UserName=@u", "@u", u).Rows[0];
			Assert.Equal(new object[] { "nick", false, "system|log,system|editor", "3,5", true, 0 },
				new object[] { r["NickName"], r["IsAdmin"], r["SystemSet"], r["CategoryID"], r["NewsState"], r["LogCount"] });
			string id = r["UserID"].ToString();
			Assert.Contains(">" + u + "<", b.Get("manageNews/User/JF_User.aspx"));

			b.Get("manageNews/User/JF_EditUser.aspx?UserID=" + id);
			// On the edit page the granted permissions are checked and the rest are not.
			Assert.Matches("value=\"system\\|log\"\\s+checked", b.Html);
			Assert.DoesNotMatch("value=\"system\\|url\"\\s+checked", b.Html);
			Assert.Equal("False", b.Fields()["IsAdmin"]);
			// Empty passwords leave UserPwd unchanged, and a null NewsState leaves the box
			// unticked, so it is stored as false.
			b.Submit("u_modify", "NickName", "nick2", "SystemSet", "system|editor", "UserPwd", "", "con_UserPwd", "", "NewsState", null);
			Assert.Contains("用户修改成功", b.Html);
			DataRow m = site.Query("select * from JF_User where UserID=@i", "@i", int.Parse(id)).Rows[0];
			Assert.Equal(new object[] { "nick2", "system|editor", false, r["UserPwd"] }, new object[] { m["NickName"], m["SystemSet"], m["NewsState"], m["UserPwd"] });

			// A fresh browser signs in as the new user to check that its permissions apply.
			Browser ub = new Browser(site);
			ub.SignIn(u, "pw1");
			// The editor permission it still holds opens the editor page, while the log page,
			// whose permission was removed, is refused.
			Assert.Contains("name=\"e_add\"", ub.Get("manageNews/Setup/JF_Editor.aspx"));
			Assert.Contains("权限不足", ub.Get("manageNews/Setup/JF_LogManage.aspx"));
		}

		[Fact]
		public void UserListDeletesAUserAndSendsANonAdministratorToMyInfo()
		{
			string u = site.Unique("ud");
			// A non-admin user is inserted directly with an empty category list and no
			// permissions.
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet) values(@u,'uTg4414WtrA=',@u,0,0,'','')", "@u", u);
			Browser ub = new Browser(site);
			ub.SignIn(u, "admin");
			// A non-admin is sent from both the user list and the edit page to its own info page,
			// and the list shows no other user.
			Assert.Contains("window.location.href='JF_EditMyinfo.aspx'", ub.Get("manageNews/User/JF_User.aspx"));
			Assert.DoesNotContain(">admin<", ub.Html);
			Assert.Contains("window.location.href='JF_EditMyinfo.aspx'", ub.Get("manageNews/User/JF_EditUser.aspx"));

			Browser b = site.Admin();
			string id = site.Scalar("select UserID from JF_User where UserName=@u", "@u", u).ToString();
			// A GET carrying a UserID deletes nothing.
			b.Get("manageNews/User/JF_User.aspx?UserID=" + id);
			Assert.NotNull(site.Scalar("select UserID from JF_User where UserName=@u", "@u", u));
			// the row's delete button posts the list's form with its UserID
			Assert.Contains("<button name=\"UserID\" value=\"" + id + "\"", b.Html);
			// a post without this page's state for this user deletes nothing either
			b.Submit(null, "UserID", id, "__VIEWSTATE", "");
			Assert.NotNull(site.Scalar("select UserID from JF_User where UserName=@u", "@u", u));
			b.Get("manageNews/User/JF_User.aspx");
			// A post from a freshly loaded list, with its state, does delete the user.
			b.Submit(null, "UserID", id);
			Assert.Null(site.Scalar("select UserID from JF_User where UserName=@u", "@u", u));
			Assert.Contains(">admin<", b.Html);
			// the deleted user's browser, still holding its sign-in cookie, gets no page
			Assert.Contains("您未登录或登录超时", ub.Get("manageNews/Setup/JF_EditTask.aspx"));
			Assert.DoesNotContain("<form", ub.Html);
		}

		[Fact]
		public void MyInfoChangesOwnPasswordAndNicknameThenSignsInWithTheNewPassword()
		{
			string u = site.Unique("me");
			site.Query("insert into JF_User(UserName,UserPwd,NickName,NewsState,IsAdmin,CategoryID,SystemSet) values(@u,'uTg4414WtrA=',@u,0,0,'','')", "@u", u);
			Browser ub = new Browser(site);
			ub.SignIn(u, "admin");
			ub.Get("manageNews/User/JF_EditMyinfo.aspx");
			Assert.Equal(u, ub.Fields()["UserName"]);
			// The user changes their own password and nickname on the info page.
			ub.Submit("u_modify", "UserPwd", "newpw", "con_UserPwd", "newpw", "NickName", "新名");
			Assert.Contains("修改成功", ub.Html);
			Assert.Equal("新名", site.Scalar("select NickName from JF_User where UserName=@u", "@u", u));

			Browser nb = new Browser(site);
			nb.SignIn(u, "newpw");
			Assert.DoesNotContain("不匹配", nb.Html);
			// Signing in with the new password sets the JF_UserName cookie, and the old password
			// is refused with the mismatch message.
			Assert.Equal(u, nb.Cookie("JF_UserName"));
			Assert.Contains("不匹配", new Browser(site).SignIn(u, "admin"));

			Browser ghost = new Browser(site);
			// A hand-made JF_UserName cookie naming no existing user is sent to the user list.
			ghost.Cookies.Add(new Uri(site.BaseUrl), new System.Net.Cookie("JF_UserName", site.Unique("ghost")));
			Assert.Contains("window.location.href='JF_User.aspx'", ghost.Get("manageNews/User/JF_EditMyinfo.aspx"));
			// Cleanup runs only if every assertion above passed.
			site.Query("delete from JF_User where UserName=@u", "@u", u);
		}

		/// <summary>
		/// The columns SaveSetup saves and RestoreSetup writes back; a test that changed any other
		/// JF_Setup column would not have it restored.
		/// </summary>
		static readonly string[] SetupColumns = { "YourDomain", "RegisterNO", "FileSize", "FileType", "PhotoNews", "FiltrationWord", "RemoteImageSavePath",
			"ReviewTemplet", "WordWatermark", "WatermarkType", "NewsReviewTemplet", "CharSet", "SearchTime", "SearchFullTxt", "PageWordCount" };

		DataRow SaveSetup()
		{
			// Reads the first row, so JF_Setup must hold at least one; the returned DataRow keeps
			// its values after later updates.
			return site.Query("select " + string.Join(",", SetupColumns) + " from JF_Setup").Rows[0];
		}

		void RestoreSetup(DataRow old)
		{
			// Builds "col=@col" for each column and flattens the parameters into name/value pairs;
			// the update has no WHERE, so it writes every row, which the settings test expects to
			// be exactly one.
			site.Query("update JF_Setup set " + string.Join(",", SetupColumns.Select(c => c + "=@" + c)), SetupColumns.SelectMany(c => new object[] { "@" + c, old[c] }).ToArray());
		}

		void SetSetup(string sql, params object[] nameValues)
		{
			// The caller's SQL fragment is appended as is and applied to every row of JF_Setup.
			site.Query("update JF_Setup set " + sql, nameValues);
		}

		DataRow Folder(string fid)
		{
			// Throws if no row has this Fid, since Rows[0] is read directly.
			return site.Query("select * from JF_FileManage where Fid=@f", "@f", int.Parse(fid)).Rows[0];
		}

		// A black 24-bit BMP.
		static byte[] Bmp(int w, int h)
		{
			// Each row is padded to a multiple of 4 bytes: width 200 gives 600, width 5 gives 16.
			int stride = (w * 3 + 3) / 4 * 4;
			// 54 header bytes (a 14-byte file header and a 40-byte info header) followed by zeroed
			// pixel data, which is black.
			byte[] d = new byte[54 + stride * h];
			Encoding.ASCII.GetBytes("BM").CopyTo(d, 0);
			// File size at offset 2, pixel data offset at 10, info header size at 14, width and
			// height at 18 and 22, one plane at 26, 24 bits per pixel at 28; compression stays 0.
			BitConverter.GetBytes(d.Length).CopyTo(d, 2);
			BitConverter.GetBytes(54).CopyTo(d, 10);
			BitConverter.GetBytes(40).CopyTo(d, 14);
			BitConverter.GetBytes(w).CopyTo(d, 18);
			BitConverter.GetBytes(h).CopyTo(d, 22);
			BitConverter.GetBytes((short)1).CopyTo(d, 26);
			BitConverter.GetBytes((short)24).CopyTo(d, 28);
			return d;
		}

		// Red, green, blue of pixel (x, y) of a 24- or 32-bit BMP (rows bottom-up).
		static int[] Pixel(byte[] d, int x, int y)
		{
			// bpp is bytes per pixel, 3 or 4, and the pixel data offset comes from the header, not
			// from a fixed 54.
			int w = BitConverter.ToInt32(d, 18), h = BitConverter.ToInt32(d, 22), bpp = BitConverter.ToInt16(d, 28) / 8;
			// A positive height means rows are stored bottom-up, so y is flipped; a negative one
			// is top-down.
			int row = h > 0 ? h - 1 - y : y;
			// With a 54-byte header, pixel (87, 67) of a 100x80 24-bit image sits at 54 + 12·300 +
			// 87·3 = 3915.
			int at = BitConverter.ToInt32(d, 10) + row * ((w * bpp + 3) / 4 * 4) + x * bpp;
			// Pixels are stored blue, green, red, so the bytes are read in reverse to give red
			// first.
			return new int[] { d[at + 2], d[at + 1], d[at] };
		}
	}
}
