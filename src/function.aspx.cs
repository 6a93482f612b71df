/*
 * Serves small script responses for articles. With action 'recount' it writes the JF_Review count
 * for NewsID. Otherwise it increments the article's click counter and, when Otype is 'show',
 * writes the new count. Every statement goes through sp_jfnewsdata as SQL text plus an @ID value,
 * on one connection that Page_Load opens and closes.
 */
namespace SelnoVex
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using Microsoft.Win32 ;

	/// <summary>
	/// function 的摘要说明。
	/// </summary>
	public class function : System.Web.UI.Page
	{
		inc conn ;
		
		public function ()
		{
			conn =new inc () ;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			string NewsID=inc.FilterSql(Request.QueryString["NewsID"],true,true);
			string otype= Request.QueryString["Otype"];
			string action=Request.QueryString["action"];
			conn.open () ;
			if(action=="recount")
				chkreviewcount (NewsID) ;
			else
				chkclick (NewsID,otype) ;
			conn.close () ;
		}
		

		private void chkreviewcount (string NewsID)
		{
					
			// Any failure is swallowed and nothing is written, so the including page just shows no
			// number.
			try{
				SqlCommand mycommand=new SqlCommand("sp_jfnewsdata",conn.dbconn) ;
				mycommand.CommandType=CommandType.StoredProcedure ;
				mycommand.Parameters.Add ("@SqlCommand","select count(newsid) from JF_Review where NewsID=") ;
				mycommand.Parameters.Add ("@ID",NewsID) ;
				mycommand.Parameters.Add ("@SqlType","ExecuteSql");

				Response.Write ("document.write("+ mycommand.ExecuteScalar ().ToString() +")") ;
			}catch {}
		}
		
		private void chkclick (string NewsID,string otype)
		{
				// Unlike the reads, the update is not wrapped in try, so its exceptions reach
				// Page_Load.
				SqlCommand myupdatecommand=new SqlCommand ("sp_jfnewsdata",conn.dbconn) ;
				
				myupdatecommand.CommandType = CommandType.StoredProcedure ;
				myupdatecommand.Parameters.Add ("@SqlCommand","update JF_News set click=click+1 where NewsID=") ;
				myupdatecommand.Parameters.Add ("@ID",NewsID) ;
				myupdatecommand.Parameters.Add ("@SqlType","ExecuteSql");

				myupdatecommand.ExecuteNonQuery () ;
			
			
			if(otype=="show")
			{
			  try{
				SqlCommand mycommand=new SqlCommand("sp_jfnewsdata",conn.dbconn) ;
				mycommand.CommandType=CommandType.StoredProcedure ;
				mycommand.Parameters.Add ("@SqlCommand","select click from JF_News where NewsID=") ;
				mycommand.Parameters.Add ("@ID",NewsID) ;
				mycommand.Parameters.Add ("@SqlType","ExecuteSql");

				// The output is a JavaScript statement such as document.write(42), meant for a
				// page that includes this response as a script.
				Response.Write ("document.write("+ mycommand.ExecuteScalar ().ToString() +")") ;
			}catch {}
			  }
		
		}

		#region Web 窗体设计器生成的代码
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
