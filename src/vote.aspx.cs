/*
 * Builds JavaScript lines in the public Script field for a vote form: a form posting to
 * showvote.aspx in this application, the vote title, and one input per option. Both queries go
 * through sp_jfnewsdata on one connection. The finally block closes that connection even when
 * Response.End stops the page.
 */
namespace SelnoVex {
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;

	public class vote : System.Web.UI.Page {
		private inc conn;
		/// <summary>
		/// Starts as null. The += operator treats null as empty, so the first line still
		/// concatenates.
		/// </summary>
		public string Script;
		public string Title;
		public string Type;
		public string VoteClassID;

		public vote() {
			conn = new inc();
		}

		private void InitializeComponent() {
			this.Load += new EventHandler(this.Page_Load);
		}

		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: 该调用是 ASP+ Windows 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}

		private void Page_Load(object sender, System.EventArgs e) {
			VoteClassID = inc.FilterSql(Request["VoteClassID"], true, false);
			conn.open();
			try {
				string SqlCommand = "select top 1 title,type,VoteClassID from JF_VoteClass order by VoteClassID desc";
				// Without an id, the newest vote class is shown. Otherwise, a non-numeric id
				// becomes 0 in the SQL text.
				if (VoteClassID != "0") {
					int voteClassNumber;
					int.TryParse(VoteClassID, out voteClassNumber);
					SqlCommand = "select title,type,VoteClassID from JF_VoteClass where VoteClassID=" + voteClassNumber;
				}
				SqlCommand command = new SqlCommand("sp_jfnewsdata", conn.dbconn);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add("@SqlCommand", SqlCommand);
				command.Parameters.Add("@SqlType", "ExecuteSql");
				SqlDataReader dr = command.ExecuteReader();
				if (dr.Read()) {
					// VoteClassID is replaced by the stored value, which the form action and the
					// option query then use.
					VoteClassID = dr["VoteClassID"].ToString();
					Title = dr["title"].ToString();
					Type = dr["type"].ToString();
				} else {
					Response.Write("投票不存在或已删除");
					Response.End();
				}
				dr.Close();
				Script += "javastr+=\"<form method='post' action='http://" + Request.Url.Host + Request.ApplicationPath + "/showvote.aspx?VoteClassID=" + VoteClassID + "' onsubmit='windowOpener()' target='JF_Vote'>\"\n";
				Script += "javastr+=\"" + HttpUtility.JavaScriptStringEncode(Title) + "<br>\";\n";
				SqlCommand = "select VoteOper,StatCount,ID from JF_Vote where VoteClassID=";
				command = new SqlCommand("sp_jfnewsdata", conn.dbconn);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.Add("@SqlCommand", SqlCommand);
				// The class id reaches the procedure as the separate @ID parameter, not inside the
				// SQL text.
				command.Parameters.Add("@ID", VoteClassID);
				command.Parameters.Add("@SqlType", "ExecuteSql");
				dr = command.ExecuteReader();
				while (dr.Read()) {
					// The Type value from JF_VoteClass becomes the input type. Option labels are
					// JavaScript-encoded, while ids are written as stored.
					Script += "javastr+=\"<input type='" + Type + "' name='id' value='" + dr["ID"].ToString() + "'>" + HttpUtility.JavaScriptStringEncode(dr["VoteOper"].ToString()) + "<BR>\"\n";
				}
				dr.Close();
			} finally {
				conn.close();
			}
		}
	}
}
