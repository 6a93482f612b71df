/*
 * Admin page for the ads in one category, named by AdsCategoryID in the request. Page_Load first
 * applies a stop or start action to a single AdsID, then on first load binds five repeaters from
 * one category query. Each button handler reads a comma-separated ID list and per-ID form fields
 * keyed as name-AdsID. It then updates or deletes JF_Ads rows one at a time: display proportions,
 * display and click limits, IP filter times, or removal of the ad and its log rows. A successful
 * batch ends by writing a script that alerts and reloads this page for the same category.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SelnoVex.manageNews.Ads
{
	public class JF_AdsManage : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox AdsName;
		protected System.Web.UI.WebControls.RadioButtonList AdsType;
		protected System.Web.UI.WebControls.TextBox MediaUrl;
		protected System.Web.UI.WebControls.TextBox ObjUrl;
		protected System.Web.UI.WebControls.TextBox Remark;
		protected System.Web.UI.WebControls.TextBox Width;
		protected System.Web.UI.WebControls.TextBox Height;
		protected System.Web.UI.WebControls.Button Ads_add;
		protected System.Web.UI.WebControls.Button modify;
		/// <summary>
		/// Page_Load and each click handler open this connection; ReadAds needs it to be open
		/// already.
		/// </summary>
		inc conn;		
		/// <summary>
		/// Both are read from the request in Page_Load on every request. Condition_OK and Count_OK
		/// also overwrite AdsID with each posted ID as they loop.
		/// </summary>
		public string AdsCategoryID,AdsID;
		protected System.Web.UI.WebControls.Repeater list_ads_set;
		protected System.Web.UI.WebControls.Repeater list_ads;
		protected System.Web.UI.WebControls.Repeater list_ads_condition;
		protected System.Web.UI.WebControls.Repeater list_ads_count;
		protected System.Web.UI.WebControls.Repeater list_ads_operation;
		protected System.Web.UI.WebControls.Button Condition_OK;
		protected System.Web.UI.WebControls.Button Count_OK;
		protected System.Web.UI.WebControls.Button Operation_OK;
		protected System.Web.UI.WebControls.Button add;
		protected System.Web.UI.WebControls.Button setok;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		
		public JF_AdsManage()
		{
			conn=new inc();
		}

		/// <summary>
		/// Inserts one ad into the current category. Only the name, type, media and target URLs,
		/// remark, width and height come from the form. AdsState, the counters, limits and filters
		/// start at 0, and SProportion starts at 1. Width and Height are passed as the raw text box
		/// strings.
		/// </summary>
		private void Ads_add_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|add");
			try
			{
				conn.open();
				string adsname=AdsName.Text;
				string adstype=AdsType.SelectedValue;
				string mediaurl=MediaUrl.Text;
				string objurl=ObjUrl.Text;
				string remark=Remark.Text;
				string width=Width.Text;
				string height=Height.Text;
				SqlCommand cmd = new SqlCommand("insert into JF_Ads(AdsName,AdsCategoryID,AdsType,MediaUrl,ObjUrl,Remark,AdsState,CurrentSCount,Width,Height,SProportion,ShowState,ClickState,ShowCount,ClickCount,ShowFiltrationIP,ClickFiltrationIP,ClickTime,ShowTime)values(@AdsName,@AdsCategoryID,@AdsType,@MediaUrl,@ObjUrl,@Remark,0,0,@Width,@Height,1,0,0,0,0,0,0,0,0)",conn.dbconn);
				cmd.Parameters.Add("@AdsName", adsname);
				cmd.Parameters.Add("@AdsCategoryID", AdsCategoryID);
				cmd.Parameters.Add("@AdsType", adstype);
				cmd.Parameters.Add("@MediaUrl", mediaurl);
				cmd.Parameters.Add("@ObjUrl", objurl);
				cmd.Parameters.Add("@Remark", remark);
				cmd.Parameters.Add("@Width", width);
				cmd.Parameters.Add("@Height", height);
				cmd.ExecuteNonQuery();
				conn.close();
				// AdsCategoryID is URL-encoded and then JavaScript-escaped, so it stays inside the
				// quoted href.
				Response.Write ("<script>alert('广告增加成功，点击确定键返回!');window.location.href='JF_AdsManage.aspx?AdsCategoryID="+ScriptQueryValue(AdsCategoryID)+"'</script>");
		  	}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// These client-side handlers strip every non-digit on key-up and on paste, keeping
			// Height and Width numeric in the browser.
			Height.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
			Height.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			Width.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
			Width.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))";
			// The delete and add buttons post back only when the page's Del and chkAds script
			// functions return true.
			Operation_OK.Attributes["onclick"]="javascript:return Del();";
			Ads_add.Attributes["onclick"]="javascript:return chkAds();";
			// Both IDs are read on every request, postbacks included, so the click handlers see
			// the category the page was opened with.
			AdsCategoryID=inc.FilterSql(Request["AdsCategoryID"],true,false);
            AdsID = inc.FilterSql(Request["AdsID"], true, false);
			string action = Request["action"];
			// The connection opens before the switch, so the action updates and ReadAds share it.
			conn.open();
			switch(action)
			{
				// stop sets AdsState to 0 and clears Arranged; start sets AdsState to 1 and resets
				// SProportion to 1. Each one is checked against ads|modify and touches only the
				// AdsID from the request. Any other action, or none, changes nothing.
				case "stop":
					inc.ChkPermission("ads|modify");
					SqlCommand cmdStop = new SqlCommand("update JF_Ads set AdsState=0,Arranged=null where AdsID=@AdsID",conn.dbconn);
					cmdStop.Parameters.Add("@AdsID",AdsID);
					cmdStop.ExecuteNonQuery();break;
                case "start":
					inc.ChkPermission("ads|modify");
					SqlCommand cmdStart = new SqlCommand("update JF_Ads set AdsState=1,SProportion=1 where AdsID=@AdsID",conn.dbconn);
					cmdStart.Parameters.Add("@AdsID", AdsID);
					cmdStart.ExecuteNonQuery();break;
				default:
					break;
			}
			// Binding happens only on first load. After a successful handler, its reload script
			// brings the page back as a fresh request, which binds the repeaters again.
			if (!Page.IsPostBack)ReadAds();
			conn.close();
		}
		/// <summary>
		/// Binds the five repeaters from the same category query and executes it once per repeater.
		/// A SqlDataReader is forward-only and must be closed before the command runs again on the
		/// same connection.
		/// </summary>
		private void ReadAds()
		{
			SqlCommand cmdread=new SqlCommand("select * from JF_Ads where AdsCategoryID=@AdsCategoryID",conn.dbconn);
			cmdread.Parameters.Add("@AdsCategoryID", AdsCategoryID);
			SqlDataReader datareader=cmdread.ExecuteReader();
			list_ads.DataSource=datareader;
			list_ads.DataBind();
			datareader.Close();
			SqlDataReader read_sp=cmdread.ExecuteReader();
			list_ads_set.DataSource=read_sp;
			list_ads_set.DataBind();
			read_sp.Close();
			SqlDataReader read_condition=cmdread.ExecuteReader();
			list_ads_condition.DataSource=read_condition;
			list_ads_condition.DataBind();
			read_condition.Close();	
			SqlDataReader read_count=cmdread.ExecuteReader();
			list_ads_count.DataSource=read_count;
			list_ads_count.DataBind();
			read_count.Close();
			SqlDataReader read_operation=cmdread.ExecuteReader();
			list_ads_operation.DataSource=read_operation;
			list_ads_operation.DataBind();
			read_operation.Close();
		}

		/// <summary>
		/// Pairs the posted SProportion list with the SP_AdsID list by position. Each value is
		/// parsed as Int16, and a missing or non-numeric value falls back to 1. For example,
		/// SProportion "3,x" with SP_AdsID "7,8" sets ad 7 to 3 and ad 8 to 1.
		/// </summary>
		private void setok_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|modify");
			try
			{
				conn.open();
				string sp=Request["SProportion"];
				string sp_adsid=Request["SP_AdsID"];
				if(sp_adsid!=null)
				{
					string[] newsp=sp.Split(',');
					string[] newsp_adsid=sp_adsid.Split(',');
					for(int i=0;i<newsp_adsid.Length;i++)
					{
						int newsp1=1;
						try
						{
							newsp1=System.Convert.ToInt16(newsp[i]);
						}
						catch
						{
						}
						SqlCommand cmdupsp = new SqlCommand("update JF_Ads set SProportion=@SProportion where AdsID=@AdsID",conn.dbconn);
						cmdupsp.Parameters.Add("@SProportion", newsp1);
						cmdupsp.Parameters.Add("@AdsID", newsp_adsid[i]);
						cmdupsp.ExecuteNonQuery();
					}
					// The connection is closed here when the id list was posted, else below.
					conn.close();
					Response.Write ("<script>alert('显示比例设定成功，点击确定键返回!');window.location.href='JF_AdsManage.aspx?AdsCategoryID="+ScriptQueryValue(AdsCategoryID)+"'</script>");
				}
				else
					conn.close();
			}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}
		
		/// <summary>
		/// For each ID in Condition_AdsID, reads ShowState-ID with ShowCount-ID and ClickState-ID
		/// with ClickCount-ID. A state of exactly "true" sets the flag to 1 and stores the count
		/// parsed as Int16. Any other state resets both the flag and the count to 0. If the count
		/// does not parse, for example when it is empty or above 32767, the empty catch skips that
		/// one update and the row keeps its old values.
		/// </summary>
		private void Condition_OK_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|modify");
			try
			{
				conn.open();
				string condition_id=Request["Condition_AdsID"];
				if(condition_id!=null)
				{
					string[] condition_ids=condition_id.Split(',');
					for(int i=0;i<condition_ids.Length;i++)
					{
						AdsID=condition_ids[i];//两个地方使用AdsID
						string showstate=Request["ShowState-"+AdsID+""];
						string showcount=Request["ShowCount-"+AdsID+""];
						if(showstate=="true")
						{
							int showcount1=0;
							try
							{
								showcount1=System.Convert.ToInt16(showcount);
								SqlCommand cmdPermit = new SqlCommand("update JF_Ads set ShowState=1,ShowCount="+showcount1+" where AdsID=@AdsID",conn.dbconn);
								cmdPermit.Parameters.Add("@AdsID", AdsID);
								cmdPermit.ExecuteNonQuery();
							}
							catch
							{
							}
						}
						else
						{
							SqlCommand cmdPermit = new SqlCommand("update JF_Ads set ShowState=0,ShowCount=0 where AdsID=@AdsID",conn.dbconn);
							cmdPermit.Parameters.Add("@AdsID", AdsID);
							cmdPermit.ExecuteNonQuery();
						}
						string clickstate=Request["ClickState-"+AdsID+""];
						string clickcount=Request["ClickCount-"+AdsID+""];
						if(clickstate=="true")
						{
							int clickcount1=0;
							try
							{
								clickcount1=System.Convert.ToInt16(clickcount);
								SqlCommand cmdPermit = new SqlCommand("update JF_Ads set ClickState=1,ClickCount="+clickcount1+" where AdsID=@AdsID",conn.dbconn);
								cmdPermit.Parameters.Add("@AdsID", AdsID);
								cmdPermit.ExecuteNonQuery();
							}
							catch
							{
							}
						}
						else
						{
							SqlCommand cmdPermit = new SqlCommand("update JF_Ads set ClickState=0,ClickCount=0 where AdsID=@AdsID",conn.dbconn);
							cmdPermit.Parameters.Add("@AdsID", AdsID);
							cmdPermit.ExecuteNonQuery();
						}
					}
					// The reload script is written only when an ID list was posted; with none, the
					// handler just closes the connection.
					Response.Write ("<script>alert('条件设定成功，点击确定键返回!');window.location.href='JF_AdsManage.aspx?AdsCategoryID="+ScriptQueryValue(AdsCategoryID)+"'</script>");
				}
				conn.close();
			}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}
		
		/// <summary>
		/// Follows the same pattern as Condition_OK_Click, but for IP filtering. When
		/// ShowFiltrationIP-ID or ClickFiltrationIP-ID equals "true", the flag is stored as 1 with
		/// ShowTime-ID or ClickTime-ID parsed as Int16. Otherwise the flag and the time go to 0,
		/// and a time that does not parse skips that update.
		/// </summary>
		private void Count_OK_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|modify");
			try
			{
				conn.open();
				string count_id=Request["Count_AdsID"];
				if(count_id!=null)
				{
					string[] count_ids=count_id.Split(',');
					for(int i=0;i<count_ids.Length;i++)
					{
						AdsID=count_ids[i];
						string filtrationshow=Request["ShowFiltrationIP-"+AdsID+""];
						string time_showre=Request["ShowTime-"+AdsID+""];
						if(filtrationshow=="true")
						{
							int time_showre1=0;
							try
							{
								time_showre1=System.Convert.ToInt16(time_showre);
								SqlCommand cmdshow = new SqlCommand("update JF_Ads set ShowFiltrationIP=1,ShowTime="+time_showre1+" where AdsID=@AdsID",conn.dbconn);
								cmdshow.Parameters.Add("@AdsID", AdsID);
								cmdshow.ExecuteNonQuery();
							}
							catch
							{
							}
						}
						else
						{
							SqlCommand cmdshow = new SqlCommand("update JF_Ads set ShowFiltrationIP=0,ShowTime=0 where AdsID=@AdsID",conn.dbconn);
							cmdshow.Parameters.Add("@AdsID", AdsID);
							cmdshow.ExecuteNonQuery();
						}
						string filtrationclick=Request["ClickFiltrationIP-"+AdsID+""];
						string time_clickre=Request["ClickTime-"+AdsID+""];
						if(filtrationclick=="true")
						{
							int time_clickre1=0;
							try
							{
								time_clickre1=System.Convert.ToInt16(time_clickre);
								SqlCommand cmdclick = new SqlCommand("update JF_Ads set ClickFiltrationIP=1,ClickTime="+time_clickre1+" where AdsID=@AdsID",conn.dbconn);
								cmdclick.Parameters.Add("@AdsID", AdsID);
								cmdclick.ExecuteNonQuery();
							}
							catch
							{
							}
						}
						else
						{
							SqlCommand cmdclick = new SqlCommand("update JF_Ads set ClickFiltrationIP=0,ClickTime=0 where AdsID=@AdsID",conn.dbconn);
							cmdclick.Parameters.Add("@AdsID", AdsID);
							cmdclick.ExecuteNonQuery();
						}
					}
					Response.Write ("<script>alert('计数设定成功，点击确定键返回!');window.location.href='JF_AdsManage.aspx?AdsCategoryID="+ScriptQueryValue(AdsCategoryID)+"'</script>");
				}
				conn.close();
			}
			catch(Exception err)
			{
				inc.Err(err);
			}		
		}

		/// <summary>
		/// Deletes each ad in Operation_AdsID and then its JF_AdsLog rows, one pair of commands per
		/// ID. The commands run without a transaction, so deletes that finished before an exception
		/// stay done.
		/// </summary>
		private void Operation_OK_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("ads|del");
			try
			{
				conn.open();
				string ad=Request["Operation_AdsID"];
				if(ad!=null)
				{
					string[] ads=ad.Split(',');
					for(int i=0;i<ads.Length;i++)
					{
						SqlCommand cmdDel = new SqlCommand("delete from JF_Ads where AdsID=@AdsID",conn.dbconn);
						cmdDel.Parameters.Add("@AdsID",ads[i]);
						cmdDel.ExecuteNonQuery();
						SqlCommand cmdDelLog = new SqlCommand("delete from JF_AdsLog where AdsID=@AdsID",conn.dbconn);
						cmdDelLog.Parameters.Add("@AdsID",ads[i]);
						cmdDelLog.ExecuteNonQuery();
					}
					conn.close();
					Response.Write ("<script>alert('广告删除成功，点击确定键返回!');window.location.href='JF_AdsManage.aspx?AdsCategoryID="+ScriptQueryValue(AdsCategoryID)+"'</script>");
				}
				else
					conn.close();
			}
			catch(Exception err)
			{
				inc.Err(err);
			}
		}

		/// <summary>
		/// Applies URL encoding first, for the query string, and then JavaScript string escaping,
		/// because the result is a URL placed inside a quoted script literal.
		/// </summary>
		private static string ScriptQueryValue(string value)
		{
			return HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(value));
		}
		
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Wires the five button handlers and Page_Load. On postback, Load runs before the click
		/// events, so Page_Load's request values and its stop or start action are in place when a
		/// handler fires.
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
			this.setok.Click += new System.EventHandler(this.setok_Click);
			this.Condition_OK.Click += new System.EventHandler(this.Condition_OK_Click);
			this.Count_OK.Click += new System.EventHandler(this.Count_OK_Click);
			this.Operation_OK.Click += new System.EventHandler(this.Operation_OK_Click);
			this.Ads_add.Click += new System.EventHandler(this.Ads_add_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
