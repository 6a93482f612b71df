/*
 * Runs SQL text through the sp_jfnewsdata stored procedure, passing it as @SqlCommand with
 * @SqlType 'ExecuteSql', and returns the result as a reader, a filled DataSet or an int. Each
 * method works on the connection the caller passes in.
 */
using System.Data ;
using System.Data.SqlClient ;
using System.Web.UI ;
using System.Web.UI.WebControls ;

namespace SelnoVex 
{
	/// <summary>
	/// Summary description for DataClass.
	/// </summary>
	public class DataClass 
	{
		public SqlDataReader GetDataReader (string SqlCommand,SqlConnection conn)
		{
			SqlCommand  mycommand= new SqlCommand ("sp_jfnewsdata",conn) ;
			mycommand.CommandType = CommandType.StoredProcedure ;
			mycommand.Parameters.Add ("@SqlCommand",SqlCommand);
			mycommand.Parameters.Add ("@SqlType","ExecuteSql");
			// The open reader occupies the connection until the caller closes it.
			return (mycommand.ExecuteReader ()) ;
		}
		
		public DataSet GetDataSet (string SqlCommand,SqlConnection conn)
		{
			SqlDataAdapter sda= new SqlDataAdapter("sp_jfnewsdata",conn) ;
			sda.SelectCommand.CommandType=CommandType.StoredProcedure ;
			sda.SelectCommand.Parameters.Add ("@SqlCommand",SqlCommand);
			sda.SelectCommand.Parameters.Add ("@SqlType","ExecuteSql");
			
			DataSet myset= new DataSet ();
			sda.Fill(myset,"strFromWhere");

			return myset ;
		}
		
		public int GetExecuteScalar (string SqlCommand,SqlConnection conn)
		{
			SqlCommand  mycommand= new SqlCommand ("sp_jfnewsdata",conn) ;
			mycommand.CommandType = CommandType.StoredProcedure ;
			mycommand.Parameters.Add ("@SqlCommand",SqlCommand);
			mycommand.Parameters.Add ("@SqlType","ExecuteSql");
			// The cast throws when the first column is not an int, and also when no row comes back
			// and ExecuteScalar returns null.
			return ((int)mycommand.ExecuteScalar ());
		}
	}
}
