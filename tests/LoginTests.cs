/*
 * Drives the sign-in, captcha, sign-out and error pages through a Browser bound to the shared
 * SiteFixture, checking the scripts, HTML and cookies that come back. Through site.Scalar it also
 * checks the counters and log rows the database keeps. Counters are read before acting and
 * compared as deltas afterwards, so the checks hold whatever earlier runs left in JF_User and
 * JF_Log.
 */
using System;
using System.Text;
using Xunit;

namespace SelnoVex.Tests
{
	/// <summary>
	/// The collection name gives this class the same SiteFixture instance as the other classes in
	/// the site collection, and xUnit does not run those classes in parallel.
	/// </summary>
	[Collection("site")]
	public class LoginTests
	{
		SiteFixture site;

		public LoginTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void CaptchaAnswersGifAndKeepsTheCodeInTheSession()
		{
			Browser browser = new Browser(site);
			byte[] image = browser.GetBytes("manageNews/include/CheckCode.aspx");
			Assert.Equal("GIF8", Encoding.ASCII.GetString(image, 0, 4));
			// No CheckCode cookie means the code is kept server-side; SessionCode.aspx reads it
			// back from the session, and it must be exactly five digits or capital letters.
			Assert.Null(browser.Cookie("CheckCode"));
			Assert.Matches("^[0-9A-Z]{5}$", browser.Get("manageNews/include/SessionCode.aspx"));
		}

		[Fact]
		public void SignInWithRightPasswordLogsAndGoesToFrames()
		{
			// Both values are taken before signing in, since the seeded admin may already have
			// many sign-ins logged.
			int count = (int)site.Scalar("select LogCount from JF_User where UserName='admin'");
			int rows = (int)site.Scalar("select count(*) from JF_Log where UserName='admin' and IsError=0 and LoginIP='127.0.0.1'");
			Browser browser = new Browser(site);
			string html = browser.SignIn("admin", "admin");
			Assert.Contains("window.location.href='../News/JF_News.aspx'", html);
			Assert.Equal("admin", browser.Cookie("JF_UserName"));
			Assert.Equal("admin", browser.Cookie("JF_NickName"));
			Assert.Equal("True", browser.Cookie("JF_NewsState"));
			Assert.Equal(count + 1, (int)site.Scalar("select LogCount from JF_User where UserName='admin'"));
			Assert.Equal(rows + 1, (int)site.Scalar("select count(*) from JF_Log where UserName='admin' and IsError=0 and LoginIP='127.0.0.1'"));
			// back to the page that asked for the sign-in, its query whole
			Assert.Contains("window.location.href='/manageNews/News/JF_News.aspx?keyword=O\\u0027Neil'", new Browser(site).SignIn("admin", "admin", "/manageNews/News/JF_News.aspx?keyword=O'Neil"));
		}

		[Fact]
		public void WrongPasswordOrCodeSignsNobodyIn()
		{
			int errors = (int)site.Scalar("select ErrLogCount from JF_User where UserName='admin'");
			int rows = (int)site.Scalar("select count(*) from JF_Log where UserName='admin' and IsError=1 and ErrorPwd='*****'");
			Browser browser = new Browser(site);
			// A wrong password must show the mismatch message and set no cookie. It must also
			// raise ErrLogCount by one and log a failed row whose password is masked as five
			// asterisks.
			Assert.Contains("用户名和密码不匹配", browser.SignIn("admin", "wrong"));
			Assert.Null(browser.Cookie("JF_UserName"));
			Assert.Equal(errors + 1, (int)site.Scalar("select ErrLogCount from JF_User where UserName='admin'"));
			Assert.Equal(rows + 1, (int)site.Scalar("select count(*) from JF_Log where UserName='admin' and IsError=1 and ErrorPwd='*****'"));
			string name = site.Unique("O'Neil");
			// An unknown name holding an apostrophe is echoed HTML-encoded, the quote as &#39;,
			// right before the closing full-width bracket.
			Assert.Contains("您提供的用户名为 " + name.Replace("'", "&#39;") + "）", new Browser(site).SignIn(name, "x"));

			browser.GetBytes("manageNews/include/CheckCode.aspx");
			string code = browser.Get("manageNews/include/SessionCode.aspx");
			browser.Get("manageNews/Login/JF_Login.aspx");
			Assert.Contains("验证码错误", browser.Submit("login", "UserName", "admin", "UserPwd", "admin", "inputcode", "wrong"));
			// one code, one try
			browser.Submit("login", "UserName", "admin", "UserPwd", "admin", "inputcode", code);
			Assert.Null(browser.Cookie("JF_UserName"));
		}

		[Fact]
		public void SignOutExpiresTheUserCookies()
		{
			Browser browser = new Browser(site);
			browser.SignIn("admin", "admin");
			Assert.Contains("top.window.location.href='../Login/JF_Login.aspx'", browser.Get("manageNews/Login/JF_Logout.aspx"));
			Assert.Null(browser.Cookie("JF_UserName"));
			Assert.Null(browser.Cookie("JF_NickName"));
		}

		[Fact]
		public void ErrorPagesShowWhatTheyAreGiven()
		{
			Browser browser = new Browser(site);
			// Each query value is echoed into its own span with < and > encoded; Result.aspx given
			// no description falls back to 无.
			string html = browser.Get("manageNews/include/error.aspx?err_depict=" + Uri.EscapeDataString("栏目不存在") + "&err_code=" + Uri.EscapeDataString("at X () in <filename unknown>:0") + "&err_url=/x.aspx");
			Assert.Contains("<span id=\"err_depict\">栏目不存在</span>", html);
			Assert.Contains("<span id=\"err_code\">at X () in &lt;filename unknown&gt;:0</span>", html);
			Assert.Contains("<span id=\"err_url\">/x.aspx</span>", html);
			Assert.Contains("<span id=\"err_depict\">无</span>", browser.Get("manageNews/include/Result.aspx"));
		}
	}
}
