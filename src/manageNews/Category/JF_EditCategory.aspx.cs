/*
 * Adds a new category row to JF_Category or edits an existing one, depending on whether the
 * CategoryID query value is "0". On the first request Page_Load either prepares an empty add form
 * or loads the row into the controls. Either way it fills the parent dropdown with an indented
 * category tree. On postback Page_Load runs before the control and click events, so it first packs
 * the form into the g_ fields and the pipe-delimited CategorySet, and add_Click and modify_Click
 * then write those values. Changing the parent or the path recomputes the physical directory, the
 * domain and both navigation strings through ParentID_SelectedIndexChanged and CreateNva.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

namespace SelnoVex.manageNews.Category
{
	public class JF_EditCategory : System.Web.UI.Page
	{
		/// <summary>
		/// Filtered query-string id; "0" selects add mode, and any other value is the row that is
		/// loaded and then updated by modify_Click.
		/// </summary>
		public string CategoryID;
		protected System.Web.UI.WebControls.Button add;
		protected System.Web.UI.WebControls.Button modify;
		/// <summary>
		/// Snapshot of the form that Page_Load takes only on postback; the click handlers read
		/// these fields, not the controls, so they are filled only after the postback branch has
		/// run.
		/// </summary>
		public string g_CategoryName,g_CategoryPath,g_FileExt,g_CategoryIndexTemplet,g_CategorySubPageTemplet,g_NewsTemplet,g_CategoryDir,g_CategoryDomain,g_PageSize,g_ParentID,g_CategoryNavigation,g_NewsNavigation;
		public bool g_AutoUpdate;
		/// <summary>
		/// Starts null and is built by appending; in C# null plus a string gives just the string,
		/// so the first append yields e.g. "120|". The field order is
		/// width|height|review|index|date text|file text|date pos|file pos|, and the load code
		/// splits it back in the same order.
		/// </summary>
		public string CategorySet=null;

		protected System.Web.UI.HtmlControls.HtmlForm Form1;


		/// <summary>
		/// Handlers open this connection themselves and close it when finished; dbconn is the
		/// SqlConnection the commands use.
		/// </summary>
		protected inc conn=new inc();

protected System.Web.UI.WebControls.TextBox CategoryPath;
protected System.Web.UI.WebControls.TextBox FileExt;
protected System.Web.UI.WebControls.TextBox CategoryIndexTemplet;
protected System.Web.UI.WebControls.TextBox CategorySubPageTemplet;
protected System.Web.UI.WebControls.TextBox NewsTemplet;
protected System.Web.UI.WebControls.TextBox CategoryDir;
protected System.Web.UI.WebControls.TextBox CategoryDomain;
protected System.Web.UI.WebControls.TextBox PageSize;
protected System.Web.UI.WebControls.DropDownList ParentID;
protected System.Web.UI.WebControls.TextBox CatNavigation;
protected System.Web.UI.WebControls.TextBox NewsNavigation;
protected System.Web.UI.WebControls.CheckBox AutoUpdate;

protected System.Web.UI.WebControls.TextBox CategoryName;
protected System.Web.UI.WebControls.TextBox ThumbWidth;
protected System.Web.UI.WebControls.TextBox ThumbHeight;
protected System.Web.UI.WebControls.CheckBox MarkReview;
protected System.Web.UI.WebControls.CheckBox MarkIndex;
protected System.Web.UI.WebControls.TextBox DateNameInd;
protected System.Web.UI.WebControls.TextBox FileNameInd;
protected System.Web.UI.WebControls.DropDownList DateNameInd_Pos;
protected System.Web.UI.WebControls.TextBox Textbox2;
protected System.Web.UI.WebControls.TextBox TextBox4;
protected System.Web.UI.WebControls.TextBox TextBox5;
protected System.Web.UI.WebControls.DropDownList FileNameInd_Pos;
protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator2;
protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator3;
protected System.Web.UI.WebControls.RegularExpressionValidator h;
protected System.Web.UI.WebControls.RegularExpressionValidator w;
protected System.Web.UI.WebControls.RequiredFieldValidator cn;
protected System.Web.UI.WebControls.RequiredFieldValidator cp;
protected System.Web.UI.WebControls.RequiredFieldValidator fe;
protected System.Web.UI.WebControls.RequiredFieldValidator pid;
protected System.Web.UI.WebControls.RequiredFieldValidator ps;
protected System.Web.UI.WebControls.RequiredFieldValidator cd;
protected System.Web.UI.WebControls.RequiredFieldValidator cdir;
protected System.Web.UI.WebControls.RegularExpressionValidator chkps;
protected System.Web.UI.WebControls.CheckBox UpdateSubCategory;
protected System.Web.UI.WebControls.CustomValidator checkdir;
/// <summary>
/// Used by add_Click to create the new category folder before any row is inserted.
/// </summary>
ProCreate chkDir = new ProCreate();

		private void Page_Load(object sender, System.EventArgs e)
		{			
			// 在此处放置用户代码以初始化页面

			conn.open();

			// The comparisons below test against the string "0", so this value must stay a string
			// rather than be parsed.
			CategoryID=inc.FilterSql(Request.QueryString ["CategoryID"],false,false);		

			// Ordering by CategoryRoot and then orders keeps each tree's rows together, so the
			// dropdown built below reads as an outline.
			string strsql="select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category order by CategoryRoot desc,orders";

			if(!Page.IsPostBack)
			{
				string pid="";

				if(CategoryID!="0")
				{
					inc.ChkPermission("category|modify");

					try
					{
						add.Visible=false;
						// The client-side Modify() can return false to stop the postback before
						// modify_Click runs.
						modify.Attributes["onclick"]="javascript:return Modify();";
						string strSql="select CategoryName,CategoryPath,FileExt,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,PageSize,CategoryDir,CategoryDomain,CategorySet,CategoryParent,CategoryNavigation,NewsNavigation,AutoUpdate from JF_Category where CategoryID=@CategoryID";
						SqlCommand cmd=new SqlCommand(strSql,conn.dbconn);
						cmd.Parameters.Add("@CategoryID",CategoryID);
						SqlDataReader dr=cmd.ExecuteReader();

						if(dr.Read())
						{	
							string[] ParentIDArray = Regex.Split(dr.GetValue(2).ToString(),",");
							pid=ParentIDArray[ParentIDArray.Length-1];

							CategoryName.Text=dr[0].ToString();
							CategoryPath.Text=dr[1].ToString();
							// Path and directory are fixed while editing; the update in
							// modify_Click never writes CategoryPath.
							CategoryPath.Enabled  = false;
							CategoryDir.Enabled = false;
							FileExt.Text=dr[2].ToString();
							CategoryIndexTemplet.Text=dr[3].ToString();
							CategorySubPageTemplet.Text=dr[4].ToString();
							NewsTemplet.Text=dr[5].ToString();
							PageSize.Text=dr[6].ToString();
							CategoryDir.Text=dr[7].ToString();
							CategoryDomain.Text=dr[8].ToString();
							
							// Needs at least eight fields; fewer makes the indexing below throw,
							// which the catch turns into a redirect to the error page.
							string orgsetting = dr[9].ToString();
							string[] set = orgsetting.Split('|');

							ThumbWidth.Text = set[0];
							ThumbHeight.Text = set[1];

							if(set[2]=="0") MarkReview.Checked = false;
							else MarkReview.Checked = true;

							if(set[3]=="0") MarkIndex.Checked = false;
							else MarkIndex.Checked = true;

							DateNameInd.Text = set[4];
							FileNameInd.Text = set[5];

							// Only the value "2" moves a position dropdown to its second item;
							// anything else keeps the default selection.
							if(set[6]=="2") DateNameInd_Pos.SelectedIndex = 1;
							if(set[7]=="2") FileNameInd_Pos.SelectedIndex = 1;

							// The parent cannot change while editing, and modify_Click does not
							// write CategoryParent.
							ParentID.Enabled=false;

							// CategoryParent is a comma list of ancestor ids from the root down,
							// so the last element is the direct parent: "3,7" gives "7", and "0"
							// gives the top-level item. This assignment overrides the earlier one
							// to pid.
							string[] ParentList = Regex.Split(dr[10].ToString(),",");
							pid=ParentList[ParentList.Length-1];

							CatNavigation.Text=dr["CategoryNavigation"].ToString();
							NewsNavigation.Text=dr["NewsNavigation"].ToString();
							// A bit column reads as "True" or "False", which bool.Parse accepts;
							// any other text throws and is caught below.
							AutoUpdate.Checked=bool.Parse(dr["AutoUpdate"].ToString());
						}
						else
						{
							// No row for this id sends the user to the shared error page with the
							// current URL to return to.
							Response.Redirect("../include/error.aspx?err_depict=栏目不存在&err_code=&err_url="+Server.UrlEncode(Request.RawUrl)+"");
						}
						dr.Close();
					}
					catch(Exception err)
					{
						// Message and stack trace are URL-encoded because they travel as query
						// values.
						Response.Redirect("../include/error.aspx?err_depict="+Server.UrlEncode(err.Message)+"&err_code="+Server.UrlEncode(err.StackTrace)+"&err_url="+Server.UrlEncode(Request.RawUrl)+"");
					}
					// Excludes the edited category, so it is not offered as a parent choice.
					strsql="select CategoryID,CompriseCategoryCount,CategoryName,CategoryParent from JF_Category where CategoryID<>@CategoryID order by CategoryRoot desc,orders";
				}
				else
				{
					inc.ChkPermission("category|add");
					modify.Visible=false;
					// Add-mode defaults; picking a parent or typing a path replaces both through
					// ParentID_SelectedIndexChanged.
					CategoryDomain.Text=Request.Url.Host;
					CategoryDir.Text=Request.PhysicalApplicationPath;
				}
						
				// The parameter is added only in edit mode because only the edit query contains
				// @CategoryID.
				SqlDataAdapter myda=new SqlDataAdapter(strsql,conn.dbconn);
				if(CategoryID!="0")
					myda.SelectCommand.Parameters.Add("@CategoryID",CategoryID);
				DataSet ds=new DataSet();
				myda.Fill(ds);

				int count = ds.Tables[0].Rows.Count;

				ParentID.Items.Add(new ListItem("一级类别","0"));
				for(int i=0;i<count;i++)
				{
					string pre="";
					// Indents by depth: a CompriseCategoryCount of 2 gives "----" before the name.
					for(int j=0;j<Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCategoryCount"]);j++)
					{
						pre += "--";
					}
					ParentID.Items.Add(new ListItem(pre+ds.Tables[0].Rows[i]["CategoryName"].ToString(),ds.Tables[0].Rows[i]["CategoryID"].ToString()));
				}
				// In add mode pid is empty, so no item matches and IndexOf returns -1, leaving
				// nothing explicitly selected.
				ParentID.SelectedIndex=ParentID.Items.IndexOf(ParentID.Items.FindByValue(""+ pid +""));
			}
			else
			{
				//处理缩略图
				try
				{
					// Blank width and height fall back to 120 and 90.
					if(ThumbWidth.Text=="")
						CategorySet += "120|";
					else
						CategorySet += ThumbWidth.Text + "|";
				
					if(ThumbHeight.Text=="")
						CategorySet += "90|";
					else
						CategorySet += ThumbHeight.Text + "|";

					if(MarkReview.Checked)
						CategorySet += "1|";
					else
						CategorySet += "0|";

					if(MarkIndex.Checked)
						CategorySet += "1|";
					else
						CategorySet += "0|";

					// Pipes are stripped from free text so that it cannot add fields and shift the
					// split on the next load.
					CategorySet += DateNameInd.Text.Replace("|","") + "|";
					CategorySet += FileNameInd.Text.Replace("|","") + "|";
						CategorySet += DateNameInd_Pos.SelectedValue.ToString() + "|";
						CategorySet += FileNameInd_Pos.SelectedValue.ToString() + "|";

				    // Copied here because Load runs before the click events that consume these
				    // values.
				    g_CategoryName=CategoryName.Text.ToString();
					g_CategoryPath=CategoryPath.Text.ToString();
					g_FileExt=FileExt.Text.ToString();
					g_CategoryIndexTemplet=CategoryIndexTemplet.Text.ToString();
					g_CategorySubPageTemplet=CategorySubPageTemplet.Text.ToString();
					g_NewsTemplet=NewsTemplet.Text.ToString();
					g_CategoryDir=CategoryDir.Text.ToString();
					g_CategoryDomain=CategoryDomain.Text.ToString();
					g_PageSize=PageSize.Text.ToString();
					g_ParentID=ParentID.SelectedValue;
					g_CategoryNavigation=CatNavigation.Text;
					g_NewsNavigation=NewsNavigation.Text;
					g_AutoUpdate=AutoUpdate.Checked;
				}
				catch(Exception err)
				{
					inc.Err(err);
				}								
			}			
			conn.close();
		}


		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Events must be wired by InitializeComponent before base.OnInit so that Load and the
		/// control events reach these handlers.
		/// </summary>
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
			this.add.Click += new System.EventHandler(this.add_Click);
			this.modify.Click += new System.EventHandler(this.modify_Click);
			this.ParentID.SelectedIndexChanged += new System.EventHandler(this.ParentID_SelectedIndexChanged);
			this.CategoryPath.TextChanged += new System.EventHandler(this.CategoryPath_TextChanged);
			this.checkdir.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(this.checkdir_ServerValidate);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Recomputes the directory and domain for the new path, then rebuilds the navigation; the
		/// parent handler already calls CreateNva itself.
		/// </summary>
		private void CategoryPath_TextChanged(object sender, System.EventArgs e)
		{
			ParentID_SelectedIndexChanged(null,null);
			CreateNva("cn");
		}

		/// <summary>
		/// Both checks run, and when both fail the second message replaces the first. The hidden
		/// required validator keeps only this message visible. The strings are joined without a
		/// separator, so CategoryDir must end in a backslash: "D:\site\" plus "news" tests
		/// "D:\site\news".
		/// </summary>
		private void checkdir_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			args.IsValid=true;
			if(!Directory.Exists(CategoryDir.Text.ToString()))
			{
				args.IsValid=false;
				cdir.Visible=false;
				checkdir.Text="目录不存在，请重新填写物理目录";
			}
			if(Directory.Exists(CategoryDir.Text+CategoryPath.Text))
			{
				args.IsValid=false;
				cdir.Visible=false;
				checkdir.Text="目录名已存在，请重新填写目录名";
			}
		}
				
		/// <summary>
		/// Builds two HTML breadcrumbs starting from the home link. left, for category pages, ends
		/// with the plain category name. leftb, for article pages, ends with a link to the category
		/// followed by a fixed text. Both strings are written to the textboxes, and otype "cn"
		/// chooses which one is returned.
		/// </summary>
		public string CreateNva(string otype)
		{
			string left="<a href='/' target=_blank>首页</a> >> ";
			string leftb="<a href='/' target=_blank>首页</a> >> ";
			if(ParentID.SelectedValue=="0")
			{
				leftb=leftb +"<a href='"+ CategoryDomain.Text +"' target=_blank>"+ CategoryName.Text +"</a> >> 正文";
				left += CategoryName.Text;
			}
			else
			{
				// st becomes the full ancestor list plus the chosen parent. With parent 7 whose
				// CategoryParent is "3", st is "3,7", and the result is Home >> link 3 >> link 7
				// >> name.
				string st="";
				conn.open();
				SqlCommand cmdpid=new SqlCommand("select CategoryParent from JF_Category where CategoryID=@CategoryID",conn.dbconn);
				cmdpid.Parameters.Add("@CategoryID",ParentID.SelectedValue);
				// A parent ancestor list of "0" means the parent is top-level, so the list is just
				// the parent id.
				if(cmdpid.ExecuteScalar().ToString()!="0")
					st=cmdpid.ExecuteScalar().ToString()+","+ParentID.SelectedValue;
				else
					st=ParentID.SelectedValue;
				string[] StringArray = Regex.Split(st,",");
				for(int i=0;i<StringArray.Length;i++)
				{
					SqlCommand cmd=new SqlCommand("select CategoryName,CategoryDomain from JF_Category where CategoryID=@CategoryID",conn.dbconn);
					cmd.Parameters.Add("@CategoryID",StringArray[i]);
					SqlDataReader dr=cmd.ExecuteReader();
					if(dr.Read())
					{
						if(i==StringArray.Length)
						{
							left=left +"<a href='"+ dr[1].ToString() +"' target=_blank>"+ dr[0].ToString() +"</a>";
							leftb=leftb +"<a href='"+ dr[1].ToString() +"' target=_blank>"+ dr[0].ToString() +"</a>";
						}
						else
						{
							left=left +"<a href='"+ dr[1].ToString() +"' target=_blank>"+ dr[0].ToString() +"</a> >> ";
							leftb=leftb +"<a href='"+ dr[1].ToString() +"' target=_blank>"+ dr[0].ToString() +"</a> >> ";
						}
					}
					dr.Close();
				}
				conn.close();
				left += CategoryName.Text;
				if(StringArray.Length==0) 	leftb = leftb +"正文";
				else leftb=leftb +"<a href='"+ CategoryDomain.Text +"' target=_blank>"+ CategoryName.Text +"</a> >> 正文";
			}
			// Overwrites whatever the user typed in both navigation boxes.
			CatNavigation.Text = left;
			NewsNavigation.Text = leftb;
			if(otype=="cn") 	return left;
			else return leftb;
		}

		/// <summary>
		/// Derives the folder and the URL from the chosen parent and then rebuilds the navigation.
		/// </summary>
		private void ParentID_SelectedIndexChanged(object sender, System.EventArgs e)
		{			
			try
			{
				if(ParentID.SelectedValue =="0")
				{
					if(CategoryPath.Text!="")
						CategoryDomain.Text=Request.Url.ToString().Substring(0,Request.Url.ToString().IndexOf("/",8)+1)+CategoryPath.Text+"/";
					else
						CategoryDomain.Text=Request.Url.ToString().Substring(0,Request.Url.ToString().IndexOf("/",8)+1)+"/";
					CategoryDir.Text=Request.PhysicalApplicationPath;
				}
				else
				{
					conn.open();
					SqlCommand cmd=new SqlCommand("select CategoryDir,CategoryPath,CategoryDomain from JF_Category where CategoryID=@CategoryID",conn.dbconn);
					cmd.Parameters.Add("@CategoryID",ParentID.SelectedValue);
					SqlDataReader dr=cmd.ExecuteReader();
					if(dr.Read())
					{
						// A child lives inside its parent's folder: parent dir "D:\site\" with
						// parent path "news" gives "D:\site\news\". The domain is the parent
						// domain plus this path.
						CategoryDir.Text=dr[0].ToString()+dr[1].ToString()+"\\";
						CategoryDomain.Text=dr[2].ToString()+CategoryPath.Text+"/";
					}
					dr.Close();
					conn.close();
				}	
			}
			catch(Exception err)
			{
				Response.Redirect("../include/error.aspx?err_depict="+Server.UrlEncode(err.Message)+"&err_code="+Server.UrlEncode(err.StackTrace)+"&err_url="+Server.UrlEncode(Request.RawUrl)+"");
			}

			CreateNva("cn");
		}


		/// <summary>
		/// Page.IsValid includes the checkdir result, so nothing is created when the base directory
		/// is missing or the target folder exists. The folder is created before any database work.
		/// </summary>
		private void add_Click(object sender, System.EventArgs e)
		{				
			inc.ChkPermission("category|add");
			if(!Page.IsValid) return;

			try
			{
				chkDir.CreateDir(g_CategoryDir+g_CategoryPath);

				conn.open();
				string strSql;
				int CategoryRoot,Orders;
				string CategoryParentList="";
				int ComCatCount=0;

				// MAX over an empty table returns DBNull, so the int cast throws and the catch
				// starts at 1; the same applies to Orders.
				string MySql="select max(CategoryRoot) from JF_Category";
				SqlCommand MyCmd=new SqlCommand(MySql,conn.dbconn);
				try
				{	
					CategoryRoot=(int)MyCmd.ExecuteScalar()+1;
				}
				catch
				{
					CategoryRoot = 1;
				}

				string MySql1="select max(Orders) from JF_Category";
				SqlCommand MyCmd1 =new SqlCommand(MySql1,conn.dbconn);
				try
				{
					Orders = (int)MyCmd1.ExecuteScalar()+1;
				}
				catch
				{
					Orders = 1;
				}
				// A top-level row gets a fresh CategoryRoot, Orders 0 and depth 0.
				if(g_ParentID=="0")
				{
					strSql="insert into JF_Category(CategoryName,CategoryRoot,CategoryParent,Orders,CompriseCategoryCount,SubCategoryCount,CategoryPath,FileExt,CategorySet,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,CategoryDir,CategoryDomain,PageSize,CategoryNavigation,NewsNavigation,AutoUpdate,CategoryDate)values(@CategoryName,@CategoryRoot,@CategoryParent,0,0,0,@CategoryPath,@FileExt,@CategorySet,@CategoryIndexTemplet,@CategorySubPageTemplet,@NewsTemplet,@CategoryDir,@CategoryDomain,@PageSize,@CategoryNavigation,@NewsNavigation,@AutoUpdate,@CategoryDate)";
					SqlCommand cmd=new SqlCommand(strSql,conn.dbconn);
					cmd.Parameters.Add("@CategoryName",g_CategoryName);
					cmd.Parameters.Add("@CategoryRoot",CategoryRoot);
					cmd.Parameters.Add("@CategoryParent",g_ParentID);
					cmd.Parameters.Add("@CategoryPath",g_CategoryPath);
					cmd.Parameters.Add("@FileExt",g_FileExt);
					cmd.Parameters.Add("@CategorySet",CategorySet);
					cmd.Parameters.Add("@CategoryIndexTemplet",g_CategoryIndexTemplet);
					cmd.Parameters.Add("@CategorySubPageTemplet",g_CategorySubPageTemplet);
					cmd.Parameters.Add("@NewsTemplet",g_NewsTemplet);
					cmd.Parameters.Add("@CategoryDir",g_CategoryDir);
					cmd.Parameters.Add("@CategoryDomain",g_CategoryDomain);
					cmd.Parameters.Add("@PageSize",g_PageSize);
					cmd.Parameters.Add("@CategoryNavigation",g_CategoryNavigation);
					cmd.Parameters.Add("@NewsNavigation",g_NewsNavigation);
					cmd.Parameters.Add("@AutoUpdate",g_AutoUpdate);
					cmd.Parameters.Add("@CategoryDate",DateTime.Now);
					cmd.ExecuteNonQuery();
				}
				else
				{
					// 查询父目录信息
					string parStr = "Select CategoryRoot,CategoryParent,CompriseCategoryCount,Orders from JF_Category where CategoryID=@pid";
					SqlCommand parCmd = new SqlCommand(parStr,conn.dbconn);
					parCmd.Parameters.Add("@pid",g_ParentID);
					SqlDataReader parDr=parCmd.ExecuteReader();
					// If the parent row is missing, neither branch runs and the insert still uses
					// the global root and Orders computed above with an empty ancestor list.
					if(parDr.Read())
					{
						// The parent is itself top-level, so its id alone is the new ancestor
						// list. Orders stays at the global max plus one.
						if(parDr[1].ToString()=="0")
						{
							CategoryRoot				=	Convert.ToInt32(parDr[0]);
							CategoryParentList	=   g_ParentID;
							ComCatCount				=   Convert.ToInt32(parDr[2])+1;
							// The reader must be closed before another command runs on the same
							// connection.
							parDr.Close();

							string updatestr = "update JF_Category set SubCategoryCount=SubCategoryCount+1 where CategoryID=@pid";
							SqlCommand updatecmd=new SqlCommand(updatestr,conn.dbconn);
							updatecmd.Parameters.Add("@pid",g_ParentID);
							updatecmd.ExecuteNonQuery();
						}
						else
						{
							// Deeper parent: the ancestor list is the parent's list plus the
							// parent id, e.g. "3" and 7 give "3,7". Depth is the parent's depth
							// plus one.
							CategoryRoot				=	Convert.ToInt32(parDr[0]);
							CategoryParentList	=	parDr[1].ToString() +","+g_ParentID;				
							ComCatCount				=	Convert.ToInt32(parDr[2])+1;
							// The new row sits directly after its parent in display order.
							Orders						=	Convert.ToInt16(parDr[3])+1;

							string[] ParentIDArray = Regex.Split(CategoryParentList,",");

							string updatestr;
							parDr.Close();
							// Every ancestor in the list, the direct parent included, counts one
							// more descendant.
							for(int i=0;i<ParentIDArray.Length;i++)
							{
								updatestr = "update JF_Category set SubCategoryCount=SubCategoryCount+1 where CategoryID=@cid";
								SqlCommand updatecmd=new SqlCommand(updatestr,conn.dbconn);
								updatecmd.Parameters.Add("@cid",ParentIDArray[i]);
								updatecmd.ExecuteNonQuery();								
							}

							string updatestr1;
							// Rows of the same tree at or below the new position move down by one
							// to free that Orders slot before the insert.
							updatestr1 = "update JF_Category set Orders=Orders+1 where CategoryRoot=@CategoryRoot and Orders>=@Orders";
							SqlCommand updatecmd1=new SqlCommand(updatestr1,conn.dbconn);
							updatecmd1.Parameters.Add("@CategoryRoot",CategoryRoot);
							updatecmd1.Parameters.Add("@Orders",Orders);
							updatecmd1.ExecuteNonQuery();
						}				
					}
					parDr.Close();

					strSql="insert into JF_Category(CategoryName,CategoryRoot,CategoryParent,Orders,CompriseCategoryCount,SubCategoryCount,CategoryPath,FileExt,CategorySet,CategoryIndexTemplet,CategorySubPageTemplet,NewsTemplet,CategoryDir,CategoryDomain,PageSize,CategoryNavigation,NewsNavigation,AutoUpdate)values(@CategoryName,@CategoryRoot,@CategoryParent,@Orders,@CompriseCategoryCount,0,@CategoryPath,@FileExt,@CategorySet,@CategoryIndexTemplet,@CategorySubPageTemplet,@NewsTemplet,@CategoryDir,@CategoryDomain,@PageSize,@CategoryNavigation,@NewsNavigation,@AutoUpdate)";
					SqlCommand cmd=new SqlCommand(strSql,conn.dbconn);
					cmd.Parameters.Add("@CategoryName",g_CategoryName);
					cmd.Parameters.Add("@CategoryRoot",CategoryRoot);
					cmd.Parameters.Add("@CategoryParent",CategoryParentList);
					cmd.Parameters.Add("@Orders",Orders);
					cmd.Parameters.Add("@CompriseCategoryCount",ComCatCount);
					cmd.Parameters.Add("@CategoryPath",g_CategoryPath);
					cmd.Parameters.Add("@FileExt",g_FileExt);
					cmd.Parameters.Add("@CategorySet",CategorySet);
					cmd.Parameters.Add("@CategoryIndexTemplet",g_CategoryIndexTemplet);
					cmd.Parameters.Add("@CategorySubPageTemplet",g_CategorySubPageTemplet);
					cmd.Parameters.Add("@NewsTemplet",g_NewsTemplet);
					cmd.Parameters.Add("@CategoryDir",g_CategoryDir);
					cmd.Parameters.Add("@CategoryDomain",g_CategoryDomain);
					cmd.Parameters.Add("@PageSize",g_PageSize);
					cmd.Parameters.Add("@CategoryNavigation",g_CategoryNavigation);
					cmd.Parameters.Add("@NewsNavigation",g_NewsNavigation);
					cmd.Parameters.Add("@AutoUpdate",g_AutoUpdate);
					cmd.ExecuteNonQuery();
				}
				conn.close();
			}
			catch(Exception err)
			{
				inc.Err(err);
			}
			// Shows an alert and then sends the browser back to the category list.
			Response.Write("<script>alert('栏目添加成功! 点击确定返回');window.location.href='JF_Category.aspx'</script>");
		}

		/// <summary>
		/// Updates only the editable columns; root, parent, order and path stay as they are.
		/// </summary>
		private void modify_Click(object sender, System.EventArgs e)
		{
			inc.ChkPermission("category|modify");

			{
				conn.open();
				string strSql="update JF_Category set CategoryName=@CategoryName,FileExt=@FileExt,CategorySet=@CategorySet,CategoryIndexTemplet=@CategoryIndexTemplet,CategorySubPageTemplet=@CategorySubPageTemplet,NewsTemplet=@NewsTemplet,CategoryDir=@CategoryDir,CategoryDomain=@CategoryDomain,PageSize=@PageSize,CategoryNavigation=@CategoryNavigation,NewsNavigation=@NewsNavigation,AutoUpdate=@AutoUpdate where CategoryID=@CategoryID";
				SqlCommand cmd=new SqlCommand(strSql,conn.dbconn);
				cmd.Parameters.Add("@CategoryName",g_CategoryName);
				cmd.Parameters.Add("@FileExt",g_FileExt);
				cmd.Parameters.Add("@CategorySet",CategorySet);
				cmd.Parameters.Add("@CategoryIndexTemplet",g_CategoryIndexTemplet);
				cmd.Parameters.Add("@CategorySubPageTemplet",g_CategorySubPageTemplet);
				cmd.Parameters.Add("@NewsTemplet",g_NewsTemplet);
				cmd.Parameters.Add("@CategoryDir",g_CategoryDir);
				cmd.Parameters.Add("@CategoryDomain",g_CategoryDomain);
				cmd.Parameters.Add("@PageSize",g_PageSize);
				cmd.Parameters.Add("@CategoryNavigation",g_CategoryNavigation);
				cmd.Parameters.Add("@NewsNavigation",g_NewsNavigation);
				cmd.Parameters.Add("@AutoUpdate",g_AutoUpdate);
				cmd.Parameters.Add("@CategoryID",CategoryID);
				cmd.ExecuteNonQuery();

				if(UpdateSubCategory.Checked)
				{
					// The LIKE tests match the id as a whole element of the comma list. For id 7
					// they match "7", "7,12", "3,7,12" and "3,7" but not "17". This cascades the
					// three templates to every descendant.
					string updatestr = "update JF_Category set CategoryIndexTemplet=@CategoryIndexTemplet,CategorySubPageTemplet=@CategorySubPageTemplet,NewsTemplet=@NewsTemplet where (CategoryParent=@cid or CategoryParent like @cid+',%' or CategoryParent like '%,'+@cid+',%' or CategoryParent like '%,'+@cid)";
					SqlCommand updatecmd=new SqlCommand(updatestr,conn.dbconn);
					updatecmd.Parameters.Add("@CategoryIndexTemplet",g_CategoryIndexTemplet);
					updatecmd.Parameters.Add("@CategorySubPageTemplet",g_CategorySubPageTemplet);
					updatecmd.Parameters.Add("@NewsTemplet",g_NewsTemplet);
					updatecmd.Parameters.Add("@cid",CategoryID);
					updatecmd.ExecuteNonQuery();
				}
				conn.close();
			}
			Response.Write("<script>alert('栏目修改成功! 点击确定返回');window.location.href='JF_Category.aspx'</script>");
		}

	}
}
