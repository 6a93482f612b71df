/*
 * Picks and renders one advertisement for the category in AdsCategoryID, rotating among active ads
 * by a per-ad remaining-show counter. Page_Load first sums CurrentSCount for the category and,
 * when the sum is below 1, resets each ad's counter to its SProportion. It then takes the ad with
 * the highest counter, lowers that counter by one, may disable the ad once its access log has
 * reached ShowCount, and logs the access unless IP filtering suppresses it. The ad is written as
 * an image link to url.aspx or as a Flash object, and all steps share one connection that finally
 * closes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SelnoVex
{
    /// <summary>
    /// showad 的摘要说明。
    /// </summary>
    public class showad : System.Web.UI.Page
    {
        /// <summary>
        /// Every command in this class runs on this connection's dbconn, which Page_Load opens.
        /// </summary>
        private inc conn;
		
        public showad()
        {
            this.conn=new inc ();
        }
        private void AddLog(string AdsID,string AdsCategoryID,string AccessTime ,string AccessIP)
        {
            System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add("@AdsID", AdsID);
            cmd.Parameters.Add("@AdsCategoryID", AdsCategoryID);
            cmd.Parameters.Add("@AccessTime", AccessTime);
            cmd.Parameters.Add("@AccessIP", AccessIP);
            cmd.Parameters.Add("@OPType","access");
            cmd.Parameters.Add("@SqlType", "AdsLogAdd");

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
            string adscategoryid;

            // The filtered id is passed as @ID or as a parameter in most queries, but it is
            // concatenated directly into the ad selection text.
            adscategoryid= inc.FilterSql(Request["AdsCategoryID"],true,true);
            conn.open();
            try
            {

                int TotalSCount=0;
                //广告总播放次数
                try
                {
                    System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@SqlCommand", "select sum(CurrentSCount) from JF_Ads where AdsState=1 and AdsCategoryID=");
                    cmd.Parameters.Add("@ID", adscategoryid);

                    cmd.Parameters.Add("@SqlType", "ExecuteSql");

                    // A sum over no rows gives DBNull, and Convert.ToInt16 on DBNull or on a sum
                    // above 32767 throws. The empty catch then leaves TotalSCount at 0, which
                    // leads to the reset.
                    TotalSCount = Convert.ToInt16 (cmd.ExecuteScalar());
                }
                catch 
                {
                }
                // Rotation example: ads A and B with SProportion 3 and 1 reset to 3 and 1. Four
                // views show A, A, then A and B in either order at 1 each, and a sum of 0 triggers
                // the next reset.
                if (TotalSCount<1)
                {
                    string[] str;
                    string idlist="";

                    System.Data.SqlClient.SqlCommand cmd = new SqlCommand("select AdsID from JF_Ads where AdsState=1 and AdsCategoryID=@AdsCategoryID", conn.dbconn);
                    cmd.Parameters.Add("@AdsCategoryID", adscategoryid);
                    System.Data.SqlClient.SqlDataReader myReader;
                    myReader=cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // For ids 5, 8 and 9, idlist becomes ",5,8,9". The split gives an empty
                        // first element, which is why the loop starts at 1; with no rows the loop
                        // never runs.
                        idlist = idlist + "," + myReader[0].ToString();
                    }
                    // The reader has to be closed before other commands run on the same
                    // connection.
                    myReader.Close();

                    str=idlist.Split(new Char[] {','}); 
                    for (int i=1;i<str.Length;i++)
                    {
                        // Each active ad's counter is set back to its share, SProportion.
                        System.Data.SqlClient.SqlCommand cmd2 = new SqlCommand("update JF_Ads set CurrentSCount=SProportion where AdsID=@AdsID", conn.dbconn);
                        cmd2.Parameters.Add("@AdsID", str[i]);
                        cmd2.ExecuteNonQuery();
                    }
                }
            
                string AdsID="";
                string AdsType="";
                string MediaUrl="";
                string Height="";
                string Width="";
                string UserHostAddress = Request.UserHostAddress;
                string AccessTime=System .DateTime .Now.ToString ();
                int ShowTime=0;
                int ShowCount=0;
                Boolean ShowState=false;
                Boolean ShowFiltrationIP=false;

                //得到广告状态为开放状态的广告,按当前播放次数排序
                System.Data.SqlClient.SqlCommand adsCmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                adsCmd.CommandType = CommandType.StoredProcedure;
                // Ordering by CurrentSCount descending puts the ad with the most remaining shows
                // first, and only that first row is read.
                adsCmd.Parameters.Add("@SqlCommand", "select AdsID,AdsType,MediaUrl,Height,Width,CurrentSCount,ShowState,ShowCount,AdsState,ShowFiltrationIP,ShowTime from JF_Ads where AdsState=1 and AdsCategoryID=" + adscategoryid + " order by CurrentSCount desc");
                adsCmd.Parameters.Add("@SqlType", "ExecuteSql");

                System.Data.SqlClient.SqlDataReader adsReader;
                adsReader=adsCmd.ExecuteReader();
                if (adsReader.Read())
                {
                    AdsID=adsReader["AdsID"].ToString();
                    AdsType=adsReader["AdsType"].ToString();
                    MediaUrl=adsReader["MediaUrl"].ToString();
                    Height=adsReader["Height"].ToString();
                    Width=adsReader["Width"].ToString();
                    // GetBoolean(6) and GetBoolean(9) read ShowState and ShowFiltrationIP by
                    // position in the select list, so reordering that list breaks them.
                    ShowState=adsReader.GetBoolean(6);
                    try 
                    {
                        // A null ShowCount or ShowTime makes the cast throw, and the value stays
                        // 0.
                        ShowCount=(int )adsReader["ShowCount"];
                    }
                    catch
                    {
                    }
                    ShowFiltrationIP =adsReader.GetBoolean(9);

                    try
                    {
                        ShowTime=(int)adsReader["ShowTime"];
                    }
                    catch
                    {
                    }
                    // The reader is closed before the update and log commands run.
                    adsReader.Close();

                    //每得到一次访问时自动将当前播放次数减一
                    System.Data.SqlClient.SqlCommand cmd2 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                    cmd2.CommandType = CommandType.StoredProcedure;
                    // The counter drops on every view, whether or not the log entry below is
                    // written.
                    cmd2.Parameters.Add("@SqlCommand", "update JF_Ads set CurrentSCount=CurrentSCount-1 where AdsID=");
                    cmd2.Parameters.Add("@ID", AdsID);
                    cmd2.Parameters.Add("@SqlType", "ExecuteSql");
                    cmd2.ExecuteNonQuery();

                    //检查当前播出表的播出量是否大于广告设置量,大于的关闭当前广告状态
                    if (ShowState)
                    {
                        // The cap check counts access entries before this view is logged. With
                        // ShowCount 100, the view that finds 100 entries sets AdsState to 0 but is
                        // still shown and logged.
                        System.Data.SqlClient.SqlCommand cmd3 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                        cmd3.CommandType = CommandType.StoredProcedure;
                        cmd3.Parameters.Add("@SqlCommand", "select count(aid) from JF_AdsLog where optype='access' and AdsID=");
                        cmd3.Parameters.Add("@ID", AdsID);
                        cmd3.Parameters.Add("@SqlType", "ExecuteSql");
                        if ((Int32)cmd3.ExecuteScalar() >= ShowCount)
                        {
                            System.Data.SqlClient.SqlCommand cmd4 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                            cmd4.CommandType = CommandType.StoredProcedure;
                            cmd4.Parameters.Add("@SqlCommand", "update JF_Ads set AdsState=0 where AdsID=");
                            cmd4.Parameters.Add("@ID", AdsID);
                            cmd4.Parameters.Add("@SqlType", "ExecuteSql");
                            cmd4.ExecuteNonQuery();
                        }
                    }
                    //判断是否启用按IP过滤,添加当前播出表记录
                    if (ShowFiltrationIP)
                    {
                        // With ShowTime 30, an access from the same IP 10 minutes after the last
                        // logged one is not logged, but one after 45 minutes is.
                        try
                        {
                            System.Data.SqlClient.SqlCommand cmd5 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                            cmd5.CommandType = CommandType.StoredProcedure;
                            cmd5.Parameters.Add("@SqlCommand", "select top 1 AccessTime from JF_AdsLog where AdsID='"+AdsID+"' and AccessIP='"+UserHostAddress+"' order by AccessTime desc");
                            cmd5.Parameters.Add("@SqlType", "ExecuteSql");

                            // With no earlier entry, ExecuteScalar returns null and
                            // Convert.ToDateTime gives DateTime.MinValue, so the access is logged.
                            // Any exception here also logs it through the catch.
                            System.TimeSpan diffTime = DateTime.Now - Convert.ToDateTime(cmd5.ExecuteScalar());
                            if  (diffTime.TotalMinutes >= ShowTime)
                                AddLog(AdsID,adscategoryid,AccessTime,UserHostAddress); 
                        }
                        catch 
                        {
                            AddLog(AdsID,adscategoryid,AccessTime,UserHostAddress); 
                        }
                    }
                    else
                        AddLog(AdsID,adscategoryid,AccessTime,UserHostAddress); 

                    // "pic" ads link through url.aspx, which records clicks. Any other type is
                    // rendered as Flash markup sized by Width and Height.
                    if (AdsType=="pic")
                        Response.Write("<a href=\"url.aspx?AdsID=" + AdsID + "\" target=_blank><img src=\"" + MediaUrl+ "\" border=0></a>");
                    else
                    {
                        string strFlash;
                        strFlash="<object classid=\"clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" codebase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=5,0,0,0\" width=\"" + Width + "\" height=\"" + Height + "\">";
                        strFlash = strFlash + "<param name=movie value=\"" + MediaUrl+ "\">";
                        strFlash = strFlash + "<param name=quality value=high><embed src=\"" + MediaUrl+ "\" quality=high pluginspage=\"http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash\" type=\"application/x-shockwave-flash\" width=\"" + Width + "\" height=\"" + Height + "\"></embed></object>";
                        Response.Write(strFlash);
                    }
                    conn.close();
                }
            }
            finally
            {
                // When no active ad exists, nothing is written and only this close runs.
                conn.close();
            }
        }
    }
}
