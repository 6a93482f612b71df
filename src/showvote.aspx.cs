/*
 * Records votes and renders the results of one poll. When ID is present, each comma-separated
 * option id has its StatCount raised by one. Then, for VoteClassID, Page_Load reads the highest
 * and total StatCount, binds the poll's options to list_vote and reads the poll title. All queries
 * share the one connection opened at the start, and votes are written before the totals are read,
 * so the results include this vote.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace SelnoVex
{
    /// <summary>
    /// showvote 的摘要说明。
    /// </summary>
    public class showvote : System.Web.UI.Page 
    {
        private inc conn;
        /// <summary>
        /// Highest StatCount among the poll's options, taken from the first column of the max/sum
        /// query.
        /// </summary>
        public int maxcount;
        /// <summary>
        /// Poll title from JF_VoteClass, filled at the end of Page_Load.
        /// </summary>
        public string Title;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Repeater list_vote;
        protected System.Web.UI.WebControls.Label Total;
	
        public showvote()
        {
            this.conn=new inc ();
            this.maxcount=0;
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
            conn.open ();
            string id;
            string voteclassid; 

            id=Request ["ID"];
            voteclassid= inc.FilterSql(Request["VoteClassID"],true,true);

            // ID "3,7" adds one to options 3 and 7, and each piece is filtered on its own. A
            // repeated id such as "3,3" is counted once per occurrence.
            if (id!=null)
            {
                string[] str;
                str=id.Split(new Char[] {','}); 
                

                for (int i=0;i<str.Length;i++)
                {
                    System.Data.SqlClient.SqlCommand cmd = new SqlCommand("sp_jfnewsdata", conn.dbconn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@SqlCommand", "update JF_Vote set StatCount=StatCount+1 where ID=");
                    cmd.Parameters.Add("@ID", inc.FilterSql(str[i],true,true));

                    cmd.Parameters.Add("@SqlType", "ExecuteSql");
                    cmd.ExecuteNonQuery();
                }
            }
            
            System.Data.SqlClient.SqlCommand cmd2 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd2.CommandType = CommandType.StoredProcedure;
            cmd2.Parameters.Add("@SqlCommand", "select max(StatCount),sum(StatCount) from JF_Vote where VoteClassID=");
            cmd2.Parameters.Add("@ID", voteclassid);
            cmd2.Parameters.Add("@SqlType", "ExecuteSql");
            System.Data.SqlClient.SqlDataReader myReader;
            myReader=cmd2.ExecuteReader();
            if (myReader.Read())
            {
                // The max comes from the first column and the sum from the second, and the sum is
                // shown as the total.
                this.maxcount=(int)myReader[0];
                this.Total.Text=myReader[1].ToString (); 
            }
            myReader.Close();


            System.Data.SqlClient.SqlCommand cmd3 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd3.CommandType = CommandType.StoredProcedure;
            cmd3.Parameters.Add("@SqlCommand", "select VoteOper,StatCount,ID from JF_Vote where VoteClassID=");
            cmd3.Parameters.Add("@ID", voteclassid);
            cmd3.Parameters.Add("@SqlType", "ExecuteSql");
            System.Data.SqlClient.SqlDataReader myReader2;
            myReader2=cmd3.ExecuteReader();
            // The repeater reads the open reader directly, so it is closed only after DataBind has
            // finished.
            list_vote.DataSource=myReader2;
            list_vote.DataBind();
            myReader2.Close();


            System.Data.SqlClient.SqlCommand cmd4 = new SqlCommand("sp_jfnewsdata", conn.dbconn);
            cmd4.CommandType = CommandType.StoredProcedure;
            cmd4.Parameters.Add("@SqlCommand", "select Title From JF_VoteClass where VoteClassID=");
            cmd4.Parameters.Add("@ID", voteclassid);
            cmd4.Parameters.Add("@SqlType", "ExecuteSql");
            // The title query runs last, after the list reader is closed.
            this.Title = cmd4.ExecuteScalar().ToString();
            conn.close();
            
        }

    }
}
