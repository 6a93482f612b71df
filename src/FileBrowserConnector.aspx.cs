/*
 * Answers file-browser requests. OnLoad opens the inc connection, reads a folder's disk path and
 * web URL from JF_FileManage by the Fid query value, and creates that directory if it is absent.
 * It then either saves an upload or writes a Connector XML reply chosen by the Command query
 * value. The helpers append to the root node from CreateBaseXml and query conn.dbconn, so they
 * need OnLoad to have opened it; each branch of OnLoad closes it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;
using System.Web.Security;
using System.Data.SqlClient;
using System.Configuration;
using System.Globalization;

namespace SelnoVex
{
	/// <summary>
	/// FileBrowserConnector 的摘要说明。
	/// </summary>
	public class FileBrowserConnector : System.Web.UI.Page
	{
		inc conn;
		private string sUserFilesDirectory;
		private string sUserFilesPath;
		public FileBrowserConnector()
		{
			conn=new inc();
		}
		/// <summary>
		/// Writes the UTF-8 declaration and the Connector root, with a CurrentFolder child holding
		/// the disk path and web URL; call it once per empty document.
		/// </summary>
		private XmlNode CreateBaseXml(XmlDocument xml, string command, string currentFolder, string weburl)
		{
			xml.AppendChild(xml.CreateXmlDeclaration("1.0", "utf-8", null));
			XmlNode root = XmlUtil.AppendElement(xml, "Connector");
			XmlNode folderNode = XmlUtil.AppendElement(root, "CurrentFolder");
			XmlUtil.SetAttribute(folderNode, "path", currentFolder);
			XmlUtil.SetAttribute(folderNode, "url", weburl);
			return root;
		}
		/// <summary>
		/// Always appends one Error element: 0 on success, 102 for a missing name, a target outside
		/// currentFolder or a too long path, 101 for other IO errors, 103 for security errors, and
		/// 110 for anything else.
		/// </summary>
		private void CreateFolder(XmlNode connectorNode, string currentFolder)
		{
			string errn="0";
			string sNewFolderName = Request.QueryString["NewFolderName"];
			if (sNewFolderName == null || sNewFolderName.Length == 0)
				errn = "102"; 
			else
			{
				try 
				{
					string sNewFolderPath = Path.Combine(currentFolder,sNewFolderName);
					// A name like '..\x' or an absolute path makes Path.Combine point outside
					// currentFolder; this check turns that into 102.
					if (!IsInsideFolder(currentFolder, sNewFolderPath))
						throw new ArgumentException("NewFolderName");
					Util.CreateDirectory(sNewFolderPath);
				}
				catch (ArgumentException)
				{
					errn = "102";
				}
				catch (PathTooLongException)
				{
					errn = "102";
				}
				catch (IOException )
				{
					errn = "101";
				}
				catch (System.Security.SecurityException )
				{
					errn = "103";
				}
				catch (Exception )
				{
					errn = "110";
				}
			}
		
			XmlNode errorNode = XmlUtil.AppendElement(connectorNode, "Error");
			XmlUtil.SetAttribute(errorNode, "number",errn);
		}
		/// <summary>
		/// Compares full paths case-insensitively. The base gets exactly one trailing separator, so
		/// for base C:\a the path C:\a\x passes and C:\ab\x fails. An empty base means the working
		/// directory.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			string basePath = Path.GetFullPath(baseFolder == null || baseFolder.Length == 0 ? "." : baseFolder)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Saves NewFile under a millisecond timestamp name plus its original extension, after
		/// checking the extension list and the KB limit from the first JF_Setup row. It then
		/// replies with a script that calls OnUploadCompleted in the parent frame.
		/// </summary>
		private void FileUpload(string currentFolder,string Fid)
		{
			HttpPostedFile oFile = Request.Files["NewFile"];
			string errn = "0";
			string newFilename = "";
			if (oFile == null)
				errn = "202";
			else
			{
				string sFileName = oFile.FileName;
								

				string sExtension = Path.GetExtension(sFileName);
				newFilename=DateTime.Now.ToString("yyyyMMddHHmmssfff")+sExtension;
				//读取上传文件类型及大小权限
				string filetype="";
				// With no JF_Setup row the limit stays at 1024 KB and the type list stays empty.
				// An empty list splits into one empty entry, which matches only files without an
				// extension.
				int filesize=1024;
				SqlDataReader sdr=new SqlCommand("select FileSize,FileType from JF_Setup",conn.dbconn).ExecuteReader();
				if(sdr.Read()){
					filesize=(int)sdr[0];
					filetype=sdr[1].ToString().ToLower();
				}
				string[] filetypestr=filetype.Split(',');
				sdr.Close();
				bool dowith=false;
				for(int i=0;i<filetypestr.Length;i++)
				{
					// Dots are stripped and case is lowered, so '.PNG' matches 'png'; a space
					// after a comma in the list stays part of the entry and blocks a match.
					if(sExtension.Replace(".","").ToLower()==filetypestr[i]){
						dowith=true;
						break;
					}
						

				}
				string savePath=Path.Combine(currentFolder,newFilename);
				// The limit is in KB: with 1024, a file over 1,048,576 bytes gets 204.
				if(!dowith)
					errn="203";
				else if(oFile.ContentLength > filesize * 1024)
					errn="204";
				else
					oFile.SaveAs(savePath);
			}

			Response.Clear();
			Response.Write("<script type=\"text/javascript\">");
			Response.Write("window.parent.frames['frmUpload'].OnUploadCompleted(" + errn + ",'" + newFilename.Replace("'", "\\'") + "') ;");
			Response.Write("</script>");
			conn.close();
			Response.End();
		}
		
		/// <summary>
		/// Lists all JF_FileManage rows by Root descending, then by orders, prefixing two dashes
		/// per CompriseCount: a CompriseCount of 2 turns 'News' into '----News'.
		/// </summary>
		private void GetAllFolders(XmlNode connectorNode)
		{
			XmlNode folderNode = XmlUtil.AppendElement(connectorNode, "Folders");
			string sqlStr="select Fid,CompriseCount,FolderTitle,FolderPath from JF_FileManage order by Root desc,orders";
			SqlDataAdapter sdr=new SqlDataAdapter(sqlStr,conn.dbconn);
			DataSet ds=new DataSet();
			sdr.Fill(ds);
			int lenstr=ds.Tables[0].Rows.Count;
			for(int i=0;i<lenstr;i++)
			{
				string dot="";
				for(int j=0;j<Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCount"]);j++)
					dot+="--";
				XmlNode xn=XmlUtil.AppendElement(folderNode, "Folder");
				XmlUtil.SetAttribute(xn,"Title", dot+ds.Tables[0].Rows[i]["FolderTitle"].ToString());
				XmlUtil.SetAttribute(xn,"id",ds.Tables[0].Rows[i]["Fid"].ToString());
			}
		}
		private void GetFiles(XmlNode connectorNode, string currentFolder)
		{
			XmlNode filesNode = XmlUtil.AppendElement(connectorNode, "Files");

			FileInfo[] files=new DirectoryInfo(currentFolder).GetFiles();
			for(int i=files.Length-1;i>=0;i--){
				FileInfo F=files[i];
				// Size is in KB, rounded half to even by Math.Round on decimal: 1536 and 2560
				// bytes both give 2, and a non-empty file of up to 512 bytes is raised from 0 to
				// 1.
				decimal filesize=Math.Round((decimal)F.Length/1024);
				if(filesize<1 && F.Length!=0)
					filesize=1;

				XmlNode fileNode = XmlUtil.AppendElement(filesNode, "File");
				XmlUtil.SetAttribute(fileNode, "name", F.Name);
				XmlUtil.SetAttribute(fileNode, "size", filesize.ToString(CultureInfo.InvariantCulture));
			}
		}
		/// <summary>
		/// Fid '0' lists folders with ParentID '0'. Otherwise the parent of fid is read and, unless
		/// it is '0', children are matched on ParentID 'parent,fid': fid 7 under parent 3 queries
		/// '3,7'. An unknown fid makes ExecuteScalar return null, and ToString then throws.
		/// </summary>
		private void GetFolders(XmlNode connectorNode, string currentFolder, string fid)
		{
			XmlNode foldersNode = XmlUtil.AppendElement(connectorNode, "Folders");
			SqlDataReader sdr=null;
			if(fid=="0")
			{
				sdr=new SqlCommand("select FolderName,FolderTitle,Fid from JF_FileManage where ParentID='0'",conn.dbconn).ExecuteReader();
			}
			else
			{
				SqlCommand scmd=new SqlCommand("select ParentID from JF_FileManage where Fid=@Fid",conn.dbconn);
				scmd.Parameters.Add("@Fid",fid);
				string parentstr=scmd.ExecuteScalar().ToString();
				if(parentstr!="0")
				{
					fid=parentstr+","+fid;
				}
				SqlCommand scmds=new SqlCommand("select FolderName,FolderTitle,Fid from JF_FileManage where ParentID=@ParentID",conn.dbconn);
				scmds.Parameters.Add("@ParentID",fid);
				sdr=scmds.ExecuteReader();
			}
			
			while(sdr.Read()){
				XmlNode xn=XmlUtil.AppendElement(foldersNode, "Folder");
				XmlUtil.SetAttribute(xn,"name", sdr[0].ToString());
				XmlUtil.SetAttribute(xn,"Title", sdr[1].ToString());
				XmlUtil.SetAttribute(xn,"id",sdr[2].ToString());
			}
		}
		
		protected override void OnLoad(EventArgs e)
		{
			conn.open();
			string sCommand = Request.QueryString["Command"];

			string weburl=null;
			string currentFolder=null;
			string Fid=inc.FilterSql(Request.QueryString["Fid"],false,false);
			string sqlStr=null;
			// With Fid '0' the query is unfiltered and its first row supplies the folder; @Fid is
			// still added but goes unused.
			if(Fid!="0")
				sqlStr="select FolderPath,WebUrl from JF_FileManage where Fid=@Fid";
			else
				sqlStr="select FolderPath,WebUrl from JF_FileManage";
			SqlCommand  scmd= new SqlCommand (sqlStr,conn.dbconn) ;
			scmd.Parameters.Add ("@Fid",Fid);
			SqlDataReader  colreader =scmd.ExecuteReader () ;
			if(colreader.Read()){
			    currentFolder=colreader[0].ToString();//文件夹的地址
				weburl=colreader[1].ToString();//站点的地址
				//检查地址是否存在，为上传自动建立相应地址
				DirectoryInfo my=new DirectoryInfo(currentFolder);
				if(!my.Exists)
					my.Create();
				// The reader is closed first because the helpers run their own commands on this
				// connection.
				colreader.Close();
				if(sCommand =="FileUpload"){
					FileUpload(currentFolder,Fid);
					return ;
				}
		
				Response.ClearHeaders();
				Response.Clear();
				Response.CacheControl = "no-cache";
				Response.ContentEncoding = System.Text.Encoding.UTF8 ;
				Response.ContentType = "text/xml";

				XmlDocument xml = new XmlDocument();
		
				XmlNode oConnectorNode = CreateBaseXml(xml, sCommand,currentFolder,weburl);

			 
	
				switch (sCommand)
				{
					case "GetFolders" :
						GetFolders(oConnectorNode, currentFolder,Fid);
						break ;
					case "GetAllFolders" :
						GetAllFolders(oConnectorNode);
						break ;
					case "GetFoldersAndFiles" :
						GetFolders(oConnectorNode, currentFolder,Fid);
						GetFiles(oConnectorNode, currentFolder);
						break ;
					case "GetFiles" :
						GetFiles(oConnectorNode, currentFolder);
						break ;
					case "CreateFolder" :
						CreateFolder(oConnectorNode, currentFolder);
						break ;
					default : 
						GetFolders(oConnectorNode, currentFolder,Fid);
						break ;
				}
				conn.close();
				Response.Write(xml.OuterXml);
				Response.End();
					
			}
			else
			{
				colreader.Close();
				conn.close();
			}

		}
		#region 路径计算
		private string UserFilesDirectory
		{
			get
			{
				if (sUserFilesDirectory == null)
					sUserFilesDirectory = Server.MapPath(UserFilesPath);
				return sUserFilesDirectory;
			}
		}
		private string UserFilesPath
		{
			get
			{
				// The path is resolved once, from application state, then session state, then the
				// FCKeditor:UserFilesPath app setting, then the ServerPath query value. Each is
				// taken only if the earlier ones are null or empty, and a slash is appended if
				// missing.
				if (sUserFilesPath == null)
				{
					sUserFilesPath = (string)Application["FCKeditor:UserFilesPath"];
					if (sUserFilesPath == null || sUserFilesPath.Length == 0)
					{
						sUserFilesPath = (string)Session["FCKeditor:UserFilesPath"];
						if (sUserFilesPath == null || sUserFilesPath.Length == 0)
						{
							sUserFilesPath = ConfigurationSettings.AppSettings["FCKeditor:UserFilesPath"];
							if (sUserFilesPath == null || sUserFilesPath.Length == 0)
								sUserFilesPath = Request.QueryString["ServerPath"];
						}
					}

					if (!sUserFilesPath.EndsWith("/"))
						sUserFilesPath += "/";
				}
			
				return sUserFilesPath;
			}
		}
		#endregion
	}
}
