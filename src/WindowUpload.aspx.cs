/*
 * Saves a file posted as "NewFile" into a folder read from JF_FileManage, then reports the result
 * to the parent window through a script. OnLoad reads the folder and its public URL, creates the
 * folder if it is missing, and names the file by the current time. It then checks the extension
 * and size against the JF_Setup row before saving. Each path that finds a folder ends in
 * SendResults.
 */
namespace SelnoVex
{
	using System;
	using System.Data.SqlClient;
	using System.Web;
	using System.IO;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// 上传文件文件窗口
	/// </summary>
	public class WindowUpload : System.Web.UI.Page
	{
		private inc conn;

		public WindowUpload()
		{
			conn = new inc();
		}

		protected override void OnLoad(EventArgs e)
		{
			string Siteurl = null;
			string folderPath = null;
			string strFileName = "";
			string sql = "select FolderPath,WebUrl from JF_FileManage";
			string allowedExtensions = "";
			int errorNumber = 0;
			int maximumFileSize = 1024;
			string Fid = Request["Fid"];


			conn.open();
			// A Fid of "0" takes the first JF_FileManage row. The @Fid parameter is added in both
			// cases.
			if (Fid != "0")
				sql = "select FolderPath,WebUrl from JF_FileManage where Fid=@Fid";

			SqlCommand RowsCmd = new SqlCommand(sql, conn.dbconn);
			RowsCmd.Parameters.Add("@Fid", Fid);
			SqlDataReader RowsSdr = RowsCmd.ExecuteReader();
			if (RowsSdr.Read())
			{
				folderPath = RowsSdr[0].ToString();
				Siteurl = RowsSdr[1].ToString();
				//检查目录是否存在
				DirectoryInfo di = new DirectoryInfo(folderPath);
				if (!di.Exists) di.Create();
				// Closed here, before the JF_Setup reader opens on the same connection.
				RowsSdr.Close();

				System.Web.HttpPostedFile objFile = Request.Files["NewFile"];

				if (objFile == null)
				{
					errorNumber = 202;
				}
				else
				{
					string strFileExtension = System.IO.Path.GetExtension(objFile.FileName);
					// The name is a 17-digit yyyyMMddHHmmssfff stamp plus the original extension,
					// so "Photo.JPG" keeps ".JPG".
					strFileName = System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + strFileExtension;
					SqlCommand Cmd = new SqlCommand("select FileSize,FileType from JF_Setup", conn.dbconn);
					SqlDataReader Sdr = Cmd.ExecuteReader();
					if (Sdr.Read())
					{
						// FileSize is in kilobytes, since ContentLength is compared with it times
						// 1024. With no JF_Setup row, 1024 KB and an empty extension list remain.
						maximumFileSize = (int)Sdr[0];
						allowedExtensions = Sdr[1].ToString().ToLower();
					}
					string[] Extensions_Array = allowedExtensions.Split(',');
					Sdr.Close();
					bool allowUpload = false;
					int Extensions_Int;
					for (Extensions_Int = 0; Extensions_Int < Extensions_Array.Length; Extensions_Int++)
						if (strFileExtension.Replace(".", "").ToLower() == Extensions_Array[Extensions_Int])
						{
							allowUpload = true;
							break;
						}

					string fileFullName = System.IO.Path.Combine(folderPath, strFileName);
					// The codes are 202 for no file, 203 for an extension not in the list and 204
					// for a file over the limit. The URL and name are still reported with 203 or
					// 204.
					if (!allowUpload)
						errorNumber = 203;
					else if (objFile.ContentLength > maximumFileSize * 1024)
						errorNumber = 204;
					else
						objFile.SaveAs(fileFullName);
				}
				conn.close();
				SendResults(errorNumber, Siteurl + strFileName, strFileName);
			}
			else
			{
				// With no folder row, no callback script is written.
				RowsSdr.Close();
				conn.close();
			}
		}

		private void SendResults(int errorNumber)
		{
			SendResults(errorNumber, "", "", "");
		}

		private void SendResults(int errorNumber, string fileUrl, string fileName)
		{
			SendResults(errorNumber, fileUrl, fileName, "");
		}

		/// <summary>
		/// Single quotes are escaped so that each value stays inside its JavaScript string.
		/// Response.End keeps the rest of the page from rendering.
		/// </summary>
		private void SendResults(int errorNumber, string fileUrl, string fileName, string customMsg)
		{
			Response.Clear();
			Response.Write("<script type=\"text/javascript\">");
			Response.Write("window.parent.OnUploadCompleted(" + errorNumber + ",'" + fileUrl.Replace("'", "\\'") + "','" + fileName.Replace("'", "\\'") + "','" + customMsg.Replace("'", "\\'") + "') ;");
			Response.Write("</script>");
			Response.End();
		}
	}
}
