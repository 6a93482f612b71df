using System.Text;
using Xunit;

namespace SelnoVex.Tests
{
	[Collection("site")]
	public class LoginTests
	{
		SiteFixture site;

		public LoginTests(SiteFixture site)
		{
			this.site = site;
		}

		[Fact]
		public void CaptchaAnswersGifAndSetsCookie()
		{
			Browser browser = new Browser(site);
			byte[] image = browser.GetBytes("manageNews/include/CheckCode.aspx");
			Assert.Equal("GIF8", Encoding.ASCII.GetString(image, 0, 4));
			Assert.Matches("^[0-9A-Z]{5}$", browser.Cookie("CheckCode"));
		}
	}
}
