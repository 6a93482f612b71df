/*
 * Runs the news search page. On a first request, Page_Load turns the keyword and content
 * parameters into a filter on JF_News rows that are not deleted and are audited, using full-text
 * Contains or LIKE as the JF_Setup SearchFullTxt setting decides, and asks sp_jfpage for the match
 * count. BindData then loads the current page of rows into list_news. The filter is kept in
 * ViewState through ssql, so pager_PageChanged can rebind other pages on postback. Both search
 * buttons send the browser back to this page with new query parameters, and a SearchState cookie
 * lasting SearchTime seconds throttles postbacks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Wuqi.Webdiyer;
using System.Text.RegularExpressions;

namespace SelnoVex
{
    /// <summary>
    /// search 的摘要说明。
    /// </summary>
    public class search : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label copyinfo;
        protected inc conn;
        protected System.Web.UI.WebControls.Button bot_btn;
        protected System.Web.UI.WebControls.CheckBox bot_content;
        protected System.Web.UI.WebControls.TextBox bot_txt;
        protected Wuqi.Webdiyer.AspNetPager pager;
        protected System.Web.UI.WebControls.Repeater list_news;
        protected System.Web.UI.WebControls.Button top_btn;
        protected System.Web.UI.WebControls.CheckBox top_content;
        protected System.Web.UI.WebControls.TextBox top_txt;
        protected System.Web.UI.WebControls.Label Total;
        protected System.Web.UI.WebControls.Label UseTime;
        protected System.Web.UI.WebControls.Label CurrentCount;
        /// <summary>
        /// Read again from the request on every Page_Load. The value "0" means no search.
        /// </summary>
        private string keyword;
        /// <summary>
        /// Stored in ViewState so the filter built on the first request survives postbacks. It
        /// stays null until a keyword search builds it.
        /// </summary>
        private string ssql { get { return (string)ViewState["ssql"]; } set { ViewState["ssql"] = value; } }
        /// <summary>
        /// The wait between searches, in seconds. It is read from JF_Setup only on postback and
        /// stays 0 otherwise or when that read fails.
        /// </summary>
        public int SearchTime;
	
        public search()
        {
            conn=new inc();
            SearchTime=0;
        }

        /// <summary>
        /// Fills list_news with one page of matching rows, newest NewsID first, through sp_jfpage,
        /// and sets the count labels from pager. It opens and closes its own connection, and any
        /// exception becomes a browser alert instead of propagating.
        /// </summary>
        private void BindData( string condition)
        {
            try
            {
                conn.open();

				Total.Text=pager.RecordCount.ToString();
				// Example: PageSize 20 and CurrentPageIndex 3 show "41 - 60". The upper figure is
				// always PageSize times the index, whatever number of rows the page holds.
				CurrentCount.Text="<b>" +(pager.PageSize*(pager.CurrentPageIndex-1)+1).ToString() + "</b> - <b>" +
					(pager.PageSize*pager.CurrentPageIndex).ToString()+ "</b>";

                SqlDataAdapter myCommand = new SqlDataAdapter("sp_jfpage", conn.dbconn);
                myCommand.SelectCommand.CommandType = CommandType.StoredProcedure;
                myCommand.SelectCommand.Parameters.Add("@Tables", "JF_News");

                //主键
                myCommand.SelectCommand.Parameters.Add("@PrimaryKey", "NewsID");
                //返回字段
                myCommand.SelectCommand.Parameters.Add("@Fields", "Title,InputDate,CategoryID,NewsID,Auditing,DatePath,FileName,TitleColor,TitleNews,ObjUrl,PicPath,PicDepict,Recommend,Content");
                //参数
                myCommand.SelectCommand.Parameters.Add("@Filter", condition);
                //排序
				myCommand.SelectCommand.Parameters.Add("@Sort", "NewsID desc");
                // The page index is 1-based, as the (CurrentPageIndex-1) in the range label
                // assumes.
                myCommand.SelectCommand.Parameters.Add("@pageindex", pager.CurrentPageIndex);
                myCommand.SelectCommand.Parameters.Add("@pagesize", pager.PageSize);
                DataSet myDataSet = new DataSet();
                myCommand.Fill(myDataSet);
                list_news.DataSource = myDataSet.Tables[0];
                list_news.DataBind();
                myCommand.Dispose();

                conn.close();
            }
            catch(Exception   e) 
            {
                // Single quotes are removed from the message so it cannot end the alert string.
                Response.Write("<script>alert('"+e.Message.Replace("'","")+"')</script>");
            }
        }

        /// <summary>
        /// bool.ToString yields "True" or "False", which matches the content == "True" test. The
        /// new request then runs the first-request branch with the new keyword.
        /// </summary>
        private void bot_btn_Click(object sender, System.EventArgs e)
        {
            string key;
            string iscontent;
            key=inc.FilterSql(bot_txt.Text,false,true);
            iscontent=bot_content.Checked.ToString();
            Response.Write("<script>window.location.href='?keyword=" + Server.UrlEncode(key) + "&content=" + iscontent + "'</script>");
        }
        /// <summary>
        /// The lazy pattern removes each tag separately, so "&lt;p&gt;abc&lt;/p&gt;" becomes "abc".
        /// Every case-sensitive occurrence of keyword is then wrapped in a red font tag, and
        /// Regex.Escape makes characters such as "." match literally.
        /// </summary>
        public string DelHtml(string txt)
        {
            string patrnScipt;
            
            // 删除 HTML

            patrnScipt = "<.*?>";
            Regex regex = new Regex(patrnScipt);
            txt=regex.Replace(txt, "");

            txt= System.Text.RegularExpressions.Regex.Replace(txt, Regex.Escape(keyword), "<font color='red'>"+keyword+"</font>");
            return txt;
            
        }
        /// <summary>
        /// Same lookup as in readnews: the last comma-separated element of CategoryID selects the
        /// row, and CategoryDomain or FileExt is returned.
        /// </summary>
        public string getCategory(string CategoryID,Boolean otype)//栏目目录
        {
            string prefixurl="";
            string defaultext="";
            string[] tempstr = Regex.Split(CategoryID, ",");			
			
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@SqlCommand", "select CategoryDomain,FileExt from JF_Category where CategoryID=");
            cmd.Parameters.Add("@ID", tempstr[tempstr.Length-1]);

            cmd.Parameters.Add("@SqlType", "ExecuteSql");

            System.Data.SqlClient.SqlDataReader myReader = cmd.ExecuteReader();
            if (myReader.Read())
            { 
				prefixurl=myReader[0].ToString();
				defaultext=myReader[1].ToString();
            }
            myReader.Close();
			
            if (otype) return prefixurl;
            else return defaultext;
        }
        /// <summary>
        /// Reads CategoryName for the last element of a comma-separated CategoryID through
        /// sp_jfnewsdata.
        /// </summary>
        public string getCategoryName(string CategoryID)//栏目名
        {
            string[] tempstr = Regex.Split(CategoryID, ",");			
			
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@SqlCommand", "select CategoryName from JF_Category where CategoryID=");
            cmd.Parameters.Add("@ID", tempstr[tempstr.Length-1]);

            cmd.Parameters.Add("@SqlType", "ExecuteSql");

            return cmd.ExecuteScalar().ToString();
        }


        private void InitializeComponent()
		{    
            this.top_btn.Click += new System.EventHandler(this.top_btn_Click);
        this.pager.PageChanged += new Wuqi.Webdiyer.PageChangedEventHandler(this.pager_PageChanged);
            this.bot_btn.Click += new System.EventHandler(this.bot_btn_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
        private void Page_Load(object sender, System.EventArgs e)
        {
            // The elapsed seconds from here to the end of the handler are shown in UseTime. The
            // early return for keyword "0" skips this.
            DateTime beginTime = DateTime.Now;          

            keyword=inc.FilterSql(Request["keyword"],false,false);
            string content = Request["content"];
 
            conn.open();

            if (!Page.IsPostBack)
            {
                // With no search requested, the connection is closed and list_news is never bound.
                if (keyword=="0")
                {
                    conn.close();
                    return ; 
                }

                try
                {
                    SqlCommand fulltxtcmd = new SqlCommand("select SearchFullTxt from JF_Setup", conn.dbconn);
                    // SearchFullTxt has to parse as True or False. Any failure in this block,
                    // whether parsing or the count query, is swallowed: RecordCount stays
                    // unchanged, ssql may stay null, and BindData still runs.
                    Boolean issearchfulltxt = Boolean.Parse(fulltxtcmd.ExecuteScalar().ToString());


                    if (keyword != "0")
                    {
                        string sqlkey = keyword.Replace("'", "''");
                        if (content == "True")
                        {
                            // Example: keyword abc with content True and no full-text search gives
                            // "isdel=0 and auditing=1 and (Title like '%abc%' or Content like
                            // '%abc%')". Without content only Title is tested.
                            if (issearchfulltxt)
                                ssql = "isdel=0 and auditing=1 and ((Contains(Title,'%" + sqlkey + "%') or Contains(Content,'%" + sqlkey + "%')))";
                            else
                                ssql = "isdel=0 and auditing=1 and  (Title like '%" + sqlkey + "%' or Content like '%" + sqlkey + "%')";
                            
                            // The checkboxes are restored only when content is "True", so they
                            // reflect the searched scope.
                            this.top_content.Checked = Boolean.Parse(content);
                            this.bot_content.Checked = Boolean.Parse(content);
                        }
                        else
                        {
                            if (issearchfulltxt)
                                ssql = "isdel=0 and auditing=1 and (Contains(Title,'%" + sqlkey + "%'))";
                            else
                                ssql = "isdel=0 and auditing=1 and (Title like '%" + sqlkey + "%')";

                        }
                        // Both text boxes show the keyword that was searched.
                        this.top_txt.Text = this.keyword;
                        this.bot_txt.Text = this.keyword;

                        System.Data.SqlClient.SqlCommand mycmd = new SqlCommand("sp_jfpage", conn.dbconn);
                        mycmd.CommandType = CommandType.StoredProcedure;

                        mycmd.Parameters.Add("@Tables", "JF_News");
                        mycmd.Parameters.Add("@PrimaryKey", "NewsID");
                        // With @docount the scalar result is cast to int and stored in
                        // RecordCount, which BindData's labels and page count depend on.
                        mycmd.Parameters.Add("@docount", true);
                        mycmd.Parameters.Add("@Filter", ssql);
                        pager.RecordCount = (int)mycmd.ExecuteScalar();
                    }
                }
                catch
                { }

                conn.close();//BindData 自己打开连接
                BindData(ssql);
			}
			else
			{
                try
                {
                    // A failure here leaves SearchTime at 0.
                    SqlCommand searchtimecmd = new SqlCommand("select SearchTime from JF_Setup", conn.dbconn);
                    this.SearchTime = (int)searchtimecmd.ExecuteScalar();
                }
                catch
                { 
                }

                // A cookie still holding "true" means the last search has not yet reached its
                // expiry. The page alerts with the interval, goes back, and Response.End stops the
                // request.
                if (Request.Cookies["SearchState"] != null)
                    if (Request.Cookies["SearchState"].Value == "true")
                    {
                        Response.Write("<script>alert('每次搜索时间间隔 " + SearchTime + " 秒 ');history.back();</script>");
                        conn.close();
                        Response.End();
                    }
                // Example: with SearchTime 10, another postback within 10 seconds is refused. With
                // 0 the cookie expires at once, so no wait applies.
                Response.Cookies["SearchState"].Value = "true";
                Response.Cookies["SearchState"].Expires = DateTime.Now.AddSeconds(SearchTime);
            }

            conn.close ();

            TimeSpan ts = DateTime.Now - beginTime;
            UseTime.Text = ts.TotalSeconds.ToString();
        }

        /// <summary>
        /// keyword comes from the current request, and ssql comes from ViewState.
        /// </summary>
        private void pager_PageChanged(Object src, PageChangedEventArgs e)
        {
            if (keyword != "0")
            {
                pager.CurrentPageIndex = e.NewPageIndex;
                BindData(ssql);
            }
        }

        private void top_btn_Click(object sender, System.EventArgs e)
        {
            string key;
            string iscontent;
            // Same redirect as the bottom button, taking the top box and checkbox.
            key=inc.FilterSql(top_txt.Text,false,true);
            iscontent=top_content.Checked.ToString();
            Response.Write("<script>window.location.href='?keyword=" + Server.UrlEncode(key) + "&content=" + iscontent + "'</script>");
        }
    }
}
