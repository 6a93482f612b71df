/*
 * Drives the ad area of the site end to end through Browser sessions and checks the outcome
 * directly in the database through the shared SiteFixture. Small helpers create a slot (an ad
 * category) and ads through the admin forms, read single ad columns, and count or insert JF_AdsLog
 * rows. Each test builds its own slot and ads under unique names, so rows left by other tests do
 * not disturb it. The visitor pages showad.aspx and url.aspx write the view and click logs that
 * the totals, limit, filter and statistics tests then read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SelnoVex.Tests
{
	/// <summary>
	/// Tests in the same xUnit collection share the fixture and do not run in parallel with each
	/// other, so database counts read in one test do not change under it.
	/// </summary>
	[Collection("site")]
	public class AdsTests
	{
		/// <summary>
		/// The running site and its database, handed in by xUnit from the collection fixture.
		/// </summary>
		SiteFixture site;

		public AdsTests(SiteFixture site)
		{
			this.site = site;
		}

		/// <summary>
		/// Adds a slot through the slot form and then looks its id up by name, so the name must be
		/// unique in JF_AdsCategory. The size is fixed at 468x60 with remark "r", and the slot list
		/// check later reads those values back.
		/// </summary>
		int NewSlot(Browser browser, string name)
		{
			// Submit posts the form of the page read last, including its hidden fields, so the
			// page must be fetched first.
			browser.Get("manageNews/Ads/JF_Category.aspx");
			browser.Submit("a_add", "CategoryName", name, "Width", "468", "Height", "60", "Remark", "r");
			return Convert.ToInt32(site.Scalar("select AdsCategoryID from JF_AdsCategory where CategoryName=@n", "@n", name));
		}

		/// <summary>
		/// Media and target URLs are built from the ad name, so tests can predict the img src that
		/// showad writes and the address url.aspx sends to. A new ad is stored stopped, as the
		/// start/stop test shows, so start=true runs the start action to make it servable.
		/// </summary>
		int NewAd(Browser browser, int slot, string name, string type, bool start)
		{
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			browser.Submit("Ads_add", "AdsName", name, "AdsType", type, "MediaUrl", "http://media.example/" + name, "ObjUrl", "http://target.example/" + name, "Width", "468", "Height", "60", "Remark", "");
			// The id is looked up by the unique name, because the form does not return it.
			int id = Convert.ToInt32(site.Scalar("select AdsID from JF_Ads where AdsName=@n", "@n", name));
			if (start)
				browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot + "&action=start&AdsID=" + id);
			return id;
		}

		/// <summary>
		/// The column name is spliced into the SQL because it is an identifier, not a value. Tests
		/// treat a null result as "the ad row is gone".
		/// </summary>
		object Ad(int id, string column)
		{
			return site.Scalar("select " + column + " from JF_Ads where AdsID=@id", "@id", id);
		}

		/// <summary>
		/// OpType "access" marks a view written by showad.aspx, and "click" marks a click written
		/// by url.aspx.
		/// </summary>
		int Logs(int ad, string type)
		{
			return Convert.ToInt32(site.Scalar("select count(*) from JF_AdsLog where AdsID=@id and OpType=@t", "@id", ad, "@t", type));
		}

		/// <summary>
		/// Writes a view row directly with a chosen time and IP, bypassing showad, so a test can
		/// place views outside today or this month without waiting.
		/// </summary>
		void AddLog(int ad, int slot, DateTime time, string ip)
		{
			site.Query("insert into JF_AdsLog(AdsID,AdsCategoryID,OpType,AccessTime,AccessIP) values(@a,@c,'access',@t,@ip)", "@a", ad, "@c", slot, "@t", time, "@ip", ip);
		}

		[Fact]
		public void AdsAreaFramesetMenuAndTotals()
		{
			Browser browser = site.Admin();
			string frames = browser.Get("manageNews/Ads/JF_Ads.aspx");
			Assert.Contains("name=\"menu\" src=\"JF_Ads_Menu.aspx\"", frames);
			Assert.Contains("name=\"main\" src=\"main.aspx\"", frames);

			string name = site.Unique("slot");
			int slot = NewSlot(browser, name);
			string menu = browser.Get("manageNews/Ads/JF_Ads_Menu.aspx");
			// Node 3 under node 1 is the fixed parent of the slot nodes, and each slot's node
			// links to its manage page in the main frame.
			Assert.Contains("folderTree.add(3,1,", menu);
			Assert.Contains("folderTree.add(" + slot + "6, 3, '" + name + "','JF_AdsManage.aspx?AdsCategoryID=" + slot + "','','main'", menu);
			Assert.Contains("admin", menu);

			int ad = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			// Totals are read before and after and compared as differences, because earlier tests
			// in the collection have already logged views and clicks.
			string[] before = Totals(browser);
			browser.Get("showad.aspx?AdsCategoryID=" + slot);
			browser.Get("showad.aspx?AdsCategoryID=" + slot);
			browser.Get("url.aspx?AdsID=" + ad);
			// A view of the same month a year ago counts in all time only.
			AddLog(ad, slot, DateTime.Now.AddYears(-1), "10.0.0.1");
			string[] after = Totals(browser);
			// Expected deltas in Totals order: two showad views give Today/Month views +2, the one
			// url.aspx hit gives every click total +1, and the back-dated view makes all-time
			// views +3 without touching today or this month.
			int[] added = { 2, 1, 2, 1, 3, 1 };
			for (int i = 0; i < 6; i++)
				Assert.Equal(int.Parse(before[i]) + added[i], int.Parse(after[i]));
		}

		// Today, this month and all: views and clicks.
		string[] Totals(Browser browser)
		{
			// Each total is the digits inside the element with that id. A missing id yields "",
			// and int.Parse on that fails the test.
			string html = browser.Get("manageNews/Ads/main.aspx");
			return new string[] { "TodayShow", "TodayClick", "MonthShow", "MonthClick", "AllShow", "AllClick" }
				.Select(id => Regex.Match(html, "id=\"" + id + "\">(\\d+)<").Groups[1].Value).ToArray();
		}

		[Fact]
		public void SlotsAddModifyListAndDeleteWithAdsAndLogs()
		{
			Browser browser = site.Admin();
			string name = site.Unique("slot");
			int slot = NewSlot(browser, name);
			// After an add, the page reloads the menu frame so that the new slot appears in the
			// tree.
			Assert.Contains("top.menu.location.href='JF_Ads_Menu.aspx'", browser.Html);
			int ad = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			// One view, so that the list row for this slot has something to count beside its one
			// ad.
			browser.Get("showad.aspx?AdsCategoryID=" + slot);

			string list = browser.Get("manageNews/Ads/JF_Category.aspx");
			// The row shows name, width, height and remark, then a cell that reads 1 with one ad
			// and one view so far.
			Assert.Matches(">" + name + "</a></td>\\s*<td>468</td>\\s*<td>60</td>\\s*<td>r</td>\\s*<td>1</td>", list);

			browser.Get("manageNews/Ads/JF_Category.aspx?action=modify&AdsCategoryID=" + slot);
			Assert.Equal(name, browser.Fields()["CategoryName"]);
			// Only the name and width are given; every other field is posted as the page shows it,
			// which is why Height stays 60.
			browser.Submit("a_modify", "CategoryName", name + "x", "Width", "300");
			DataRow row = site.Query("select CategoryName,Width,Height from JF_AdsCategory where AdsCategoryID=@id", "@id", slot).Rows[0];
			Assert.Equal(name + "x", row["CategoryName"]);
			Assert.Equal("300", row["Width"].ToString());
			Assert.Equal("60", row["Height"].ToString());

			// Deleting the slot removes the slot row, its ads and those ads' logs, as the three
			// asserts below check.
			browser.Get("manageNews/Ads/JF_Category.aspx?action=del&AdsCategoryID=" + slot);
			Assert.Null(site.Scalar("select AdsCategoryID from JF_AdsCategory where AdsCategoryID=@id", "@id", slot));
			Assert.Null(Ad(ad, "AdsID"));
			Assert.Equal(0, Logs(ad, "access"));
		}

		[Fact]
		public void AdsAddStartStopSettingsAndDelete()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			// Created with start=false, so the ad stays stopped and the start action below can be
			// seen to change it.
			int ad = NewAd(browser, slot, site.Unique("ad"), "flash", false);
			Assert.Equal("flash", Ad(ad, "AdsType"));
			Assert.Equal(false, Ad(ad, "AdsState"));

			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot + "&action=start&AdsID=" + ad);
			Assert.Equal(true, Ad(ad, "AdsState"));
			// Once the ad is started, the list offers the stop link in place of the start link.
			Assert.Contains("action=stop&AdsID=" + ad, browser.Html);
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot + "&action=stop&AdsID=" + ad);
			Assert.Equal(false, Ad(ad, "AdsState"));

			// SProportion and SP_AdsID are comma lists paired by position; here there is one ad
			// with weight 5.
			browser.Submit("setok", "SProportion", "5", "SP_AdsID", ad.ToString());
			Assert.Equal(5, Ad(ad, "SProportion"));
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// Limit fields carry the ad id as a suffix, one set per ad listed on the page.
			browser.Submit("Condition_OK", "ShowState-" + ad, "true", "ShowCount-" + ad, "100", "ClickState-" + ad, "true", "ClickCount-" + ad, "10");
			Assert.Equal("True 100 True 10", string.Join(" ", Ad(ad, "ShowState"), Ad(ad, "ShowCount"), Ad(ad, "ClickState"), Ad(ad, "ClickCount")));
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			Assert.Matches("name=\"ShowState-" + ad + "\" value=\"true\" checked", browser.Html);
			// A null for ClickFiltrationIP leaves the box unticked, so the 20 posted as ClickTime
			// is stored as 0.
			browser.Submit("Count_OK", "ShowFiltrationIP-" + ad, "true", "ShowTime-" + ad, "30", "ClickFiltrationIP-" + ad, null, "ClickTime-" + ad, "20");
			Assert.Equal("True 30 False 0", string.Join(" ", Ad(ad, "ShowFiltrationIP"), Ad(ad, "ShowTime"), Ad(ad, "ClickFiltrationIP"), Ad(ad, "ClickTime")));
			// Unticking the limit clears it.
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// ShowCount is not overridden and still posts the shown 100, yet it is stored as 0
			// because its box is off. ClickCount keeps its shown 10.
			browser.Submit("Condition_OK", "ShowState-" + ad, null, "ClickState-" + ad, "true");
			Assert.Equal("False 0 True 10", string.Join(" ", Ad(ad, "ShowState"), Ad(ad, "ShowCount"), Ad(ad, "ClickState"), Ad(ad, "ClickCount")));

			// A log row for the ad, so the delete below can be seen to remove logs along with the
			// ad.
			AddLog(ad, slot, DateTime.Now, "10.0.0.2");
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// Operation_OK deletes the ad whose id is posted in Operation_AdsID.
			browser.Submit("Operation_OK", "Operation_AdsID", ad.ToString());
			Assert.Null(Ad(ad, "AdsID"));
			Assert.Equal(0, Logs(ad, "access"));
		}

		[Fact]
		public void EditAdScheduleItAndGetSlotCode()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			string name = site.Unique("ad");
			int ad = NewAd(browser, slot, name, "pic", true);
			// The embed code is shown HTML-escaped on the page, so it is decoded before matching.
			string code = WebUtility.HtmlDecode(browser.Get("manageNews/Ads/GetAdsCode.aspx"));
			// The iframe src is an absolute address on the site; group 1 keeps only the relative
			// part, so it can be fetched against the test's base URL.
			Match src = Regex.Match(code, "<IFRAME [^>]*src='http://[^']*/(showad\\.aspx\\?AdsCategoryID=" + slot + ")' width=468 height=60></IFRAME>");
			Assert.True(src.Success);
			// A fresh Browser without the admin cookies fetches it, which shows that the embed
			// serves anonymous visitors.
			Assert.StartsWith("<a href=\"url.aspx?AdsID=" + ad + "\"", new Browser(site).Get(src.Groups[1].Value));

			browser.Get("manageNews/Ads/EditAds.aspx?AdsID=" + ad);
			Assert.Equal(name, browser.Fields()["AdsName"]);
			Assert.Equal("pic", browser.Fields()["AdsType"]);
			// Fields not given, such as MediaUrl, are posted as shown and so keep their values.
			browser.Submit("Ads_modify", "AdsName", name + "x", "AdsType", "flash", "ObjUrl", "http://other.example/");
			// On success the edit page closes its own popup window.
			Assert.Contains("window.close()", browser.Html);
			Assert.Equal(name + "x flash http://other.example/", string.Join(" ", Ad(ad, "AdsName"), Ad(ad, "AdsType"), Ad(ad, "ObjUrl")));

			// This page sets the ad's Arranged date. The empty etime shows that none is set yet,
			// and posting an empty date stores DBNull.
			browser.Get("manageNews/Ads/JF_AdsCovert.aspx?AdsID=" + ad);
			Assert.Equal("", browser.Fields()["etime"]);
			browser.Submit("a_ok", "etime", "2030-01-02");
			Assert.Equal(new DateTime(2030, 1, 2), Ad(ad, "Arranged"));
			browser.Get("manageNews/Ads/JF_AdsCovert.aspx?AdsID=" + ad);
			browser.Submit("a_ok", "etime", "");
			Assert.Equal(DBNull.Value, Ad(ad, "Arranged"));
		}

		[Fact]
		public void ShowadPicksByWeightRefillsAndWritesPictureOrFlash()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			int a = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			int b = NewAd(browser, slot, site.Unique("ad"), "flash", true);
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// Weights 2 for a and 1 for b; CurrentSCount holds what is left of each weight in the
			// current round.
			browser.Submit("setok", "SProportion", "2,1", "SP_AdsID", a + "," + b);

			Browser visitor = new Browser(site);
			List<string> shown = new List<string>();
			// Three views spend the round: a is shown twice and b once, which leaves both
			// remaining counts at 0.
			for (int i = 0; i < 3; i++)
				shown.Add(visitor.Get("showad.aspx?AdsCategoryID=" + slot));
			Assert.Equal(2, Logs(a, "access"));
			Assert.Equal(1, Logs(b, "access"));
			Assert.Equal(0, Ad(a, "CurrentSCount"));
			Assert.Equal(0, Ad(b, "CurrentSCount"));
			Assert.Contains(shown, h => h.StartsWith("<a href=\"url.aspx?AdsID=" + a + "\" target=_blank><img src=\"http://media.example/"));
			Assert.Contains(shown, h => h.Contains("<embed src=\"http://media.example/") && h.Contains("width=\"468\" height=\"60\""));
			// All weights spent: the next view refills them and takes the heavier ad.
			Assert.StartsWith("<a href=\"url.aspx?AdsID=" + a + "\"", visitor.Get("showad.aspx?AdsCategoryID=" + slot));
			// Refill sets a=2 and b=1; the fourth view takes a, leaving 1 and 1.
			Assert.Equal(1, Ad(a, "CurrentSCount"));
			Assert.Equal(1, Ad(b, "CurrentSCount"));
			DataRow log = site.Query("select AdsCategoryID,AccessIP,AccessTime from JF_AdsLog where AdsID=@id", "@id", a).Rows[0];
			Assert.Equal(slot, Convert.ToInt32(log["AdsCategoryID"]));
			// The test requests come from loopback, so the logged address is 127.0.0.1.
			Assert.Equal("127.0.0.1", log["AccessIP"]);
			// Five minutes of slack covers the time between the request and this check.
			Assert.True(Math.Abs((DateTime.Now - (DateTime)log["AccessTime"]).TotalMinutes) < 5);
		}

		[Fact]
		public void UrlLogsClickAndGoesToTheAdsAddress()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			string name = site.Unique("ad");
			int ad = NewAd(browser, slot, name, "pic", true);
			Browser visitor = new Browser(site);
			// url.aspx answers with a script redirect rather than an HTTP redirect, so the
			// HttpClient stays on the page and its body can be compared.
			Assert.Equal("<script>window.location.href='http://target.example/" + name + "'</script>", visitor.Get("url.aspx?AdsID=" + ad));
			DataRow log = site.Query("select AdsCategoryID,ClickIP,ClickTime from JF_AdsLog where AdsID=@id and OpType='click'", "@id", ad).Rows[0];
			Assert.Equal(slot, Convert.ToInt32(log["AdsCategoryID"]));
			Assert.Equal("127.0.0.1", log["ClickIP"]);
			Assert.True(Math.Abs((DateTime.Now - (DateTime)log["ClickTime"]).TotalMinutes) < 5);
			// an address with an apostrophe stays whole inside the script
			site.Query("update JF_Ads set ObjUrl='http://target.example/O''Neil' where AdsID=@id", "@id", ad);
			Assert.Equal("<script>window.location.href='http://target.example/O\\u0027Neil'</script>", visitor.Get("url.aspx?AdsID=" + ad));
		}

		[Fact]
		public void ViewAndClickLimitsStopTheAd()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			int ad = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// A view limit of 2: the first two views keep the ad running, and the third one stops
			// it.
			browser.Submit("Condition_OK", "ShowState-" + ad, "true", "ShowCount-" + ad, "2");
			Browser visitor = new Browser(site);
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			Assert.Equal(true, Ad(ad, "AdsState"));
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			Assert.Equal(false, Ad(ad, "AdsState"));
			// A stopped ad is not served, so no click link appears.
			Assert.DoesNotContain("url.aspx", visitor.Get("showad.aspx?AdsCategoryID=" + slot));

			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot + "&action=start&AdsID=" + ad);
			// The view limit is turned off and a click limit of 1 is set, so the second click
			// stops the ad.
			browser.Submit("Condition_OK", "ShowState-" + ad, null, "ClickState-" + ad, "true", "ClickCount-" + ad, "1");
			visitor.Get("url.aspx?AdsID=" + ad);
			Assert.Equal(true, Ad(ad, "AdsState"));
			visitor.Get("url.aspx?AdsID=" + ad);
			Assert.Equal(false, Ad(ad, "AdsState"));
		}

		[Fact]
		public void RepeatVisitorFilterHoldsBackViewsAndClicksOfTheSameAddress()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			int ad = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			// An ad in another slot with no repeat filter, as a control: its clicks from the same
			// address are all logged.
			int free = NewAd(browser, NewSlot(browser, site.Unique("slot")), site.Unique("ad"), "pic", true);
			browser.Get("manageNews/Ads/JF_AdsManage.aspx?AdsCategoryID=" + slot);
			// Both filters are on with a 60-minute window for views and for clicks.
			browser.Submit("Count_OK", "ShowFiltrationIP-" + ad, "true", "ShowTime-" + ad, "60", "ClickFiltrationIP-" + ad, "true", "ClickTime-" + ad, "60");
			Browser visitor = new Browser(site);
			// Two rounds from one address: the filtered ad logs only the first view and the first
			// click, while the control logs both clicks.
			for (int i = 0; i < 2; i++)
			{
				visitor.Get("showad.aspx?AdsCategoryID=" + slot);
				visitor.Get("url.aspx?AdsID=" + ad);
				visitor.Get("url.aspx?AdsID=" + free);
			}
			Assert.Equal(1, Logs(ad, "access"));
			Assert.Equal(1, Logs(ad, "click"));
			Assert.Equal(2, Logs(free, "click"));
			// Once the time has passed, the address is logged again.
			site.Query("update JF_AdsLog set AccessTime=@t, ClickTime=@t where AdsID=@id", "@t", DateTime.Now.AddMinutes(-61), "@id", ad);
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			visitor.Get("url.aspx?AdsID=" + ad);
			Assert.Equal(2, Logs(ad, "access"));
			Assert.Equal(2, Logs(ad, "click"));
		}

		// Rows of one of the bar tables (展示次数, 点击次数, 点击率): key -> total.
		static Dictionary<string, string> Bars(string html, string table)
		{
			string part = html.Substring(html.IndexOf("<p>" + table + "</p>"));
			part = part.Substring(0, part.IndexOf("</table>"));
			// The key is the leading digits of the first cell, with any non-digit suffix dropped.
			// A key repeated within one table would make ToDictionary throw.
			return Regex.Matches(part, "<td width=\"60\">(\\d+)\\D*</td><td width=\"80\">([^<]*)</td>").Cast<Match>()
				.ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
		}

		// Expected bars for the page's buckets: only non-zero ones, from the rows kept.
		static void AssertBars(string html, List<DateTime> views, List<DateTime> clicks, Func<DateTime, int> bucket)
		{
			// Both sides go through Text, so the zero bars the page draws for empty buckets drop
			// out and only the logged buckets are compared.
			Assert.Equal(Counted(views, bucket), Text(Bars(html, "展示次数")));
			Assert.Equal(Counted(clicks, bucket), Text(Bars(html, "点击次数")));
		}

		static string Counted(List<DateTime> times, Func<DateTime, int> bucket)
		{
			// Groups times by the page's bucket. For example, two views on the 5th and one on the
			// 20th give "5=2 20=1".
			return Text(times.GroupBy(bucket).ToDictionary(g => g.Key.ToString(), g => g.Count().ToString()));
		}

		// "key=value" pairs of the non-zero entries, in key order.
		static string Text(Dictionary<string, string> counts)
		{
			// Keys are sorted as numbers, so 9 comes before 10.
			return string.Join(" ", counts.Where(p => p.Value != "0").OrderBy(p => int.Parse(p.Key)).Select(p => p.Key + "=" + p.Value));
		}

		[Fact]
		public void StatisticsCountTheLoggedViewsAndClicks()
		{
			Browser browser = site.Admin();
			int slot = NewSlot(browser, site.Unique("slot"));
			int ad = NewAd(browser, slot, site.Unique("ad"), "pic", true);
			Browser visitor = new Browser(site);
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			visitor.Get("showad.aspx?AdsCategoryID=" + slot);
			visitor.Get("url.aspx?AdsID=" + ad);
			// month is the first day of the current month at midnight.
			DateTime today = DateTime.Today, month = new DateTime(today.Year, today.Month, 1);
			// lastDay is noon on the last day of this month, so it counts in this month even if it
			// is later than now. yearAgo is 10:00 on the first of the same month a year earlier,
			// so it counts only in all-time totals.
			DateTime lastDay = month.AddMonths(1).AddDays(-1).AddHours(12), yearAgo = month.AddYears(-1).AddHours(10);
			AddLog(ad, slot, lastDay, "10.0.0.3");
			AddLog(ad, slot, yearAgo, "10.0.0.4");
			// Expected values come from the rows as stored, covering both the page-written rows
			// and the inserted ones.
			DataTable rows = site.Query("select OpType,AccessTime,ClickTime,AccessIP from JF_AdsLog where AdsID=@id", "@id", ad);
			List<DateTime> views = rows.Select("OpType='access'").Select(r => (DateTime)r["AccessTime"]).ToList();
			List<DateTime> clicks = rows.Select("OpType='click'").Select(r => (DateTime)r["ClickTime"]).ToList();
			// lastYear means "before this month", which among these rows matches only yearAgo.
			Func<DateTime, bool> isToday = t => t.Date == today, thisMonth = t => t >= month, thisYear = t => t.Year == today.Year, lastYear = t => t < month;
			string query = "?AdsID=" + ad + "&AdsCategoryID=" + slot;

			string depict = browser.Get("manageNews/Ads/JF_AdsDepict.aspx" + query);
			// Across all time there are 2 showad views plus 2 inserted ones, so 4 views, and one
			// click, so the rate is 1/4 = 25.00%.
			string[] expected = { views.Count(isToday).ToString(), "1", views.Count(thisMonth).ToString(), "1", "4", "1", "25.00%" };
			string[] ids = { "TodayShowCount", "TodayClickCount", "MonthShowCount", "MonthClickCount", "AllShowCount", "AllClickCount", "AllAverageClick" };
			Assert.Equal(expected, ids.Select(id => Regex.Match(depict, "id=\"" + id + "\">([^<]*)<").Groups[1].Value).ToArray());

			string page = "manageNews/Ads/JF_Ads_Day_Depict.aspx" + query;
			AssertBars(browser.Get(page), views, clicks, t => t.Day);
			// CurrentMonth drops the year-old view. All clicks happened today, so the click list
			// is passed unchanged.
			AssertBars(browser.Submit("submit", "range", "CurrentMonth"), views.Where(thisMonth).ToList(), clicks, t => t.Day);
			// A one-day range on yearAgo keeps only that view and no clicks.
			AssertBars(browser.Submit("submit", "range", "Spec", "stime", yearAgo.ToString("yyyy-MM-dd"), "etime", yearAgo.ToString("yyyy-MM-dd")), views.Where(lastYear).ToList(), new List<DateTime>(), t => t.Day);
			// The All range groups views by day of month across months. With 2 views on today's
			// day and 1 click, the rate is 100.0/2 = 50.00%. The invariant culture gives a '.'
			// decimal point.
			string rate = (100.0 / views.Count(t => t.Day == today.Day)).ToString("F2", CultureInfo.InvariantCulture) + "%";
			Assert.Equal(rate, Bars(browser.Submit("submit", "range", "All"), "点击率")[today.Day.ToString()]);

			page = "manageNews/Ads/JF_Ads_Hour_Depict.aspx" + query;
			AssertBars(browser.Get(page), views, clicks, t => t.Hour);
			AssertBars(browser.Submit("submit", "range", "Today"), views.Where(isToday).ToList(), clicks, t => t.Hour);
			// The range runs from yesterday to today inclusive, so the expected upper bound is the
			// start of tomorrow.
			AssertBars(browser.Submit("submit", "range", "Spec", "stime", today.AddDays(-1).ToString("yyyy-MM-dd"), "etime", today.ToString("yyyy-MM-dd")), views.Where(t => t >= today.AddDays(-1) && t < today.AddDays(1)).ToList(), clicks, t => t.Hour);

			page = "manageNews/Ads/JF_Ads_Month_Depict.aspx" + query;
			AssertBars(browser.Get(page), views, clicks, t => t.Month);
			AssertBars(browser.Submit("submit", "range", "CurrentYear"), views.Where(thisYear).ToList(), clicks, t => t.Month);
			AssertBars(browser.Submit("submit", "range", "Spec", "stime", yearAgo.ToString("yyyy-MM-dd"), "etime", yearAgo.ToString("yyyy-MM-dd")), views.Where(lastYear).ToList(), new List<DateTime>(), t => t.Month);

			page = "manageNews/Ads/JF_Ads_IP_Depict.aspx" + query;
			// Each IP row is an address cell followed by its view count.
			Func<string, Dictionary<string, string>> ips = html => Regex.Matches(html, "<tr><td>([\\d.]+)</td><td>(\\d+)</td>").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
			// Expected IP counts group the view rows that pass the filter by AccessIP.
			Func<Func<DataRow, bool>, Dictionary<string, string>> expectedIps = keep => rows.Select("OpType='access'").Where(keep).GroupBy(r => (string)r["AccessIP"]).ToDictionary(g => g.Key, g => g.Count().ToString());
			Assert.Equal(expectedIps(r => true), ips(browser.Get(page)));
			Assert.Equal(expectedIps(r => isToday((DateTime)r["AccessTime"])), ips(browser.Submit("submit", "range", "Today")));
			Assert.Equal(expectedIps(r => lastYear((DateTime)r["AccessTime"])), ips(browser.Submit("submit", "range", "Spec", "stime", yearAgo.ToString("yyyy-MM-dd"), "etime", yearAgo.ToString("yyyy-MM-dd"))));
			// the chosen days, not their whole month
			Assert.Empty(ips(browser.Submit("submit", "range", "Spec", "stime", yearAgo.AddDays(1).ToString("yyyy-MM-dd"), "etime", yearAgo.AddDays(2).ToString("yyyy-MM-dd"))));
		}
	}
}
