/*
 * Admin page for polls. It lists poll groups with paging and vote totals, offers script-tag embed
 * codes for them, and deletes, edits or creates a poll with its options. Page_Load reads action
 * and VoteClassID from the request on every hit, runs a delete or fills the edit panel, and binds
 * the list only on first load. The add and modify click handlers run after it and read the posted
 * form fields by name; modify relies on the VoteClassID that Page_Load stored. Each successful
 * change writes a script that shows an alert and reloads JF_Vote.aspx.
 */
namespace SelnoVex.manageNews.Other
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Wuqi.Webdiyer ;
	
	/// <summary>
	///		JF_Vote 的摘要说明。
	/// </summary>
	public class JF_Vote : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Repeater list_vote;
		protected System.Web.UI.WebControls.Button v_modify;
		protected System.Web.UI.WebControls.Button v_add;
		protected System.Web.UI.WebControls.Repeater list_oldoper;
		protected System.Web.UI.WebControls.TextBox VoteTitle;
		protected System.Web.UI.WebControls.Panel modify;
		protected System.Web.UI.WebControls.Panel add;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Wuqi.Webdiyer.AspNetPager pager;
		protected System.Web.UI.WebControls.DropDownList remotecode;
		public string VoteType;
		public string VoteClassID;
		public string VotePath;
		public string action;
		private inc conn;
	
		public JF_Vote()
		{
			conn=new inc();
		}
	
		void BindData()
		{
			conn.open();
			SqlCommand command = new SqlCommand("select count(VoteClassID) from JF_VoteClass",conn.dbconn);
			// RecordCount is set before the page is filled, so the pager can work out PageCount
			// and the bounds of the current page.
			pager.RecordCount=(int)command.ExecuteScalar();

			// CountVote is the sum of StatCount over a group's options. It is NULL for a group
			// that has no options.
			SqlCommand myCommand=new SqlCommand("select a.*,(select sum(StatCount) from JF_Vote where VoteClassID=a.VoteClassID) as CountVote from JF_VoteClass a order by VoteClassID desc",conn.dbconn);
			SqlDataAdapter adapter=new SqlDataAdapter(myCommand);
			DataSet ds=new DataSet();
			// Fill skips PageSize*(CurrentPageIndex-1) rows and keeps the next PageSize rows. With
			// PageSize 10 on page 3 it skips 20 and returns rows 21 to 30.
			adapter.Fill(ds,pager.PageSize*(pager.CurrentPageIndex-1),pager.PageSize,"news");
			list_vote.DataSource=ds.Tables[0];
			list_vote.DataBind();
            
			// The info text shows the total record count, the page count and the current page.
			pager.CustomInfoText = "总数：<font color=\"blue\"><b>" + pager.RecordCount.ToString() + "</b></font>";
			pager.CustomInfoText += " 总页数：<font color=\"blue\"><b>" + pager.PageCount.ToString() + "</b></font>";
			pager.CustomInfoText += " 当前页：<font color=\"red\"><b>" + pager.CurrentPageIndex.ToString() + "</b></font>";			conn.close();
		}
		
		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.v_add.Click += new System.EventHandler(this.v_add_Click);
			this.v_modify.Click += new System.EventHandler(this.v_modify_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void Page_Load(object sender, EventArgs e)
		{
			try
			{
				// Both values are read on every request, postbacks included, so the click handlers
				// that run after Load can use VoteClassID.
				action=Request["action"];
				VoteClassID=inc.FilterSql(Request["VoteClassID"],true,false);
				v_modify.Attributes["onclick"] ="javascript:return chkVote();javascript:return Modify();";
				v_add.Attributes["onclick"] ="javascript:return chkVote();";
				// Choosing an item passes its script tag to the client function drop2text.
				remotecode.Attributes["onchange"]="drop2text(code,this.options[this.selectedIndex].value)";
				conn.open();
				// VotePath is the absolute address of vote.aspx under this application, built from
				// the request host and the application path.
				VotePath="http://"+Request.Url.Host+Request.ApplicationPath+"/vote.aspx";
				SqlDataAdapter myCommand = new SqlDataAdapter("select Title,VoteClassID from JF_VoteClass order by VoteClassID desc",conn.dbconn);
				DataSet ds = new DataSet(); 
				myCommand.Fill(ds);
				// The first item embeds vote.aspx with no VoteClassID. Each later item adds the ID
				// of one group, newest first.
				remotecode.Items.Add(new ListItem("最新投票","<script src='"+VotePath+"'></script>"));
				for(int i=0;i<ds.Tables[0].Rows.Count;i++)
					remotecode.Items.Add(new ListItem(ds.Tables[0].Rows[i]["Title"].ToString(),"<script src='"+VotePath+"?VoteClassID="+ds.Tables[0].Rows[i]["VoteClassID"].ToString()+"'></script>"));
	            if (action == "del") 
				{
					inc.ChkPermission("vote|delvote");
					// The group row is deleted first, then all of its options.
					SqlCommand command1 = new SqlCommand("delete from JF_VoteClass where VoteClassID=@VoteClassID",conn.dbconn);
					command1.Parameters.Add("@VoteClassID",VoteClassID);
					command1.ExecuteNonQuery();
					SqlCommand command = new SqlCommand("delete from JF_Vote where VoteClassID=@VoteClassID",conn.dbconn);
					command.Parameters.Add("@VoteClassID",VoteClassID);
					command.ExecuteNonQuery();

					Response.Write("<script>alert('投票删除成功，点击确定键返回!');window.location.href='JF_Vote.aspx'</script>");
				}
				if (action == "modify") 
				{
					inc.ChkPermission("vote|modifyvote");
					// Shows the edit panel in place of the add panel. It then fills in the title,
					// keeps Type in VoteType and binds the existing options to list_oldoper.
					modify.Visible=true;
					add.Visible=false;
					SqlCommand command1= new SqlCommand("select * from JF_VoteClass where VoteClassID=@VoteClassID",conn.dbconn);
					command1.Parameters.Add("@VoteClassID",VoteClassID);
					SqlDataReader dr=command1.ExecuteReader();
					if(dr.Read())
					{
						VoteTitle.Text=dr["Title"].ToString();
						VoteType=dr["Type"].ToString();
					}
					dr.Close();
					SqlCommand command= new SqlCommand("select * from JF_Vote where VoteClassID=@VoteClassID",conn.dbconn);
					command.Parameters.Add("@VoteClassID",VoteClassID);
					SqlDataReader dr1=command.ExecuteReader();
					list_oldoper.DataSource=dr1;
					list_oldoper.DataBind();
					dr1.Close();
				}
				conn.close();
				// The list is bound only on first load. A postback ends with its handler's own
				// alert and redirect.
				if(!Page.IsPostBack)
					BindData();
			}
			catch(Exception exp)
			{
				// Any failure while loading, deleting or filling the edit panel is passed to
				// inc.Err.
				inc.Err(exp);
			}
		}

		private void v_add_Click(object sender, System.EventArgs e)
		{
            inc.ChkPermission("vote|addvote");
			conn.open();
			// Form fields are read by name from the raw request. VoteOper and StatCount hold
			// comma-separated lists that are matched by position.
			string VoteTitle=Request["VoteTitle"];
			string Votetype=Request["Votetype"];
			string VoteOper=Request["VoteOper"];
			string StatCount=Request["StatCount"];
			SqlCommand myCommand = new SqlCommand("insert into JF_VoteClass(Title,Type,DateAndTime)values(@Title,@Type,'"+System.DateTime.Now+"')",conn.dbconn);
			myCommand.Parameters.Add("@Title",VoteTitle);
			myCommand.Parameters.Add("@Type",Votetype);
			myCommand.ExecuteNonQuery();

			SqlCommand myCommand1= new SqlCommand("select VoteClassID from JF_VoteClass order by VoteClassID desc",conn.dbconn);
			// The highest VoteClassID is taken as the ID of the group inserted just above, and the
			// options are linked to it.
			string VoteClassID =myCommand1.ExecuteScalar().ToString();
			string[] oper=VoteOper.Split(',');
			string[] stat=StatCount.Split(',');
			for(int i=0;i<oper.Length;i++)
			{
				// Empty option texts are skipped, so "A,,B" makes two options.
				if(oper[i].Length>0)
				{
					int vcount=0;
					try
					{
						// A count that is missing, not a number, or outside the Int16 range leaves
						// vcount at 0. With VoteOper "A,B" and StatCount "5,x", A gets 5 and B
						// gets 0.
						vcount=Convert.ToInt16(stat[i]);
					}
					catch{}
					SqlCommand mycommand = new SqlCommand("insert into JF_Vote(VoteOper,VoteClassID,StatCount)values(@VoteOper,@VoteClassID,@StatCount)",conn.dbconn);
					mycommand.Parameters.Add("@VoteOper",oper[i]);
					mycommand.Parameters.Add("@VoteClassID",VoteClassID);
					mycommand.Parameters.Add("@StatCount",vcount);
					mycommand.ExecuteNonQuery();
				}
			}
			conn.close();
			Response.Write("<script>alert('投票增加成功，点击确定键返回!');window.location.href='JF_Vote.aspx'</script>");
		}

		private void v_modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("vote|modifyvote");
			try
			{
				conn.open();
				string VoteTitle=Request["VoteTitle"];
				string Votetype=Request["Votetype"];
				// VoteClassID here was set by Page_Load from the request on this same postback.
				SqlCommand myCommand = new SqlCommand("update JF_VoteClass set Title=@Title,Type=@Type where VoteClassID=@VoteClassID",conn.dbconn);
				myCommand.Parameters.Add("@Title",VoteTitle);
				myCommand.Parameters.Add("@Type",Votetype);
				myCommand.Parameters.Add("@VoteClassID",VoteClassID);
				myCommand.ExecuteNonQuery();

				// 没有原选项的投票不回发这三项
				string OldVoteOper=Request["OldVoteOper"]??"";
				string OldStatCount=Request["OldStatCount"]??"";
				string OldID=Request["OldID"]??"";
				string[] voper=OldVoteOper.Split(',');
				string[] st=OldStatCount.Split(',');
				string[] id=OldID.Split(',');
				// OldVoteOper, OldStatCount and OldID are parallel lists: entry i of each
				// describes the same stored option. Splitting an empty string yields one empty
				// element, so the OldID!="" test keeps the loop from running when no old options
				// were posted.
				for(int i=0;OldID!="" && i<id.Length;i++)
				{
					// Clearing an old option's text deletes that option. Otherwise its text and
					// count are updated in place.
					if(voper[i]=="")
					{
						SqlCommand myCommand1 = new SqlCommand("delete from JF_Vote where ID=@ID",conn.dbconn);
						myCommand1.Parameters.Add("@ID",id[i]);
						myCommand1.ExecuteNonQuery();
					}
					else
					{
						SqlCommand myCommand1 = new SqlCommand("update JF_Vote set VoteOper=@VoteOper,StatCount=@StatCount where ID=@ID",conn.dbconn);
						myCommand1.Parameters.Add("@VoteOper",voper[i]);
						myCommand1.Parameters.Add("@StatCount",st[i]);
						myCommand1.Parameters.Add("@ID",id[i]);
						myCommand1.ExecuteNonQuery();
					}
				}
	
				string VoteOper=Request["VoteOper"];
				string StatCount=Request["StatCount"];
				string[] oper=VoteOper.Split(',');
				string[] vcount=StatCount.Split(',');
				string[] oldid=OldID.Split(',');
				// New options are added the same way as in v_add_Click: blank texts are skipped
				// and unreadable counts are stored as 0.
				for(int i=0;i<oper.Length;i++)
				{
					if(oper[i].Length>0)
					{
						int vc=0;
						try
						{
							vc=Convert.ToInt16(vcount[i]);
						}
						catch{}
						SqlCommand mycommand = new SqlCommand("insert into JF_Vote(VoteOper,VoteClassID,StatCount)values(@VoteOper,@VoteClassID,@StatCount)",conn.dbconn);
						mycommand.Parameters.Add("@VoteOper",oper[i]);
						mycommand.Parameters.Add("@VoteClassID",VoteClassID);
						mycommand.Parameters.Add("@StatCount",vc);
						mycommand.ExecuteNonQuery();
					}
				}	
				conn.close();		
				Response.Write("<script>alert('投票修改成功，点击确定键返回!');window.location.href='JF_Vote.aspx'</script>");
			}
			catch(Exception exp)
			{
				// Errors from any step are passed to inc.Err, including errors after the group row
				// has already been updated.
				inc.Err(exp);
			}
		}
	}
}
