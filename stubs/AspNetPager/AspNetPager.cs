// Stand-in for the third-party Wuqi.Webdiyer.AspNetPager control, which no package registry serves.
// Only the members the site calls: it renders the info text and one link per page; a link posts
// back and raises PageChanged, or, with UrlPaging set in the markup, goes to ?page=N and the pager
// takes CurrentPageIndex from the query string.
using System;
using System.Web;
using System.Web.UI;

namespace Wuqi.Webdiyer
{
	public delegate void PageChangedEventHandler(object src, PageChangedEventArgs e);

	public class PageChangedEventArgs : EventArgs
	{
		private int newPageIndex;

		public PageChangedEventArgs(int newPageIndex)
		{
			this.newPageIndex = newPageIndex;
		}

		public int NewPageIndex
		{
			get { return newPageIndex; }
		}
	}

	public class AspNetPager : Control, IPostBackEventHandler
	{
		public event PageChangedEventHandler PageChanged;

		public int RecordCount
		{
			get { object o = ViewState["RecordCount"]; return o == null ? 0 : (int)o; }
			set { ViewState["RecordCount"] = value; }
		}

		public int PageSize
		{
			get { object o = ViewState["PageSize"]; return o == null ? 10 : (int)o; }
			set { ViewState["PageSize"] = value; }
		}

		public int CurrentPageIndex
		{
			get { object o = ViewState["CurrentPageIndex"]; return o == null ? 1 : (int)o; }
			set { ViewState["CurrentPageIndex"] = value; }
		}

		public int PageCount
		{
			get { return (RecordCount + PageSize - 1) / PageSize; }
		}

		public string CustomInfoText
		{
			get { object o = ViewState["CustomInfoText"]; return o == null ? "" : (string)o; }
			set { ViewState["CustomInfoText"] = value; }
		}

		public bool UrlPaging
		{
			get { object o = ViewState["UrlPaging"]; return o != null && (bool)o; }
			set { ViewState["UrlPaging"] = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			string page = Page.Request.QueryString["page"];
			if (UrlPaging && page != null && page != "")
			{
				try
				{
					CurrentPageIndex = Math.Max(1, int.Parse(page));
				}
				catch (FormatException)
				{
				}
			}
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			if (PageChanged != null)
				PageChanged(this, new PageChangedEventArgs(int.Parse(eventArgument)));
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div id=\"" + ClientID + "\">" + CustomInfoText + " ");
			for (int i = 1; i <= PageCount; i++)
			{
				if (i == CurrentPageIndex)
				{
					writer.Write("<b>" + i + "</b> ");
					continue;
				}
				string href;
				if (UrlPaging)
					href = HttpUtility.HtmlAttributeEncode(PageUrl(i));
				else
					href = Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString());
				writer.Write("<a href=\"" + href + "\">" + i + "</a> ");
			}
			writer.Write("</div>");
		}

		private string PageUrl(int page)
		{
			string query = "page=" + page;
			foreach (string key in Page.Request.QueryString.AllKeys)
			{
				if (key != null && key != "page")
					query += "&" + HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(Page.Request.QueryString[key]);
			}
			return Page.Request.Path + "?" + query;
		}
	}
}
