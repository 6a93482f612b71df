// Stand-in for the third-party FredCK.FCKeditorV2.FCKeditor rich-text editor, which no package
// registry serves. It renders a plain textarea; the posted text becomes Value.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace FredCK.FCKeditorV2
{
	public class FCKeditor : Control, IPostBackDataHandler
	{
		public string Value
		{
			get { object o = ViewState["Value"]; return o == null ? "" : (string)o; }
			set { ViewState["Value"] = value; }
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			Value = postCollection[postDataKey];
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<textarea name=\"" + UniqueID + "\" id=\"" + ClientID + "\" rows=\"20\" cols=\"80\">" + HttpUtility.HtmlEncode(Value) + "</textarea>");
		}
	}
}
