using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace SelnoVex.Tests
{
	// Uses the site as a browser would: keeps cookies, follows redirects, and posts a Web Forms
	// page's form back with its hidden fields, the values shown and the button pressed.
	public class Browser
	{
		public HttpClient Client;
		public CookieContainer Cookies = new CookieContainer();
		public HttpStatusCode Status;
		public Uri Url;
		public string Html;
		string baseUrl;

		public Browser(SiteFixture site)
		{
			baseUrl = site.BaseUrl;
			HttpClientHandler handler = new HttpClientHandler();
			handler.CookieContainer = Cookies;
			Client = new HttpClient(handler);
			Client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64)");
		}

		public string Get(string path)
		{
			return Read(Client.GetAsync(new Uri(new Uri(baseUrl), path)).Result);
		}

		public byte[] GetBytes(string path)
		{
			HttpResponseMessage response = Client.GetAsync(new Uri(new Uri(baseUrl), path)).Result;
			Status = response.StatusCode;
			return response.Content.ReadAsByteArrayAsync().Result;
		}

		public string Cookie(string name)
		{
			Cookie cookie = Cookies.GetCookies(new Uri(baseUrl))[name];
			return cookie == null ? null : cookie.Value;
		}

		// The form's fields as the page shows them.
		public Dictionary<string, string> Fields()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
			{
				string name = Attribute(input.Value, "name");
				string type = (Attribute(input.Value, "type") ?? "text").ToLower();
				if (name == null || type == "submit" || type == "button" || type == "image" || type == "file")
					continue;
				if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "\\schecked", RegexOptions.IgnoreCase))
					continue;
				fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" || type == "radio" ? "on" : "");
			}
			// as in a browser, one newline right after <textarea> is not part of the value
			foreach (Match area in Regex.Matches(Html, "<textarea([^>]*)>(?:\r?\n)?(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				fields[Attribute(area.Groups[1].Value, "name")] = WebUtility.HtmlDecode(area.Groups[2].Value);
			foreach (Match select in Regex.Matches(Html, "<select([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				MatchCollection options = Regex.Matches(select.Groups[2].Value, "<option([^>]*)>([^<]*)", RegexOptions.IgnoreCase);
				Match chosen = options.Cast<Match>().FirstOrDefault(o => Regex.IsMatch(o.Groups[1].Value, "\\sselected", RegexOptions.IgnoreCase));
				if (chosen == null)
					chosen = options.Cast<Match>().FirstOrDefault();
				if (chosen != null)
					fields[Attribute(select.Groups[1].Value, "name")] = Attribute(chosen.Groups[1].Value, "value") ?? WebUtility.HtmlDecode(chosen.Groups[2].Value);
			}
			return fields;
		}

		// Posts the page's form with the button pressed; values given replace the shown ones,
		// a null value leaves the field out (an unticked box).
		public string Submit(string button, params string[] nameValues)
		{
			return Post(button, null, nameValues);
		}

		// Posts the form as __doPostBack(target, argument) does.
		public string PostBack(string target, string argument, params string[] nameValues)
		{
			string[] all = new string[] { "__EVENTTARGET", target, "__EVENTARGUMENT", argument };
			return Post(null, null, all.Concat(nameValues).ToArray());
		}

		// Posts the form as multipart data with a file in the named field.
		public string Upload(string button, string fileField, string fileName, byte[] data, params string[] nameValues)
		{
			return Post(button, new object[] { fileField, fileName, data }, nameValues);
		}

		string Post(string button, object[] file, string[] nameValues)
		{
			Dictionary<string, string> fields = Fields();
			if (button != null)
				fields[button] = Attribute(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>").Value, "value") ?? "";
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				if (nameValues[i + 1] == null)
					fields.Remove(nameValues[i]);
				else
					fields[nameValues[i]] = nameValues[i + 1];
			}
			string action = Attribute(Regex.Match(Html, "<form[^>]*>", RegexOptions.IgnoreCase).Value, "action") ?? "";
			Uri target = new Uri(Url, action);
			HttpContent content;
			if (file == null)
				content = new FormUrlEncodedContent(fields);
			else
			{
				MultipartFormDataContent multipart = new MultipartFormDataContent();
				foreach (KeyValuePair<string, string> field in fields)
					multipart.Add(new StringContent(field.Value), field.Key);
				multipart.Add(new ByteArrayContent((byte[])file[2]), (string)file[0], (string)file[1]);
				content = multipart;
			}
			return Read(Client.PostAsync(target, content).Result);
		}

		// Signs in at the sign-in page (given a return address) with the code that the captcha kept in the session.
		public string SignIn(string user, string password, string returnUrl = null)
		{
			GetBytes("manageNews/include/CheckCode.aspx");
			string code = Get("manageNews/include/SessionCode.aspx").Trim();
			Get("manageNews/Login/JF_Login.aspx" + (returnUrl == null ? "" : "?ReturnUrl=" + Uri.EscapeDataString(returnUrl)));
			return Submit("login", "UserName", user, "UserPwd", password, "inputcode", code);
		}

		string Read(HttpResponseMessage response)
		{
			Status = response.StatusCode;
			Url = response.RequestMessage.RequestUri;
			Html = response.Content.ReadAsStringAsync().Result;
			return Html;
		}

		public static string Attribute(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", RegexOptions.IgnoreCase);
			if (!m.Success)
				return null;
			return WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
		}
	}
}
