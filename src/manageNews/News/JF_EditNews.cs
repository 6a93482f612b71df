/*
 * Creates and edits news articles on a single admin page. On first load, Page_Load fills the form
 * in one of three ways: from an existing JF_News row when NewsID is not "0", from a remote page
 * scraped with stored extraction rules when NewsUrl and gid are given, or with defaults for a new
 * item. It also fills the template, editor, source and topic lists. On postback Page_Load copies
 * the form values into the g_ fields and returns; the button handlers run after Load and read
 * those fields rather than the controls. n_add_Click and n_modify_Click look up category settings
 * through the sp_jfnewsdata procedure, write the article, then call ProOther to regenerate static
 * pages through the ProCreate instance.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SelnoVex.manageNews.News
{
	/// <summary>
	/// JF_EditNews 的摘要说明。
	/// </summary>
	public class JF_EditNews : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button a1;
		protected System.Web.UI.WebControls.Button a2;
		protected System.Web.UI.WebControls.CheckBox audit;
		protected System.Web.UI.WebControls.TextBox author;
		protected System.Web.UI.WebControls.Button b1;
		protected System.Web.UI.WebControls.Button b2;
		protected System.Web.UI.WebControls.Button btn_RateAdd;
		protected System.Web.UI.WebControls.Button btn_RateAddAll;
		protected System.Web.UI.WebControls.Button btn_RateDel;
		protected System.Web.UI.WebControls.Button btn_RateDelAll;
		/// <summary>
		/// Comma-separated category path taken from the request, for example "2,15"; database
		/// lookups use only the last element ("15"). On postback in collection mode it is replaced
		/// by the rCategory selection, and on first load by the category stored in the collection
		/// rule.
		/// </summary>
		public string CategoryID;
		public string CategoryName;
		/// <summary>
		/// ProOther uses this for static page generation and disposes it at its end; n_modify_Click
		/// also uses it for the recycle-bin restore.
		/// </summary>
		ProCreate cd=new ProCreate();
		protected System.Web.UI.WebControls.TextBox click;
		/// <summary>
		/// The connection is opened and closed several times per request; each database block opens
		/// it itself before issuing commands.
		/// </summary>
		protected inc conn=new inc();
		protected FredCK.FCKeditorV2.FCKeditor Content;
		DataClass dc=new DataClass();
		protected System.Web.UI.WebControls.TextBox depict;
		protected System.Web.UI.WebControls.TextBox editer;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// Name of the calling page from the query string; n_modify_Click switches on it to choose
		/// the page to return to, and Page_Load relabels the modify button for the recycle bin.
		/// </summary>
		public string FromUrl;
		/// <summary>
		/// The g_ fields are filled only in the postback branch of Page_Load and are read by the
		/// add and modify handlers, so Page_Load must run before those handlers.
		/// </summary>
		public bool g_audit;
		public string g_author;
		public string g_click;
		public string g_content;
		public string g_depict;
		public string g_editer;
		public System.DateTime g_inputdate;
		public string g_keyword;
		/// <summary>
		/// Starts empty so that the += loop in Page_Load builds the id string from nothing, for
		/// example "" + ",3" + ",7" gives ",3,7".
		/// </summary>
		public string g_newsrate="";
		public bool g_notpage;
		public string g_objurl;
		public string g_picpath;
		public bool g_recommend;
		public string g_source;
		/// <summary>
		/// Built the same way as g_newsrate from List_YesSubject values. In edit mode it is loaded
		/// from the stored record, where it holds the same leading-comma form.
		/// </summary>
		public string g_SpecialtyNewsID="";
		public string g_stitle;
		public string g_stitlecolor;
		public string g_templetid;
		public string g_title;
		public string g_titlecolor;
		public bool g_titlenews;
		/// <summary>
		/// Collection group id; together with a non-empty n_url it switches Page_Load into scraping
		/// mode when it is not "0".
		/// </summary>
		public string gid;
		protected System.Web.UI.WebControls.TextBox inputdate; 
		protected System.Web.UI.WebControls.TextBox keyword;
		protected System.Web.UI.WebControls.ListBox list_NewsRateNot;
		protected System.Web.UI.WebControls.ListBox list_NewsRateSelect;
		protected System.Web.UI.WebControls.ListBox List_NotSubject;
		protected System.Web.UI.WebControls.ListBox List_YesSubject;
		protected System.Web.UI.WebControls.CheckBox MorePro;
		protected System.Web.UI.WebControls.Button n_add;
		protected System.Web.UI.WebControls.Button n_modify;
		/// <summary>
		/// Source address of a collected article (request key NewsUrl); when it is non-null,
		/// n_add_Click closes the window instead of redirecting.
		/// </summary>
		public string n_url;
		/// <summary>
		/// "0" means a new article; any other value makes Page_Load load that record and hide the
		/// add button.
		/// </summary>
		public string NewsID;
		protected System.Web.UI.WebControls.CheckBox notpage;
		protected System.Web.UI.WebControls.TextBox objurl;
		protected System.Web.UI.WebControls.DropDownList oEditor;
		protected System.Web.UI.WebControls.DropDownList oSource;
		protected System.Web.UI.WebControls.DropDownList p_unit_list;
		protected System.Web.UI.WebControls.TextBox picpath;
		/// <summary>
		/// Set from the posted r_datepath field on postback, or from the stored Datepath column in
		/// edit mode.
		/// </summary>
		public string r_datepath;
		public string r_filename;
		protected System.Web.UI.WebControls.DropDownList rCategory;
		protected System.Web.UI.WebControls.CheckBox recommend;
		/// <summary>
		/// Accumulates client-side script fragments that show or hide form sections, for example
		/// the title-news or topic panels, depending on the loaded record.
		/// </summary>
		public string script;
		protected System.Web.UI.WebControls.TextBox source;
		protected System.Web.UI.WebControls.TextBox stitle;
		/// <summary>
		/// Filled from the stored record in edit mode; on postback the colour instead comes from
		/// the posted form field of the same name into g_titlecolor.
		/// </summary>
		public string sTitleColor;
		protected System.Web.UI.WebControls.DropDownList Templet;
		/// <summary>
		/// Taken from the first two '|' segments of the category's CategorySet value, or "120" when
		/// that lookup fails.
		/// </summary>
		public string ThumbHeight;
		public string ThumbWidth;
		protected System.Web.UI.WebControls.TextBox title;
		public string TitleColor;
		protected System.Web.UI.WebControls.CheckBox TitleNews;

		/// <summary>
		/// Moves each selected topic from List_NotSubject to List_YesSubject. It adds an item only
		/// when its value is not already in the target, and it always removes the item from the
		/// source.
		/// </summary>
		private void a1_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so the loop is skipped entirely.
			if (this.List_NotSubject.SelectedIndex != -1)
			{
				for (int i=0;i<this.List_NotSubject.Items.Count;i++) 
				{
					if (this.List_NotSubject.Items[i].Selected == true)
					{
						if (this.List_YesSubject.Items.IndexOf(this.List_YesSubject.Items.FindByValue(this.List_NotSubject.Items[i].Value.ToString()))==-1) {this.List_YesSubject.Items.Add(new ListItem(this.List_NotSubject.Items[i].Text.ToString(),this.List_NotSubject.Items[i].Value.ToString()));}
						this.List_NotSubject.Items.RemoveAt(i);
						// RemoveAt shifts the following items down by one, so i is stepped back to
						// recheck the same slot. For example, with items at 1 and 2 selected,
						// removing 1 moves the old item 2 into slot 1, and i-- followed by i++
						// visits slot 1 again.
						i=i-1;
					}
				}
			}
		}

		/// <summary>
		/// Copies every unselected topic into List_YesSubject, skipping values already present,
		/// then empties the source list.
		/// </summary>
		private void a2_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.List_NotSubject.Items.Count;i++) 
			{
				if (this.List_YesSubject.Items.IndexOf(this.List_YesSubject.Items.FindByValue(this.List_NotSubject.Items[i].Value.ToString()))==-1) {this.List_YesSubject.Items.Add(new ListItem(this.List_NotSubject.Items[i].Text.ToString(),this.List_NotSubject.Items[i].Value.ToString()));}
			}
			// The source is cleared only after the loop has copied every item, since clearing
			// inside the loop would change Count while iterating.
			this.List_NotSubject.Items.Clear();
		}

		/// <summary>
		/// Moves each selected topic from List_YesSubject back to List_NotSubject and removes it
		/// from the selected list; the index step-back after RemoveAt works as in a1_Click.
		/// </summary>
		private void b1_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.List_YesSubject.Items.Count;i++) 
			{
				if (this.List_YesSubject.Items[i].Selected == true)
				{
					if (this.List_NotSubject.Items.IndexOf(this.List_YesSubject.Items.FindByValue(this.List_YesSubject.Items[i].Value.ToString()))==-1) {this.List_NotSubject.Items.Add(new ListItem(this.List_YesSubject.Items[i].Text.ToString(),this.List_YesSubject.Items[i].Value.ToString()));}
					this.List_YesSubject.Items.RemoveAt(i);
					i=i-1;
				}
			}
		}

		/// <summary>
		/// Moves all chosen topics back to List_NotSubject, adding only values not already there,
		/// then clears List_YesSubject.
		/// </summary>
		private void b2_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.List_YesSubject.Items.Count;i++) 
			{
				if (this.List_NotSubject.Items.IndexOf(this.List_NotSubject.Items.FindByValue(this.List_YesSubject.Items[i].Value.ToString()))==-1) {this.List_NotSubject.Items.Add(new ListItem(this.List_YesSubject.Items[i].Text.ToString(),this.List_YesSubject.Items[i].Value.ToString()));}
			}
			this.List_YesSubject.Items.Clear();
		}

		/// <summary>
		/// Same selected-item move as a1_Click, applied to the rate lists: from list_NewsRateNot
		/// into list_NewsRateSelect, with no duplicate values added.
		/// </summary>
		private void btn_RateAdd_Click(object sender, System.EventArgs e)
		{
			if (this.list_NewsRateNot.SelectedIndex != -1)
			{
				for (int i=0;i<this.list_NewsRateNot.Items.Count;i++) 
				{
					if (this.list_NewsRateNot.Items[i].Selected == true)
					{
						if (this.list_NewsRateSelect.Items.IndexOf(this.list_NewsRateSelect.Items.FindByValue(this.list_NewsRateNot.Items[i].Value.ToString()))==-1) {this.list_NewsRateSelect.Items.Add(new ListItem(this.list_NewsRateNot.Items[i].Text.ToString(),this.list_NewsRateNot.Items[i].Value.ToString()));}
						this.list_NewsRateNot.Items.RemoveAt(i);
						i=i-1;
					}
				}
			}
		}

		/// <summary>
		/// Copies every rate from list_NewsRateNot into list_NewsRateSelect when its value is not
		/// yet there, then empties list_NewsRateNot.
		/// </summary>
		private void btn_RateAddAll_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.list_NewsRateNot.Items.Count;i++) 
			{
				if (this.list_NewsRateSelect.Items.IndexOf(this.list_NewsRateSelect.Items.FindByValue(this.list_NewsRateNot.Items[i].Value.ToString()))==-1) {this.list_NewsRateSelect.Items.Add(new ListItem(this.list_NewsRateNot.Items[i].Text.ToString(),this.list_NewsRateNot.Items[i].Value.ToString()));}
			}
			this.list_NewsRateNot.Items.Clear();
		}

		/// <summary>
		/// Moves each selected rate from list_NewsRateSelect back to list_NewsRateNot, stepping i
		/// back after each RemoveAt so the shifted item is not skipped.
		/// </summary>
		private void btn_RateDel_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.list_NewsRateSelect.Items.Count;i++) 
			{
				if (this.list_NewsRateSelect.Items[i].Selected == true)
				{
					if (this.list_NewsRateNot.Items.IndexOf(this.list_NewsRateSelect.Items.FindByValue(this.list_NewsRateSelect.Items[i].Value.ToString()))==-1) {this.list_NewsRateNot.Items.Add(new ListItem(this.list_NewsRateSelect.Items[i].Text.ToString(),this.list_NewsRateSelect.Items[i].Value.ToString()));}
					this.list_NewsRateSelect.Items.RemoveAt(i);
					i=i-1;
				}
			}
		}

		/// <summary>
		/// Returns all selected rates to list_NewsRateNot, skipping values already present, then
		/// clears list_NewsRateSelect.
		/// </summary>
		private void btn_RateDelAll_Click(object sender, System.EventArgs e)
		{
			for (int i=0;i<this.list_NewsRateSelect.Items.Count;i++) 
			{
				if (this.list_NewsRateNot.Items.IndexOf(this.list_NewsRateNot.Items.FindByValue(this.list_NewsRateSelect.Items[i].Value.ToString()))==-1) {this.list_NewsRateNot.Items.Add(new ListItem(this.list_NewsRateSelect.Items[i].Text.ToString(),this.list_NewsRateSelect.Items[i].Value.ToString()));}
			}
			this.list_NewsRateSelect.Items.Clear();
		}
		
		public string chkImgUrl(string txt,string DomainUrla,string DomainUrlb)
		{
			// Captures the src value with or without quotes; the lazy src group stops at the first
			// optional quote followed by whitespace or '>'.
			Regex r=new Regex(@"<img.*?src\s*=\s*(""|')?(?<src>.*?)(""|')?(\s|>)",RegexOptions.IgnoreCase|RegexOptions.Compiled);
			Match m=r.Match(txt);
			for(;m.Success;m=m.NextMatch())
			{
				string p=m.Groups["src"].ToString();
				// The whole matched tag is replaced everywhere in txt, so identical tags are
				// rewritten together; within the tag every occurrence of the src text is replaced.
				txt=txt.Replace(m.Value,m.Value.Replace(p,chkurl(p,DomainUrla,DomainUrlb)));
			}
			return txt;
		}

		public string chkurl(string txt,string DomainUrla,string DomainUrlb)
		{
			if (txt.IndexOf("http://")==0 || txt.IndexOf("https://")==0)
			{ 
				return txt;
			}
			if (txt.IndexOf("/")==0)
			{
				txt=DomainUrlb+txt;
				return txt;
			}
			txt=DomainUrla+"/"+txt;
			return txt;
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Event wiring happens before base.OnInit, so the Load and Click handlers are registered
		/// before the page lifecycle reaches those events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.btn_RateAdd.Click += new System.EventHandler(this.btn_RateAdd_Click);
			this.btn_RateAddAll.Click += new System.EventHandler(this.btn_RateAddAll_Click);
			this.btn_RateDel.Click += new System.EventHandler(this.btn_RateDel_Click);
			this.btn_RateDelAll.Click += new System.EventHandler(this.btn_RateDelAll_Click);
			this.a1.Click += new System.EventHandler(this.a1_Click);
			this.a2.Click += new System.EventHandler(this.a2_Click);
			this.b1.Click += new System.EventHandler(this.b1_Click);
			this.b2.Click += new System.EventHandler(this.b2_Click);
			this.n_add.Click += new System.EventHandler(this.n_add_Click);
			this.n_modify.Click += new System.EventHandler(this.n_modify_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Inserts a new article from the g_ fields filled by Page_Load, then regenerates pages
		/// through ProOther and writes a script that alerts and either closes the window or returns
		/// to the category list.
		/// </summary>
		private void n_add_Click(object sender, System.EventArgs e)
		{
			// The permission check runs before any database work.
			inc.ChkPermission("news|add");
			conn.open();
            string News_File, News_datapath, G_TempletUrl, News_IndexFile, News_NewsFile;
			// Default index file name, kept when the category row is not found.
			News_IndexFile="index";
            string g_date = DateTime.Now.ToString();
            string g_filename=null;
            string g_datepath = null;
			
			// Both switches are fixed at "1", so the path and file name always take the prefix
			// form: News_datapath followed by the yyyyMMdd stamp, and News_File followed by the
			// hhmmss stamp (hh is the 12-hour clock).
			string g_yearday = "1";
			string g_hourmin = "1";
			bool g_categoryauto=false;
			char[] arraySplit = new Char[]{','};
            // For example, "2,15" splits into ["2","15"] and the last element "15" becomes @ID; a
            // single id such as "15" gives a one-element array.
            String[] CategoryIDArry = Regex.Split(CategoryID, ",");
			
			// The statement text and the id are passed separately to sp_jfnewsdata, with SqlType
			// "ExecuteSql" selecting that mode.
			string g_sqlstr="select CategoryPath,FileExt,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,PageSize,CategoryDir,CategoryDomain,CategorySet,NewsNavigation,NewsTemplet,FileExt,CategoryNavigation,AutoUpdate from JF_Category where CategoryID=";
			SqlCommand comm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			comm.CommandType=System.Data.CommandType.StoredProcedure;
			comm.Parameters.Add("@SqlCommand",g_sqlstr);
            comm.Parameters.Add("@ID", CategoryIDArry[CategoryIDArry.Length - 1]);
			comm.Parameters.Add("@SqlType","ExecuteSql");
			SqlDataReader Rs=comm.ExecuteReader();
			if(Rs.Read())
			{
				// CategorySet (column 8) is split on '|' and its fields are read by position;
				// fewer than eight segments make the indexing throw.
				string[] g_templeturl=Rs[8].ToString().Split('|');
				G_TempletUrl=g_templeturl[0];
				News_NewsFile=g_templeturl[1];
				News_IndexFile=g_templeturl[2];
				News_File=g_templeturl[5];
				News_datapath=g_templeturl[4];
				string News_pagesize=g_templeturl[5];
				string Columns_urlpath=g_templeturl[6];
				G_TempletUrl=g_templeturl[7];
				// The direct cast requires AutoUpdate to be a non-null bit column.
				g_categoryauto = (bool)Rs["AutoUpdate"];
			}
			else
			{
				// An unknown category sends the user to the shared error page with the current URL
				// encoded as the return address.
				Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
				return;
			}
			Rs.Close();

			// With g_yearday fixed at "1", only the first branch runs.
			if(g_yearday=="1")
				g_datepath=News_datapath+System.Convert.ToDateTime(g_date).ToString("yyyyMMdd");
			else
				g_datepath=System.Convert.ToDateTime(g_date).ToString("yyyyMMdd")+News_datapath;
			
			if(g_hourmin=="1")
				g_filename=News_File+System.Convert.ToDateTime(g_date).ToString("hhmmss");
			else
				g_filename=System.Convert.ToDateTime(g_date).ToString("hhmmss")+News_File;

			// Insert failures are passed to inc.Err; execution still continues to ProOther and the
			// success message below.
			try
			{
				SqlCommand cmd=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				cmd.CommandType=System.Data.CommandType.StoredProcedure;
				cmd.Parameters.Add("@title",g_title);
				// Content is typed as Text so long editor HTML is not limited by a default string
				// parameter size.
				cmd.Parameters.Add("@Content",System.Data.SqlDbType.Text);
				cmd.Parameters["@Content"].Value=g_content;
				cmd.Parameters.Add("@filename",g_filename);
				cmd.Parameters.Add("@datepath",g_datepath);
				cmd.Parameters.Add("@CategoryID",CategoryID);
				cmd.Parameters.Add("@InputDate",g_inputdate);
				cmd.Parameters.Add("@KeyWord",g_keyword);
				cmd.Parameters.Add("@Author",g_author);
				cmd.Parameters.Add("@Editer",g_editer);
				cmd.Parameters.Add("@Click",g_click);
				cmd.Parameters.Add("@Auditing",g_audit);
				cmd.Parameters.Add("@sTitle",g_stitle);
				cmd.Parameters.Add("@Recommend",g_recommend);
				cmd.Parameters.Add("@Source",g_source);
				cmd.Parameters.Add("@TitleColor",g_titlecolor);
				cmd.Parameters.Add("@sTitleColor",g_stitlecolor);
				cmd.Parameters.Add("@TempletID",g_templetid);
				// The author is recorded from the UserName cookie; n_modify_Click and the
				// edit-mode load compare this value later to choose a permission.
				cmd.Parameters.Add("@InputUser",inc.GetUserCookies("UserName",Request.RawUrl));
				cmd.Parameters.Add("@NotPage",g_notpage);
				cmd.Parameters.Add("@SpecialtyNewsID",g_SpecialtyNewsID);
				cmd.Parameters.Add("@TitleNews",g_titlenews);
				// ObjUrl is stored only for title news; other articles always get an empty string.
				if(g_titlenews==true)
				{
					cmd.Parameters.Add("@ObjUrl",g_objurl);
				}
				else
				{
					cmd.Parameters.Add("@ObjUrl","");
				}
				cmd.Parameters.Add("@PicPath",g_picpath);
				cmd.Parameters.Add("@PicDepict",g_depict);
				cmd.Parameters.Add("@NewsRate",g_newsrate);
				// SqlType selects the insert action inside the shared sp_jfnewsdata procedure.
				cmd.Parameters.Add("@SqlType","NewsAdd");
				cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				inc.Err(ex);
			}

			// A null NewsID tells ProOther that this is a new article, so it looks up the newest
			// id in the category to generate the page.
			String proreturn1=ProOther(null,g_audit,CategoryID,g_categoryauto,g_titlenews,g_SpecialtyNewsID);
			conn.close();
			// A non-null NewsUrl means the page was opened for a collected article, so the window
			// closes instead of returning to the list.
			if(n_url!=null)
			{
				Response.Write("<script>alert('录入成功，点击确定关闭窗口');window.close()</script>");
			}
			else
			{
				Response.Write("<script>alert('新闻添加成功!"+proreturn1+" \\n点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
			}
		}

		/// <summary>
		/// Updates an existing article. It first reads the stored InputUser to pick the permission
		/// level, then reloads category settings, writes the update and regenerates pages.
		/// </summary>
		private void n_modify_Click(object sender, System.EventArgs e)
		{
			conn.open();
			// The id goes in as a command parameter; the connection is closed right after so the
			// permission check runs without it open.
			SqlCommand cmd_inputuser=new SqlCommand("select InputUser From JF_News where NewsID=@NewsID",conn.dbconn);
			cmd_inputuser.Parameters.Add("@NewsID",NewsID);
			string inputuser=Convert.ToString(cmd_inputuser.ExecuteScalar());
			conn.close();
			// Editing another user's article requires "news|he|modify"; the author editing their
			// own item needs only "news|modify".
			if(inputuser!=inc.GetUserCookies("UserName",Request.RawUrl)) inc.ChkPermission("news|he|modify");
			else inc.ChkPermission("news|modify");
			conn.open();
			string g_date=System.DateTime.Now.ToString();
			bool g_categoryauto=false;
			String News_File, News_datapath, G_TempletUrl, News_IndexFile, News_NewsFile;
			// Defaults used when the category settings cannot be read.
			News_NewsFile="index";
			News_IndexFile="index";
			News_File="index";
			string r_filename=Request.Form["r_filename"];
			string r_datepath=Request.Form["r_datepath"];
			char[] arraySplit = new Char[]{','};
			String[] CategoryIDArry=Regex.Split(CategoryID,",");
			
			#region 取栏目模板地址
			// Failures in the category lookup are reported through inc.Err and the update still
			// proceeds.
			try
			{
				string g_sqlstr="select ";
				g_sqlstr=g_sqlstr+"CategoryPath,FileExt,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,PageSize,";
				g_sqlstr=g_sqlstr+"CategoryDir,CategoryDomain,CategorySet,CategoryNavigation,NewsNavigation,";
				g_sqlstr=g_sqlstr+"CategoryIndexTemplet,CategorySubPageTemplet,CategoryNavigation,AutoUpdate ";
				g_sqlstr=g_sqlstr+"from JF_Category where CategoryID=";
				SqlCommand comm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				comm.CommandType=System.Data.CommandType.StoredProcedure;
				comm.Parameters.Add("@SqlCommand",g_sqlstr);
				comm.Parameters.Add("@ID",CategoryIDArry[CategoryIDArry.Length-1]);
				comm.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader Rs=comm.ExecuteReader();
				if(Rs.Read())
				{
					// The same CategorySet split as in n_add_Click; at least eight '|' segments
					// are required.
					string[] g_templeturl=Rs[8].ToString().Split('|');
					News_NewsFile=g_templeturl[0];
					News_IndexFile=g_templeturl[1];
					News_File=g_templeturl[2];
					News_datapath=g_templeturl[3];
					string News_pagesize=g_templeturl[4];
					string Columns_urlpath=g_templeturl[5];
					G_TempletUrl=g_templeturl[6];
					G_TempletUrl=g_templeturl[7];
					g_categoryauto = (bool)Rs["AutoUpdate"];
				}
				else
				{
					// A missing category redirects to the error page and stops the update.
					Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
					return;
				}
				Rs.Close();
			} 
			catch (Exception ex)
			{
				inc.Err(ex);
			}
			#endregion
			
			try
			{
				SqlCommand cmd=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				cmd.CommandType=System.Data.CommandType.StoredProcedure;
				cmd.Parameters.Add("@Title",g_title);
				cmd.Parameters.Add("@Content",System.Data.SqlDbType.Text);
				cmd.Parameters["@Content"].Value=g_content;
				cmd.Parameters.Add("@InputDate",g_inputdate);
				cmd.Parameters.Add("@KeyWord",g_keyword);
				cmd.Parameters.Add("@Author",g_author);
				cmd.Parameters.Add("@Editer",g_editer);
				cmd.Parameters.Add("@Click",g_click);
				cmd.Parameters.Add("@Auditing",g_audit);
				cmd.Parameters.Add("@sTitle",g_stitle);
				cmd.Parameters.Add("@Recommend",g_recommend);
				cmd.Parameters.Add("@Source",g_source);
				cmd.Parameters.Add("@TitleColor",g_titlecolor);
				cmd.Parameters.Add("@sTitleColor",g_stitlecolor);
				cmd.Parameters.Add("@TempletID",g_templetid);
				cmd.Parameters.Add("@NotPage",g_notpage);
				cmd.Parameters.Add("@SpecialtyNewsID",g_SpecialtyNewsID);
				cmd.Parameters.Add("@TitleNews",g_titlenews);
				if(g_titlenews==true)
				{
					cmd.Parameters.Add("@ObjUrl",g_objurl);
				}
				else
				{
					cmd.Parameters.Add("@ObjUrl","");
				}
				cmd.Parameters.Add("@PicPath",g_picpath);
				cmd.Parameters.Add("@PicDepict",g_depict);
				cmd.Parameters.Add("@NewsRate",g_newsrate);
				// NewsID identifies the row, and SqlType "NewsUpdate" selects the update action in
				// the procedure.
				cmd.Parameters.Add("@NewsID",NewsID);
				cmd.Parameters.Add("@SqlType","NewsUpdate");
				cmd.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				inc.Err(ex);
			}
				
			// Passing the real NewsID makes ProOther regenerate this article's page, or delete it
			// when it is unaudited or title news.
			string proreturn1=ProOther(NewsID,g_audit,CategoryID,g_categoryauto,g_titlenews,g_SpecialtyNewsID);
			conn.close();

			// The return target depends on which list page opened the editor; unknown or null
			// values fall to the category list.
			switch(FromUrl)
			{
				case "JF_Recycle.aspx":
					// Restoring from the recycle bin also triggers a review build when the article
					// is audited.
					if(g_audit == true) cd.AddReview(NewsID); //生成静态页面
					Response.Write("<script>alert('还原新闻成功! 点击确定关闭窗口');window.close();</script>");
					break;
				case "JF_TodayNews.aspx":
					Response.Write("<script>alert('新闻修改成功! 点击确定返回');window.location.href='JF_TodayNews.aspx';</script>");
					break;
				case "JF_AllNotAuditNews.aspx":
					Response.Write("<script>alert('新闻修改成功! 点击确定返回');window.location.href='JF_AllNotAuditNews.aspx';</script>");
					break;
				case "JF_TodayNotAuditNews.aspx":
					Response.Write("<script>alert('新闻修改成功! 点击确定返回');window.location.href='JF_TodayNotAuditNews.aspx';</script>");
					break;
				default:
					// The default message includes the page-update notes returned by ProOther;
					// "\\n" becomes a JavaScript newline in the alert.
					Response.Write("<script>alert('新闻修改成功!"+proreturn1+"\\n点击确定返回');window.location.href='JF_News_Main.aspx?CategoryID="+CategoryID+"&CategoryName="+Server.UrlEncode(CategoryName)+"';</script>");
					break;
			}
		}

		/// <summary>
		/// Runs on every request. It reads the ids and sets client-side behaviour, then either
		/// captures posted values for the button handlers (postback) or builds the initial form for
		/// edit, collection or add mode.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.CategoryID=inc.FilterSql(Request["CategoryID"],false,false);
			this.CategoryName=Request["CategoryName"];
			this.NewsID=inc.FilterSql(Request["NewsID"],true,false);
			this.FromUrl=Request.QueryString["FromUrl"];

			// Choosing an editor or source from a dropdown copies its text into the matching text
			// box on the client.
			this.oEditor.Attributes["onchange"]="drop2text(editer,this.options[this.selectedIndex].text)";
			this.oSource.Attributes["onchange"]="drop2text(source,this.options[this.selectedIndex].text)";
			this.TitleNews.Attributes["onclick"]="return CheckNewsTitle()";
			this.MorePro.Attributes["onclick"]="return CheckMorePro()";
			// Removes non-digits from the click count as the user types or pastes, so the value
			// sent as @Click stays numeric.
			this.click.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')";
			this.click.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			// The button is disabled after chkNews passes to block double submits. A disabled
			// button does not post itself, so the explicit postback reference performs the submit.
			this.n_add.Attributes.Add("onclick","if(chkNews()!=false){this.disabled='true';"+ GetPostBackEventReference(n_add) + "}else{return false};");
			this.n_modify.Attributes.Add("onclick","if(chkNews('modify')!=false){this.disabled='true';"+ GetPostBackEventReference(n_modify) + "}else{return false};");
			// Read on every request, because n_add_Click uses it to choose between closing the
			// window and redirecting.
			n_url=Request["NewsUrl"];//采集地址
			gid=inc.FilterSql(Request["gid"],true,false);//采集组ID
			// Handlers run after Load, so this branch fills every g_ field they read and then
			// returns, skipping the initial form setup.
			if(Page.IsPostBack)
			{
				if(n_url!="" && gid!="0")
				{
					// In collection mode the category comes from the rCategory dropdown, whose
					// values look like "2,15".
					CategoryID=this.rCategory.SelectedValue;
				}
				g_title=title.Text;
				g_stitle=stitle.Text;
				g_content=Content.Value;
				#region 文章内容本地化转换
				// Posted content is passed to inc.SaveRemoteImg with the folder and URL of the
				// file-manage entry named in JF_Setup. Any error is swallowed, leaving the content
				// as posted.
				try
				{
					conn.open();
					SqlDataReader Rs;
					Rs=new SqlCommand("select FolderPath,WebUrl from JF_FileManage where Fid=(select top 1 RemoteImageSavePath From JF_Setup)",conn.dbconn).ExecuteReader();
					if(Rs.Read())
					{
						string foldpath=Rs[0].ToString();
						string weburl=Rs[1].ToString();
						g_content = inc.SaveRemoteImg(g_content,foldpath,weburl,"");
					}
					Rs.Close();
					conn.close();
				}
				catch 
				{
					//					=不处理
				}
				#endregion

				g_click=click.Text;
				g_editer=editer.Text;
				g_author=author.Text;
				g_keyword=keyword.Text;
				g_audit=audit.Checked;
				// Colours come from raw form fields, not server controls.
				g_titlecolor=Request.Form["TitleColor"];
				g_stitlecolor=Request.Form["sTitleColor"];
				
				try
				{
					// An unparsable date is reported through inc.Err and leaves g_inputdate at its
					// default value.
					g_inputdate=System.Convert.ToDateTime(inputdate.Text);
				}
				catch (Exception ex)
				{
					inc.Err(ex);
				}
				
				g_recommend=recommend.Checked;
				g_source=source.Text;
				g_templetid=this.Templet.SelectedValue;
				r_filename=Request.Form["r_filename"];
				r_datepath=Request.Form["r_datepath"];
				g_notpage=notpage.Checked;
				g_titlenews=TitleNews.Checked;
				g_objurl=objurl.Text;

                //获取专题栏目
				for(int i=0;i<this.List_YesSubject.Items.Count;i++)
				{
					// Each list value carries a leading comma, so the concatenation gives strings
					// like ",3,7"; ProOther and the edit-mode load split on ',' and skip the first
					// empty element.
					g_SpecialtyNewsID+= this.List_YesSubject.Items[i].Value;
				}
				for(int i=0;i<this.list_NewsRateSelect.Items.Count;i++)
				{
					g_newsrate+=this.list_NewsRateSelect.Items[i].Value;
				}
				g_picpath=picpath.Text;
				g_depict=depict.Text;
				// Returning here keeps a postback from rebuilding the dropdowns and lists, which
				// would discard the user's selections.
				return;
			}

			conn.open();
			// Collection mode: fetch the page at n_url, extract fields with the group's stored
			// rules and prefill the form.
			if(n_url!="" && gid!="0")
			{
				#region 采集
				SqlCommand comm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				comm.CommandType=System.Data.CommandType.StoredProcedure;
				comm.Parameters.Add("@SqlCommand","select count(CategoryID) from JF_Category");
				comm.Parameters.Add("@SqlType","ExecuteSql");
				// Collection needs at least one category to put the item in; with none, the window
				// closes after an alert.
				int ret=(int)comm.ExecuteScalar();
				if(ret==0) 
				{
					Response.Write("<script>alert('你当前没有建立栏目!请建立栏目之后再采集新闻!');window.close()</script>");
					return;
				}
				string mUrl;//当前网页完整URL地址
				string sUrl;//当前网页可被判断为根域名的当前路径
				string p_url=n_url;
				if (p_url.LastIndexOf("/")<8) 
				{mUrl=p_url;}
				else 
				{mUrl=p_url.Substring(0,p_url.Length-(p_url.Length-p_url.LastIndexOf("/")));}
				try
				{
					// When there is no '/' after the host, IndexOf returns -1 and Substring
					// throws, so the catch falls back to the full address.
					sUrl=p_url.Substring(0,p_url.IndexOf("/",8));
				} 
				catch 
				{
					sUrl=p_url;
				}
				// Shows the category picker that is hidden outside collection mode.
				script="<script>getcategory.style.display = \"\";</script>";
				// Default page encoding, replaced by the rule's CharSet column when the rule
				// exists.
				string charset="gb2312";
				// Turns the wait message on; it is turned off by the matching call at the end of
				// the collection block.
				inc.PlasesWait(true,"正在获取数据, 请稍等...");
				#region 取采集规则
				comm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				comm.CommandType=System.Data.CommandType.StoredProcedure;
				// Each field has a start and end marker; the SAd/EAd pair holds newline-separated
				// find and replace lists.
				comm.Parameters.Add("@SqlCommand","select STitle,ETitle,SContent,EContent,SAuthor,EAuthor,SSource,ESource,SNewsNextPage,ENewsNextPage,SAd,EAd,CharSet,CategoryID,FolderID from JF_GetNews where gid=");
				comm.Parameters.Add("@ID",gid);
				comm.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader Rs=comm.ExecuteReader();
				string stitle,etitle,scontent,econtent,sauthor,eauthor,ssource,esource,snp,enp,saq,eaq;
				if(Rs.Read())
					{
						stitle=inc.Regstr(Rs["STitle"].ToString());
						etitle=inc.Regstr(Rs["ETitle"].ToString());
						scontent=inc.Regstr(Rs["SContent"].ToString());
						econtent=inc.Regstr(Rs["EContent"].ToString());
						sauthor=inc.Regstr(Rs["SAuthor"].ToString());
						eauthor=inc.Regstr(Rs["EAuthor"].ToString());
						ssource=inc.Regstr(Rs["SSource"].ToString());
						esource=inc.Regstr(Rs["ESource"].ToString());
						snp=inc.Regstr(Rs["SNewsNextPage"].ToString());
						enp=inc.Regstr(Rs["ENewsNextPage"].ToString());
						saq=inc.Regstr(Rs["SAd"].ToString());
						eaq=inc.Regstr(Rs["EAd"].ToString());
						charset=Rs["CharSet"].ToString();
						// The rule's category replaces the request's CategoryID and is later
						// preselected in rCategory.
						CategoryID=Rs["CategoryID"].ToString();
					}
				else
				{
					// A missing rule stops the load at the error page.
					Response.Redirect("../include/error.aspx?err_depict=新闻采集规则不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
					return;
				}
				Rs.Close();

				#endregion
			
				// The page is retrieved once with the rule's encoding and reused by every
				// extraction below.
				string source=inc.GetSource(n_url.Trim(),charset);

				#region 采集内容
				string[] str_replace,str_to;
				Regex oRegex;
				Match oMatch;

				// The title is the shortest text between the start and end markers; when several
				// matches occur, the last one is kept.
				oRegex = new Regex("" + stitle +"(?<title>.+?)"+ etitle +"", RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (oMatch = oRegex.Match(source); oMatch.Success; oMatch = oMatch.NextMatch())
				{
					title.Text = oMatch.Groups["title"].ToString();
				}
			
				// [\s\S] lets the content span line breaks, which '.' would not match.
				oRegex = new Regex("" + scontent +"(?<Content>[\\s\\S]+?)"+ econtent +"" , RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (oMatch = oRegex.Match(source); oMatch.Success; oMatch = oMatch.NextMatch())
				{
					string matchstr;
					// Image links are made absolute against the source page before the replace
					// rules run.
					matchstr = chkImgUrl(oMatch.Groups["Content"].ToString(),mUrl,sUrl);
					// Line k of SAd is a pattern replaced by line k of EAd, so EAd needs at least
					// as many lines as SAd or indexing throws.
					str_replace = saq.Split('\n');
					str_to = eaq.Split('\n');
					for (int k=0;k<str_replace.Length;k++)
					{
						Regex r = new Regex("" + str_replace[k]  + "",RegexOptions.IgnoreCase|RegexOptions.Compiled);
						for(Match m=r.Match(matchstr);m.Success;m=m.NextMatch())
						{
							// Empty matches are skipped, because replacing an empty string would
							// fail.
							if (m.Groups[0].ToString().Length>0)
							{
								matchstr=matchstr.Replace((m.Groups[0]).ToString(),str_to[k]);
							}
						}
					}
					// Only the last content match survives, because each assignment overwrites the
					// previous one.
					Content.Value=matchstr;
				}

				oRegex = new Regex("" + sauthor +"(?<Author>.+?)"+ eauthor +"", RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (oMatch = oRegex.Match(source); oMatch.Success; oMatch = oMatch.NextMatch())
				{
					author.Text = oMatch.Groups["Author"].ToString();
				}

				oRegex = new Regex("" + ssource +"(?<Source>.+?)"+ esource +"", RegexOptions.IgnoreCase|RegexOptions.Compiled);
				for (oMatch = oRegex.Match(source); oMatch.Success; oMatch = oMatch.NextMatch())
				{
					this.source.Text = oMatch.Groups["Source"].ToString();
				}
			
				// Extra pages are followed only when both next-page markers are set.
				if (snp.Length > 0 && enp.Length>0)
				{
						string np="";
						string sStrNM="";
						// Captures each link's href found between the markers.
						sStrNM=snp+"(?<HTML><a[^>]*href\\s*=\\s*[\\\"\\']?(?<href>[^\"'>\\s]*)[\\\"\\']?[^>]*>(?<title>[^<]+|.*?)?</a\\s*>)"+enp;
						Regex RegexNM = new Regex(sStrNM,RegexOptions.IgnoreCase|RegexOptions.Compiled);
						for (Match MatchNM=RegexNM.Match(source);MatchNM.Success;MatchNM=MatchNM.NextMatch())
						{
							// Each absolute page URL is followed by '|'. For example, "u1|u2|"
							// splits into ["u1","u2",""], which is why the loop stops at Length-1.
							np=np+chkurl(MatchNM.Groups["href"].ToString(),mUrl,sUrl)+"|";
						}
						string[] ArrPage=np.Split('|');
						for (int i=0;i<ArrPage.Length-1;i++)
						{
							string NewSource=inc.GetSource(ArrPage[i].Trim(),charset);
							string matchstr;
							oRegex = new Regex("" + scontent +"(?<Content>[\\s\\S]+?)"+ econtent +"", RegexOptions.IgnoreCase|RegexOptions.Compiled);
							for (oMatch = oRegex.Match(NewSource); oMatch.Success; oMatch = oMatch.NextMatch())
							{
								matchstr = chkImgUrl(oMatch.Groups["Content"].ToString(),mUrl,sUrl);
								str_replace = saq.Split('\n');
								str_to = eaq.Split('\n');
								for (int k=0;k<str_replace.Length;k++)
								{
									Regex r = new Regex("" + str_replace[k]  + "",RegexOptions.IgnoreCase|RegexOptions.Compiled);
									for(Match m=r.Match(matchstr);m.Success;m=m.NextMatch())
									{
										if (m.Groups[0].ToString().Length>0)
										{
											matchstr=matchstr.Replace((m.Groups[0]).ToString(),str_to[k]);
										}
									}
								}
								// Each extra page's content is appended after a "[JF:Page]"
								// separator, so the article keeps its page breaks.
								Content.Value=Content.Value+"[JF:Page]"+matchstr;
							}
						}
				}
				#endregion

				inputdate.Text=DateTime.Now.ToString();
				#region 栏目处理
				// Categories come ordered by root and then order, so the dropdown lists them as a
				// tree.
				string strsql="select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category ";
				strsql+="order by CategoryRoot desc,orders";
				System.Data.DataSet ds=dc.GetDataSet(strsql,conn.dbconn);
				int rowsa=ds.Tables[0].Rows.Count;
				for (int i=0;i<rowsa;i++)
				{
					string str1="";
					string ParentID="";

					// Each level of CompriseCategoryCount adds "--", indenting child categories in
					// the list.
					for (int j=0;j<Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCategoryCount"]);j++)
					{
						str1+="--";
					}
					if(ds.Tables[0].Rows[i]["CategoryParent"].ToString()!="0")
					{
						// Child items carry "parent,id", for example "2,15"; top-level items carry
						// just the id. Their last element is what the handlers use as the category
						// key.
						ParentID=ds.Tables[0].Rows[i]["CategoryParent"].ToString()+","+ds.Tables[0].Rows[i]["CategoryID"].ToString();
					}
					else
					{
						ParentID=ds.Tables[0].Rows[i]["CategoryID"].ToString();
					}
					rCategory.Items.Add(new ListItem(str1+ds.Tables[0].Rows[i]["CategoryName"].ToString(),ParentID));
				}
				// If no item value equals CategoryID, IndexOf returns -1 and nothing is selected.
				rCategory.SelectedIndex=rCategory.Items.IndexOf(rCategory.Items.FindByValue(""+CategoryID+""));
				#endregion
				inc.PlasesWait(false,"");
				#endregion
			}
			try
			{
				//				=将缩略图设置开始
				string[] arrayThumb = Regex.Split(CategoryID,",");

				try 
				{
					SqlCommand Thumbcomm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
					Thumbcomm.CommandType=System.Data.CommandType.StoredProcedure;
					Thumbcomm.Parameters.Add("@SqlCommand","select CategorySet from JF_Category where CategoryID=");
					Thumbcomm.Parameters.Add("@SqlType","ExecuteSql");
					Thumbcomm.Parameters.Add("@ID",arrayThumb[arrayThumb.Length-1]);
					string CateThumb = Thumbcomm.ExecuteScalar().ToString();

					// The first two '|' segments of CategorySet are the thumbnail width and
					// height. A missing row or a shorter value throws and falls back to 120 × 120.
					string[] arrayinfo = CateThumb.Split('|');
					ThumbWidth	=arrayinfo[0];
					ThumbHeight	=arrayinfo[1];

				} 
				catch 
				{
					ThumbWidth	="120";
					ThumbHeight	="120";
				}

                //初始化新闻属性

                string TemplID = "0"; //存储模板的Id
				// Edit mode: load the stored record into the controls, check ownership permissions
				// and move saved topics and rates into the selected lists.
				if(NewsID != "0")
				//				=如果为编辑状态
				{
					if (FromUrl == "JF_Recycle.aspx")
					{
						// Relabels the modify button for restoring an item from the recycle bin.
						n_modify.Text="还原新闻";
					}

					n_add.Visible=false;

					
					string sqlmd="select Title,STitle,Content,Click,Editer,Author,Keyword,Auditing,InputDate,Recommend,Source,Datepath,FileName,TempletID,TitleColor,sTitleColor,InputUser,NotPage,TitleNews,ObjUrl,SpecialtyNewsID,PicPath,PicDepict,NewsRate from JF_News where NewsID=";

					#region 查询相应新闻信息
					SqlCommand comm=new SqlCommand("sp_jfnewsdata",conn.dbconn);
					comm.CommandType=System.Data.CommandType.StoredProcedure;
					comm.Parameters.Add("@SqlCommand",sqlmd);
					comm.Parameters.Add("@ID",NewsID);
					comm.Parameters.Add("@SqlType","ExecuteSql");
					SqlDataReader n_rs=comm.ExecuteReader();
					#endregion
					
					#region 检查用户是否有权编辑自己发布的新闻
					// The same ownership rule as n_modify_Click decides which permission is
					// checked before the values are shown.
					if(n_rs.Read())
					{
						if (n_rs["InputUser"].ToString()!=inc.GetUserCookies("UserName",Request.RawUrl))
						{
							inc.ChkPermission("news|he|modify");
						}
						else
						{
							inc.ChkPermission("news|modify");
						}
					#endregion
					
					#region 设置属性值
						// Positional indexes follow the column order in sqlmd; changing that
						// select list means updating these indexes.
						title.Text=n_rs[0].ToString();
						stitle.Text=n_rs[1].ToString();
						Content.Value = n_rs[2].ToString(); 
						click.Text=n_rs[3].ToString();
						editer.Text=n_rs[4].ToString();
						author.Text=n_rs[5].ToString();
						keyword.Text=n_rs[6].ToString() ;
						audit.Checked=System.Convert.ToBoolean(n_rs[7]);
						inputdate.Text=n_rs[8].ToString();
						// GetBoolean throws on a NULL column, unlike the Convert call used for
						// Auditing.
						recommend.Checked=n_rs.GetBoolean(9);
						source.Text=n_rs[10].ToString();
						r_datepath=n_rs[11].ToString();
						r_filename=n_rs[12].ToString();
						TemplID=n_rs["TempletID"].ToString();
						TitleColor=n_rs["TitleColor"].ToString();
						sTitleColor=n_rs["sTitleColor"].ToString();
						notpage.Checked=n_rs.GetBoolean(17);
						TitleNews.Checked=n_rs.GetBoolean(18);
						// Title news hides the content, template and paging rows and shows the
						// target URL row.
						if (TitleNews.Checked==true) script="<script>tab_content.style.display = \"none\";tr_objurl.style.display = \"\";tr_templet.style.display = \"none\";td_notpage.style.display = \"none\";</script>";
						if(n_rs["ObjUrl"].ToString()!="") 
						{objurl.Text=n_rs["ObjUrl"].ToString();}
						this.g_SpecialtyNewsID=n_rs["SpecialtyNewsID"].ToString();
						this.g_newsrate=n_rs["NewsRate"].ToString();
						if (this.g_SpecialtyNewsID!="") script += "<script>tab_subject.style.display = \"\";</script>";
						if (this.g_newsrate!="") script += "<script>tr_rate.style.display = \"\";</script>";

						this.picpath.Text=n_rs["PicPath"].ToString();
						this.depict.Text=n_rs["PicDepict"].ToString();
						n_rs.Close();
					}
					else
					{
						// An unknown NewsID sends the user to the error page.
						Response.Redirect("../include/error.aspx?err_depict=新闻不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
					}

					n_rs.Close();
					#endregion
					
					#region 查询专题栏目语句
					// Topic values get a leading comma so they match the ",id" segments in stored
					// SpecialtyNewsID strings.
					System.Data.DataSet SNewsds=dc.GetDataSet("select SpecialtyNewsID,Title from JF_SNews order by SpecialtyID desc",conn.dbconn);
					for (int i=0;i<SNewsds.Tables[0].Rows.Count;i++)
					{
						this.List_NotSubject.Items.Add(new ListItem(SNewsds.Tables[0].Rows[i]["Title"].ToString(),","+SNewsds.Tables[0].Rows[i]["SpecialtyNewsID"].ToString()));
					}
					#endregion
					// For example, ",3,7" splits into ["","3","7"]; starting at 1 skips the empty
					// first element, and each matching topic moves to the selected list.
					String[] arrSubjectA=this.g_SpecialtyNewsID.Split(',');
					for (int i=1;i<arrSubjectA.Length;i++)
					{
						if(this.List_NotSubject.Items.IndexOf(this.List_NotSubject.Items.FindByValue(","+arrSubjectA[i]))!=-1) 
						{
							int indl1 = this.List_NotSubject.Items.IndexOf(this.List_NotSubject.Items.FindByValue(","+arrSubjectA[i]));
							this.List_YesSubject.Items.Add(new ListItem(this.List_NotSubject.Items[indl1].Text.ToString(),this.List_NotSubject.Items[indl1].Value.ToString()));
							this.List_NotSubject.Items.RemoveAt(indl1);
						}
					}

					// Saved rates are matched the same way against ",id" values in
					// list_NewsRateNot.
					String[] arrSubjectB=this.g_newsrate.Split(',');
					for (int i=1;i<arrSubjectB.Length;i++)
					{
						if(this.list_NewsRateNot.Items.IndexOf(this.list_NewsRateNot.Items.FindByValue(","+arrSubjectB[i]))!=-1) 
						{
							int indl1 = this.list_NewsRateNot.Items.IndexOf(this.list_NewsRateNot.Items.FindByValue(","+arrSubjectB[i]));
							this.list_NewsRateSelect.Items.Add(new ListItem(this.list_NewsRateNot.Items[indl1].Text.ToString(),this.list_NewsRateNot.Items[indl1].Value.ToString()));
							this.list_NewsRateNot.Items.RemoveAt(indl1);
						}
					}
				}
				else
				//				=否则为新闻添加
				{
					// Add mode: hide the modify button, set the current time and check the add
					// permission.
					n_modify.Visible=false;
					inputdate.Text=DateTime.Now.ToString();
					inc.ChkPermission("news|add");
					//						=专题初始化
					System.Data.DataSet Subjectds=dc.GetDataSet("select SpecialtyNewsID,Title from JF_SNews order by SpecialtyID desc",conn.dbconn);
					for (int i=0;i<Subjectds.Tables[0].Rows.Count;i++)
					{
						this.List_NotSubject.Items.Add(new ListItem(Subjectds.Tables[0].Rows[i]["Title"].ToString(),","+Subjectds.Tables[0].Rows[i]["SpecialtyNewsID"].ToString()));
					}
					
					try
					{
						// The default audit state comes from the NewsState cookie; a missing or
						// unparsable value leaves the box unchecked.
						audit.Checked=bool.Parse(inc.GetUserCookies("NewsState",Request.RawUrl));
					}
					catch{}
				}
				
				//初始化模板信息
				System.Data.DataSet Templetds=dc.GetDataSet("select tid,title from JF_Templet where TempletType='新闻模板' order by tid desc",conn.dbconn);
				int hgh =Templetds.Tables[0].Rows.Count;
				// "0" is the default template; a new item keeps TemplID "0" and so selects it.
				Templet.Items.Add(new ListItem("默认模板","0"));
				for(int t=0;t<hgh;t++)
				{
					Templet.Items.Add(new ListItem(Templetds.Tables[0].Rows[t]["title"].ToString(),Templetds.Tables[0].Rows[t]["tid"].ToString()));
				}
				Templet.SelectedIndex=Templet.Items.IndexOf(Templet.Items.FindByValue(""+TemplID+""));//取模板信息

				#region 编辑信息初始化

				System.Data.DataSet rsEditor=dc.GetDataSet("select * from JF_Editor order by id desc",conn.dbconn);//Editor
				// A blank first item with value "0" lets the dropdown start with no editor chosen.
				oEditor.Items.Add(new ListItem("","0"));
				for (int i=0; i < rsEditor.Tables[0].Rows.Count;i++)
				{
					oEditor.Items.Add(new ListItem(rsEditor.Tables[0].Rows[i]["EditorName"].ToString(),rsEditor.Tables[0].Rows[i]["id"].ToString()));
				}

				System.Data.DataSet rsFrom=dc.GetDataSet("select * from JF_FromManage order by Fromid desc",conn.dbconn);//Source
				// The source dropdown gets the same blank "0" entry first.
				oSource.Items.Add(new ListItem("","0"));
				for (int i=0; i < rsFrom.Tables[0].Rows.Count;i++)
				{
					oSource.Items.Add(new ListItem(rsFrom.Tables[0].Rows[i]["FromName"].ToString(),rsFrom.Tables[0].Rows[i]["Fromid"].ToString()));
				}
				#endregion

			}
			catch (Exception ex)
			{
				// Any failure while building the form is passed to inc.Err; the connection is
				// still closed below.
				inc.Err(ex);
			}
			conn.close();
		}
		/// <summary>
		/// 更新新闻相关静态页面
		/// </summary>
		/// <param name="NewsID">新闻编号</param>
		/// <param name="Audit">是否审核</param>
		/// <param name="CategoryID">所在栏目编号</param>
		/// <param name="CategoryAutoUpdate">栏目是否自动生成</param>
		/// <param name="TitleNews">是否标题新闻</param>
		/// <returns></returns>
		String ProOther(string NewsID,bool Audit,string CategoryID,bool CategoryAutoUpdate,bool TitleNews,string SpecialtyNewsID)
		{
			//更新相关页面
			string iurl="",jurl="";
			// Regenerates static output after a save: topic pages for each id in SpecialtyNewsID,
			// category pages when auto-update is on, then the article page, or deletes it. It
			// returns alert text to append to the caller's message.
			bool ercc_bool=false;
			new SqlCommand("select * from JF_Index",conn.dbconn);
			
			if (ercc_bool==true) 
			{cd.CreateIndex(jurl,iurl);}

			// Topic ids use the leading-comma form, so index 0 is empty and generation starts at
			// 1.
			String[] arrayA=SpecialtyNewsID.Split(',');
			for (int i=1;i<arrayA.Length;i++)
			{cd.CreateSpecialty(arrayA[i]);}

			// With auto-update on, the category's pages are rebuilt starting at page 1.
			if(CategoryAutoUpdate==true)
			{
				cd.GetCategoryPro(CategoryID,1);
			}
            // A null NewsID marks a new article; its page is built only when it is audited and not
            // title news.
            if(NewsID==null) //若是新添加新闻的话
            {
                if (TitleNews == false)
                {
                    if (Audit == true)//及时更新内容新闻
                    {
                        SqlCommand cmdid=new SqlCommand("sp_jfnewsdata",conn.dbconn);
                        cmdid.CommandType=System.Data.CommandType.StoredProcedure;
                        // The highest NewsID in the category is taken as the row just inserted;
                        // single quotes in CategoryID are doubled before it is placed in the
                        // statement text.
                        cmdid.Parameters.Add("@SqlCommand","select max(NewsID) from JF_News where CategoryID='"+(CategoryID+"").Replace("'","''")+"'");
                        cmdid.Parameters.Add("@SqlType","ExecuteSql");
                        NewsID=cmdid.ExecuteScalar().ToString();
                        cd.CreateNews(NewsID);
                        
                    }
                }
            }
            else
            {
                //= 若更新原来的新闻
                if(g_titlenews==false && Audit!=false)
                {
						// An audited normal article gets its static page rebuilt; any other case
						// deletes the page through "delfile".
						cd.CreateNews(NewsID);
                }
                else
                {
                    cd.Execute("delfile", NewsID,"");
                }
			}
			// ProCreate is disposed and the connection closed here, after all generation calls;
			// the callers close the connection again afterwards.
			cd.Dispose();
			conn.close();
			String proreturn1 = "";
			// The "\\n" sequences become newlines inside the JavaScript alert string written by
			// the caller.
			if(CategoryAutoUpdate) proreturn1 = "\\n栏目首页更新成功!";
			if (ercc_bool==true) proreturn1 += "\\n网站首页更新成功!";
			return proreturn1; 
		}
	}
}
