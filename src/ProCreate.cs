/*
 * Generates static HTML and JavaScript files for a news site by filling database-stored templates,
 * where placeholders are written either as [JF:Name] or as <JF:Name>. Public entry points such as
 * CreateNews, CreateIndex, GetCategoryPro, AddReview, AddReviewJS, CreatePrivateJS and Execute
 * open the shared connection in conn and read article, category and setup rows, mostly through the
 * sp_jfnewsdata stored procedure. They then substitute values into the template text and pass the
 * result to CreateFile. JFTag expands loop blocks into article lists, building their WHERE clauses
 * with TagVal, GetCategoryIDSql and GetKeyWordSql. Helpers such as CreateFile, JFTag, Correlation,
 * ReviewTag, del and CheckReg use conn.dbconn without opening it, so they depend on a caller that
 * has already called conn.open(). CreateFile checks CheckReg before writing any content.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;

namespace SelnoVex
{
	/// <summary>
	/// Derives from Page so that it can use Response, Request and Server, but the generator methods
	/// mostly reach the request through HttpContext.Current. A new instance gets a new inc and a
	/// new DataClass from its constructor.
	/// </summary>
	public class ProCreate : System.Web.UI.Page
	{
		/// <summary>
		/// Shared by every method. Entry points call conn.open() and conn.close() around their
		/// work, while helper methods only read conn.dbconn.
		/// </summary>
		inc conn;
		DataClass dc;
	
		/// <summary>
		/// Only creates the two helpers. Nothing here opens a connection, so each public method has
		/// to do that itself.
		/// </summary>
		public ProCreate()
		{
			conn=new inc();
			dc=new DataClass();
		}
		
		//加密
		public string MakeRegisterCode(string strText)
		{
		  // Turns a host name into a registration code of the form XXXXX-XXXXX-XXXXX-XXXXX-XXXXX.
		  // The UTF-8 bytes of the text are DES-encrypted with the first 8 characters of the key
		  // and a fixed IV, then Base64-encoded with the last two characters cut off. That string
		  // is MD5-hashed to 32 uppercase hex digits, and the first 25 digits are split into five
		  // hyphenated groups. Because the key and IV are fixed, the same host always yields the
		  // same code, which CheckReg relies on when it compares the result with the stored value.
		  string strEncrKey = "YOUR_REGISTER_KEY";//加密key
		  byte[] byKey = new byte[0];
		  byte[] IV = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		  try
		  {
			// Substring(0, 8) throws when the key is shorter than 8 characters. The catch below
			// then turns that into a returned message instead of a code.
			byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
		    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		    byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
		    // CBC mode with PKCS7 padding is the default, so the ciphertext length is always a
		    // whole number of 8-byte blocks, even for empty input.
		    MemoryStream ms = new MemoryStream();
		    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
		    cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();

		    // Closing the MemoryStream first does not lose the data, because ToArray still works
		    // on a closed MemoryStream and FlushFinalBlock has already written the last block.
		    ms.Close();
		    cs.Close();
		    string ParaString=Convert.ToBase64String(ms.ToArray());//除去base64地填充字符
		    // Always drops exactly two characters. For example, an 8-byte ciphertext encodes to 12
		    // Base64 characters ending in one '=', so 10 characters remain.
		    ParaString=ParaString.Substring(0,ParaString.Length-2);

		    // An MD5 hex string always has 32 characters, so the five 5-character slices below,
		    // covering positions 0 to 24, can never run past its end.
		    ParaString=FormsAuthentication.HashPasswordForStoringInConfigFile(ParaString,"md5").ToUpper();
		    string strPara1=ParaString.Substring(0,5)+"-";
		    string strPara2=ParaString.Substring(5,5)+"-";
		    string strPara3=ParaString.Substring(10,5)+"-";
		    string strPara4=ParaString.Substring(15,5)+"-";
		    string strPara5=ParaString.Substring(20,5);			
		    return strPara1+strPara2+strPara3+strPara4+strPara5;
		  }
		  catch (Exception ex)
		  {
		    // On any failure, the exception message is returned in place of a code, so a
		    // comparison against a stored code simply fails to match.
		    return ex.Message;
		  }
		}
		//生成评论列表
		public string AddReview(string NewsID)
		{
			// Regenerates the paged comment pages comment_{FileName}_{n}.{FileExt} for one
			// article. It also returns the setup review template after its review form is expanded
			// and its record count is filled in. If the article row is missing, it returns an
			// empty string. The connection is closed on every path shown here.
			conn.open();
			string ReviewTemplet="";
			string CategoryDir="";

			string CategoryPath="";

			string DatePath="";
			string FileName="";
			string FileExt="";
			string CategoryDomain="";
			string CategoryID="";
			
			string Title="";
			string ProTxt="";
			// ExecuteScalar returns null when JF_Setup has no rows, and the ToString call then
			// throws, so the setup row must exist.
			SqlCommand MyCommand=new SqlCommand("select ReviewTemplet from JF_Setup",conn.dbconn);
			// Review replaces the [JF:Review] block with a posting form before any paging tags are
			// handled, so the form appears on every generated comment page.
			ReviewTemplet=Review(MyCommand.ExecuteScalar().ToString(),NewsID);

			SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			theCommand.CommandType=CommandType.StoredProcedure;	
			// The statement text stops at the equals sign, and the article id is passed separately
			// in @ID.
			theCommand.Parameters.Add("@SqlCommand","select DatePath,FileName,CategoryID,Title from JF_News where NewsID=");
			theCommand.Parameters.Add("@ID",NewsID);
			theCommand.Parameters.Add("@SqlType","ExecuteSql");
			
			SqlDataReader RdCategory=theCommand.ExecuteReader();
			if(RdCategory.Read())
			{
				DatePath=RdCategory["DatePath"].ToString();
				FileName=RdCategory["FileName"].ToString();
				CategoryID=RdCategory["CategoryID"].ToString();
				Title=RdCategory["Title"].ToString();
			}
			else
			{
				// The reader must be closed before the connection is closed and the method returns
				// early.
				RdCategory.Close();
				conn.close();
				return "";
			}

			RdCategory.Close();

			// CategoryID holds a comma-separated chain of ids, and only the last element is used
			// for the lookup. For example, "3,12" looks up category 12.
			string[] CategoryIDArray = CategoryID.Split(",".ToCharArray());

			theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			theCommand.CommandType=CommandType.StoredProcedure;	
			theCommand.Parameters.Add("@SqlCommand","select CategoryDir,CategoryPath,FileExt,CategoryDomain from JF_Category where CategoryID=");
			theCommand.Parameters.Add("@ID",CategoryIDArray[CategoryIDArray.Length-1]);
			theCommand.Parameters.Add("@SqlType","ExecuteSql");
			RdCategory=theCommand.ExecuteReader();
			if(RdCategory.Read())
			{
				CategoryDir=RdCategory[0].ToString();
				CategoryPath=RdCategory[1].ToString();
				FileExt=RdCategory[2].ToString();
				CategoryDomain=RdCategory[3].ToString();
				
			}
			RdCategory.Close();

			try
			{
				// Deletes every existing comment page for this article before writing new ones.
				// Without this, pages numbered above the new page count would stay on disk after
				// reviews are removed. Any error here, such as a missing directory, is ignored.
				System.IO.DirectoryInfo Dir = new System.IO.DirectoryInfo(CategoryDir+"\\"+CategoryPath+"\\"+DatePath+"\\");
				System.IO.FileInfo[] DirFile=Dir.GetFiles("comment_"+FileName+"*."+FileExt);
				foreach(System.IO.FileInfo NextFile in DirFile) 
					if (NextFile.Exists) NextFile.Delete();
			}
			catch
			{}
			// Public address of the article page, used for [JF:NewsPath] and passed on to
			// ReviewTag.
			string fp=CategoryDomain+DatePath+"/"+FileName+"."+FileExt;
			// With an empty template, no file is written and an empty string is returned after
			// closing the connection.
			if(ReviewTemplet.Length != 0){
				String PageSize="0";
                String ReviewText="";
				// Captures the loop options in "tag" and the per-review markup in "str". The loop
				// below keeps only the last match, so only one loop block per template is
				// rendered.
				Regex PageReg = new Regex(@"\[JF:loop\s(?<tag>.*?)\](?<str>[\s\S]*?)\[/JF:loop\]",RegexOptions.IgnoreCase | RegexOptions.Compiled);
				for (Match regPageNext=PageReg.Match(ReviewTemplet); regPageNext.Success;regPageNext=regPageNext.NextMatch()) 
				{
					// TagVal returns null when there is no ReviewCount option. Convert.ToInt32
					// turns a null string into 0, and the check below then raises that to 10.
					PageSize=TagVal(regPageNext.Groups["tag"].ToString(),"ReviewCount");
					ReviewText=regPageNext.Groups["str"].ToString();
					ProTxt=regPageNext.Groups[0].Value.ToString();
				}

				int intPageSize;		
				try
				{ 
					intPageSize=System.Convert.ToInt32(PageSize);
				}
				catch
				{
					intPageSize=10;
				}
				// Guards the division below: a page size of zero or less becomes 10, so the page
				// count is never computed with a zero divisor.
				if(intPageSize<=0)
					intPageSize=10;
				int MaxPageNum=0;
				int RecordCount=0;
				SqlCommand PageCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				PageCommand.CommandType=CommandType.StoredProcedure;	
				PageCommand.Parameters.Add("@SqlCommand","select count(NewsID) from JF_Review where NewsID=");
				PageCommand.Parameters.Add("@ID",NewsID);
				PageCommand.Parameters.Add("@SqlType","ExecuteSql");
				// A count(...) result comes back as an int, so the direct cast works.
				RecordCount=(int)PageCommand.ExecuteScalar();
				// Ceiling division. For example, 25 reviews with a page size of 10 give 2 full
				// pages plus 1 for the remainder, which makes 3 pages.
				MaxPageNum=RecordCount/intPageSize;
				if(RecordCount%intPageSize!=0) 
					MaxPageNum=MaxPageNum+1;

				// RecordCount is the same on every page, so it is substituted once into the shared
				// template before the per-page copies are made.
				ReviewTemplet=System.Text.RegularExpressions.Regex.Replace(ReviewTemplet,"<JF:RecordCount>",RecordCount.ToString(),RegexOptions.IgnoreCase);
				ReviewTemplet=System.Text.RegularExpressions.Regex.Replace(ReviewTemplet,@"\[JF:RecordCount\]",RecordCount.ToString(),RegexOptions.IgnoreCase);
		
				// Runs zero times when there are no reviews. That case is handled separately after
				// the loop.
				for (int i=1; i<=MaxPageNum; i++)
				{
					// Called on every iteration, but it only creates the directory if it is
					// missing.
					CreateDir(CategoryDir+CategoryPath+"\\"+DatePath);
					// Each page starts from a fresh copy, so that the page-specific substitutions
					// below do not leak into the next page.
					string ReviewTotal=ReviewTemplet;
					string fp_review=CategoryDir+CategoryPath+"\\"+DatePath+"\\comment_"+FileName+"_"+i+"."+FileExt;

					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PageCount>",(MaxPageNum).ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PageCount\]",(MaxPageNum).ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PageSize>",intPageSize.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PageSize\]",intPageSize.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:FirstPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:FirstPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:LastPage>","comment_"+FileName+"_"+MaxPageNum+"."+FileExt,RegexOptions.IgnoreCase);	
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:LastPage\]","comment_"+FileName+"_"+MaxPageNum+"."+FileExt,RegexOptions.IgnoreCase);	
				

					// On page 1 the previous link points back to page 1 itself, so the placeholder
					// is always filled.
					if (i>1)
					{
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PrevPage>","comment_"+FileName+"_"+(i-1)+"."+FileExt,RegexOptions.IgnoreCase);
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PrevPage\]","comment_"+FileName+"_"+(i-1)+"."+FileExt,RegexOptions.IgnoreCase);
					}
				
					else
					{
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PrevPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PrevPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					}
					// On the last page the next link points to the last page itself.
					if (i!=MaxPageNum)
					{
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NextPage>","comment_"+FileName+"_"+(i+1)+"."+FileExt,RegexOptions.IgnoreCase);
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NextPage\]","comment_"+FileName+"_"+(i+1)+"."+FileExt,RegexOptions.IgnoreCase);
					}
					else
					{
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NextPage>","comment_"+FileName+"_"+(MaxPageNum)+"."+FileExt,RegexOptions.IgnoreCase);
						ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NextPage\]","comment_"+FileName+"_"+(MaxPageNum)+"."+FileExt,RegexOptions.IgnoreCase);
					}
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:CurrentPage>",i.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:CurrentPage\]",i.ToString(),RegexOptions.IgnoreCase);

					// Builds a drop-down with one option per page and the current page
					// pre-selected. The inline onchange handler navigates to the chosen file.
					string strPage="<select onchange=\"if(this.options[this.selectedIndex].value!=''){location=this.options[this.selectedIndex].value;}\">";
					for (int k=1; k<=MaxPageNum;k++) 
						if (i==k){
							strPage=strPage+"<option value=\"comment_"+FileName+"_"+k+"."+FileExt+"\" selected>第"+k+"页</option>";
						}
						else{
							strPage=strPage+"<option value=\"comment_"+FileName+"_"+k+"."+FileExt+"\">第"+k+"页</option>";
						}
					strPage=strPage+"</select>";
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:DropDownList>",strPage.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:DropDownList\]",strPage.ToString(),RegexOptions.IgnoreCase);

					// Shows page numbers in windows of ten. RecPageNum is the zero-based window
					// index. For example, i=15 gives 15/10=1, so the window is pages 11 to 20,
					// preceded by a "..." link to page 10.
					string strListPage="";
					int RecPageNum = i/10;
					// Page 20 belongs to window 11 to 20, not 21 to 30: 20/10=2 is lowered to 1
					// here.
					if (i%10==0)
						RecPageNum = RecPageNum -1;
					// Pages 1 to 10 always use the first window. For i=10 this also turns the
					// value 0 from the previous step back into 0.
					if (i<11)
						RecPageNum = 0;
					if (i>10)
						strListPage = strListPage+"<a href='comment_"+FileName+"_"+RecPageNum*10+"."+FileExt+"'>...</a>";
				
					// Stops early at MaxPageNum. For example, 13 pages and i=12 give the window 11
					// to 13.
					for (int p = 1+RecPageNum*10;p<=RecPageNum*10+10;p++)
					{
						if (p>MaxPageNum) {break;}
						if (i==p)						
							strListPage = strListPage + "["+p+"]";
						
						else
							strListPage = strListPage + "<a href='comment_"+FileName+"_"+p+"."+FileExt+"'>["+p+"]</a>";
						// After the tenth number of a window, a "..." link to the first page of
						// the next window is added.
						if (p%10==0)
							strListPage = strListPage+"<a href='comment_"+FileName+"_"+(p+1)+"."+FileExt+"'>...</a>";
					}

					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:ListPage>",strListPage.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:ListPage\]",strListPage.ToString(),RegexOptions.IgnoreCase);
					// ProTxt is empty when the template has no loop block. Otherwise the whole
					// block is replaced by this page's slice of reviews from ReviewTag.
					if(ProTxt!="")
						ReviewTotal = ReviewTotal.Replace(ProTxt,ReviewTag(NewsID,Title,fp,ReviewText,intPageSize,i));
					// NewsPath and Title are filled after the review list is inserted, so these
					// tags inside the loop markup that ReviewTag left unreplaced are filled here
					// as well.
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NewsPath\]",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NewsPath>",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:Title\]",Title,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:Title>",Title,RegexOptions.IgnoreCase);
					CreateFile(fp_review,ReviewTotal);
				} 
				// With no reviews, MaxPageNum is 0 and the loop above wrote nothing. This branch
				// writes a single page 1 whose links all point to page 1.
				if (RecordCount ==0)
				{
					CreateDir(CategoryDir+CategoryPath+"\\"+DatePath);
					string ReviewTotal=ReviewTemplet;
					string fp_review=CategoryDir+CategoryPath+"\\"+DatePath+"\\comment_"+FileName+"_1."+FileExt;

					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PageCount>","1",RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PageCount\]","1",RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PageSize>",intPageSize.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PageSize\]",intPageSize.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:FirstPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:FirstPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:LastPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);	
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:LastPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);	
				
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:PrevPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:PrevPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);

					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NextPage>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NextPage\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
					
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:CurrentPage>","1",RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:CurrentPage\]","1",RegexOptions.IgnoreCase);

					string strPage="<select onchange=\"if(this.options[this.selectedIndex].value!=''){location=this.options[this.selectedIndex].value;}\">";
					strPage=strPage+"<option value=\"comment_"+FileName+"_1."+FileExt+"\">第1页</option>";				
					strPage=strPage+"</select>";
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:DropDownList>",strPage.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:DropDownList\]",strPage.ToString(),RegexOptions.IgnoreCase);

					string strListPage="";						
					// In the single-page case the list shows a plain link "1", unlike the
					// bracketed numbers used in the paged loop.
					strListPage = "<a href='comment_"+FileName+"_1."+FileExt+"'>1</a>";

					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:ListPage>",strListPage.ToString(),RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:ListPage\]",strListPage.ToString(),RegexOptions.IgnoreCase);
					// ReviewTag returns null when there are no rows. String.Replace with a null
					// replacement removes the loop block entirely.
					if(ProTxt!="")
						ReviewTotal = ReviewTotal.Replace(ProTxt,ReviewTag(NewsID,Title,fp,ReviewText,intPageSize,1));
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NewsPath\]",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NewsPath>",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:Title\]",Title,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:Title>",Title,RegexOptions.IgnoreCase);
					CreateFile(fp_review,ReviewTotal);
				}
				conn.close();
			}
			else
				conn.close();
			// The returned text still contains the paging placeholders, because each page was
			// filled on its own copy.
			return ReviewTemplet;
		}

		public void AddReviewJS(string NewsID)
		{
			// Writes comment_{FileName}.js, which renders the first page of reviews through
			// document.writeln. It uses the NewsReviewTemplet setup field. CreateNews embeds this
			// file wherever [JF:LastReview] appears.
			conn.open();
			string ReviewTemplet="";
			string CategoryDir="";
			string CategoryPath="";
			string DatePath="";
			string FileName="";
			string FileExt="";
			string CategoryDomain="";

			string CategoryID="";
			
			string Title="";
			string ProTxt="";
			SqlCommand MyCommand=new SqlCommand("select NewsReviewTemplet from JF_Setup",conn.dbconn);
			System.Data.SqlClient.SqlDataReader RdCategory1;
			// As in AddReview, a missing JF_Setup row makes ToString throw.
			ReviewTemplet=MyCommand.ExecuteScalar().ToString();

			SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			theCommand.CommandType=CommandType.StoredProcedure;	
			theCommand.Parameters.Add("@SqlCommand","select DatePath,FileName,CategoryID,Title from JF_News where NewsID=");
			theCommand.Parameters.Add("@ID",NewsID);
			theCommand.Parameters.Add("@SqlType","ExecuteSql");
			
			SqlDataReader RdCategory=theCommand.ExecuteReader();
			
			if(RdCategory.Read())
			{
				DatePath=RdCategory["DatePath"].ToString();
				FileName=RdCategory["FileName"].ToString();
				CategoryID=RdCategory["CategoryID"].ToString();
				Title=RdCategory["Title"].ToString();

			
				// The first reader is closed before the category query, because only one reader
				// can be open on the connection at a time.
				RdCategory.Close();

				// The last comma-separated element is the article's own category, as in AddReview.
				string[] CategoryIDArray = CategoryID.Split(",".ToCharArray());

				theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				theCommand.CommandType=CommandType.StoredProcedure;	
				theCommand.Parameters.Add("@SqlCommand","select CategoryDir,CategoryPath,FileExt,CategoryDomain from JF_Category where CategoryID=");
				theCommand.Parameters.Add("@ID",CategoryIDArray[CategoryIDArray.Length-1]);
				theCommand.Parameters.Add("@SqlType","ExecuteSql");
				RdCategory1=theCommand.ExecuteReader();
				if(RdCategory1.Read())
				{
					CategoryDir=RdCategory1[0].ToString();
					CategoryPath=RdCategory1[1].ToString();
					FileExt=RdCategory1[2].ToString();
					CategoryDomain=RdCategory1[3].ToString();				
				}
				// Same public article address as in AddReview.
				string fp=CategoryDomain+DatePath+"/"+FileName+"."+FileExt;
				RdCategory1.Close();

				if(ReviewTemplet.Length != 0){
					String PageSize="0";
					String ReviewText="";
					// Same loop syntax as AddReview, and again only the last block is rendered.
					Regex PageReg = new Regex(@"\[JF:loop\s(?<tag>.*?)\](?<str>[\s\S]*?)\[/JF:loop\]",RegexOptions.IgnoreCase | RegexOptions.Compiled);
					for (Match regPageNext=PageReg.Match(ReviewTemplet); regPageNext.Success;regPageNext=regPageNext.NextMatch()) 
					{
						PageSize=TagVal(regPageNext.Groups["tag"].ToString(),"ReviewCount");
						ReviewText=regPageNext.Groups["str"].ToString();
						ProTxt=regPageNext.Groups[0].Value.ToString();
					}
                                         
					// There is no lower bound here. A missing ReviewCount option gives 0, and
					// ReviewTag's Fill with a maximum of 0 then returns all reviews instead of 10.
					int intPageSize;		
					try
					{ 
						intPageSize=System.Convert.ToInt32(PageSize);
					}
					catch
					{
						intPageSize=10;
					}
					
					// The .js file is written next to the article's HTML pages, matching the
					// relative src used for [JF:LastReview].
					CreateDir(CategoryDir+CategoryPath+"\\"+DatePath);
					string ReviewTotal=ReviewTemplet;
					string fp_review=CategoryDir+CategoryPath+"\\"+DatePath+"\\comment_"+FileName+".js";
					// Always renders page 1, which holds the newest reviews because ReviewTag
					// orders by ReviewID descending.
					if(ProTxt!="")
						ReviewTotal = ReviewTotal.Replace(ProTxt,ReviewTag(NewsID,Title,fp,ReviewText,intPageSize,1));					
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:NewsPath\]",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:NewsPath>",fp,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,@"\[JF:Title\]",Title,RegexOptions.IgnoreCase);
					ReviewTotal=System.Text.RegularExpressions.Regex.Replace(ReviewTotal,"<JF:Title>",Title,RegexOptions.IgnoreCase);
				
					// Each template line becomes one document.writeln statement. The split removes
					// '\n', and any '\r' left over from CRLF endings is stripped before html2js
					// escapes the line.
					string[] strHTML = Regex.Split(ReviewTotal, "\n");
					String etext = "";
					for (int i=0; i<strHTML.Length; i++)
						etext = etext+html2js(strHTML[i].Replace("\n","").Replace("\r",""))+"\n";
					CreateFile(fp_review,etext);
					conn.close();
				}
				else
					conn.close();
			}
		}

		bool CheckReg()
		{
			bool regsucceed=false;
			SqlCommand CommandCategory=new SqlCommand("Select RegisterNO from JF_Setup",conn.dbconn);
			string HostUrl=HttpContext.Current.Request.Url.Host.ToLower();
			
           
			// A host without any dot is compared as it is, in the else branch.
			if(HostUrl.IndexOf(".")!=-1)
			{
				// p is the last dot-separated label. For a host a.b.c it is "c".
				string p = HostUrl.Substring(HostUrl.LastIndexOf(".") + 1, HostUrl.Length - HostUrl.LastIndexOf(".") - 1);
				// d is the host with its first label removed. For a.b.c it is b.c. Replace removes
				// every occurrence of "a.", not only the leading one.
				string d = HostUrl.Replace(HostUrl.Substring(0, HostUrl.IndexOf(".")) + ".", "");

				try
				{
					

					// Parses only when the last label is numeric, such as in an IPv4 address. In
					// that case the full host is used. Otherwise the exception moves control into
					// the catch block.
					System.Convert.ToInt16(p);
					if(MakeRegisterCode(HostUrl).CompareTo(CommandCategory.ExecuteScalar())==0)
						regsucceed=true;

				}	

				catch
				{
					// For a name host, the code is derived from d when d still contains a dot. For
					// example, a.b.c is checked as b.c, while a two-label host such as b.c is
					// checked as itself.
					if(d.IndexOf(".")!=-1)
					{
						if(MakeRegisterCode(d).CompareTo(CommandCategory.ExecuteScalar())==0)
							regsucceed=true;
					}
					else
					
						if(MakeRegisterCode(HostUrl).CompareTo(CommandCategory.ExecuteScalar())==0)
						regsucceed=true;
					
				}
		
			}
			
			else
			{
				if(MakeRegisterCode(HostUrl).CompareTo(CommandCategory.ExecuteScalar())==0)
					regsucceed=true;
			}

			// Applied after the comparison, so these two host names pass whatever RegisterNO
			// holds.
			if(HostUrl=="127.0.0.1" || HostUrl=="localhost")
				regsucceed=true;

			return regsucceed;
		}
		public string Correlation(string NewsTemplet,string Keyword,string Title)
		{
			// Fills the last [JF:Correlation option=N]...[/JF:Correlation] block with up to N
			// other audited, undeleted articles whose titles match Keyword, newest first. Every
			// item is rendered from the block's inner markup. It expects an open connection.
			if(NewsTemplet!="")
			{
				int PageSize;
				String PageStyle="0";
				
				String CorrTxt="";
				String CorrTag="";
				
				// "str" is everything after the first '=' up to ']', so [JF:Correlation count=5]
				// yields "5". The loop keeps only the last block.
				Regex reg1 = new Regex(@"\[JF:Correlation\s(?<tg>[^\]]*?)=(?<str>.*?)\](?<text>[\s\S]*?)\[/JF:Correlation\]",RegexOptions.IgnoreCase | RegexOptions.Compiled);
				for (Match regNext1=reg1.Match(NewsTemplet); regNext1.Success;regNext1=regNext1.NextMatch()) 
				{
					PageStyle=regNext1.Groups["str"].ToString();
					CorrTxt=regNext1.Groups[0].Value.ToString();
					CorrTag=regNext1.Groups["text"].ToString();
				}
				// A non-numeric count falls back to 10. When the template has no block, PageStyle
				// stays "0", which gives a size of 0 and skips the query below.
				try
				{ 
					PageSize=System.Convert.ToInt32(PageStyle);
				}
				catch
				{
					PageSize=10;
				}

				// Excludes the article's own title. GetKeyWordSql appends the keyword condition to
				// this WHERE clause.
				string sql=GetKeyWordSql(Keyword,"where auditing=1 and isdel=0 and Title<>'"+Title.Replace("'","''")+"'");
			

				string SqlCommandCorr;
				SqlCommandCorr="select top "+PageSize+" Title,InputDate,CategoryID,NewsID,sTitle,DatePath,FileName,TitleNews,ObjUrl from JF_News "+sql+" order by InputDate desc";
		
				string PageTotal="";
				// Requires a keyword of at least two characters and a positive size. Otherwise
				// PageTotal stays empty and the block is replaced by nothing.
				if(Keyword.Length>1 && PageSize>0)
				{
					DataSet CorrDataCorr=dc.GetDataSet(SqlCommandCorr,conn.dbconn);
					for (int i=0;i<CorrDataCorr.Tables[0].Rows.Count;i++)
					{
						DateTime InputDate=Convert.ToDateTime(CorrDataCorr.Tables[0].Rows[i]["InputDate"].ToString());
						// Relative address DatePath/FileName. The category domain and extension
						// are prepended once they are known.
						String HtmlPagefp=CorrDataCorr.Tables[0].Rows[i]["DatePath"]+"/"+CorrDataCorr.Tables[0].Rows[i]["FileName"];
						String CategoryDomain="";
						String CategoryName="";
						String FileExt="";
						// Each related article's own category is looked up through the last
						// element of its id chain, costing one query per row.
						string[] CategoryIDArray = CorrDataCorr.Tables[0].Rows[i]["CategoryID"].ToString().Split(",".ToCharArray());
						SqlCommand Commandc=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						Commandc.CommandType=CommandType.StoredProcedure;	
						Commandc.Parameters.Add("@SqlCommand","select CategoryDomain,CategoryName,FileExt from JF_Category where CategoryID='"+SqlEscape(CategoryIDArray[CategoryIDArray.Length-1])+"'");
						Commandc.Parameters.Add("@SqlType","ExecuteSql");
						SqlDataReader Rdc=Commandc.ExecuteReader();
						if(Rdc.Read())
						{
							CategoryDomain=Rdc[0].ToString();
							CategoryName=Rdc[1].ToString();
							FileExt=Rdc[2].ToString();
						}
						Rdc.Close();
						
						String CorrFilepath=CategoryDomain+HtmlPagefp+"."+FileExt;
						// Title-only articles link to their ObjUrl instead of a generated page.
						if (Boolean.Parse(CorrDataCorr.Tables[0].Rows[i]["TitleNews"].ToString()))
							CorrFilepath=CorrDataCorr.Tables[0].Rows[i]["ObjUrl"].ToString();
						String AllCorrTag=CorrTag;
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Title>",CorrDataCorr.Tables[0].Rows[i]["Title"].ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Title\]",CorrDataCorr.Tables[0].Rows[i]["Title"].ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:sTitle>",CorrDataCorr.Tables[0].Rows[i]["sTitle"].ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:sTitle\]",CorrDataCorr.Tables[0].Rows[i]["sTitle"].ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:NewsPath>",CorrFilepath,RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:NewsPath\]",CorrFilepath,RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Year\]",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Year>",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Month\]",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Month>",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Day\]",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Day>",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Hour\]",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Hour>",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
						// Month, Day and Hour are padded to two digits, but Minute and Second are
						// not. For example, 09:05:07 renders as "09", "5" and "7".
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Minute\]",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Minute>",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:Second\]",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:Second>",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:CategoryPath\]",CategoryDomain,RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:CategoryPath>",CategoryDomain,RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"\[JF:CategoryName\]",CategoryName,RegexOptions.IgnoreCase);
						AllCorrTag = System.Text.RegularExpressions.Regex.Replace(AllCorrTag,@"<JF:CategoryName>",CategoryName,RegexOptions.IgnoreCase);
						
						// Items are concatenated with no separator, so any spacing must be part of
						// the inner markup.
						PageTotal=PageTotal+AllCorrTag+"";		
					}
					CorrDataCorr.Dispose();
				}
	
				// When no block was found, CorrTxt is empty and the template is returned
				// unchanged.
				if(CorrTxt!="")
					NewsTemplet=NewsTemplet.Replace(CorrTxt,PageTotal);
			}
			return NewsTemplet;
		}
	
		//生成栏目首页
		public void CreateCategoryIndex(string CategoryDir,string CategoryPath,string FileExt,string CategoryIndexTemplet,string CategoryNavigation,string CategoryID)
		{
			// Writes {CategoryDir}{CategoryPath}\index.{FileExt} for a category. JFTag receives a
			// page size and page number of 0 because this page is not part of the paged list.
			conn.open();
				
			string fp=CategoryDir+CategoryPath+"\\index."+FileExt;
			// JFTag runs before Navigation and More are substituted, so loop blocks in the
			// template are expanded first.
			CategoryIndexTemplet=JFTag(CategoryIndexTemplet,CategoryID,0,0,0);
			CategoryIndexTemplet = System.Text.RegularExpressions.Regex.Replace(CategoryIndexTemplet,@"\[JF:Navigation\]",CategoryNavigation,RegexOptions.IgnoreCase);
			CategoryIndexTemplet = System.Text.RegularExpressions.Regex.Replace(CategoryIndexTemplet,@"<JF:Navigation>",CategoryNavigation,RegexOptions.IgnoreCase);
			// [JF:More] links to the first list page that CreateSubCategory writes, using the same
			// CategoryID string in the file name.
			CategoryIndexTemplet = System.Text.RegularExpressions.Regex.Replace(CategoryIndexTemplet,@"\[JF:More\]",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
			CategoryIndexTemplet = System.Text.RegularExpressions.Regex.Replace(CategoryIndexTemplet,@"<JF:More>",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
			CreateFile(fp,CategoryIndexTemplet);
			conn.close();
		}

		//创建目录
		public void CreateDir(string path)
		{
			// Creation errors are passed to inc.Err instead of being thrown, so callers continue
			// even when the directory could not be made.
			if(!System.IO.Directory.Exists(path))
			{				
				try
				{System.IO.Directory.CreateDirectory(path);}
				catch (Exception ex)
				{
					inc.Err(ex);
				}
			}

		}

		//创建文件
		void CreateFile(string FilePath,string Text)
		{
			
			// Writes Text to FilePath in the charset from JF_Setup, but only when CheckReg passes.
			// Failures are reported through alert scripts written to the current response or
			// through inc.Err.
			try
			{
				// This default is replaced by the setup value on success. When the lookup fails,
				// the method returns before the default is ever used.
				string  charset="gb2312";
				SqlCommand theCategory;
				try
				{
				    theCategory=new SqlCommand("Select charset from JF_Setup",conn.dbconn);
					charset=theCategory.ExecuteScalar().ToString();
				}
				catch
				{
					// A missing setup row or a null charset lands here. The browser shows an alert
					// and goes back, and no file is touched.
					HttpContext.Current.Response.Write("<script>alert('参数设置有误,请修改《参数设置》的编码！');history.back();</script>");
					return;
				}
				
				// An unknown charset name makes GetEncoding throw, which the outer catch hands to
				// inc.Err. The writer truncates FilePath as soon as it is created, before the
				// registration check.
				StreamWriter sw=new StreamWriter(FilePath,false,Encoding.GetEncoding(charset));
				// When the check fails, the writer is closed without writing anything, which
				// leaves FilePath empty.
				if(!CheckReg())
				{
					HttpContext.Current.Response.Write("<script>alert('当前注册码有误，请重新填写正确的注册码！\\n如果您是正版用户需要调试请使用本机默认IP127.0.0.1进行调试');history.back();</script>");
					sw.Close();
				}
				else
				{

					// Every generated file starts with a one-line HTML comment that holds the
					// generation time and the request host.
					sw.WriteLine("<!--SelnoVex3.2 Published Date:"+DateTime.Now+"   Power by "+HttpContext.Current.Request.Url.Host+"Crack By Example QQ:100000-->");			
					// LastUpdate is filled at write time, so it shows when this file was written
					// rather than when the article was entered.
					Text = System.Text.RegularExpressions.Regex.Replace(Text,@"\[JF:LastUpdate\]",DateTime.Now.ToString(),RegexOptions.IgnoreCase);
					Text = System.Text.RegularExpressions.Regex.Replace(Text,@"<JF:LastUpdate>",DateTime.Now.ToString(),RegexOptions.IgnoreCase);
					sw.Write(Text);
					sw.Close();
				}
				
			}
			catch (Exception ex)
			{
				inc.Err(ex);
			}

		}

		//生成首页
		public void CreateIndex(string IndexPath,string IndexTemplet)
		{
			// Writes the site home page. JFTag receives an empty CategoryID, so loop blocks
			// without a CategoryID option are not limited to any category.
			conn.open();

			IndexTemplet=JFTag(IndexTemplet,"",0,0,0);

			// When the check fails, a fixed credit string is added to every </title>, or a new
			// title element is put in front when the template has none.
			if(!CheckReg())
			{
				if(IndexTemplet.ToLower().IndexOf("</title>")==-1) IndexTemplet="<title> Power by www.sitecms.example</title>\n"+IndexTemplet;
				else
					IndexTemplet=System.Text.RegularExpressions.Regex.Replace(IndexTemplet,"</title>","Power by www.sitecms.example</title>\n",RegexOptions.IgnoreCase);

			}
			CreateFile(IndexPath,IndexTemplet);
			conn.close();
		}
		
		//生成日志
		public void CreateLogFile(string FilePath,string Text)
		{
			
			// Appends to FilePath, because the StreamWriter is created with append set to true.
			// The encoding is always GB2312, and there is no charset lookup or registration check,
			// so it needs no database connection.
			try
			{
				StreamWriter sw=new StreamWriter(FilePath,true,Encoding.GetEncoding("GB2312"));
				sw.Write(Text);
				sw.Close();
			}
			catch (Exception ex)
			{
				inc.Err(ex);
			}
		}

		//生成新闻
		public void CreateNews(string NewsID)
		{
			// Empty or null ids are ignored. Otherwise the article is read, its template is chosen
			// and filled, and one file is written, or one file per [JF:Page] section.
			if(NewsID!="" && NewsID!=null)
			{
				conn.open();
				string CategoryPath=null;
				string CategoryDir=null;

				string NewsTemplet=null;
				string FileName=null;
				string DatePath=null;
				DateTime InputDate=DateTime.Now;
				string Title=null;
				string Content=null;
				string Keyword=null;
				string Author=null;
				string Editer=null;
				string sTitle=null;
				string Source=null;
				string FileExt=null;	
				string NewsNavigation=null;
				string TempletID=null;
				// Stays true when the article row is not found, so such an id goes down the
				// single-file path.
				Boolean NotPage=true;
				bool TitleNews=false;
				string CategoryID=null;
				
				SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				theCommand.CommandType=CommandType.StoredProcedure;	
				theCommand.Parameters.Add("@SqlCommand","select Title,Content,FileName,DatePath,InputDate,KeyWord,Author,Editer,sTitle,Source,TempletID,NotPage,TitleNews,CategoryID from JF_News where NewsID=");
				theCommand.Parameters.Add("@ID",NewsID);
				theCommand.Parameters.Add("@SqlType","ExecuteSql");
				theCommand.Parameters.Add("@NewsID",NewsID);
				SqlDataReader RdNews=theCommand.ExecuteReader();
				if(RdNews.Read())
				{
					// Boolean.Parse needs "True" or "False". A null column gives an empty string,
					// which makes it throw.
					TitleNews=Boolean.Parse(RdNews["TitleNews"].ToString());

					Title=RdNews["Title"].ToString();
					Content=RdNews["Content"].ToString();
					FileName=RdNews["FileName"].ToString();
					DatePath=RdNews["DatePath"].ToString();
					InputDate=System.Convert.ToDateTime(RdNews["InputDate"].ToString());
					Keyword=RdNews["KeyWord"].ToString();
					Author=RdNews["Author"].ToString();
					Editer=RdNews["Editer"].ToString();
					sTitle=RdNews["sTitle"].ToString();
					Source=RdNews["Source"].ToString();
					NotPage=System.Convert.ToBoolean(RdNews["NotPage"].ToString());
					TempletID=RdNews["TempletID"].ToString();
					
					CategoryID=RdNews["CategoryID"].ToString();
				}
				
				// The reader is closed before the next query on the same connection.
				RdNews.Close();

				// Title-only articles get no generated page, because listings link them to ObjUrl
				// instead.
				if(TitleNews)
				{
					conn.close();
					return;
				}

				SqlCommand theFromCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				theFromCommand.CommandType=CommandType.StoredProcedure;	
				// When the source name appears in JF_FromManage, the Source text becomes a link to
				// its FromPath.
				theFromCommand.Parameters.Add("@SqlCommand","select FromPath from JF_FromManage where FromName='"+SqlEscape(Source)+"'");
				theFromCommand.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader RdNewsFrom=theFromCommand.ExecuteReader();
				if(RdNewsFrom.Read())
				{
					Source="<a href='"+RdNewsFrom[0].ToString()+"' target=_blank>"+Source+"</a>";
				}
				RdNewsFrom.Close();

				SqlCommand theFormCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				theFormCommand.CommandType=CommandType.StoredProcedure;	
				theFormCommand.Parameters.Add("@SqlCommand","select UrlPath,UrlName from JF_UrlManage");
				theFormCommand.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader RdFormNews=theFormCommand.ExecuteReader();
				// Every occurrence of each managed name in the content is wrapped in a link. Rows
				// are applied in the order they are returned, so a later name can also match text
				// inside a link added earlier.
				while(RdFormNews.Read())
				{
					string ReplaceUrlName=RdFormNews[1].ToString();
					Content=Content.Replace(ReplaceUrlName,"<a href='"+RdFormNews[0].ToString()+"' target=_blank>"+RdFormNews[1].ToString()+"</a>");
				}
				RdFormNews.Close();
				// The last element of the id chain selects the category that supplies the path,
				// template and navigation.
				string[] CategoryIDArray = System.Text.RegularExpressions.Regex.Split(CategoryID,",");

				try
				{
					SqlCommand theTempletCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
					theTempletCommand.CommandType=CommandType.StoredProcedure;	
					theTempletCommand.Parameters.Add("@SqlCommand","select CategoryPath,CategoryDir,NewsTemplet,FileExt,NewsNavigation from JF_Category where CategoryID=");
					theTempletCommand.Parameters.Add("@ID",CategoryIDArray[CategoryIDArray.Length-1]);
					theTempletCommand.Parameters.Add("@SqlType","ExecuteSql");
					SqlDataReader RdTemplet=theTempletCommand.ExecuteReader();
					if(RdTemplet.Read())
					{
						CategoryPath=RdTemplet["CategoryPath"].ToString();
						CategoryDir=RdTemplet["CategoryDir"].ToString();
						NewsTemplet=RdTemplet["NewsTemplet"].ToString();
						FileExt=RdTemplet["FileExt"].ToString();
						NewsNavigation=RdTemplet["NewsNavigation"].ToString();
					}
					else
					{
						// A missing category sends the browser to the error page with the current
						// URL, and no file is written.
						HttpContext.Current.Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
						return;
					}
					RdTemplet.Close();
				}
				catch(Exception ex)
				{
					inc.Err(ex);
				}

				// An article-specific template id replaces the category's NewsTemplet. GetTemplet
				// keeps the category template if that lookup fails.
				if(TempletID!="0")
					NewsTemplet=GetTemplet(TempletID,NewsTemplet,Title);

				CreateDir(CategoryDir+CategoryPath+"\\"+DatePath);

				// File for page 1. Later pages get a _n suffix below.
				string fp_news=CategoryDir+CategoryPath+"\\"+DatePath+"\\"+FileName+"."+FileExt;

				// Correlation runs before CreateNewsFile replaces [JF:Title] and the date tags.
				// Otherwise the related-article markup would receive this article's own values
				// instead of each related item's.
				NewsTemplet=Correlation(NewsTemplet,Keyword,Title);
				// Review turns the [JF:Review] block into a posting form that carries this
				// article's id.
				NewsTemplet=Review(NewsTemplet,NewsID);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Navigation\]",NewsNavigation,RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Navigation>",NewsNavigation,RegexOptions.IgnoreCase);

			


				// Previous and next links point to readnews.aspx on the host and application path
				// of the current request, so the generated page keeps the host it was generated
				// from.
				string PrevNewsPath="http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/readnews.aspx?CategoryID="+CategoryID+"&NewsID="+NewsID+"&OType=prev";
				string NextNewsPath="http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/readnews.aspx?CategoryID="+CategoryID+"&NewsID="+NewsID+"&OType=next";

				

				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:PrevNews\]",PrevNewsPath,RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:PrevNews>",PrevNewsPath,RegexOptions.IgnoreCase);
			
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:NextNews\]",NextNewsPath,RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:NextNews>",NextNewsPath,RegexOptions.IgnoreCase);

				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:PrevTitle\]","<script src='"+PrevNewsPath+"&ShowTitle=true'></script>",RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:PrevTitle>","<script src='"+PrevNewsPath+"&ShowTitle=true'></script>",RegexOptions.IgnoreCase);
			
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:NextTitle\]","<script src='"+NextNewsPath+"&ShowTitle=true'></script>",RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:NextTitle>","<script src='"+NextNewsPath+"&ShowTitle=true'></script>",RegexOptions.IgnoreCase);

				// Relative script reference to comment_{FileName}.js, which AddReviewJS writes in
				// the same directory.
				NewsTemplet=System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:LastReview\]","<script src='comment_"+FileName+".js'></script>",RegexOptions.IgnoreCase);
				NewsTemplet=System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:LastReview>","<script src='comment_"+FileName+".js'></script>",RegexOptions.IgnoreCase);
				
				

				// NotPage true means the content is never split, even when it contains [JF:Page]
				// markers.
				if(NotPage)
					CreateNewsFile(NewsID,FileName,FileExt,Title,Content,InputDate,Keyword,Author,Editer,sTitle,Source,fp_news,NewsTemplet,0,0);
				else
				{
					// The check is done on lowercased content, and the split below ignores case,
					// so both agree on which markers count.
					if(Content.ToLower().IndexOf("[jf:page]")!=-1)
					{
						// n markers give n+1 sections. For example, two markers produce the files
						// name.ext, name_2.ext and name_3.ext.
						string[] strPage=Regex.Split(Content,@"\[JF:Page\]",RegexOptions.IgnoreCase);

						int PageCount=strPage.Length;
						for(int jpage=1;jpage<=PageCount;jpage++)
						{
							// Page 1 keeps the plain name so that listing links, which use
							// DatePath/FileName.ext, still reach it.
							if(jpage!=1) 
							    fp_news=CategoryDir+CategoryPath+"\\"+DatePath+"\\"+FileName+"_"+jpage.ToString()+"."+FileExt;
						
							CreateNewsFile(NewsID,FileName,FileExt,Title,strPage[jpage-1],InputDate,Keyword,Author,Editer,sTitle,Source,fp_news,NewsTemplet,PageCount,jpage);
						}
					}
					else
						CreateNewsFile(NewsID,FileName,FileExt,Title,Content,InputDate,Keyword,Author,Editer,sTitle,Source,fp_news,NewsTemplet,0,0);
				}		
				conn.close();
			}
		}

		/// <summary>
		/// Fills one article page with its content section and pager and writes it to fp. PageCount
		/// 0 or 1 means no pager is built. CurrentPage is 1-based when pages exist.
		/// </summary>
		void CreateNewsFile(string NewsID,string FileName,string FileExt,string Title,string Content,DateTime InputDate,string Keyword,string Author,string Editer,string sTitle,string Source,string fp,string NewsTemplet,int PageCount,int CurrentPage)
		{
			string PageTotal="";


			// With a single section there is nothing to navigate, so PageTotal stays empty.
			if(PageCount>1)
			{
				string strPage="";				
				string strListPage="";
				string strOtherPage="";

				for(int ipage=1;ipage<=PageCount;ipage++)
				{
					// The current page number is plain text. Page 1 links to the base file name
					// without a _1 suffix, and other pages link to name_n.
					if(ipage==CurrentPage)
					{

						strPage=strPage+"&nbsp;["+ipage+"]";
					}
					else
						if(ipage==1)				
						strPage=strPage+"&nbsp;<a href='"+FileName+"."+FileExt+"'>["+ipage+"]</a>";
					else
						strPage=strPage+"&nbsp;<a href='"+FileName+"_"+ipage+"."+FileExt+"'>["+ipage+"]</a>";
					
					// The previous and next links depend only on CurrentPage, not on ipage, so
					// every pass computes the same values and the last one is used.
					strListPage="";
					strOtherPage="";
					// Page 1 has no previous link. Its next link always goes to name_2.
					if(CurrentPage==1)
					{
						strListPage="";
						strOtherPage="&nbsp;<a href='"+FileName+"_"+(CurrentPage+1)+"."+FileExt+"'>下一页</a>&nbsp;";
					}
					else
					if(CurrentPage==PageCount)
					{
						// On the last page the next part is just a space. When the previous page
						// is page 1, the link uses the base name.
						strListPage="&nbsp;<a href='"+FileName+"_"+(CurrentPage-1)+"."+FileExt+"'>上一页</a>";
						if(CurrentPage-1==1)
							strListPage="&nbsp;<a href='"+FileName+"."+FileExt+"'>上一页</a>&nbsp;";
						strOtherPage="&nbsp;";
					}
					else
					{
						strListPage="&nbsp;<a href='"+FileName+"_"+(CurrentPage-1)+"."+FileExt+"'>上一页</a>";
						if(CurrentPage-1==1)
							strListPage="&nbsp;<a href='"+FileName+"."+FileExt+"'>上一页</a>&nbsp;";
						strOtherPage="&nbsp;<a href='"+FileName+"_"+(CurrentPage+1)+"."+FileExt+"'>下一页</a>&nbsp;";
					}
					

				}

				// Example with PageCount 3 and CurrentPage 2: the previous link goes to name.ext,
				// then "[1]" linked, "[2]" plain and "[3]" linked, then a next link to name_3.ext.
				PageTotal="<!--Page Start-->共<font color=red><b>"+PageCount+"</b></font>页"+strListPage+strPage+strOtherPage+"<!--Page End-->";
			}

			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Title>",Title,RegexOptions.IgnoreCase);	
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Title\]",Title,RegexOptions.IgnoreCase);	
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:sTitle>",sTitle,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:sTitle\]",sTitle,RegexOptions.IgnoreCase);

			// Only the bracketed form [JF:SubPage] is tested. When it is present, the pager goes
			// where the template puts it. Otherwise the pager is appended right after the content.
			if(NewsTemplet.ToLower().IndexOf("[jf:subpage]")!=-1)
			{
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Content>","<!--Content Start-->"+Content+"<!--Content End-->",RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Content\]","<!--Content Start-->"+Content+"<!--Content End-->",RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:SubPage>",PageTotal,RegexOptions.IgnoreCase);
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:SubPage\]",PageTotal,RegexOptions.IgnoreCase);
			}
			else
			{
				if(PageTotal!="")
					PageTotal="<p align=left>"+PageTotal+"</p>";
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Content>","<!--Content Start-->"+Content+"<!--Content End-->"+PageTotal+"",RegexOptions.IgnoreCase);	
				NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Content\]","<!--Content Start-->"+Content+"<!--Content End-->"+PageTotal+"",RegexOptions.IgnoreCase);	
			}
			
			// The date tags are replaced after the content is inserted, so tags written inside the
			// article text are filled as well.
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Year\]",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Year>",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Month\]",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Month>",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Day\]",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Day>",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Hour\]",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Hour>",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Minute\]",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Minute>",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Second\]",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Second>",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Source\]",Source,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Source>",Source,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Author\]",Author,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Author>",Author,RegexOptions.IgnoreCase);
			// Two script addresses on function.aspx: CAddrf carries only the NewsID, and CAddr
			// adds otype=show.
			string CAddrf="<script src='http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/function.aspx?NewsID="+NewsID+"'></script>";
			string CAddr="<script src='http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/function.aspx?NewsID="+NewsID+"&otype=show'></script>";
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Click\]",CAddr,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Click>",CAddr,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:ViewClick\]",CAddr,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:ViewClick>",CAddr,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:NVClick>",CAddrf,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:NVClick\]",CAddrf,RegexOptions.IgnoreCase);

			// Links to the first comment page that AddReview writes next to this file.
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:ReviewPath\]","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:ReviewPath>","comment_"+FileName+"_1."+FileExt,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Editer\]",Editer,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Editer>",Editer,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:Editor\]",Editer,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:Editor>",Editer,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:KeyWord\]",Keyword,RegexOptions.IgnoreCase);
			// This replacement alone is case-sensitive, so only the exact spelling <JF:KeyWord>
			// matches.
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:KeyWord>",Keyword);
			string RCount="<script src='http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/function.aspx?action=recount&NewsID="+NewsID+"'></script>";
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"\[JF:ReCount\]",RCount,RegexOptions.IgnoreCase);
			NewsTemplet = System.Text.RegularExpressions.Regex.Replace(NewsTemplet,@"<JF:ReCount>",RCount,RegexOptions.IgnoreCase);
			// CreateFile applies the charset and the registration check.
			CreateFile(fp,NewsTemplet);
		}

		/// <summary>
		/// Expands loop blocks in a template and writes it as a JavaScript file of document.writeln
		/// lines, in the same way AddReviewJS does.
		/// </summary>
		public void CreatePrivateJS(string Path,string Templet)
		{
			conn.open();
			// An empty CategoryID and zero paging values, as for the home page.
			Templet=JFTag(Templet,"",0,0,0);
			string[] strHTML = Regex.Split(Templet, "\n");
			string etext = "";
			for (int i=0; i<strHTML.Length; i++)
				etext = etext+html2js(strHTML[i].Replace("\n","").Replace("\r",""))+"\n";
			CreateFile(Path,etext);
			conn.close();
		}

		/// <summary>
		/// Writes one special-topic page. Its stored Content serves as the template, and JFTag
		/// receives the topic news id as SubjectID so that ztnews loops can filter by it.
		/// </summary>
		public void CreateSpecialty(string snid)
		{
			conn.open();
			SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			theCommand.CommandType=CommandType.StoredProcedure;	
			// The join picks up the output directory and extension from the topic's category row.
			theCommand.Parameters.Add("@SqlCommand","select a.Title,a.FileName,a.Editer,a.Content,b.FileExt,b.WebPath,b.DirPath,b.DirName from JF_SNews a inner join JF_SCategory b on a.SpecialtyID=b.SpecialtyID where a.SpecialtyNewsID=");
			theCommand.Parameters.Add("@ID",snid);
			theCommand.Parameters.Add("@SqlType","ExecuteSql");
			SqlDataReader RdCategory=theCommand.ExecuteReader();
			// When no row matches, nothing is written and the method returns.
			if(RdCategory.Read())
			{
				string STitle=RdCategory["Title"].ToString();
				string Editer=RdCategory["Editer"].ToString();
				string SContent=RdCategory["Content"].ToString();
				string SFileName=RdCategory["FileName"].ToString();
				string FileExt=RdCategory["FileExt"].ToString();
				string WebPath=RdCategory["WebPath"].ToString();
				string DirPath=RdCategory["DirPath"].ToString();
				string DirName=RdCategory["DirName"].ToString();
				RdCategory.Close();
				// Convert.ToInt16 throws for ids outside -32768 to 32767 or for non-numeric text,
				// and nothing here catches it.
				string Content=JFTag(SContent,"",0,0,Convert.ToInt16(snid));
				CreateDir(DirPath+DirName);
				// The topic directory is DirPath followed directly by DirName, with a backslash
				// only before the file name.
				string fp=DirPath+DirName+"\\"+SFileName+"."+FileExt;
				CreateFile(fp,Content);
				conn.close();
			}
		}


		//生成子频道
		public void CreateSubCategory(string CategoryDir,string CategoryPath,string FileExt,string CategorySubPageTemplet,string CategoryNavigation,int PageSize,int PageCount,int NewsCount,string CategoryID)
		{
			// Writes PageCount list pages named {CategoryID}_{i}.{FileExt}. A PageCount of 0
			// writes none.
			conn.open();
			// Navigation is the same on every page, so it is substituted once before the loop.
			CategorySubPageTemplet = System.Text.RegularExpressions.Regex.Replace(CategorySubPageTemplet,@"\[JF:Navigation\]",CategoryNavigation,RegexOptions.IgnoreCase);
			CategorySubPageTemplet = System.Text.RegularExpressions.Regex.Replace(CategorySubPageTemplet,@"<JF:Navigation>",CategoryNavigation,RegexOptions.IgnoreCase);
			

			for(int i=1;i<=PageCount;i++)
			{
				string fp=CategoryDir+CategoryPath+"\\"+CategoryID+"_"+i+"."+FileExt;

				// JFTag receives the page size and the page number, so a CatNews loop selects rows
				// (i-1)*PageSize onward. For example, page 2 with size 30 shows rows 30 to 59.
				string CategorySubPage=JFTag(CategorySubPageTemplet,CategoryID,PageSize,i,0);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:PageCount>",(PageCount).ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:PageCount\]",(PageCount).ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:PageSize>",PageSize.ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:PageSize\]",PageSize.ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:FirstPage>",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:FirstPage\]",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:LastPage>",CategoryID+"_"+PageCount+"."+FileExt,RegexOptions.IgnoreCase);	
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:LastPage\]",CategoryID+"_"+PageCount+"."+FileExt,RegexOptions.IgnoreCase);	
				// As in AddReview, page 1's previous link and the last page's next link point to
				// themselves.
				if (i>1)
				{
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:PrevPage>",CategoryID+"_"+(i-1)+"."+FileExt,RegexOptions.IgnoreCase);	
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:PrevPage\]",CategoryID+"_"+(i-1)+"."+FileExt,RegexOptions.IgnoreCase);	
				}
				

				else
				{
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:PrevPage>",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:PrevPage\]",CategoryID+"_1."+FileExt,RegexOptions.IgnoreCase);
				}
				if (i!=PageCount)
				{
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:NextPage>",CategoryID+"_"+(i+1)+"."+FileExt,RegexOptions.IgnoreCase);
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:NextPage\]",CategoryID+"_"+(i+1)+"."+FileExt,RegexOptions.IgnoreCase);
				}
				else
				{
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:NextPage>",CategoryID+"_"+PageCount+"."+FileExt,RegexOptions.IgnoreCase);
					CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:NextPage\]",CategoryID+"_"+PageCount+"."+FileExt,RegexOptions.IgnoreCase);
				}
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:CurrentPage>",i.ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:CurrentPage\]",i.ToString(),RegexOptions.IgnoreCase);
				// One option per page, with the current page selected. Choosing one navigates to
				// it.
				string strPage="<select onchange=\"if(this.options[this.selectedIndex].value!=''){location=this.options[this.selectedIndex].value;}\">";
				for (int k=1; k<=PageCount;k++) 
					if (i==k){
						strPage=strPage+"<option value=\""+CategoryID+"_"+k+"."+FileExt+"\" selected>第"+k+"页</option>";
					}
					else{
						strPage=strPage+"<option value=\""+CategoryID+"_"+k+"."+FileExt+"\">第"+k+"页</option>";
					}
				strPage=strPage+"</select>";
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:DropDownList>",strPage.ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:DropDownList\]",strPage.ToString(),RegexOptions.IgnoreCase);
				string strListPage="";
				// The same ten-page windowing as in AddReview. For example, i=20 gives window 11
				// to 20 and i=21 gives window 21 to 30.
				int RecPageNum = i/10;
				if (i%10==0)
					RecPageNum = RecPageNum -1;
				if (i<11)
					RecPageNum = 0;
				if (i>10)
					strListPage = strListPage+"<a href='"+CategoryID+"_"+RecPageNum*10+"."+FileExt+"'>...</a>";
				
				for (int p = 1+RecPageNum*10;p<=RecPageNum*10+10;p++)
				{
					if (p>PageCount) {break;}
					if (i==p)						
						strListPage = strListPage + "["+p+"]";
						
					else
						strListPage = strListPage + "<a href='"+CategoryID+"_"+p+"."+FileExt+"'>["+p+"]</a>";
					// After the tenth number of a window, a "..." link to the next page is added.
					if (p%10==0)
						strListPage = strListPage+"<a href='"+CategoryID+"_"+(p+1)+"."+FileExt+"'>...</a>";
				}
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"<JF:ListPage>",strListPage.ToString(),RegexOptions.IgnoreCase);
				CategorySubPage = System.Text.RegularExpressions.Regex.Replace(CategorySubPage,@"\[JF:ListPage\]",strListPage.ToString(),RegexOptions.IgnoreCase);
				CreateFile(fp,CategorySubPage);
			
			}
			conn.close();
		}

		/// <summary>
		/// For each comma-separated article id, checks the permission that applies, deletes every
		/// generated file for the article, and, when isdel is true, also marks the row with
		/// isDel=1. The row itself is never removed. It expects an open connection.
		/// </summary>
		void del(string delid,bool isdel)
		{	
			
			string[] strDelID =System.Text.RegularExpressions.Regex.Split(delid,",");
			for(int i=0;i<strDelID.Length;i++)
			{
				

				SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				theCommand.CommandType=CommandType.StoredProcedure;	
				theCommand.Parameters.Add("@SqlCommand","select CategoryID from JF_News where NewsID=");
				theCommand.Parameters.Add("@ID",strDelID[i]);
				theCommand.Parameters.Add("@SqlType","ExecuteSql");
				
				// An id with no JF_News row makes ExecuteScalar return null, and ToString then
				// throws.
				string[] CategoryIDArray = System.Text.RegularExpressions.Regex.Split(theCommand.ExecuteScalar().ToString(),",");
				
				string CategoryPath="";
				string FileExt="";
				// The same command object is reused. Its parameters are cleared before each new
				// statement.
				theCommand.Parameters.Clear();
				theCommand.Parameters.Add("@SqlCommand","select CategoryPath,FileExt,CategoryDir from JF_Category where CategoryID=");
				theCommand.Parameters.Add("@ID",CategoryIDArray[CategoryIDArray.Length-1]);
				theCommand.Parameters.Add("@SqlType","ExecuteSql");
				SqlDataReader RdCategory=theCommand.ExecuteReader();
				
                
				if(RdCategory.Read())
				{
					// Directory = CategoryDir + CategoryPath + a trailing backslash, to which
					// DatePath is added below.
					CategoryPath=RdCategory[2].ToString()+RdCategory[0].ToString()+"\\";
					FileExt=RdCategory[1].ToString();
				}
				RdCategory.Close();

				theCommand.Parameters.Clear();
				theCommand.Parameters.Add("@SqlCommand","select DatePath,FileName,InputUser from JF_News where NewsID=");
				theCommand.Parameters.Add("@ID",strDelID[i]);
				theCommand.Parameters.Add("@SqlType","ExecuteSql");
				RdCategory=theCommand.ExecuteReader();
				if(RdCategory.Read())
				{
					// The permission key depends on whether the cookie user is the article's
					// InputUser: news|del for your own articles, news|he|del for others'.
					if(RdCategory["InputUser"].ToString()!=inc.GetUserCookies("UserName",HttpContext.Current.Request.RawUrl))
						inc.ChkPermission("news|he|del");
				    else
					    inc.ChkPermission("news|del");
						    

					try
					{
						// Deletion errors are ignored, so a missing directory does not stop the
						// remaining ids.
						System.IO.DirectoryInfo Dir = new System.IO.DirectoryInfo(CategoryPath+RdCategory["DatePath"]+"\\");
						// The pattern *{FileName}*.{ext} also matches split pages and comment
						// pages. For example, FileName abc matches abc.html, abc_2.html and
						// comment_abc_1.html.
						System.IO.FileInfo[] DirFile=Dir.GetFiles("*"+RdCategory["FileName"]+"*."+FileExt);
						foreach(System.IO.FileInfo NextFile in DirFile) 
						    if (NextFile.Exists) NextFile.Delete();
					}
					catch
					{}

				}
				RdCategory.Close();

				// With isdel false, only the files are removed, which is what deaudit and move
				// rely on.
				if(isdel)
				{
					SqlCommand tCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
					tCommand.Parameters.Add("@ID",strDelID[i]);
					tCommand.Parameters.Add("@SqlCommand","update JF_News set isDel=1 where NewsID=");	
					tCommand.Parameters.Add("@SqlType","ExecuteSql");
					tCommand.CommandType=CommandType.StoredProcedure;	
					tCommand.ExecuteNonQuery();
				}

			}
		}

		/// <summary>
		/// Runs one batch action over the comma-separated ids in ExeID. oCategoryID is used only by
		/// move. An unknown ExeType only opens and closes the connection.
		/// </summary>
		public void Execute(string ExeType,string ExeID,string oCategoryID)
		{
			string delid="";
			delid=ExeID;

			// A null id list returns before the connection is opened.
			if(delid==null) 
				return;

			string[] strDelID=Regex.Split(delid,",");

			conn.open();	
					
			switch (ExeType.ToLower())
			{
				// Regenerates the article pages. CreateNews opens and closes the connection itself
				// for each id.
				case "recrnews" ://重写新闻
					inc.ChkPermission("news|rewrite");
					Rewrite(delid);
					break;
				// Regenerates comment pages for each id. AddReview also opens and closes the
				// connection itself.
				case "recrreview" ://重写评论
					inc.ChkPermission("review|rewrite");
					for(int  i=0;i<strDelID.Length;i++) AddReview(strDelID[i]);
					break;
				// Removes the generated files and marks the rows as deleted.
				case "del":
					del(delid,true);
					break;
				// Removes only the generated files and leaves the rows untouched.
				case "delfile":
					del(delid,false);
					break;	
				// Every id is checked and marked audited before any page is generated. The listing
				// queries only include auditing=1 rows, so the flag has to be set first.
				case "audit" :
					string InputUser="";

					for (int i = 0; i < strDelID.Length; i++) //判断权限并更新审核状态
					{
						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","select InputUser From JF_News where NewsID=");
						theCommand.Parameters.Add("@ID",strDelID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");
						InputUser=theCommand.ExecuteScalar().ToString();

						// This check uses a fixed page path for the cookie lookup, while the other
						// cases pass the current RawUrl.
						if(InputUser!=inc.GetUserCookies("UserName","/manageNews/News/JF_TodayNews.aspx"))
							inc.ChkPermission("news|he|auditing");
						else
							inc.ChkPermission("news|auditing");

						SqlCommand auditCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						auditCommand.CommandType=CommandType.StoredProcedure;	
						auditCommand.Parameters.Add("@SqlCommand","update JF_News set auditing=1 where NewsID=");
						auditCommand.Parameters.Add("@ID",strDelID[i]);
						auditCommand.Parameters.Add("@SqlType","ExecuteSql");
						auditCommand.ExecuteNonQuery();
					}
						
					// Comment pages are generated before the article pages, which reference them.
					for (int i = 0; i < strDelID.Length; i++)	//生成评论
						AddReview(strDelID[i]);

					Rewrite(delid);
					break;
				// Clears the audited flag and then deletes the generated files, so the article
				// disappears from the site while its row stays.
				case "deaudit" :

					for (int i = 0; i < strDelID.Length; i++) //判断权限并更新审核状态
					{
						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","select InputUser From JF_News where NewsID=");
						theCommand.Parameters.Add("@ID",strDelID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");
						
						if(theCommand.ExecuteScalar().ToString()!=inc.GetUserCookies("UserName",HttpContext.Current.Request.RawUrl))
							inc.ChkPermission("news|he|auditing");
						else
							inc.ChkPermission("news|auditing");

						SqlCommand auditCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						auditCommand.CommandType=CommandType.StoredProcedure;	
						auditCommand.Parameters.Add("@SqlCommand","update JF_News set auditing=0 where NewsID=");
						auditCommand.Parameters.Add("@ID",strDelID[i]);
						auditCommand.Parameters.Add("@SqlType","ExecuteSql");
						auditCommand.ExecuteNonQuery();
					}

					del(delid,false);
	
					break;
				
				// Recommend and unrecommend only change the flag, after a permission check. No
				// pages are regenerated here.
				case "recommend":
					for (int i=0; i<strDelID.Length;i++)
					{
						SqlCommand userCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						userCommand.CommandType=CommandType.StoredProcedure;
						userCommand.Parameters.Add("@SqlCommand","select InputUser From JF_News where NewsID=");
						userCommand.Parameters.Add("@ID",strDelID[i]);
						userCommand.Parameters.Add("@SqlType","ExecuteSql");

						if(userCommand.ExecuteScalar().ToString()!=inc.GetUserCookies("UserName",HttpContext.Current.Request.RawUrl))
							inc.ChkPermission("news|he|modify");
						else
							inc.ChkPermission("news|modify");

						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","update JF_News set recommend=1 where NewsID=");
						theCommand.Parameters.Add("@ID",strDelID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");
						theCommand.ExecuteNonQuery();
					}
					break;
				case "unrecommend":
					for (int i=0; i<strDelID.Length;i++)
					{
						SqlCommand userCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						userCommand.CommandType=CommandType.StoredProcedure;
						userCommand.Parameters.Add("@SqlCommand","select InputUser From JF_News where NewsID=");
						userCommand.Parameters.Add("@ID",strDelID[i]);
						userCommand.Parameters.Add("@SqlType","ExecuteSql");

						if(userCommand.ExecuteScalar().ToString()!=inc.GetUserCookies("UserName",HttpContext.Current.Request.RawUrl))
							inc.ChkPermission("news|he|modify");
						else
							inc.ChkPermission("news|modify");

						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","update JF_News set recommend=0 where NewsID=");
						theCommand.Parameters.Add("@ID",strDelID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");
						theCommand.ExecuteNonQuery();
					}
					break;
				// Files are deleted while the row still has its old CategoryID, because del finds
				// the directory through that category. The row is then moved, and Rewrite writes
				// the pages into the new category.
				case "move":
					del(delid,false);
					for (int i = 0; i < strDelID.Length; i++)//判断权限并移动
					{
						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","select InputUser From JF_News where NewsID=");
						theCommand.Parameters.Add("@ID",strDelID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");

						if(theCommand.ExecuteScalar().ToString()!=inc.GetUserCookies("UserName",HttpContext.Current.Request.RawUrl))
							inc.ChkPermission("news|he|move");
						else
							inc.ChkPermission("news|move");

						SqlCommand tCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						tCommand.Parameters.Add("@ID",strDelID[i]);
						// oCategoryID is written as the new id chain for every selected article.
						tCommand.Parameters.Add("@SqlCommand","update JF_News set CategoryID='"+SqlEscape(oCategoryID)+"' where NewsID=");
						tCommand.Parameters.Add("@SqlType","ExecuteSql");
						tCommand.CommandType=CommandType.StoredProcedure;	
						tCommand.ExecuteNonQuery();
					}
						
					Rewrite(delid);
					break;
			}
			// Closes the connection opened above. The actions that call AddReview or CreateNews
			// also close it inside those calls.
			conn.close();


		}

		/// <summary>
		/// Returns its input unchanged when it contains none of the filter words. When it does
		/// contain one, an alert is written and the response is ended.
		/// </summary>
		public string FilterReview(string inputString)
		{
			// Null input skips the lookup and is returned as null.
			if(inputString!=null)
			{	
				conn.open();
				SqlCommand theCategory;
				// Opens and closes the connection on its own, so it can be called without any
				// other setup.
				theCategory=new SqlCommand("select FiltrationWord from JF_Setup",conn.dbconn);
				string cFiltrationWord =theCategory.ExecuteScalar().ToString();
				conn.close();
				
				// Filter words are comma-separated, and empty entries such as the middle one in
				// "a,,b" are skipped by the length check.
				string[] _cIndex=cFiltrationWord.Split(',');
				for(int i = 0;i<_cIndex.Length;i++)
				{
					// A plain ordinal substring test, so a match is case-sensitive.
					if(_cIndex[i].Length!=0 && inputString.ToString().IndexOf(_cIndex[i].ToString())!=-1)
					{
						HttpContext.Current.Response.Write("<script>alert('包含有非法字符，请返回');history.back();</script>");
						// Response.End stops the request, so the return after it is normally not
						// reached.
						HttpContext.Current.Response.End();
						return inputString;
					}
				}
			}
			return inputString;
		}

		/// <summary>
		/// Appends a category condition to Filter for a loop block. UdlNews true also covers
		/// descendant categories found through CategoryParent. UdlNews false covers only the listed
		/// categories. "all" leaves Filter unchanged.
		/// </summary>
		public string GetCategoryIDSql(string gCategoryID,string CategoryID,bool UdlNews,string Filter)
		{
			// The two halves differ only in how they turn each id into a CategoryID value.
			if(UdlNews)
			{
				// gCategoryID comes from the loop's CategoryID option and may list several ids
				// separated by '|'.
				if(gCategoryID!=null && gCategoryID!="all")
				{
					string sCategoryID=null;		
		
					// Each '|' element is expanded on its own, and the resulting conditions are
					// joined with " or ".
					string[] strgCategoryID = gCategoryID.Split('|');
					for(int i=0;i<strgCategoryID.Length;i++)
					{
						
						// Matches the category itself and every category whose CategoryParent list
						// contains the id as the whole value, the first entry, a middle entry or
						// the last entry.
						string thecommand="select CategoryID,CategoryParent from JF_Category where CategoryID='"+SqlEscape(strgCategoryID[i])+"' or (CategoryParent='"+SqlEscape(strgCategoryID[i])+"' or CategoryParent like '%,"+SqlEscape(strgCategoryID[i])+"') or (CategoryParent like '"+SqlEscape(strgCategoryID[i])+",%' or CategoryParent like '%,"+SqlEscape(strgCategoryID[i])+",%')";		
					

						
						DataSet CorrData=dc.GetDataSet(thecommand,conn.dbconn);
						for (int j=0;j<CorrData.Tables[0].Rows.Count;j++) 
						{
							// A parent of "0" marks a top-level category, whose stored CategoryID
							// is its own id. Others are stored as "parent,id". For example, rows
							// (5,"0") and (9,"5") give CategoryID='5' or CategoryID='5,9'.
							if(CorrData.Tables[0].Rows[j][1].ToString()!="0")//不为顶级及根目录
							{
								if (j!=CorrData.Tables[0].Rows.Count-1)
									sCategoryID=sCategoryID+"CategoryID='"+CorrData.Tables[0].Rows[j][1].ToString()+","+CorrData.Tables[0].Rows[j][0].ToString()+"' or ";
								else
									sCategoryID=sCategoryID+"CategoryID='"+CorrData.Tables[0].Rows[j][1].ToString()+","+CorrData.Tables[0].Rows[j][0].ToString()+"'";
							}
							else
							{
								if (j!=CorrData.Tables[0].Rows.Count-1) 
									sCategoryID=sCategoryID+"CategoryID='"+CorrData.Tables[0].Rows[j][0].ToString()+"' or ";
								else 
									sCategoryID=sCategoryID+"CategoryID='"+CorrData.Tables[0].Rows[j][0].ToString()+"'"; 
							}

						}
						// When the lookup finds no rows, the whole gCategoryID string as given is
						// used, not just the current element.
						if (CorrData.Tables[0].Rows.Count==0) //自身
							sCategoryID=sCategoryID+"CategoryID='"+SqlEscape(gCategoryID)+"'";


					
						// The " or " between elements keeps them in one parenthesised OR group.
						if(i!=strgCategoryID.Length-1)
							sCategoryID+=" or ";

					}
					
					// sCategoryID is only null when the list produced no condition at all, in
					// which case Filter is left as it was.
					if(sCategoryID!=null)
						Filter=Filter+" and ("+sCategoryID+")";

					return Filter;

				}
				else
				{
					// With "all", the filter is returned unchanged. With no CategoryID option, the
					// page's own CategoryID is used.
					if(gCategoryID=="all")
						Filter=Filter;
					else
					{
						// Matches the category's articles and, through the ',%' pattern, ids that
						// start with this chain. An empty CategoryID, as on the home page, adds
						// nothing.
						if(CategoryID.Length!=0)
							Filter=Filter+" and (CategoryID='"+SqlEscape(CategoryID)+"' or CategoryID like '"+SqlEscape(CategoryID)+",%')";

					}
					return Filter;
				}
			}
			else
			{
				// Exact categories only: each id is turned into its stored chain "parent,id" by
				// looking up its CategoryParent.
				if(gCategoryID!=null && gCategoryID!="all")
				{
					string sCategoryID=null;
		
					string[] strgCategoryID = gCategoryID.Split('|');
					for(int i=0;i<strgCategoryID.Length;i++)
					{
						// ExecuteScalar is called twice on success. A missing row makes ToString
						// throw, which falls back to the bare id.
						SqlCommand theCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						theCommand.CommandType=CommandType.StoredProcedure;	
						theCommand.Parameters.Add("@SqlCommand","select CategoryParent from JF_Category where CategoryID=");
						theCommand.Parameters.Add("@ID",strgCategoryID[i]);
						theCommand.Parameters.Add("@SqlType","ExecuteSql");
						try
						{
							if(theCommand.ExecuteScalar().ToString()!="0")
								gCategoryID=theCommand.ExecuteScalar().ToString()+","+strgCategoryID[i];
							else
								gCategoryID=strgCategoryID[i];
						}
						catch
						{gCategoryID=strgCategoryID[i];}

						// For example, id 9 with parent "1,5" becomes CategoryID='1,5,9'.
						if(i!=strgCategoryID.Length-1)
							sCategoryID=sCategoryID+"CategoryID='"+SqlEscape(gCategoryID)+"' or ";
						else
							sCategoryID=sCategoryID+"CategoryID='"+SqlEscape(gCategoryID)+"'";
					}
					Filter=Filter+" and ("+sCategoryID+")";
					return Filter;
				}
				else
				{
					// Same fallback as in the UdlNews half, but this one is an exact match on the
					// page's CategoryID.
					if(gCategoryID=="all")
						Filter=Filter;
					else
					{
						if(CategoryID.Length!=0)
							Filter=Filter+" and CategoryID='"+SqlEscape(CategoryID)+"'";
					}
					return Filter;
				}
			}
		}

		/// <summary>
		/// Generates category pages. otype 1 writes the index only, 2 writes the list pages only,
		/// and 3 writes both. Other values count the articles but write nothing.
		/// </summary>
		public void GetCategoryPro(string CategoryID,int otype)
		{
			conn.open();
			string CategoryPath,CategoryDir;
			string FileExt,CategoryIndexTemplet,CategoryNavigation,CategorySubPageTemplet;
			// Replaced by the category's own PageSize when the row is found.
			int PageSize=30;

			// The last element selects the category row, while the full chain is kept for file
			// names and for the article count.
			string[] CategoryIDArray = System.Text.RegularExpressions.Regex.Split(CategoryID,",");

			string strCategory="select CategoryPath,CategoryDir,FileExt,CategoryIndexTemplet,CategoryNavigation,CategorySubPageTemplet,PageSize from JF_Category where CategoryID=";

			SqlCommand theCategory=new SqlCommand("sp_jfnewsdata",conn.dbconn);
			theCategory.CommandType=CommandType.StoredProcedure;	
			theCategory.Parameters.Add("@SqlCommand",strCategory);
			theCategory.Parameters.Add("@ID",CategoryIDArray[CategoryIDArray.Length-1]);
			theCategory.Parameters.Add("@SqlType","ExecuteSql");
			SqlDataReader RdCategory=theCategory.ExecuteReader();
			if(RdCategory.Read())
			{
				CategoryPath=RdCategory[0].ToString();
				CategoryDir=RdCategory["CategoryDir"].ToString();
				FileExt=RdCategory["FileExt"].ToString();
				CategoryNavigation=RdCategory["CategoryNavigation"].ToString();
				CategoryIndexTemplet=RdCategory["CategoryIndexTemplet"].ToString();
				CategorySubPageTemplet=RdCategory["CategorySubPageTemplet"].ToString();
				// The direct cast requires a non-null integer PageSize column. A PageSize of 0
				// would make the division below throw.
				PageSize=(int)RdCategory["PageSize"];
			}
			else
			{
				// A missing category redirects to the error page with the current URL.
				Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
				return;
			}
			RdCategory.Close();

			// Creates the category directory before any page is written into it.
			CreateDir(CategoryDir+CategoryPath);
			int PageCount=0;
			int NewsCount=0;
			// The index page does not need a count, so otype 1 skips the query.
			if(otype!=1)
			{
				SqlCommand PageCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				PageCommand.CommandType=CommandType.StoredProcedure;	
				// Counts only articles whose stored chain equals this CategoryID exactly, so
				// articles in subcategories are not included.
				PageCommand.Parameters.Add("@SqlCommand","select count(NewsID) from JF_News where isdel=0 and auditing=1 and CategoryID='"+SqlEscape(CategoryID)+"'");
				PageCommand.Parameters.Add("@SqlType","ExecuteSql");
				NewsCount=(int)PageCommand.ExecuteScalar();
				// Ceiling division. For example, 65 articles with PageSize 30 give 2+1=3 pages.
				PageCount=NewsCount/PageSize;
				
				if(NewsCount%PageSize!=0) 
					PageCount=PageCount+1;
			}

			// otype 1 and otype 3 both write the index, and otype 3 then writes the list pages as
			// well.
			if(otype==1)
				CreateCategoryIndex(CategoryDir,CategoryPath,FileExt,CategoryIndexTemplet,CategoryNavigation,CategoryID);
			
			if(otype==2)
				CreateSubCategory(CategoryDir,CategoryPath,FileExt,CategorySubPageTemplet,CategoryNavigation,PageSize,PageCount,NewsCount,CategoryID);
			else if(otype==3)
			{
				CreateCategoryIndex(CategoryDir,CategoryPath,FileExt,CategoryIndexTemplet,CategoryNavigation,CategoryID);
				CreateSubCategory(CategoryDir,CategoryPath,FileExt,CategorySubPageTemplet,CategoryNavigation,PageSize,PageCount,NewsCount,CategoryID);
			}
			conn.close();
		}

		//新闻标签查询
		public string GetKeyWordSql(string KeyWord,string Filter)
		{
			// Appends " and (...)" title conditions built from KeyWord. A null KeyWord leaves
			// Filter unchanged.
			if(KeyWord!=null)
			{
				string KeyWordSql=null;
				// Whichever separator produces more pieces decides the logic: '|' means OR, and
				// otherwise AND. For example, "a|b" gives title like '%a%' or title like '%b%'.
				string[] KeyWords = KeyWord.Split('|');
				string[] KeyWord2s = KeyWord.Split('&');
				// On a tie, including a keyword with no separator, the AND branch runs. For
				// example, "a&b|c" splits into "a" and "b|c" and is joined with and.
				if(KeyWords.Length>KeyWord2s.Length)
				{
					for(int i=0;i<KeyWords.Length;i++)
						if(i!=KeyWords.Length-1)
							KeyWordSql=KeyWordSql+"title like '%"+SqlEscape(KeyWords[i])+"%' or ";
						else
							KeyWordSql=KeyWordSql+"title like '%"+SqlEscape(KeyWords[i])+"%'";
				}
				else
				{
					// An empty piece produces title like '%%', which matches every non-null title.
					for(int i=0;i<KeyWord2s.Length;i++)
						if(i!=KeyWord2s.Length-1)
						KeyWordSql=KeyWordSql+"title like '%"+SqlEscape(KeyWord2s[i])+"%' and ";
						else
							KeyWordSql=KeyWordSql+"title like '%"+SqlEscape(KeyWord2s[i])+"%'";
				}
				// Filter must already start with a WHERE clause, because only " and (...)" is
				// added.
				Filter=Filter+" and ("+KeyWordSql+")";
			}
			return Filter;
		}

		/// <summary>
		/// Returns the stored template for tid, or the given NewsTemplet when tid is "0" or the
		/// lookup fails.
		/// </summary>
		public string GetTemplet(string tid,  string NewsTemplet,string Title)
		{
			if(tid!="0")
			{
				SqlCommand Commandc=new SqlCommand("sp_jfnewsdata",conn.dbconn);
				Commandc.CommandType=CommandType.StoredProcedure;	
				Commandc.Parameters.Add("@SqlCommand","select Templet from JF_Templet where tid=");
				Commandc.Parameters.Add("@ID",tid);
				Commandc.Parameters.Add("@SqlType","ExecuteSql");

				// A missing row makes ToString throw. The empty catch then keeps the template that
				// was passed in.
				try
				{
					NewsTemplet=Commandc.ExecuteScalar().ToString();
				}					
				catch
				{}

			}
			return NewsTemplet;
		}

		//html2JS
		String html2js(String oTxt)
		{
			// Backslashes are escaped first, so the backslashes added for the other characters are
			// not doubled. Escaping '/' keeps a "</script>" in the markup from closing an
			// enclosing script element.
			oTxt = oTxt.Replace(@"\", @"\\").Replace(@"/", @"\/").Replace(@"'", @"\'").Replace(@"""", @"\""");
			// For example, the line a"b becomes document.writeln("a\"b");.
			oTxt = "document.writeln(\"" + oTxt + "\");";
				return oTxt;
		}

		/// <summary>
		/// Replaces each loop block in Templet with a list of articles chosen by the block's
		/// options. CategoryID, PageSize, CurrentPage and SubjectID come from the page being
		/// generated. It expects an open connection, and an empty template is returned unchanged.
		/// </summary>
		public string JFTag(string Templet,string CategoryID,int PageSize,int CurrentPage,int SubjectID)
		{ 
			// Each block is replaced inside the loop, so several blocks with different options can
			// appear in one template.
			if(Templet.Length != 0)
			{
                string PageTag="";                
				String ProTxt="";
				
				string strHTMLlist;
				
				// Accepts both [JF:loop ...]...[/JF:loop] and <JF:loop ...>...</JF:loop>. In the
				// angle form, the one character after '>' must not be '>', ',' or ']', and it is
				// part of the match but not of the text group.
				Regex PageReg = new Regex(@"(\[|<)JF:loop\s(?<tag>.*?)(\]|(>[^>,\]]))(?<text>[\s\S]*?)(\[|<)/JF:loop(>|\])",RegexOptions.IgnoreCase | RegexOptions.Compiled);
				// Matches are found on the original string, so replacing blocks in Templet during
				// the loop does not change which blocks are visited.
				for (Match regPageNext=PageReg.Match(Templet); regPageNext.Success;regPageNext=regPageNext.NextMatch()) 
				{
					// Every list starts from audited, undeleted articles. The conditions below are
					// appended with " and ".
					string sql="where auditing=1 and isdel=0";
					string CategoryName="";
					ProTxt=regPageNext.Groups["tag"].ToString();
					PageTag=regPageNext.Groups[0].Value.ToString();
					string strHTML =regPageNext.Groups["text"].ToString();
					int intNewsCount;
					// A missing option gives Convert.ToInt32(null)=0, and non-numeric text falls
					// back to 10. Both end as 10.
					try
					{
						intNewsCount=System.Convert.ToInt32(TagVal(ProTxt,"NewsCount"));
					}
					catch
					{
						intNewsCount=10;
					}
					if(intNewsCount==0)
						intNewsCount=10;

					
					
					// TagVal lowercases values, so "True" in a template also matches "true".
					string CatNews=TagVal(ProTxt,"CatNews");
					if(CatNews=="true")
						intNewsCount=PageSize;
					
					// Each '|'-separated type adds one condition, so the types combine with AND.
					// For example, "pic|aunews" requires both a picture and Recommend=1.
					string NewsType=TagVal(ProTxt,"NewsType");

					string strNewsType=null;
					bool udlnews=false;

					// An unknown type word adds nothing.
					if(NewsType!=null)
					{
						string[] strNewsType_Array = NewsType.ToLower().Split('|');
						for(int i=0;i<strNewsType_Array.Length;i++)
						{
							if(strNewsType_Array[i]=="pic")
								strNewsType+=" and PicPath<>''";
							if(strNewsType_Array[i]=="depict")
								strNewsType+=" and PicDepict<>''";
							if(strNewsType_Array[i]=="aunews")
								strNewsType+=" and Recommend=1";
							if(strNewsType_Array[i]=="titlenews")
								strNewsType+=" and TitleNews=1";
							if(strNewsType_Array[i]=="rate1")
								strNewsType+=" and NewsRate like '%,1%'";
							if(strNewsType_Array[i]=="rate2")
								strNewsType+=" and NewsRate like '%,2%'";
							if(strNewsType_Array[i]=="rate3")
								strNewsType+=" and NewsRate like '%,3%'";
							if(strNewsType_Array[i]=="rate4")
								strNewsType+=" and NewsRate like '%,4%'";
							if(strNewsType_Array[i]=="rate5")
								strNewsType+=" and NewsRate like '%,5%'";
							if(strNewsType_Array[i]=="rate6")
								strNewsType+=" and NewsRate like '%,6%'";
							if(strNewsType_Array[i]=="rate7")
								strNewsType+=" and NewsRate like '%,7%'";
							if(strNewsType_Array[i]=="rate8")
								strNewsType+=" and NewsRate like '%,8%'";
							if(strNewsType_Array[i]=="rate9")
								strNewsType+=" and NewsRate like '%,9%'";
							if(strNewsType_Array[i]=="udlnews")
								udlnews=true;
							// Selects articles tagged with this topic by wrapping SpecialtyNewsID
							// in commas, so that topic 1 does not match 12.
							if(strNewsType_Array[i]=="ztnews")
								strNewsType=strNewsType+" and SpecialtyNewsID+',' like '%,"+SubjectID+",%'";
						}
					}
					// Appending null adds nothing, so a block without NewsType keeps only the base
					// conditions.
					sql=sql+strNewsType;
					// The loop's CategoryID option, which GetCategoryIDSql turns into the category
					// condition on the next line.
					string gCategoryID=TagVal(ProTxt,"CategoryID");


					//取二级栏目
					sql=GetCategoryIDSql(gCategoryID,CategoryID,udlnews,sql);

					//排序
					string Sort=TagVal(ProTxt,"Sort");
						
					// Sort options: input, click or datetime. Any other value, or none, sorts by
					// NewsID.
					if(Sort=="input") 
						Sort="NewsID";
					else if(Sort=="click")
						Sort="Click";
					else if(Sort=="datetime")
						Sort="InputDate";
					else Sort="NewsID";

					//排序方式
					string Order=TagVal(ProTxt,"Order");
						
					// "undesc" leaves the ORDER BY out entirely. Any other value sorts in
					// descending order.
					if(Order=="undesc") Order=null;
					else Order="order by "+Sort+" desc";

					//时间选择
					string NewsDate=TagVal(ProTxt,"NewsDate");
					// NewsDate accepts "today", a "from|to" pair or a single date. A single date
					// covers that whole day, from 00:00:00 to 23:59:59, because 86399 seconds are
					// added.
					if(NewsDate!=null)
						if(NewsDate=="today")
					{
						// The dates become SQL literals through DateTime.ToString in the current
						// culture.
						string BeginDate="'"+DateTime.Today+"'";
						string EndDate="'"+DateTime.Today.AddSeconds(86399)+"'";
						NewsDate=" and InputDate>="+BeginDate+" and InputDate<="+EndDate+"";
					}
					else
					{
						// A date that cannot be parsed makes Convert.ToDateTime throw, and nothing
						// here catches it.
						string[] arrDate=NewsDate.Split('|');
						if(arrDate.Length>1)
						{
							string BeginDate="'"+System.Convert.ToDateTime(arrDate[0])+"'";
							string EndDate="'"+System.Convert.ToDateTime(arrDate[1])+"'";
							NewsDate=" and InputDate>="+BeginDate+" and InputDate<="+EndDate+"";
						}
						else
						{
							string BeginDate="'"+System.Convert.ToDateTime(arrDate[0])+"'";
							DateTime xDate=System.Convert.ToDateTime(arrDate[0]);
							DateTime xTime=xDate.AddSeconds(86399);

							string EndDate="'"+xTime+"'";
							NewsDate=" and InputDate>="+BeginDate+" and InputDate<="+EndDate+"";
						}
					}

					// When there is no NewsDate option the value is null, and nothing is appended.
					sql=sql+NewsDate;

					//搜索关键词
					string KeyWord=TagVal(ProTxt,"KeyWord");
					
					// Adds the title keyword condition.
					sql=GetKeyWordSql(KeyWord,sql);
						

					//显示类型
					int Cols;

					// With no option, the value is 0, so the plain list branch is used.
					// Non-numeric text gives 1, which also means the plain list.
					try
					{
						Cols=System.Convert.ToInt32(TagVal(ProTxt,"Cols"));
					}
					catch
					{
						Cols=1;
					}

					//Table align
					string Align=TagVal(ProTxt,"Align");
					// Align and Width only apply to the table layout.
					if(Align==null)
						Align="Left";

					//Table Width
					string TWidth=TagVal(ProTxt,"Width");
					if(TWidth==null)
						TWidth="100%";

					//截取字符串
					int TitleNum;
					// A missing option gives 0 and non-numeric text gives -1, so titles are
					// shortened only when the value is positive.
					try
					{
						TitleNum=System.Convert.ToInt32(TagVal(ProTxt,"TitleNum"));
					}
					catch
					{
						TitleNum=-1;
					}
					// Passed to inc.FilterString together with the doubled length.
					string AddStr=TagVal(ProTxt,"AddStr");

					int DepictNum;
					try
					{
						DepictNum=System.Convert.ToInt32(TagVal(ProTxt,"DepictNum"));
					}
					catch
					{
						DepictNum=-1;
					}
					string AddDepictStr=TagVal(ProTxt,"AddDepictStr");
					
					//控制条件
					int Condition;
					// Together with Role, this inserts the Role text after every Condition-th
					// item. For example, Condition 5 inserts it after items 5 and 10.
					try
					{
						Condition=System.Convert.ToInt32(TagVal(ProTxt,"Condition"));
					}
					catch
					{
						Condition=-1;
					}
					
					//Role ...
					string Role=TagVal(ProTxt,"Role");

					string selectstr;
					// Columns are selected once for both layouts. The repeated names appear twice
					// in the SELECT list.
					string All_Col = "Title,sTitle,Author,Editer,KeyWord,Source,Click,PicDepict,PicPath,DatePath,FileName,CategoryID,NewsID,InputDate,TitleColor,sTitleColor,Content,Author,Editer,Keyword,TitleNews,ObjUrl,PicDepict,PicPath";

					// CatNews selects this page's category chain exactly and ignores the other
					// filters. The slice is chosen by Fill below.
					if(CatNews=="true")
					{
						selectstr="select "+All_Col+" from JF_News where isdel=0 and auditing=1 and CategoryID='"+SqlEscape(CategoryID)+"' "+Order+"";
						
						SqlCommand PageCommand=new SqlCommand("sp_jfnewsdata",conn.dbconn);
						PageCommand.CommandType=CommandType.StoredProcedure;	
						PageCommand.Parameters.Add("@SqlCommand","select count(NewsID) from JF_News where isdel=0 and auditing=1 and CategoryID='"+SqlEscape(CategoryID)+"'");
						PageCommand.Parameters.Add("@SqlType","ExecuteSql");
						// The total count feeds [JF:RecordCount] for the page being built.
						int RecordCount=(int)PageCommand.ExecuteScalar();

						Templet = System.Text.RegularExpressions.Regex.Replace(Templet,@"<JF:RecordCount>",RecordCount.ToString(),RegexOptions.IgnoreCase);
						Templet=System.Text.RegularExpressions.Regex.Replace(Templet,@"\[JF:RecordCount\]",RecordCount.ToString(),RegexOptions.IgnoreCase);
					}
					else
						selectstr="select top "+intNewsCount+" "+All_Col+" from JF_News "+sql+" "+Order+"";
                        
					strHTMLlist="";
					
					// PhotoNews from JF_Setup replaces [JF:PicSign] for articles whose content
					// holds an image.
					SqlCommand thePicCommand=new SqlCommand("select PhotoNews from JF_Setup",conn.dbconn);
					string JProhref=thePicCommand.ExecuteScalar().ToString();						
					
					SqlDataAdapter sAdapter = new SqlDataAdapter("sp_jfnewsdata",conn.dbconn);
					sAdapter.SelectCommand.CommandType=CommandType.StoredProcedure;	
					sAdapter.SelectCommand.Parameters.Add("@SqlCommand",selectstr);
					sAdapter.SelectCommand.Parameters.Add("@SqlType","ExecuteSql");
					DataSet CorrData = new DataSet();

					// CatNews reads rows from PageSize*(CurrentPage-1), so page 3 with size 20
					// starts at row 40. A PageSize of 0, as on index pages, means Fill returns
					// every row.
					if(CatNews=="true")
						sAdapter.Fill(CorrData,PageSize*(CurrentPage-1),PageSize,"News");
					else
						sAdapter.Fill(CorrData);
					
					// Table layout: i=0 opens the first row, and every index divisible by Cols
					// closes the row and starts a new one. For example, Cols 3 with 7 items gives
					// rows of 3, 3 and 1.
					if (Cols>1) {
						for (int i=0;i<CorrData.Tables[0].Rows.Count;i++)
						{
							// intNewsCount also caps the CatNews case, where it equals PageSize.
							// With a PageSize of 0, no item is shown.
							if (i>=intNewsCount){break;}
							DateTime InputDate=System.Convert.ToDateTime(CorrData.Tables[0].Rows[i]["InputDate"].ToString());
							string HtmlPagefp=CorrData.Tables[0].Rows[i]["DatePath"]+"/"+CorrData.Tables[0].Rows[i]["FileName"];
							string CategoryDomain=null;
							string FileExt=null;
							// One category query per row gives the item's domain, extension and
							// name.
							string[] CategoryIDArray = CorrData.Tables[0].Rows[i]["CategoryID"].ToString().Split(",".ToCharArray());
							SqlCommand Commandc=new SqlCommand("sp_jfnewsdata",conn.dbconn);
							Commandc.CommandType=CommandType.StoredProcedure;	
							Commandc.Parameters.Add("@SqlCommand","select CategoryDomain,FileExt,CategoryName from JF_Category where CategoryID='"+SqlEscape(CategoryIDArray[CategoryIDArray.Length-1])+"'");
							Commandc.Parameters.Add("@SqlType","ExecuteSql");
							SqlDataReader Rdc=Commandc.ExecuteReader();

							if(Rdc.Read())
							{
								CategoryDomain=Rdc[0].ToString();
								FileExt=Rdc[1].ToString();
								CategoryName=Rdc[2].ToString();
							}
							Rdc.Close();
							string Filepath=CategoryDomain+HtmlPagefp+"."+FileExt;

							// Title-only articles link to their ObjUrl.
							if (Boolean.Parse(CorrData.Tables[0].Rows[i]["TitleNews"].ToString()))
								Filepath=CorrData.Tables[0].Rows[i]["ObjUrl"].ToString();
							string tPage=strHTML;
							string PicDepict=CorrData.Tables[0].Rows[i]["PicDepict"].ToString();

							string jTitle=CorrData.Tables[0].Rows[i]["Title"].ToString();
							string jsTitle=CorrData.Tables[0].Rows[i]["sTitle"].ToString();
						
							// TitleNum is doubled before being passed on.
							if(TitleNum>0)
								jTitle=inc.FilterString(jTitle,TitleNum*2,true,AddStr);
							if(DepictNum>0)
								PicDepict=inc.FilterString(PicDepict,DepictNum*2,true,AddDepictStr);
							if(CorrData.Tables[0].Rows[i]["TitleColor"].ToString()!="")
								jTitle="<font color='"+CorrData.Tables[0].Rows[i]["TitleColor"].ToString()+"'>"+jTitle+"</font>";
							if(CorrData.Tables[0].Rows[i]["sTitleColor"].ToString()!="")
								jsTitle="<font color='"+CorrData.Tables[0].Rows[i]["sTitleColor"].ToString()+"'>"+jsTitle+"</font>";

							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Title>",jTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Title\]",jTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:sTitle>",jsTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:sTitle\]",jsTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Content>",CorrData.Tables[0].Rows[i]["Content"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Content\]",CorrData.Tables[0].Rows[i]["Content"].ToString(),RegexOptions.IgnoreCase);
						
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:NewsPath>",Filepath,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:NewsPath\]",Filepath,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Year\]",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Year>",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Month\]",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Month>",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Day\]",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Day>",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Hour\]",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Hour>",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Minute\]",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Minute>",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Second\]",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Second>",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Author\]",CorrData.Tables[0].Rows[i]["Author"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Author>",CorrData.Tables[0].Rows[i]["Author"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:KeyWord\]",CorrData.Tables[0].Rows[i]["KeyWord"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:KeyWord>",CorrData.Tables[0].Rows[i]["KeyWord"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Editer\]",CorrData.Tables[0].Rows[i]["Editer"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Editer>",CorrData.Tables[0].Rows[i]["Editer"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:CategoryName\]",CategoryName,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:CategoryName>",CategoryName,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:CategoryPath\]",CategoryDomain,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:CategoryPath>",CategoryDomain,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Depict\]",PicDepict,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Depict>",PicDepict,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicPath\]",CorrData.Tables[0].Rows[i]["PicPath"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicPath>",CorrData.Tables[0].Rows[i]["PicPath"].ToString(),RegexOptions.IgnoreCase);
							// Content containing "<img" or type="image" in any case fills
							// [JF:PicSign] with the PhotoNews value. Otherwise the tag is removed.
							if (CorrData.Tables[0].Rows[i]["Content"].ToString().ToLower().IndexOf("<img") != -1 || CorrData.Tables[0].Rows[i]["Content"].ToString().ToLower().IndexOf("type=\"image\"") != -1)
							{
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicSign\]",JProhref,RegexOptions.IgnoreCase);
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicSign>",JProhref,RegexOptions.IgnoreCase);
							}
							else
							{
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicSign\]","",RegexOptions.IgnoreCase);
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicSign>","",RegexOptions.IgnoreCase);
							}
							
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Click\]",CorrData.Tables[0].Rows[i]["Click"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Click>",CorrData.Tables[0].Rows[i]["Click"].ToString(),RegexOptions.IgnoreCase);
				
							// Every item sits in its own cell, and the table wrapper below closes
							// the last row.
							if (i%Cols==0 && i!=0){strHTMLlist=strHTMLlist+"</tr>\n<tr><td>"+tPage+"</td>";}
							else if (i==0) strHTMLlist=strHTMLlist+"<tr><td>"+tPage+"</td>";
							else strHTMLlist=strHTMLlist+"<td>"+tPage+"</td>";

							// Role is inserted between cells as it stands.
							if (Condition>0 && ((i+1)%Condition==0)) strHTMLlist+=Role;
						}
					
						strHTMLlist="<TABLE border=0 cellPadding=0 cellSpacing=0 align='"+Align+"' width='"+TWidth+"'>"+strHTMLlist+"</tr></table>";
					}
					else
					{
						// Plain layout: items are concatenated with no wrapper, using the same
						// per-item substitutions as the table layout.
						for (int i=0;i<CorrData.Tables[0].Rows.Count;i++){
							if (i>=intNewsCount)
							{
								break;
							}
							
							DateTime InputDate=System.Convert.ToDateTime(CorrData.Tables[0].Rows[i]["InputDate"].ToString());
							string HtmlPagefp=CorrData.Tables[0].Rows[i]["DatePath"]+"/"+CorrData.Tables[0].Rows[i]["FileName"];
							string CategoryDomain=null;
							string FileExt=null;
							string[] CategoryIDArray = CorrData.Tables[0].Rows[i]["CategoryID"].ToString().Split(",".ToCharArray());
							SqlCommand Commandc=new SqlCommand("sp_jfnewsdata",conn.dbconn);
							Commandc.CommandType=CommandType.StoredProcedure;	
							Commandc.Parameters.Add("@SqlCommand","select CategoryDomain,FileExt,CategoryName from JF_Category where CategoryID='"+SqlEscape(CategoryIDArray[CategoryIDArray.Length-1])+"'");
							Commandc.Parameters.Add("@SqlType","ExecuteSql");
							SqlDataReader Rdc=Commandc.ExecuteReader();
							if(Rdc.Read())
							{
								CategoryDomain=Rdc[0].ToString();
								FileExt=Rdc[1].ToString();
								CategoryName=Rdc[2].ToString();
							}
							Rdc.Close();
							string Filepath=CategoryDomain+HtmlPagefp+"."+FileExt;

							if (Boolean.Parse(CorrData.Tables[0].Rows[i]["TitleNews"].ToString()))
								Filepath=CorrData.Tables[0].Rows[i]["ObjUrl"].ToString();
							string tPage=strHTML;
							
							string PicDepict=CorrData.Tables[0].Rows[i]["PicDepict"].ToString();
							string jTitle=CorrData.Tables[0].Rows[i]["Title"].ToString();
							string jsTitle=CorrData.Tables[0].Rows[i]["sTitle"].ToString();
						
							if(TitleNum>0)
								jTitle=inc.FilterString(jTitle,TitleNum*2,true,AddStr);
							if(DepictNum>0)
								PicDepict=inc.FilterString(PicDepict,DepictNum*2,true,AddDepictStr);
							if(CorrData.Tables[0].Rows[i]["TitleColor"].ToString()!="")
								jTitle="<font color='"+CorrData.Tables[0].Rows[i]["TitleColor"].ToString()+"'>"+jTitle+"</font>";
							if(CorrData.Tables[0].Rows[i]["sTitleColor"].ToString()!="")
								jsTitle="<font color='"+CorrData.Tables[0].Rows[i]["sTitleColor"].ToString()+"'>"+jsTitle+"</font>";

							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Title>",jTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Title\]",jTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:sTitle>",jsTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:sTitle\]",jsTitle,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Content>",CorrData.Tables[0].Rows[i]["Content"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Content\]",CorrData.Tables[0].Rows[i]["Content"].ToString(),RegexOptions.IgnoreCase);
						
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:NewsPath>",Filepath,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:NewsPath\]",Filepath,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Year\]",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Year>",InputDate.Year.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Month\]",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Month>",InputDate.Month.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Day\]",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Day>",InputDate.Day.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Hour\]",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Hour>",InputDate.Hour.ToString("00"),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Minute\]",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Minute>",InputDate.Minute.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Second\]",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Second>",InputDate.Second.ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Author\]",CorrData.Tables[0].Rows[i]["Author"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Author>",CorrData.Tables[0].Rows[i]["Author"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:KeyWord\]",CorrData.Tables[0].Rows[i]["KeyWord"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:KeyWord>",CorrData.Tables[0].Rows[i]["KeyWord"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Editer\]",CorrData.Tables[0].Rows[i]["Editer"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Editer>",CorrData.Tables[0].Rows[i]["Editer"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:CategoryName\]",CategoryName,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:CategoryName>",CategoryName,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:CategoryPath\]",CategoryDomain,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:CategoryPath>",CategoryDomain,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Depict\]",PicDepict,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Depict>",PicDepict,RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicPath\]",CorrData.Tables[0].Rows[i]["PicPath"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicPath>",CorrData.Tables[0].Rows[i]["PicPath"].ToString(),RegexOptions.IgnoreCase);
							if (CorrData.Tables[0].Rows[i]["Content"].ToString().ToLower().IndexOf("<img") != -1 || CorrData.Tables[0].Rows[i]["Content"].ToString().ToLower().IndexOf("type=\"image\"") != -1)
							{
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicSign\]",JProhref,RegexOptions.IgnoreCase);
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicSign>",JProhref,RegexOptions.IgnoreCase);
							}
							else
							{
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:PicSign\]","",RegexOptions.IgnoreCase);
								tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:PicSign>","",RegexOptions.IgnoreCase);
							}
							
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"\[JF:Click\]",CorrData.Tables[0].Rows[i]["Click"].ToString(),RegexOptions.IgnoreCase);
							tPage=System.Text.RegularExpressions.Regex.Replace(tPage,@"<JF:Click>",CorrData.Tables[0].Rows[i]["Click"].ToString(),RegexOptions.IgnoreCase);
				
							strHTMLlist+=tPage;
							
							if (Condition>0 && ((i+1)%Condition==0)) strHTMLlist+=Role;
						}
					}
					// Every identical copy of the block text is replaced by the output of the
					// first one.
					Templet=Templet.Replace(PageTag,strHTMLlist);
					strHTMLlist=null;
				}
				
			}
			
			return Templet;
		}

		/// <summary>
		/// Replaces the last [JF:Review]...[/JF:Review] block with a POST form to add_review.aspx
		/// on the current host. The block's inner markup goes inside the form, together with a
		/// hidden NewsID field. An empty template is returned unchanged.
		/// </summary>
		public string Review(string NewsTemplet,string NewsID)
		{
			if(NewsTemplet.Length != 0)
			{
				String ProTxt="";
				String ReviewTag="";

				// Only the bracket form is recognised here. The loop keeps only the last block.
				Regex PageReg = new Regex(@"\[JF:Review\](?<text>[\s\S]*?)\[/JF:Review\]",RegexOptions.IgnoreCase | RegexOptions.Compiled);

				for (Match regPageNext=PageReg.Match(NewsTemplet); regPageNext.Success;regPageNext=regPageNext.NextMatch()) 
				{
					ProTxt=regPageNext.Groups[0].Value.ToString();
					ReviewTag=regPageNext.Groups["text"].ToString();
				}

				string reviewpath="http://"+HttpContext.Current.Request.Url.Host+HttpContext.Current.Request.ApplicationPath+"/add_review.aspx";
				string ReviewList="<!--Review Start-->\n<form name='PostReview' method='post' action='"+reviewpath+"'>\n<input type=hidden Name=NewsID value='"+NewsID+"'>\n"+ReviewTag+"\n</form><!--Review End-->";
				// Without a block, ProTxt stays empty and nothing is replaced.
				if(ProTxt!="")
					NewsTemplet=NewsTemplet.Replace(ProTxt,ReviewList);
			}
			return NewsTemplet;
		}

		/// <summary>
		/// Renders one page of reviews for an article, newest first, by repeating the ProTxt markup
		/// for each review. It returns null when the page has no reviews, and it expects an open
		/// connection.
		/// </summary>
		public string ReviewTag(string NewsID,string Title,string NewsPath,string ProTxt,int PageSize,int CurrentPage)
		{
			string thecommand="select * from JF_Review where NewsID='"+SqlEscape(NewsID)+"' order by ReviewID desc";
			string ReviewTag=null;
		
			DataSet CorrData=new DataSet();
			SqlDataAdapter sAdapter = new SqlDataAdapter("sp_jfnewsdata",conn.dbconn);
			sAdapter.SelectCommand.CommandType=CommandType.StoredProcedure;	
			sAdapter.SelectCommand.Parameters.Add("@SqlCommand",thecommand);
			sAdapter.SelectCommand.Parameters.Add("@SqlType","ExecuteSql");
			// Skips PageSize*(CurrentPage-1) rows and takes PageSize of them. For example, page 3
			// with size 10 gives reviews 21 to 30, and a PageSize of 0 gives all reviews.
			sAdapter.Fill(CorrData,PageSize*(CurrentPage-1),PageSize,"Review");

			for (int i=0;i<CorrData.Tables[0].Rows.Count;i++)
			{					
				string CorrTxt=ProTxt;
				DateTime InputDate=System.Convert.ToDateTime(CorrData.Tables[0].Rows[i]["InputDate"].ToString());
				// Plain, case-sensitive string replacements, unlike the regex replacements used
				// elsewhere, so the tags must match this spelling exactly.
				CorrTxt = CorrTxt.Replace(@"[JF:Year]",InputDate.Year.ToString());
				CorrTxt = CorrTxt.Replace(@"<JF:Year>",InputDate.Year.ToString());
				CorrTxt = CorrTxt.Replace(@"[JF:Month]",InputDate.Month.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"<JF:Month>",InputDate.Month.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"[JF:Day]",InputDate.Day.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"<JF:Day>",InputDate.Day.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"[JF:Hour]",InputDate.Hour.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"<JF:Hour>",InputDate.Hour.ToString("00"));
				CorrTxt = CorrTxt.Replace(@"[JF:Minute]",InputDate.Minute.ToString());
				CorrTxt = CorrTxt.Replace(@"<JF:Minute>",InputDate.Minute.ToString());
				CorrTxt = CorrTxt.Replace(@"[JF:Second]",InputDate.Second.ToString());
				CorrTxt = CorrTxt.Replace(@"<JF:Second>",InputDate.Second.ToString());
				CorrTxt = CorrTxt.Replace(@"<JF:Second>",InputDate.Second.ToString());

				// Name and text are HTML-encoded, so markup in a review is shown as text.
				string ReviewName=HttpUtility.HtmlEncode(CorrData.Tables[0].Rows[i]["ReviewName"].ToString());
				string ReviewContent=HttpUtility.HtmlEncode(CorrData.Tables[0].Rows[i]["ReviewContent"].ToString());
				CorrTxt = CorrTxt.Replace(@"<JF:ReviewName>",ReviewName);
				CorrTxt = CorrTxt.Replace(@"[JF:ReviewName]",ReviewName);
				CorrTxt = CorrTxt.Replace(@"<JF:Content>",ReviewContent);
				CorrTxt = CorrTxt.Replace(@"[JF:Content]",ReviewContent);

				string FromIP=CorrData.Tables[0].Rows[i]["FromIP"].ToString();
				// Masks the last part of the address after its final '.' or ':'. For example,
				// a.b.c.d becomes a.b.c.*, and an address with neither character is shown as it
				// is.
				int IPEnd=FromIP.LastIndexOfAny(new char[]{'.',':'});
				if(IPEnd!=-1)
					FromIP=FromIP.Substring(0,IPEnd+1)+"*";
				
				CorrTxt = CorrTxt.Replace(@"<JF:ReviewIP>",FromIP);
				CorrTxt = CorrTxt.Replace(@"[JF:ReviewIP]",FromIP);
				CorrTxt = CorrTxt.Replace(@"<JF:Title>",Title);
				CorrTxt = CorrTxt.Replace(@"[JF:Title]",Title);
				CorrTxt = CorrTxt.Replace(@"<JF:NewsPath>",NewsPath);
				CorrTxt = CorrTxt.Replace(@"[JF:NewsPath]",NewsPath);
				// Concatenation onto a null string starts from empty, so the first review needs no
				// special case.
				ReviewTag=ReviewTag+CorrTxt;
			}
			return ReviewTag;
		}

		/// <summary>
		/// Regenerates the article pages for each comma-separated id through CreateNews, which
		/// opens and closes the connection per id.
		/// </summary>
		void Rewrite(string delid)
		{
			string[] strDelID=Regex.Split(delid,",");
			for(int  i=0;i<strDelID.Length;i++)
				CreateNews(strDelID[i]);
		}

		/// <summary>
		/// Reads a value from a comma-separated option string such as NewsCount=5,Sort=click. It
		/// returns the lowercased value of the first option whose name contains TagName in any
		/// case, or null when none does.
		/// </summary>
		public string TagVal(string Tag,string TagName)
		{
			string returnVal=null;
			
			// Values cannot contain commas, because the commas separate the options.
			string[] strTag=Tag.Split(',');

			for(int i=0;i<strTag.Length;i++)
			{
				Regex reg_key = new Regex(@"(?<Keyword>\w+)\s*=\s*(?<Value>.*)",RegexOptions.IgnoreCase | RegexOptions.Compiled);
				for (Match regNext_key=reg_key.Match(strTag[i]); regNext_key.Success;regNext_key=regNext_key.NextMatch()) 
				{
					// This is a substring test on the name. For example, TagName "Count" would
					// also find ReviewCount or NewsCount.
					if(regNext_key.Groups["Keyword"].ToString().ToLower().IndexOf(TagName.ToLower())!=-1)					
						return regNext_key.Groups["Value"].ToString().ToLower();
				}

			}
			return returnVal;
		}

		//转义SQL字符串
		static string SqlEscape(string value)
		{
			// Doubles single quotes so that a value can be placed inside a quoted SQL literal, for
			// example it's becomes it''s. Null becomes an empty string.
			if(value==null)
				return "";
			return value.Replace("'","''");
		}
	}
}
