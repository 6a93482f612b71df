/*
 * Shared page base class for an admin site. It opens and closes a SQL Server connection built from
 * appSettings, and reads the login cookie to check the user's admin flag, category list or
 * permission string in JF_User. It also screens request values against a keyword list and cuts
 * strings to a width. Smaller helpers render category-list HTML, fetch remote pages, copy remote
 * images locally with an optional watermark, and DES-encrypt text to Base64. Each static helper
 * that queries the database creates its own inc instance and brackets the query with open() and
 * close(). Many helpers stop the request by writing a script alert or redirect and then calling
 * Response.End.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace SelnoVex
{
	/// <summary>
	/// 公用部份
	/// </summary>
	public class inc:System.Web.UI.Page
	{
		/// <summary>
		/// Set by open() and released by close(); it is per instance, so static helpers each make a
		/// fresh inc to get one.
		/// </summary>
		public SqlConnection dbconn;
		#region 关闭数据库连接
		/// <summary>
		/// Must follow open(); on a fresh instance dbconn is null and Close throws
		/// NullReferenceException.
		/// </summary>
		public void close()
		{
			dbconn.Close();
			dbconn.Dispose();				
		}
		#endregion
		#region 打开数据库连接
		/// <summary>
		/// Each of the four appSettings keys must exist, since ToString on a missing (null) entry
		/// throws. The connection opens immediately and stays open until close() is called.
		/// </summary>
		public void open()
		{
			string db_user = System.Configuration.ConfigurationSettings.AppSettings["db_user"].ToString();
			string db_name = System.Configuration.ConfigurationSettings.AppSettings["db_name"].ToString();
			string db_server = System.Configuration.ConfigurationSettings.AppSettings["db_server"].ToString();
			string db_password = System.Configuration.ConfigurationSettings.AppSettings["db_password"].ToString();
			string conn_str= "Data Source=" + db_server + ";Initial Catalog=" + db_name + ";User ID="+db_user+";Password="+db_password+";";
			dbconn = new SqlConnection(conn_str);
			dbconn.Open();
		}
		#endregion
		#region 审核状态样式
		/// <summary>
		/// Only the exact text "True" yields an empty string. Any other value, including "true",
		/// "False" or null, yields the unaudited class and title fragment.
		/// </summary>
		public static string audit_class(string audit)
		{
			if(audit != "True")
			{
				return "checkboxClass checked title=\"未审核\"";
			}
			return "";
		}
		#endregion
		#region 权限控制(栏目判断)
		/// <summary>
		/// Admins always pass. Other users pass only when CategoryID exactly equals one entry of
		/// their comma-separated CategoryID column. For example, with "3,12,7", "12" passes and "1"
		/// fails, and " 12" also fails because entries are not trimmed. A failure shows an alert,
		/// goes back and ends the response.
		/// </summary>
		public static void  chkCategory(string CategoryID)
		{
			inc  cs  = new inc();
			DataClass data = new DataClass();
			bool isadmin=false;
			string cateid= "";
			// GetUserCookies ends the response itself when the login cookie is missing. Doubling
			// single quotes keeps the name inside the SQL string literal.
			string userName = (GetUserCookies("UserName", HttpContext.Current.Request.RawUrl) ?? "").Replace("'", "''");
			cs.open();
			SqlDataReader rs=data.GetDataReader("select IsAdmin,CategoryID From JF_User where UserName='"+ userName +"'",cs.dbconn);
			if(rs.Read()){
				cateid=rs[1].ToString();
				// The column value is parsed from its string form; a bit column gives
				// "True"/"False", while a NULL gives "" and makes bool.Parse throw.
				isadmin = bool.Parse(rs[0].ToString()); 
			}
			rs.Close();
			cs.close();
			// With no matching user row, cateid stays "" and splits into a single empty entry.
			string[] cid=cateid.Split(',');
			bool b = false;
			if(!isadmin)
			{
				for(int i=0 ;i <cid.Length;i++)
				{
					if(CategoryID == cid[i])
					{
						b=true;
						break;
					}
				}
				if(!b) 
				{
					HttpContext.Current.Response.Write("<script>alert('权限不足，当前操作需要更高的权限请与管理员联系!');history.back();</script>");
					HttpContext.Current.Response.End();
				}
			}
		}
		#endregion
		#region 权限控制(路径判断)
		public static Boolean ChkPermission(string PermissionStr)
		{
			inc cs  = new inc();
			string userName = (inc.GetUserCookies("UserName", HttpContext.Current.Request.RawUrl) ?? "").Replace("'", "''");
			cs.open();
			SqlCommand myCommand  = new SqlCommand("sp_jfnewsdata",cs.dbconn);		
			myCommand.CommandType = CommandType.StoredProcedure;
			myCommand.Parameters.Add("@SqlCommand","select IsAdmin,CategoryID,SystemSet From JF_User where UserName='"+ userName +"'");	
			myCommand.Parameters.Add("@SqlType","ExecuteSql");
			SqlDataReader  data = myCommand.ExecuteReader();
			if (data.Read())
			{
				string SysSet = data["SystemSet"].ToString();
				string cateid= data["CategoryID"].ToString();
				// Column 0 is IsAdmin; GetBoolean throws if it is NULL.
				if(!data.GetBoolean(0))
				{
					if(SysSet.IndexOf(PermissionStr) == -1)
					{
						// Reader and connection are closed before Response.End, because End
						// normally aborts the request and skips the code after it.
						data.Close();
						cs.close();
						HttpContext.Current.Response.Write("<script>alert('权限不足，当前操作需要更高的权限请与管理员联系!');history.back();</script>");
						HttpContext.Current.Response.End();
						return false;
					}
				}
			}
			else
			{
				data.Close();
				cs.close();
				HttpContext.Current.Response.Write("<script>alert('您未登录或登录超时');top.window.location.href='../Login/JF_Login.aspx'</script>");
				HttpContext.Current.Response.End();
				return false;
			}
			data.Close();
			cs.close();
			return true;
		}
		#endregion
		#region 关键词过滤
		/// <summary>
		/// 过滤字符串
		/// </summary>
		/// <param name="inputString">用户提交以待过滤的字符串</param>
		/// <returns>已过滤掉risky字符的字符串</returns>
		public static string FilterKeyWord(string inputString)
		{
			// A null input is treated as "0", which passes the scan below.
			string outputString=inputString;
			if (outputString == null) outputString="0";
			// Regex.Split on "," yields nine entries. IndexOf is case-sensitive, so only the
			// lowercase forms of the words are found. Any hit returns "0" after redirecting to
			// error.aspx.
			string keyWord="',;,//,--,@,_,exec,declare,create";
			string[] arrayKeyWord=System.Text.RegularExpressions.Regex.Split(keyWord,",");
			int Item;
			for(Item=0;Item<arrayKeyWord.Length;Item++)
			{
				if (outputString.ToString().IndexOf(arrayKeyWord[Item].ToString())!=-1) 
					{
						outputString="0";
						HttpContext.Current.Response.Redirect("error.aspx?errmsg=包含有非法字符，请返回");
						return outputString;
					}
			}
			return outputString;
		}
		#endregion
		#region 过滤sql
		/// <summary>
		/// The checks run in order: numeric, then empty, then the keyword scan. Any failure writes
		/// an alert, goes back and ends the response. With chknum, Convert.ToInt64 returns 0 for
		/// null without throwing, but throws for "", so "" fails there while null moves on to the
		/// empty check.
		/// </summary>
		public static string FilterSql(string inputString,bool chknum,bool chkexist)
		{
			string outputString=inputString;
			
			if(chknum)
			{
				try
				{
					Convert.ToInt64(inputString);
				}
				catch 
				{
					HttpContext.Current.Response.Write("<script>alert(\"参数有误\");history.back()</script>");
					HttpContext.Current.Response.End();
				}
			}
			if (outputString =="" || outputString ==null)	{
				if(chkexist)
				{
						HttpContext.Current.Response.Write("<script>alert(\"参数有误\");history.back()</script>");
						HttpContext.Current.Response.End();
				}
				// An empty value is allowed only when chkexist is false, and then it becomes "0".
				// For example, "" with chknum false and chkexist false returns "0".
				outputString="0";
			}
			
			string keyWord="',;,//,--,@,_,exec,declare,create";
			string[] arrayKeyWord=System.Text.RegularExpressions.Regex.Split(keyWord,",");
			int Item;
			for(Item=0;Item<arrayKeyWord.Length;Item++)
			{
				// The same case-sensitive nine-entry scan as FilterKeyWord. "-5" passes, but "--5"
				// or "a_b" fails.
				if (outputString.ToString().IndexOf(arrayKeyWord[Item].ToString())!=-1) 
				{
					outputString="0";
					HttpContext.Current.Response.Write("<script>alert(\"参数有误\");history.back()</script>");
					HttpContext.Current.Response.End();					
					return outputString;
				}
			}
			return outputString;
		}
		#endregion
		#region 过滤字符串
		// <summary>
		// 过滤字符串
		// </summary>
		// <param name="filterStr">待过滤字符串</param>
		// <param name="limitLen">限制最大长度</param>
		// <param name="isActual">是否按字符计算(true:一个汉字算两个字符)</param>
		// <returns></returns>
		public static string FilterString(string filterStr, int limitLen, bool isActual, string addstr)
		{
			if (!isActual)
			{
				if(filterStr.Length>limitLen) filterStr=filterStr.Substring(0,limitLen);
				return filterStr;
			}

			int sLen = Encoding.Default.GetByteCount(filterStr);
			if(sLen>limitLen){
				string StrTmp="";
				int hw=0;
				// hw is the running width; a wide char is kept only if the width after adding it
				// is still below limitLen. Example with a two-byte-per-Chinese code page, "ab中文c"
				// and limit 5: a→1, b→2, 中→4 kept, 文→6 dropped and the loop stops, giving "ab中" +
				// addstr.
				for(int i=0;i<filterStr.Length;i++){
					hw++;
					string tStr=filterStr.Substring(i,1);
					if(Encoding.Default.GetByteCount(tStr)>1){
						hw++;
						if(hw<limitLen) StrTmp +=tStr;
					}else{
						StrTmp +=tStr;
					}
					if(hw>=limitLen){
						break;
					}
				}
				filterStr=StrTmp+addstr;
			}
			return filterStr;
		}
		#endregion
		#region 根据用户cookies显示数据
		/// <summary>
		/// Without the JF_UserName cookie, the top window is sent to the login page and the
		/// response ends. The ReturnUrl is added, URL-encoded, only when CurUrl is non-empty. With
		/// the cookie, itype picks which cookie to read: "UserName", "NewsState", or anything else
		/// for JF_NickName. The latter two are read without a null check.
		/// </summary>
		public static string GetUserCookies(string itype,string CurUrl)
		{      
			string UserCookies="";
			if (System.Web.HttpContext.Current.Request.Cookies["JF_UserName"] == null)
			{
				if(CurUrl==""){
					System.Web.HttpContext.Current.Response.Write("<script>top.window.location.href='../Login/JF_Login.aspx'</script>");
					System.Web.HttpContext.Current.Response.End();
					return UserCookies;
				}else{
					CurUrl=System.Web.HttpContext.Current.Server.UrlEncode(CurUrl);
				
					System.Web.HttpContext.Current.Response.Write("<script>top.window.location.href='../Login/JF_Login.aspx?ReturnUrl="+CurUrl+"'</script>");
					System.Web.HttpContext.Current.Response.End();
					return UserCookies;
				}
			} 
			else 
			{
				if(itype=="UserName") {
					UserCookies = System.Web.HttpContext.Current.Request.Cookies["JF_UserName"].Value;
				}
				else if(itype=="NewsState") {
					UserCookies = System.Web.HttpContext.Current.Request.Cookies["JF_NewsState"].Value;
				}
				else {
					UserCookies = System.Web.HttpContext.Current.Request.Cookies["JF_NickName"].Value;
				}
			}
			return UserCookies;
		}
		#endregion
		#region 显示栏目类别
		/// <summary>
		/// Both counts must be integer text or Convert throws FormatException. Only a category with
		/// zero subcategories gets a live delete link, which is confirmed by the page's Del()
		/// script. Otherwise grey text is shown.
		/// </summary>
		public static string del_category(string subcategorycount,string categoryid,string CategoryParent)
		{
			int subcount = System.Convert.ToInt32(subcategorycount);
			int cateid = System.Convert.ToInt32(categoryid);

			if(subcount == 0)
			{
				return "<a href='?action=del&CategoryID="+cateid+"&CategoryParent="+CategoryParent+"' onclick=\"return Del()\">删除</a>";
			}
			else
			{
				return "<font color=#c0c0c0>删除</a>";
			}
		}
		/// <summary>
		/// Depth 0 marks a top-level category, shown red and bold; any other depth returns the name
		/// unchanged.
		/// </summary>
		public static string list_category_first(string categoryname,string sint)
		{
			int s = System.Convert.ToInt32(sint);
			if(s == 0)
			{
				return "<font color=red><b>"+categoryname+"</b></font>";
			}
			else
			{
				return categoryname;
			}
		}
		/// <summary>
		/// Indents by depth with 10-pixel spacer images, so "3" gives 30 pixels. "0" or a negative
		/// value gives "".
		/// </summary>
		public static string list_category_space(string sint)
		{
			int s = System.Convert.ToInt32(sint);
			string str="";
			for(int i=0;i<s;i++)
			{
				str = str +"<img src='' width='10' height='0'>";
			}
			return str;
		}
		#endregion
		#region 等待
		/// <summary>
		/// Flushing before and after pushes the message to the browser during long work. A call
		/// with true writes the div with id pw. A later call with false, in the same response,
		/// hides it by that id.
		/// </summary>
		public static void PlasesWait(bool otype ,string txt)
		{
			System.Web.HttpContext.Current.Response.Flush();
			if(otype)
			{
				System.Web.HttpContext.Current.Response.Write("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\"><style>"+
					".plaesewait {font-size: 12px;PADDING-RIGHT: 3px;"+
					"\tPADDING-LEFT: 10px;"+
					"\tPADDING-BOTTOM: 3px;"+
					"\tCOLOR: #999999;PADDING-TOP: 3px;border: 1px dashed #cccccc;}"+
					"</style>"+
					"<div id=\"pw\" style=\"position:absolute; top:160; left:20; z-index:10; DISPLAY: ; width: 100%;\"><div align=center><table width=50% height=50 border=0 cellspacing=2 cellpadding=0><tr><td align=center class=\"plaesewait\">"+txt+"<div id=\"gettitle\"></div></td></tr></table></div></div>");
			}
			else
			{
				System.Web.HttpContext.Current.Response.Write("<script>pw.style.display = \"none\";</script>");
			}
			System.Web.HttpContext.Current.Response.Flush();
		}
		#endregion
		#region 显示错误信息
		/// <summary>
		/// Single quotes are stripped so the values cannot close the JavaScript string. The
		/// response is not ended, so the caller's output continues. An exception that was never
		/// thrown has a null StackTrace, and Replace on it would throw.
		/// </summary>
		public static string Err( System.Exception err)
		{
			System.Web.HttpContext.Current.Response.Write(
				"<script>top.window.location.href='../include/error.aspx?err_depict=" +
				System.Web.HttpContext.Current.Server.UrlEncode(err.Message.Replace("'","")) +
				"&err_code=" +
				System.Web.HttpContext.Current.Server.UrlEncode(err.StackTrace.Replace("'","")) +
				"&err_url='" +
				"</script>");
			return "err";
		}
		#endregion
		#region 抓取站点源文件
		/// <summary>
		/// An unknown charset name or a failed download is caught. In that case an error-page
		/// redirect script is written and "" is returned.
		/// </summary>
		public static string GetSource(string Url,string charset)
		{
			String s="";
			try
			{
				Stream stream = new WebClient().OpenRead(Url);//要解析的网页
				s = new StreamReader(stream, Encoding.GetEncoding(charset)).ReadToEnd();
				stream.Close();
			}
			catch(Exception e)
			{
				Err(e);
			}
			return s;
		}
		#endregion
		#region 内容分页
		public static string GetTemplet_bak(string tid,string NewsTemplet,string Title)
		{
			
			if(tid!="0"){
				inc  cs  = new inc();
				cs.open();
				SqlCommand myCommand  = new SqlCommand("sp_jfnewsdata",cs.dbconn);		
				myCommand.CommandType = CommandType.StoredProcedure;
				myCommand.Parameters.Add("@SqlCommand","");	
				myCommand.Parameters.Add("@ID",tid);	
				myCommand.Parameters.Add("@SqlType","ExecuteSql");
				try
				{
					NewsTemplet = myCommand.ExecuteScalar().ToString();
				}
			    catch{}
				
				cs.close();
			}
			return NewsTemplet;
		}
		#endregion
		#region 正则转义
		/// <summary>
		/// Prefixes regex metacharacters with a backslash, and a space becomes \s so it matches any
		/// whitespace. Example: "a.b (c)" becomes "a\.b\s\(c\)". Null gives "".
		/// </summary>
		public static string Regstr(string strText)
		{
			string str = "";
			if(strText != null)
			{
				str = strText.Replace(" ", "\\s").Replace("\"", "\\\"").Replace("(", "\\(").Replace(")", "\\)").Replace("[", "\\[").Replace("]", "\\]").Replace("{", "\\{").Replace("}", "\\}").Replace("|", "\\|").Replace(".", "\\.").Replace("?", "\\?").Replace("+", "\\+").Replace("*", "\\*").Replace("$", "\\$").Replace("^", "\\^");
			}
			return str;
		}
		#endregion
		#region 随机数
		/// <summary>
		/// The alphabet has 35 entries. Each pick takes 4 bytes from the cryptographic generator as
		/// an unsigned int, modulo 35. If two picks in a row are equal, the whole code is
		/// regenerated by recursion, so no character repeats next to itself. A length of 0 or less
		/// gives "".
		/// </summary>
		public static string RndNum(int VcodeNum)
		{
			string allChar = "0,1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,W,X,Y,Z";;
			string[] allCharArray = allChar.Split(',');
			string RandomCode = "";
			int temp = -1;
			
			RandomNumberGenerator rand = RandomNumberGenerator.Create();
			byte[] buf = new byte[4];
			for (int i = 1; i < VcodeNum + 1; i++)
			{
				rand.GetBytes(buf);
				int t = (int)(BitConverter.ToUInt32(buf, 0) % allCharArray.Length);
				if (temp != -1 && temp == t)
				{
					return RndNum(VcodeNum);
				}
				temp = t;
				RandomCode  = RandomCode + allCharArray[t];
			}
			return RandomCode;
		}
		#endregion
		#region 自动下载文件
		/// <summary>
		/// An empty savepath returns txt untouched. The watermark text and type come from the first
		/// JF_Setup row. Only src values that contain "http" and do not contain the server name
		/// (searched from index 1) are downloaded, first to the temporary name savepath+i. Every
		/// occurrence of that src in txt then points to weburl plus the final name.
		/// </summary>
		public static string SaveRemoteImg(string txt,string savepath,string weburl,string x){
			if(savepath.Length >= 1)
			{
		 		if(!Directory.Exists(savepath)){
					Directory.CreateDirectory(savepath);
				}
				WebClient client = new WebClient();
				int i=1;
				string mysite = HttpContext.Current.Request.ServerVariables["SERVER_NAME"];//域名,如果过滤站内vs文件
				Regex regex = new Regex(@"<img.*?src\s*=\s*(""|')?(?<src>.*?)(""|')?(\s|>)", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
				String watText="";
				string WatermarkType="0";
				inc  cs  = new inc();
				cs.open();
				SqlDataReader rs  = new SqlCommand("select WordWatermark,WatermarkType from JF_Setup",cs.dbconn).ExecuteReader();
				if (rs.Read()){
					watText=rs[0].ToString();
					WatermarkType=rs[1].ToString();
				}
				cs.close();
				rs.Close();            
				for (Match m = regex.Match(txt); m.Success; m = m.NextMatch())
				{
					// The final name is a 12-digit timestamp, then x, then i, then the text after
					// the URL's last dot. For example, x "a", i 2 and ".../pic.jpg" give
					// timestamp+"a2.jpg". i grows for every img match, so names stay distinct
					// within one call.
					string imgname=DateTime.Now.ToString("yyMMddHHmmss")+x;//文件名
					string s = m.Groups["src"].ToString();
					if(s.IndexOf("http")!=-1 && s.IndexOf(mysite,1) == -1)
					{
						string[] fg=s.Split('.');
						string fg1=fg[fg.Length-1];
						string imgname2=imgname+i.ToString()+"."+fg1;

 						client.DownloadFile(s,savepath+i);
						//替换为远程文件本地url
						txt = txt.Replace(s,weburl + imgname2);
						switch(WatermarkType)
						{

							// Type 1 draws the text in white at (10,10). If GDI+ cannot draw on
							// the image (such as an indexed-colour GIF), the raw file is copied
							// instead.
							case "1":
								System.Drawing.Image image = null;
								try
								{
									image =   System.Drawing.Image.FromFile(savepath+i);
									System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
									g.DrawImage( image, 0, 0, image.Width, image.Height);
									System.Drawing.Font crFont = new  System.Drawing.Font("Verdana", 12);
									System.Drawing.Brush crBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
									
									string strText = watText;
								
									g.DrawString(strText,crFont,crBrush,10,10);//从00,00开始    
									g.Dispose();
									crFont.Dispose();
									crBrush.Dispose();
									image.Save(savepath + imgname2);  // 保存为打印的file
									image.Dispose();
									System.IO.File.Delete(savepath+i);   
								}
								catch
								{
									//不能加水印的图片(如索引色GIF)按原图保存
									if(image!=null) image.Dispose();
									System.IO.File.Copy(savepath+i,savepath+imgname2,true);
									System.IO.File.Delete(savepath+i);
								}
								break;
							// Type 2 overlays watermark.gif from images/watermark, one folder
							// above the current page's folder. It sits 5 pixels from the
							// bottom-right corner, and only on images wider than 50 pixels.
							case "2":
								string im = System.IO.Path.GetDirectoryName(HttpContext.Current.Request.PhysicalPath);
								im = System.IO.Path.GetDirectoryName(im) + "/images/watermark/watermark.gif";
								System.Drawing.Image image1 = null;
								System.Drawing.Image copyImage = null;
								try
								{
									image1 =   System.Drawing.Image.FromFile(savepath+i);
									//水印只作用于宽度大于50像素的图片
									if(image1.Width > 50)
									{
										copyImage = System.Drawing.Image.FromFile(im);
										System.Drawing.Graphics g1 = System.Drawing.Graphics.FromImage(image1);
										g1.DrawImage(copyImage, 
											new Rectangle(image1.Width - copyImage.Width - 5,   image1.Height - copyImage.Height - 5, copyImage.Width, copyImage.Height),
											0, 0, copyImage.Width, copyImage.Height,
											GraphicsUnit.Pixel);
										g1.Dispose();
										copyImage.Dispose();
										image1.Save(savepath + imgname2);  // 保存为打印的file
										image1.Dispose();
										System.IO.File.Delete(savepath+i);   
									}
									else
									{
										image1.Dispose();
										System.IO.File.Move(savepath+i,savepath+imgname2);
									}
								}
								catch
								{
									//不能加水印的图片按原图保存
									if(copyImage!=null) copyImage.Dispose();
									if(image1!=null) image1.Dispose();
									System.IO.File.Copy(savepath+i,savepath+imgname2,true);
									System.IO.File.Delete(savepath+i);
								}
								break;
							default:
								// With no watermark, a clash with an existing final name saves the
								// file with an "o_" prefix, although txt still points to the
								// unprefixed name.
								if(System.IO.File.Exists(savepath+imgname2))
								{
									System.IO.File.Move(savepath+i,savepath+"o_"+imgname2);
								}
								else
								{
									System.IO.File.Move(savepath+i,savepath+imgname2);
								}
								break;
						}
					}

					i=i+1;
				}
				client.Dispose();
			}
			return txt;
		}
		#endregion
		/// <summary>
		/// DES uses the first 8 chars of the key string as UTF-8 bytes and a fixed 8-byte IV, with
		/// the provider's default mode and padding. Output is Base64 of a whole number of 8-byte
		/// blocks, so 5 input bytes give 8 bytes, or 12 characters. Any failure, such as null
		/// input, returns the exception message in place of ciphertext.
		/// </summary>
		public static string Encrypt(string strText)
		{
			string strKey = "PLACEHOLDER_KEY";
			byte[] byKey = new byte[0];
			byte[] IV = {18, 52, 86, 120, 144, 171, 205, 239};
			try
			{
				byKey = System.Text.Encoding.UTF8.GetBytes(strKey.Substring(0, 8));
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(strText);
				MemoryStream ms = new MemoryStream();
				CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
				cs.Write(inputByteArray, 0, inputByteArray.Length);
				cs.FlushFinalBlock();
				return Convert.ToBase64String(ms.ToArray());
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
