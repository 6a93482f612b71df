/*
 * Handles a click on an advertisement; the image links written by showad.aspx point here with
 * AdsID. Page_Load reads the JF_Ads row for that id and, when ClickState is on, disables the ad
 * once its click log has reached ClickCount. It logs the click through AddLog unless IP filtering
 * suppresses it, then sends the browser to ObjUrl through a script redirect. When no ad matches,
 * nothing is written, and the finally block closes the connection on every path.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SelnoVex
{
    /// <summary>
    /// Url 的摘要说明。
    /// </summary>
    public class url : System.Web.UI.Page
    {
        private inc conn; 
			
        public url()
        {
            this.conn=new inc ();
        }
        private void AddLog(string AdsID,string AdsCategoryID,string ClickTime ,string ClickIP)
        {
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@AdsID", AdsID);
            cmd.Parameters.Add("@AdsCategoryID", AdsCategoryID);
            cmd.Parameters.Add("@AccessTime", ClickTime);
            cmd.Parameters.Add("@AccessIP", ClickIP);
            cmd.Parameters.Add("@OPType","click");
            cmd.Parameters.Add("@SqlType", "ClickAdsLogAdd");

            cmd.ExecuteNonQuery();
        }


        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);

        }
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            string AdsID;
            string ObjUrl="";
            string UserHostAddress = Request.UserHostAddress;
            // DateTime.Now.ToString uses the server's culture format, and this string is what gets
            // logged.
            string ClickTime=System.DateTime.Now.ToString();
            Boolean ClickState=false;
            int ClickCount=0;
            Boolean ClickFiltrationIP=false;
            int ClickInterval=0;
            string AdsCategoryID;

            // The filtered id is passed as @ID in most queries but is concatenated directly into
            // the IP-filter query.
            AdsID= inc.FilterSql(Request["AdsID"],true,true);
            conn.open();
            try
            {
                System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@SqlCommand", "select ObjUrl,ClickState,ClickCount,ClickFiltrationIP,ClickTime,AdsCategoryID from JF_Ads where AdsID=");
                cmd.Parameters.Add("@ID", AdsID);

                cmd.Parameters.Add("@SqlType", "ExecuteSql");

                System.Data.SqlClient.SqlDataReader myReader;
                myReader=cmd.ExecuteReader();
                if (myReader.Read())
                {
                    // GetBoolean(1) and GetBoolean(3) read ClickState and ClickFiltrationIP by
                    // position in the select list.
                    ClickState=myReader.GetBoolean(1);
                    ObjUrl=myReader["ObjUrl"].ToString();
                    try 
                    {
                        // A null ClickCount makes the cast throw and leaves 0. With ClickState on,
                        // even the first click then disables the ad.
                        ClickCount=(int)myReader["ClickCount"];
                    }
                    catch
                    {
                    }

                    ClickFiltrationIP=myReader.GetBoolean(3);

                    try 
                    {
                        // The ClickTime column is the minimum interval in minutes between logged
                        // clicks from one IP, and it is compared with TotalMinutes below.
                        ClickInterval=(int )myReader["ClickTime"];
                    }
                    catch
                    {
                    }
                    AdsCategoryID=myReader["AdsCategoryID"].ToString ();
                    // The reader is closed before the cap, log and update commands run.
                    myReader.Close();

                    if (ClickState)
                    {
                        System.Data.SqlClient.SqlCommand cmd2 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.Add("@SqlCommand", "select count(aid) from JF_AdsLog where optype='click' and AdsID=");
                        cmd2.Parameters.Add("@ID", AdsID);
                        cmd2.Parameters.Add("@SqlType", "ExecuteSql");
                        // With ClickCount 50, the click that finds 50 logged clicks sets AdsState
                        // to 0, but that click is still logged and redirected.
                        if ((Int32)cmd2.ExecuteScalar() >= ClickCount)
                        {
                            System.Data.SqlClient.SqlCommand cmd3 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                            cmd3.CommandType = CommandType.StoredProcedure;
                            cmd3.Parameters.Add("@SqlCommand", "update JF_Ads set AdsState=0 where AdsID=");
                            cmd3.Parameters.Add("@ID", AdsID);
                            cmd3.Parameters.Add("@SqlType", "ExecuteSql");
                            cmd3.ExecuteNonQuery();
                        }
                    }

                    //判断是否启用按IP过滤,添加当前播出表记录
                    if (ClickFiltrationIP)
                    {
                        try
                        {
                            System.Data.SqlClient.SqlCommand cmd4 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                            cmd4.CommandType = CommandType.StoredProcedure;
                            cmd4.Parameters.Add("@SqlCommand", "select top 1 CLickTime from JF_AdsLog where AdsID=" + AdsID + " and ClickIP='" + UserHostAddress + "' order by ClickTime desc");
                            cmd4.Parameters.Add("@SqlType", "ExecuteSql");

                            // With no earlier click from this IP, ExecuteScalar returns null,
                            // which becomes DateTime.MinValue, so the click is logged. With
                            // ClickInterval 5, a repeat after 2 minutes is not logged, and any
                            // exception logs it through the catch.
                            System.TimeSpan diffTime = DateTime.Now - Convert.ToDateTime (cmd4.ExecuteScalar());
                            if  (diffTime.TotalMinutes >= ClickInterval)
                                AddLog(AdsID,AdsCategoryID,ClickTime,UserHostAddress); 
                        }
                        catch 
                        {
                            AddLog(AdsID,AdsCategoryID,ClickTime,UserHostAddress); 
                        }
                    }
                    else
                        AddLog(AdsID,AdsCategoryID,ClickTime,UserHostAddress); 


                    conn.close();
                    // JavaScriptStringEncode keeps quotes in ObjUrl from ending the location
                    // string.
                    Response.Write("<script>window.location.href='" +HttpUtility.JavaScriptStringEncode(ObjUrl)+ "'</script>");
                }
            }
            finally
            {
                conn.close();
            }
        }
    }
}
