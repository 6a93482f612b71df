/*
 * Lists the JF_log table one page at a time, optionally narrowed to one user, and deletes either
 * the checked log rows or all of them. Page_Load checks permission, turns the UserName query value
 * into the filter in ssql and, on the first request, fills the user drop-down, counts the matching
 * rows into the pager and calls BindData. BindData reads ssql and the pager's current index to
 * fetch just one page of rows. The filter button and both delete buttons finish by navigating, so
 * the filter and page number travel in the query string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelnoVex.manageNews.Setup
{
public class JF_LogManage : System.Web.UI.Page
{
    /// <summary>
    /// Database helper shared by every handler; each one opens it, runs its commands and closes it
    /// again.
    /// </summary>
    protected inc conn=new inc();
    protected HtmlForm Form1;
    protected Button l_del;
    protected Button l_delall;
    protected Button l_sel;
    protected Repeater list_log;
    protected DropDownList list_user;
    protected Wuqi.Webdiyer.AspNetPager pager;
    /// <summary>
    /// Extra WHERE clause for the log query, where empty means all users; Page_Load sets it before
    /// any click handler or BindData uses it.
    /// </summary>
    public string ssql="";
    public string UserName;

    private void BindData()
    {

        conn.open();
        SqlCommand comm=new SqlCommand("select * from JF_log " + ssql + " order by lid desc",conn.dbconn);
        SqlDataAdapter mydata=new SqlDataAdapter(comm);
        DataSet ds=new DataSet();
        // Fill skips PageSize*(CurrentPageIndex-1) rows and keeps the next PageSize, so with
        // PageSize 20 on page 3 it skips 40 rows and shows rows 41 to 60 in descending lid order.
        mydata.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),this.pager.PageSize,"log");
        list_log.DataSource=ds.Tables["log"];
        list_log.DataBind();
  
        // Shows total records, page count and current page; RecordCount comes from the count query
        // in Page_Load.
        pager.CustomInfoText = "记录总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
        pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
        pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";

        conn.close();
    }


    private void l_del_Click(object sender, System.EventArgs e)
    {
        string v;

        // Checked boxes sharing the name delid arrive as one comma-joined value such as "7,9,12";
        // null means none was checked, and then nothing happens.
        v=Request.Form["delid"];
        if (v!=null){

            string[] id_v;
		    id_v=System.Text.RegularExpressions.Regex.Split(v, ",");

                conn.open();
                for (int i=0;i<id_v.Length;i++)
                {
                    // One parameterized delete per id, all run on the same open connection.
                    SqlCommand comm=new SqlCommand("delete from JF_log where lid=@lid", conn.dbconn);
                    comm.Parameters.Add("@lid",id_v[i]);
                    comm.ExecuteNonQuery();
		        }
                conn.close();


             // The current page query value is passed back so the list reopens on the page the
             // user was viewing.
             Response.Write("<script>alert('日志删除成功!点击确定返回');window.location.href='JF_LogManage.aspx?page="+HttpUtility.UrlEncode(Request.QueryString["page"])+"'</script>");  

              }
    }

    private void l_delall_Click(object sender, System.EventArgs e)
    {


       conn.open();
	   // No WHERE clause, so every log row is removed whatever user filter is active.
	   SqlCommand comm=new SqlCommand("delete from JF_log", conn.dbconn);
       comm.ExecuteNonQuery();
       conn.close();
       Response.Write("<script>alert('日志全部删除成功!点击确定返回');window.location.href='JF_LogManage.aspx'</script>");  

    }
    
    private void l_sel_Click(object sender, System.EventArgs e)
    {
           // Filtering works by reloading with UserName in the query string; the all-users item
           // has an empty value, which Page_Load treats as no filter.
           Response.Write("<script>window.location.href='JF_LogManage.aspx?UserName="+list_user.SelectedValue+"'</script>");
    }
    
    private void Page_Load(object sender, System.EventArgs e)
    {
           // Permission check runs first on every request, including postbacks.
           inc.ChkPermission("system|log");
           // Both an empty value and "0" mean all users in the condition below.
           UserName=inc.FilterSql(Request.QueryString["UserName"],false,false);

               
           // Del() runs in the browser, and a false return cancels the button's postback.
           l_del.Attributes["onclick"] = "javascript:return Del()";
           l_delall.Attributes["onclick"] = "javascript:return Del()";

           //判断用户条件
           if ((UserName!="")&&(UserName!="0"))
              ssql="where UserName='"+UserName+"'" ;
           
           // The user list and the record count are loaded only on the first request; later page
           // changes just call BindData.
           if(!Page.IsPostBack)
           {

                //读取用户,绑定list_user
                conn.open();
                SqlDataAdapter mydata_UserAccounts=new SqlDataAdapter("select UserName from JF_User order by UserID",conn.dbconn);
                DataSet ds_UserAccounts=new DataSet();
                mydata_UserAccounts.Fill(ds_UserAccounts);
                list_user.Items.Add(new ListItem("所有用户",""));
                for (int i=0;i<ds_UserAccounts.Tables[0].Rows.Count;i++)
                {  
                   list_user.Items.Add(new ListItem(ds_UserAccounts.Tables[0].Rows[i]["UserName"].ToString(), ds_UserAccounts.Tables[0].Rows[i]["UserName"].ToString()));
                }                       
                // The count uses the same user condition as ssql, passed as a parameter; it has to
                // stay in step with BindData, or the page count and the rows shown will disagree.
                SqlCommand countcmd=new SqlCommand("select count(*) from JF_log"+(ssql==""?"":" where UserName=@UserName"),conn.dbconn);
                countcmd.Parameters.Add("@UserName",UserName);
                pager.RecordCount=(int)countcmd.ExecuteScalar();
                conn.close();


                BindData();
           }

    }

    private void pager_PageChanged(object src, Wuqi.Webdiyer.PageChangedEventArgs e)
    {
        // The index must be set before BindData, which reads it to choose the row window.
        pager.CurrentPageIndex = e.NewPageIndex;
        BindData();
    }
   #region Web 窗体设计器生成的代码
   
    override protected void OnInit(EventArgs e)
    {

        // Handlers are attached before base.OnInit so they are in place when Load and the click
        // events fire.
        InitializeComponent();
        base.OnInit(e);
    }
        
    private void InitializeComponent()
    {    
	this.l_sel.Click += new System.EventHandler(this.l_sel_Click);
	this.l_delall.Click += new System.EventHandler(this.l_delall_Click);
	this.l_del.Click += new System.EventHandler(this.l_del_Click);
	this.pager.PageChanged +=new Wuqi.Webdiyer.PageChangedEventHandler(pager_PageChanged);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    
  
}
}
