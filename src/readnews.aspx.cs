/*
 * Serves a previous or next request for a news item. Page_Load reads NewsID, CategoryID, OType and
 * ShowTitle, selects the nearest article in the same category with a higher or lower NewsID, and
 * writes either a JavaScript document.write of its title or a script that redirects the browser to
 * it. getCategory supplies the URL prefix and file extension for that redirect and runs on the
 * connection Page_Load has already opened, so it has to be called between conn.open and
 * conn.close.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Text.RegularExpressions;

namespace SelnoVex
{
    /// <summary>
    /// readnews 的摘要说明。
    /// </summary>
    public class readnews : System.Web.UI.Page
    {
        /// <summary>
        /// One inc per page instance; every command in this class runs on its dbconn.
        /// </summary>
        private inc conn;
	
        public readnews()
        {
            this.conn = new inc();
        }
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


        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
        /// <summary>
        /// InitializeComponent runs first, so the Load handler is attached before the page raises
        /// Load.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            string newsid;
            string categoryid;
            string otype;
            string showtitle;

            newsid= inc.FilterSql(Request["NewsID"],true,true);
            categoryid= inc.FilterSql(Request["CategoryID"],false,true);
            otype=Request["OType"].ToLower();
            showtitle=Request["ShowTitle"];
            string sqlstr;
            // Doubling single quotes keeps the category text inside its quoted literal, while
            // newsid is placed unquoted as a number.
            string sqlcateid = categoryid.Replace("'", "''");
            // Only the lowered value "next" looks upward, and that query has no order by. Any
            // other value takes the closest lower id: for NewsID 57 it returns the row with the
            // highest NewsID below 57.
            if (otype=="next")
                sqlstr = "select top 1 DatePath,FileName,Title,TitleNews,ObjUrl from JF_News where NewsID>" + newsid + " and CategoryID='"+sqlcateid+"'";
            else
                sqlstr = "select top 1 DatePath,FileName,Title,TitleNews,ObjUrl from JF_News where NewsID<" + newsid + " and CategoryID='"+sqlcateid+"' order by NewsID desc";

            // The connection opens before getCategory, because both of its lookups use
            // conn.dbconn.
            conn.open();
            string prefixurl=getCategory(categoryid,true); 
            string defaultext=getCategory(categoryid,false);

            System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@SqlCommand", sqlstr);
            cmd.Parameters.Add("@SqlType", "ExecuteSql");
            System.Data.SqlClient.SqlDataReader myReader = cmd.ExecuteReader();

            if (myReader.Read()) 
            {
                // ShowTitle has to equal "true" exactly. JavaScriptStringEncode keeps quotes in
                // the title from ending the document.write string.
                if(showtitle=="true")
                    Response.Write("document.write('" + HttpUtility.JavaScriptStringEncode(myReader["Title"].ToString())+"');");
                else 
                {
                    // Example: prefix "/news/", DatePath "d1", FileName "123" and extension "html"
                    // give "/news/d1/123.html". When TitleNews parses as True, ObjUrl replaces
                    // that built path.
                    string burl=prefixurl + myReader["DatePath"].ToString() + "/" + myReader["FileName"].ToString()+"."+ defaultext;
                    //如果是链接新闻
                    if (Boolean.Parse(myReader["TitleNews"].ToString())) 
                        burl=myReader["ObjUrl"].ToString();

                    Response.Write("<script>window.location.href='" + HttpUtility.JavaScriptStringEncode(burl) + "';</script>");
                }
            }
            else
            {
                // No neighbouring article exists, so either an empty title is written or the
                // browser is sent back in its history.
                if(showtitle=="true")
                    Response.Write("document.write('');");
                else
                    Response.Write("<script>history.back();</script>");
            }
            // The reader is closed before the connection it reads from.
            myReader.Close();
            conn.close();		
        }
    }
}
