/*
 * Browses and edits a folder tree stored as JF_FileManage rows, each holding a disk path in
 * FolderPath and its ancestor IDs as a comma list in ParentID. Page_Load resolves the fid query
 * value to its row, sets path and weburl, runs any delete or rename named in the query string,
 * then on first load lists child folders and the files on disk. Image buttons post back to delete
 * checked items or to copy or cut them into session state, from which a paste in another folder
 * copies or moves them. Click handlers run after Page_Load and use the path and fid it set.
 */
namespace SelnoVex.manageNews.Setup
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Data.SqlClient;

	public class JF_FileManage : System.Web.UI.Page
	{
		protected inc conn;
		protected System.Web.UI.WebControls.ImageButton copy;
		protected System.Web.UI.WebControls.TextBox CurrentPath;
		protected System.Web.UI.WebControls.ImageButton cut;
		protected System.Web.UI.WebControls.ImageButton del;
		public string fid;
		protected System.Web.UI.WebControls.Repeater list_files;
		protected System.Web.UI.WebControls.Repeater list_info;
		protected System.Web.UI.WebControls.ImageButton pas;
		/// <summary>
		/// Disk folder of the current node; file names are appended to it with no separator, so the
		/// stored FolderPath has to end with one.
		/// </summary>
		public string path;
		/// <summary>
		/// Last entry of the current folder's ParentID chain, i.e. its direct parent; stays "0" at
		/// the top level.
		/// </summary>
		public string pid;
		protected System.Web.UI.WebControls.ImageButton RefreshBtn;
		protected System.Web.UI.WebControls.ImageButton UpBtn;
		public string weburl;

		public JF_FileManage()
		{
			conn = new inc();
			pid = "0";
		}

		private void copy_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// otype records whether the next paste copies (true) or moves (false); the source
			// folder is stored with the names because the paste runs from another folder.
			Session["otype"] = true;
			Session["copyFile"] = Request.Form["DelFileName"];
			Session["path"] = path;
		}

		private void cut_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["otype"] = false;
			Session["cutFile"] = Request.Form["DelFileName"];
			Session["path"] = path;
		}

		private void del_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string[] delFArrary;
			string[] delArrary;
			System.IO.FileInfo objFile;
			string fileName = Request.Form["DelFileName"];
			if (fileName != null)
			{
				delFArrary = fileName.Split(new Char[] { ',' });
				for (int i = 0; i < delFArrary.Length; i++)
				{
					// A name that is empty, "." or "..", or holds a character not allowed in a
					// file name, is skipped instead of deleted.
					if (!IsPlainFileName(delFArrary[i]))
					{
						continue;
					}
					objFile = new System.IO.FileInfo(path + delFArrary[i]);
					if (objFile.Exists)
					{
						objFile.Delete();
					}
				}
			}
			string FolderID = Request.Form["DelFolderID"];
			if (FolderID != null)
			{
				delArrary=FolderID.Split(new Char[] {','});
				conn.open();
				for (int i = 0; i < delArrary.Length; i++)
				{
					string FolderPath = null;
					string Root = null;
					SqlCommand getsql=new SqlCommand("select FolderPath,Root from JF_FileManage where Fid=@Fid",conn.dbconn);
					getsql.Parameters.Add("@Fid", delArrary[i]);
					SqlDataReader getsr=getsql.ExecuteReader();
					if (getsr.Read())
					{
						FolderPath = getsr[0].ToString();
						Root = getsr[1].ToString();
					}
					getsr.Close();
					if (System.IO.Directory.Exists(FolderPath))
					{
						System.IO.Directory.Delete(FolderPath, true);
					}
					// Removes the folder's own row and every row beneath it in the same Root:
					// ParentID is wrapped in commas and searched for ",Fid,", so ParentID "2,5"
					// matches Fid 5 or 2 but not 25.
					SqlCommand cmd=new SqlCommand("delete from JF_FileManage where Root=@Root and (','+ParentID+',' like '%,'+@Fid+',%' or Fid=@Fid)",conn.dbconn);
					cmd.Parameters.Add("@Root",Root);
					cmd.Parameters.Add("@Fid",delArrary[i]);
					cmd.ExecuteNonQuery();
				}
				conn.close();
			}
			Response.Write("<script>alert('删除成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid="+fid+"'</script>");
		}

		/// <summary>
		/// True only for a non-empty name other than "." and ".." with no invalid file-name
		/// character, so it refers to one entry directly inside path.
		/// </summary>
		private static bool IsPlainFileName(string name)
		{
			return name != null && name.Length > 0 && name != "." && name != ".."
				&& name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
		}

		private void DelFileFolder(string FilePath, string FolderID)
		{
			// Callers pass an empty FilePath to skip the file step; the length test also skips any
			// path of four characters or fewer.
			if (FilePath.Length>4 && System.IO.File.Exists(FilePath))//判断文件是否存在
			{
				System.IO.File.Delete(FilePath);
			}
			if (FolderID.Length>0)
			{
				string FolderPath = null;
				string Root = null;
				SqlCommand getsql=new SqlCommand("select FolderPath,Root from JF_FileManage where Fid=@Fid",conn.dbconn);
				getsql.Parameters.Add("@Fid", FolderID);
				SqlDataReader getsr=getsql.ExecuteReader();
				if (getsr.Read())
				{
					FolderPath = getsr[0].ToString();
					Root = getsr[1].ToString();
				}
				getsr.Close();
				// When no row matched, FolderPath is still null and Directory.Exists returns
				// false, so only the row delete runs.
				if (System.IO.Directory.Exists(FolderPath))
				{
					System.IO.Directory.Delete(FolderPath, true);
				}
				SqlCommand cmd=new SqlCommand("delete from JF_FileManage where Root=@Root and (','+ParentID+',' like '%,'+@Fid+',%' or Fid=@Fid)",conn.dbconn);
				cmd.Parameters.Add("@Root",Root);
				cmd.Parameters.Add("@Fid",FolderID);
				cmd.ExecuteNonQuery();
			}
			Response.Write("<script>alert('删除成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid="+fid+"'</script>");
		}

		/// <summary>
		/// Builds CurrentPath as "/" followed by each folder title along the ID chain, giving
		/// "/Docs/Images/" for chain "2,5" when those are the titles. A chain ID with no row makes
		/// ExecuteScalar return null and ToString throw; the empty catch keeps the text built so
		/// far.
		/// </summary>
		private void GetCurrentPath(string ParentID)
		{
			try
			{
				CurrentPath.Text = "/";
				string[] Fid;
				Fid=ParentID.Split(new Char[] {','});
				for (int i=0; i<Fid.Length; i++)
				{
					SqlCommand gcmd=new SqlCommand("select FolderTitle from JF_FileManage where Fid=@Fid",conn.dbconn);
					gcmd.Parameters.Add("@Fid", Fid[i]);
					CurrentPath.Text = CurrentPath.Text + gcmd.ExecuteScalar().ToString() + "/";
				}
			}
			catch {}
		}

		/// <summary>
		/// Strips dots from the extension and returns the matching .gif under the icons folder if
		/// one exists, else the default icon; ".pdf" maps to pdf.gif.
		/// </summary>
		public string GetIcon(string Extension)
		{
			Extension = Extension.Replace(".","");
			string IconPath = "../images/file/icons/default.icon.gif";
			System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(Server.MapPath("..\\images\\file\\icons"));
			System.IO.FileInfo[] files;
			files = folder.GetFiles(Extension + ".gif");
			if (files.Length>0)
			{
				IconPath = "../images/file/icons/" + Extension + ".gif";
			}
			return IconPath;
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
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.del.Click += new System.Web.UI.ImageClickEventHandler(this.del_Click);
			this.cut.Click += new System.Web.UI.ImageClickEventHandler(this.cut_Click);
			this.copy.Click += new System.Web.UI.ImageClickEventHandler(this.copy_Click);
			this.pas.Click += new System.Web.UI.ImageClickEventHandler(this.pas_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			inc.ChkPermission("system|file");
			del.Attributes["onclick"]="javascript:return Del()";
			string Fid = "0";
			string ParentID = "0";
			fid = inc.FilterSql(Request.QueryString["fid"],true,false);
			string FileName = Request.QueryString["FileName"];
			string FolderID = Request.QueryString["FolderID"];
			string action = Request.QueryString["action"];
			conn.open();
			
			SqlCommand getpath=new SqlCommand("select ParentID,FolderPath,WebUrl from JF_FileManage where Fid=@Fid", conn.dbconn);
			getpath.Parameters.Add("@Fid", fid);
			SqlDataReader getpath_sr=getpath.ExecuteReader();
			if (getpath_sr.Read())
			{
				// A top-level folder has ParentID "0", so its chain is its own ID; otherwise the
				// parent chain gets its own ID appended, e.g. ParentID "2" and fid 5 give "2,5",
				// the value its children store in ParentID.
				if (getpath_sr[0].ToString()=="0")
				{
					Fid = fid;
				}
				else
				{
					Fid = getpath_sr[0].ToString() + "," + fid;
					ParentID = getpath_sr[0].ToString();
				}
				path=getpath_sr[1].ToString();
				weburl = getpath_sr[2].ToString();
			}
			getpath_sr.Close();
			
			//删除文件操作
			if(FileName !=null && action=="del")
			{
				// Query-string actions run on every request, before the postback check; a name
				// failing IsPlainFileName becomes an empty path, which DelFileFolder skips.
				DelFileFolder(IsPlainFileName(FileName) ? path+FileName : "","");
			}
			
			//删除目录操作
			if (FolderID != null && action=="del")
			{
				DelFileFolder("",FolderID);
			}

			//文件改名
			if (action=="rename")
			{
				ReFileName(path,FileName);
			}
			
			if (!this.Page.IsPostBack)//如果页面某事件触发则不执行此段 
			{
				if (fid!="0")
				{
					string[] ids;
					ids = ParentID.Split(',');
					pid = ids[ids.Length-1];
					SqlCommand InfoCmd=new SqlCommand("select * from JF_FileManage where ParentID=@ParentID",conn.dbconn);
					InfoCmd.Parameters.Add("@ParentID", Fid);
					SqlDataReader sr=InfoCmd.ExecuteReader();
					list_info.DataSource=sr;
					list_info.DataBind();
					sr.Close();
					//--显示文件
					DataTable dtfile=new DataTable();
					dtfile.Columns.Add ("FileName",typeof(string));
					dtfile.Columns.Add ("FileSize",typeof(string));
					dtfile.Columns.Add ("ModifyLastDate",typeof(string));
					dtfile.Columns.Add ("FileExt",typeof(string));
					
					System.IO.DirectoryInfo d=new System.IO.DirectoryInfo(path); 
					if (!d.Exists)
					{
						d.Create();
					}
					System.IO.FileInfo[] myfiles=d.GetFiles(); 
					for (int i=myfiles.Length-1;i>=0;i--)
					{
						// Rounds bytes to KB with Math.Round, which sends halves to even: 1536
						// bytes shows 2 and 2560 also 2; a non-empty file that rounds to 0, such
						// as 300 bytes, shows 1, while an empty file stays 0.
						decimal size = Math.Round(((decimal)myfiles[i].Length)/1024);
						if (size<1 && myfiles[i].Length != 0)
						{
							size = 1;
						}
						DataRow dr=dtfile.NewRow();
						dr[0]=myfiles[i].Name;
						dr[1]=size;
						dr[2]=myfiles[i].LastWriteTime.ToString();
						dr[3]=myfiles[i].Extension.ToString();
						dtfile.Rows.Add(dr);
					}
					list_files.DataSource=dtfile;
					list_files.DataBind();
					dtfile.Clear();
				}
				else
				{
					SqlCommand InfoCmd=new SqlCommand("select * from JF_FileManage where ParentID='0'",conn.dbconn);
					SqlDataReader sr=InfoCmd.ExecuteReader();
					list_info.DataSource = sr;
					list_info.DataBind();
					sr.Close();
				}
			}
			GetCurrentPath(Fid);
			conn.close();
		}

		private void pas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string[] delArrary;
			// A missing otype falls to the cut branch, which does nothing while cutFile is empty.
			if (Session["otype"] != null && (bool)Session["otype"] )
			{
				if (Session["copyFile"]==null)
				{
					return;
				}
				else
				{
                    delArrary = Session["copyFile"].ToString().Split(new Char[] { ',' });
					for (int i=0; i < delArrary.Length; i++)
					{
						if (!IsPlainFileName(delArrary[i]))
						{
							continue;
						}
						// Copies overwrite same-named files and the list stays in session, so it
						// can be pasted again; a move throws if the target already exists, and the
						// cut list is cleared after one paste.
						System.IO.File.Copy(Session["path"].ToString()+delArrary[i],path+delArrary[i],true);
					}
					Response.Write("<script>window.location.href='JF_FileManage.aspx?fid="+fid+"'</script>");
				}
			}
			else
			{
				if (Session["cutFile"]!=null)
				{
                    delArrary = Session["cutFile"].ToString().Split(new Char[] { ',' });
					for (int i=0; i < delArrary.Length; i++)
					{
						if (!IsPlainFileName(delArrary[i]))
						{
							continue;
						}
						System.IO.File.Move(Session["path"].ToString()+delArrary[i],path+delArrary[i]);
					}
					Session["cutFile"] = null;
					Response.Write("<script>window.location.href='JF_FileManage.aspx?fid="+fid+"'</script>");
				}
			}
		}

		private void ReFileName(string path, string FileName)
		{
			string newFileName = Request.QueryString["NewFileName"];
			// Renames only when both names are plain and the source exists; the alert below is
			// written either way.
			if (IsPlainFileName(FileName) && IsPlainFileName(newFileName) && System.IO.File.Exists(path + FileName))
			{
				System.IO.File.Move(path + FileName,path + newFileName);
			}
			Response.Write("<script>alert('改名成功! 点击确定返回');window.location.href='JF_FileManage.aspx?Fid="+fid+"'</script>");
		}
	}
}
