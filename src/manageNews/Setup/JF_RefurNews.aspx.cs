/*
 * Regenerates the static output for selected news categories. Page_Load lists the categories to
 * choose from. s_refurnews_Click reads the posted category ids, the job codes in retype and an
 * optional date window, then loops over the categories on one open connection. For each category
 * it looks up the row and builds the id used for matching. Depending on the codes, it has the
 * ProCreate helper rebuild each approved news page, the category front page, the category list
 * pages or the site home page. Progress is sent to the browser as small scripts flushed during the
 * loop.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelnoVex.manageNews.Setup
{
public class JF_RefurNews : System.Web.UI.Page
{
   protected inc conn=new inc();
   /// <summary>
   /// Page generator used by every rebuild step; it is disposed once, after all categories are
   /// done.
   /// </summary>
   protected ProCreate cd=new ProCreate();
   protected HtmlForm Form1;
   protected Repeater list_category;
   protected Button s_refurnews;

  
    private void Page_Load(object sender, System.EventArgs e)
    {
           
           inc.ChkPermission("system|refurbish");

           if(!Page.IsPostBack)
		  {
                conn.open();
                // The display order is CategoryRoot descending, then orders.
                SqlCommand comm=new SqlCommand("select CategoryID,CompriseCategoryCount,SubCategoryCount,CategoryName,CategoryParent,CategoryDate from JF_Category order by CategoryRoot desc,orders",conn.dbconn);
                SqlDataAdapter mydata=new SqlDataAdapter(comm);
                DataSet ds=new DataSet();
			    mydata.Fill(ds);
		    	     list_category.DataSource=ds;
                    list_category.DataBind();

                conn.close();
           }

    }
    
    private void s_refurnews_Click(object sender, System.EventArgs e)
    {
         
            string ssql="";
            // Appending "" turns a missing field into an empty string so the IndexOf checks below
            // work. Each digit selects a job: 1 news pages, 2 category front page, 3 category list
            // pages, 4 site home page. For example, "1,4" runs the news pages and the home page.
            string retype=Request.Form["retype"]+"";  //刷新类型
 			string s_v=Request.Form["categoryid"];
            String sTime=Request.Form["stime"];
		    String eTime=Request.Form["etime"];
            // The date window applies only when both dates are present and parse; otherwise every
            // approved news item is included. Both bounds are exclusive and are formatted
            // invariantly as yyyy-MM-dd HH:mm:ss.
            DateTime startTime, endTime;
            //查询新闻的条件
            if( (sTime!="")&&(eTime!="") && DateTime.TryParse(sTime,out startTime) && DateTime.TryParse(eTime,out endTime) )
               ssql=" and InputDate>'"+startTime.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture)+"' and InputDate<'"+endTime.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture)+"'";
		    
		    // If no category is checked, the user gets an alert and the handler stops before any
		    // database work.
		    if (s_v==null)
            {
              Response.Write("<script>alert('请选择需要刷新的栏目，点击确定返回！');window.location.href='JF_RefurNews.aspx'</script>");
              return;
            }

            // The wait display is switched on here and off again after the loop.
            inc.PlasesWait(true,"正在刷新新闻, 请稍等...");

		    //刷新操作开始
            conn.open();
		    string[] arstr;
		    // Posted ids arrive comma-joined, such as "3,12,15", and each one is handled in turn.
		    arstr=System.Text.RegularExpressions.Regex.Split(s_v, ",");
		    for (int j=0;j<arstr.Length;j++)
             {
			    string c_id=arstr[j];
                string c_name="";

                // 读取栏目信息
                SqlCommand comm=new SqlCommand("select CategoryPath,CategoryDir,NewsTemplet,FileExt,NewsNavigation,CategoryParent,CategoryName from JF_Category where CategoryID=@CategoryID",conn.dbconn);
                comm.Parameters.Add("@CategoryID",arstr[j]);

                SqlDataReader myreader=comm.ExecuteReader();
                if (myreader.Read())
                {
   				     // For a child category, c_id becomes "parent,id", so category 12 under parent
   				     // 3 gives "3,12"; that combined string is what the news queries and
   				     // GetCategoryPro receive.
   				     if (myreader["CategoryParent"].ToString()!="0")
                          c_id=myreader["CategoryParent"].ToString()+ ","+ c_id;

                     c_name=myreader["CategoryName"].ToString();

                }else{
                     // An unknown id ends the whole run with a redirect to the error page, so any
                     // categories after it are not processed.
                     Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code="+"&err_url="+Server.UrlEncode(Request.RawUrl) +"");
                     return ;
                } 
                // The reader must be closed before the next command on this connection opens
                // another one.
                myreader.Close(); 


                //刷新新闻
			    if (retype.IndexOf("1")!=-1)
                {

					   // The total count is used only for the progress text.
					   SqlCommand myCommand_1=new SqlCommand("select count(newsid) from JF_News where isdel=0 and auditing=1 and CategoryID=@CategoryID " + ssql + "",conn.dbconn);
					   myCommand_1.Parameters.Add("@CategoryID",c_id);
                       int rscount=(int)myCommand_1.ExecuteScalar();

                       int count=0;
                       SqlCommand comm1=new SqlCommand("sp_jfnewsdata",conn.dbconn);
                       comm1.CommandType=CommandType.StoredProcedure;
                       // The query reaches the stored procedure as text, so single quotes in c_id
                       // are doubled; the date clause in ssql is appended as built above.
                       comm1.Parameters.Add("@SqlCommand","select NewsID,Title from JF_News where isdel=0 and auditing=1 and CategoryID='"+ c_id.Replace("'","''") +"' " + ssql + "");
                       comm1.Parameters.Add("@SqlType","ExecuteSql");
                       SqlDataReader dr=comm1.ExecuteReader();
                     
                        while (dr.Read())
                        {
                             // Flushing around each write lets the browser run the progress script
                             // while generation goes on.
                             Response.Flush();
                             // Shows the title and how many items were finished before it, such as
                             // 0/25 for the first of 25; JavaScriptStringEncode keeps the title
                             // inside the quoted string.
                             Response.Write("<script>gettitle.innerText = \""+HttpUtility.JavaScriptStringEncode(dr["Title"].ToString())+" \\n ("+count+"/"+rscount+")\";</script>"); 
                             Response.Flush();


  							// Rebuilds the static page for this news id; count goes up only after
  							// this call returns.
  							cd.CreateNews(dr["NewsID"].ToString());

                            count++;
                        }
                        dr.Close();
                                  
                 }


                 //刷新栏目首页
                 if (retype.IndexOf("2")!=-1)
                 {

                       Response.Flush(); 
                       Response.Write("<script>gettitle.innerText = \"正在刷新《"+ HttpUtility.JavaScriptStringEncode(c_name) +"》栏目首页\";</script>"); 
                       Response.Flush();  


					   // Mode 1 is the front-page job; the list-page branch below passes 2.
					   cd.GetCategoryPro(c_id,1);

                 }
		         //刷新栏目分页
                 if (retype.IndexOf("3")!=-1)
                 {

                        Response.Flush(); 
                        Response.Write("<script>gettitle.innerText = \"正在刷新《"+ HttpUtility.JavaScriptStringEncode(c_name) +"》栏目分页\";</script>"); 
                        Response.Flush();  

 					    cd.GetCategoryPro(c_id,2);

                 }
        
                   //刷新主页
                 if (retype.IndexOf("4")!=-1)
                 {
	
                     // Code 4 sits inside the category loop, so the home page is rebuilt once for
                     // each selected category.
                     Response.Flush(); 
                     Response.Write("<script>gettitle.innerText = \"正在刷新网站首页\";</script>"); 
                     Response.Flush();  

                     // Only the first JF_Index row is used; it supplies the home page output path
                     // and its template.
                     SqlCommand myCommand_2=new SqlCommand("select IndexPath,IndexTemplet from JF_Index",conn.dbconn);
                     SqlDataReader myreader_2=myCommand_2.ExecuteReader();
			         if(myreader_2.Read()){
					            cd.CreateIndex(myreader_2[0].ToString(),myreader_2[1].ToString());
			         }
				     myreader_2.Close();
                 }






             }//读取一个栏目结束


            conn.close();
            // Disposed only after every category has been processed and the connection is closed.
            cd.Dispose();
            inc.PlasesWait(false,"");
		    //刷新操作结束
            Response.Write("<script>alert('刷新新闻完成，点击确定返回！');window.location.href='JF_RefurNews.aspx'</script>");

    }

   #region Web 窗体设计器生成的代码

    override protected void OnInit(EventArgs e)
    {

        InitializeComponent();
        base.OnInit(e);
    }
        
    private void InitializeComponent()
    {    
	this.s_refurnews.Click += new System.EventHandler(this.s_refurnews_Click);
	this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
   
  
}
}
