/*
 * Edits the site-wide settings kept in JF_Setup and turns SQL Server full-text indexing of news on
 * or off. On the first load, Page_Load fills the remote-image folder list from JF_FileManage. It
 * then copies the settings row into the form and picks the watermark radio button along with the
 * matching client script. s_modify_Click reads every field back and inserts the settings row when
 * the table is empty, or updates it otherwise. The two full-text buttons each run one batch of
 * system procedures against JF_News and its catalog. Every action ends by writing an alert script
 * that reloads the page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace SelnoVex.manageNews.Setup
{
public class JF_Setup : System.Web.UI.Page
{
   /// <summary>
   /// Database helper opened and closed inside each handler.
   /// </summary>
   protected  inc conn = new inc();
   protected Button btn_StartFullTxt;
   protected Button btn_StopFullTxt;
   protected DropDownList CharSet;
   protected TextBox FileSize;
   protected TextBox FileType;
   protected TextBox FiltrationWord;
   protected HtmlForm Form1;
   protected RadioButton ImgWatermark;
   protected TextBox NewsReviewTemplet;
   protected RadioButton NotWate;
   protected TextBox PageWordCount;
   protected TextBox PhotoNews;
   protected TextBox RegisterNO;
   protected TextBox ReviewTemplet;
   protected Button s_modify;
   protected DropDownList SaveFid;
   protected DropDownList SearchFullTxt;
   protected TextBox SearchTime;
   protected TextBox WatermarkWord;
   protected RadioButton WordWatermark;
   protected TextBox YourDomain;

   /// <summary>
   /// Client script that shows only the table row for the saved watermark type; it is set only on
   /// the first load.
   /// </summary>
   public string script;

    private void btn_StartFullTxt_Click(object sender, System.EventArgs e)
    {
      

         conn.open();
         try
         {
			// Order matters here. The database is enabled and the catalog created. JF_News is then
			// registered with PK_JF_News as its unique key, Title and Content are added, and the
			// table is activated before the full and incremental populations start. Change
			// tracking with background index updates then keeps the index current as news rows
			// change.
			string sql1="EXEC sp_fulltext_database 'enable'; "+
					  "exec sp_fulltext_catalog 'JFNewsFullTxt', 'create';"+
					  "exec sp_fulltext_table 'JF_News', 'create', 'JFNewsFullTxt', 'PK_JF_News';"+
					  "exec sp_fulltext_column JF_News, Title, 'add';"+
					  "exec sp_fulltext_column JF_News, Content, 'add';"+
					  "exec sp_fulltext_table 'JF_News','activate'; "+
					  "exec sp_fulltext_catalog 'JFNewsFullTxt', 'start_full';"+
					  "exec sp_fulltext_catalog 'JFNewsFullTxt', 'start_incremental';"+
					  "exec sp_fulltext_table JF_News, 'Start_change_tracking';"+
					  "exec sp_fulltext_table JF_News, 'Start_background_updateindex'";
		     SqlCommand myCmd1=new SqlCommand(sql1,conn.dbconn);
             myCmd1.ExecuteNonQuery();
        }catch{}
        conn.close();

        
        Response.Write("<script>alert('全文索引建立成功!您的系统将以全文索引的方式搜索新闻　 点击确定返回');window.location.href='JF_Setup.aspx'</script>");  

    }

    private void btn_StopFullTxt_Click(object sender, System.EventArgs e)
    {
        conn.open();
        try
        {
            // The table's index is dropped before the catalog, because a catalog cannot be dropped
            // while a table still uses it.
            string sql1 = "exec sp_fulltext_table 'JF_News', 'Drop'; exec sp_fulltext_catalog 'JFNewsFullTxt', 'drop'";
            SqlCommand myCmd1=new SqlCommand(sql1,conn.dbconn);
			myCmd1.ExecuteNonQuery();
		}catch{}
        conn.close();

         Response.Write("<script>alert('全文索引删除成功!您的系统将不能以全文索引的方式搜索新闻　 点击确定返回');window.location.href='JF_Setup.aspx'</script>"); 
    
}

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Permission check runs on every request before any form setup.
        inc.ChkPermission("other|config");

		// All three watermark radios call the same client check, so the visible rows follow the
		// choice before saving.
		WordWatermark.Attributes["onclick"] = "javascript:return chkWatermarkType()";
		ImgWatermark.Attributes["onclick"] = "javascript:return chkWatermarkType()";
		NotWate.Attributes["onclick"] = "javascript:return chkWatermarkType()";
        // A disabled button is not posted by the browser, so after disabling it the click script
        // calls the postback reference directly; this stops double submits while the server still
        // receives the click.
        s_modify.Attributes.Add("onclick","this.disabled='true';"+Page.GetPostBackEventReference(s_modify)); 
		btn_StartFullTxt.Attributes.Add("onclick","this.disabled='true';"+Page.GetPostBackEventReference(btn_StartFullTxt)); 
		btn_StopFullTxt.Attributes.Add("onclick","this.disabled='true';"+Page.GetPostBackEventReference(btn_StopFullTxt)); 
      
		//设定文本框只输入数字
		SearchTime.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
		// Digits-only filtering for SearchTime and FileSize runs in the browser on keyup and on
		// paste.
		SearchTime.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))"; 
		FileSize.Attributes["onkeyup"]="value=value.replace(/[^\\d]/g,'')"; 
		FileSize.Attributes["onbeforepaste"]="clipboardData.setData('text',clipboardData.getData('text').replace(/[^\\d]/g,''))"; 


           // The folder list and the stored settings are loaded only on the first request, so a
           // postback keeps the user's edits.
           if(!Page.IsPostBack)
           {
            try{
                conn.open();
                //加载远程图片保存路径目录  Fid,FolderTitle,FolderPath
                string sql="select Fid,CompriseCount,FolderTitle,FolderPath from JF_FileManage order by Root desc,orders" ;

                SqlDataAdapter mydata=new SqlDataAdapter(sql, conn.dbconn);
                // Value "0" means remote images are not saved, and it is listed first.
                SaveFid.Items.Add( new ListItem("不保存","0") );
                DataSet ds=new DataSet();
                mydata.Fill(ds);
                int RecordCount=ds.Tables[0].Rows.Count;
			    for(int i=0;i<RecordCount;i++) 
			    {
                   //自动加栏目分类符号"--"
                   string StepSign="";
				   // Each CompriseCount level adds one "--" to indent nested folders, so a value
				   // of 2 puts "----" before the title.
				   for(int j=0;j<Convert.ToInt16(ds.Tables[0].Rows[i]["CompriseCount"]);j++)
					   StepSign=StepSign+"--";

                   SaveFid.Items.Add( new ListItem(StepSign+ ds.Tables[0].Rows[i]["FolderTitle"].ToString(),ds.Tables[0].Rows[i]["Fid"].ToString()) );
                }


               // Only the first settings row is read; if the table is empty, the form keeps its
               // initial values.
               SqlDataReader myReader= new SqlCommand("select * from JF_Setup" , conn.dbconn).ExecuteReader();
               if(myReader.Read()){
                     YourDomain.Text = myReader["YourDomain"].ToString();
                    RegisterNO.Text = myReader["RegisterNO"].ToString();
                    FileSize.Text = myReader["FileSize"].ToString();
                    FileType.Text = myReader["FileType"].ToString();
                    PhotoNews.Text = myReader["PhotoNews"].ToString();
                    FiltrationWord.Text = myReader["FiltrationWord"].ToString();
                    // FindByValue returns null for an unknown value, and IndexOf then gives -1,
                    // which clears the selection.
                    SaveFid.SelectedIndex=SaveFid.Items.IndexOf(SaveFid.Items.FindByValue(""+myReader["RemoteImageSavePath"].ToString()+""));
                    PageWordCount.Text = myReader["PageWordCount"].ToString();
                    ReviewTemplet.Text = myReader["ReviewTemplet"].ToString();
					WatermarkWord.Text=myReader["WordWatermark"].ToString();
                    NewsReviewTemplet.Text = myReader["NewsReviewTemplet"].ToString();
                    SearchTime.Text = myReader["SearchTime"].ToString();
                    CharSet.SelectedIndex=CharSet.Items.IndexOf(CharSet.Items.FindByValue(""+myReader["CharSet"].ToString()+""));
                    // The drop-down moves only for false; for true it keeps the item already
                    // selected. An empty value makes Boolean.Parse throw, which is handled by the
                    // catch below.
                    if (!(Boolean.Parse(myReader["SearchFullTxt"].ToString()))){
                        SearchFullTxt.SelectedIndex=SearchFullTxt.Items.IndexOf(SearchFullTxt.Items.FindByValue("false"));
                    }


                    // Type "1" is a word watermark, "2" an image watermark, and anything else
                    // none; the three radios and script are set to agree.
                    if(myReader["WatermarkType"].ToString()=="1")
                    {
                        WordWatermark.Checked=true;
                        ImgWatermark.Checked=false;
                        NotWate.Checked=false;
                        script="<script>tr_WordWatermark.style.display=\"\";tr_ImgWatermark.style.display=\"none\";</script>";  
                    }else if(myReader["WatermarkType"].ToString()=="2"){
                        WordWatermark.Checked=false;
                        ImgWatermark.Checked=true;
                        NotWate.Checked=false;
                        script="<script>tr_WordWatermark.style.display=\"none\";tr_ImgWatermark.style.display=\"\";</script>";  
                    }else{
                        WordWatermark.Checked=false;
                        ImgWatermark.Checked=false;
                        NotWate.Checked=true;
                        script="<script>tr_WordWatermark.style.display=\"none\";tr_ImgWatermark.style.display=\"none\";</script>";  
                    }

               }
              // Reader and connection are closed only on the success path inside the try.
              myReader.Close();     
              conn.close();
           }catch(Exception e1){ inc.Err(e1); }

        }

     }


    private void s_modify_Click(object sender, System.EventArgs e)
    {
    


         // Defaults to "0" for none unless the word or image radio is checked; these are the same
         // codes Page_Load reads.
         string waterMark="0";
         String your_domain = YourDomain.Text;
         String your_no = RegisterNO.Text;
         String filesize = FileSize.Text;
         String filetype = FileType.Text;
         String photonews = PhotoNews.Text;
         String filtration = FiltrationWord.Text;
         String remote_save = SaveFid.SelectedValue;
         String page_wordcount =  PageWordCount.Text;
         String reviewTemplet =  ReviewTemplet.Text;
         String charSet =  CharSet.SelectedValue;
         String searchTime =  SearchTime.Text;
         // The value comes from the drop-down items, which must be strings Boolean.Parse accepts.
         Boolean searchFullTxt =  Boolean.Parse(SearchFullTxt.SelectedValue);

         conn.open();
         String wmkword= WatermarkWord.Text;
         if(WordWatermark.Checked==true) waterMark="1" ; else if(ImgWatermark.Checked==true) waterMark="2";
         String newsReviewTemplet = NewsReviewTemplet.Text;

         // The row count decides between insert and update, so the first save creates the settings
         // row.
         SqlCommand comm= new SqlCommand("select count(*) from JF_Setup", conn.dbconn);

         int Record = (int)comm.ExecuteScalar();
         if (Record== 0)
         {
            // Fifteen parameters map one-to-one onto the listed columns; the update below binds
            // the same fifteen values.
            SqlCommand myCommand1=new SqlCommand("insert into JF_Setup(YourDomain,RegisterNO,FileSize,FileType,PhotoNews,FiltrationWord,RemoteImageSavePath,PageWordCount,ReviewTemplet,WordWatermark,WatermarkType,NewsReviewTemplet,CharSet,SearchTime,SearchFullTxt)values(@YourDomain,@RegisterNO,@FileSize,@FileType,@PhotoNews,@FiltrationWord,@RemoteImageSavePath,@PageWordCount,@ReviewTemplet,@WordWatermark,@WatermarkType,@NewsReviewTemplet,@CharSet,@SearchTime,@SearchFullTxt)",conn.dbconn);
			myCommand1.Parameters.Add("@YourDomain",your_domain);
			myCommand1.Parameters.Add("@RegisterNO",your_no);
			myCommand1.Parameters.Add("@FileSize",filesize);
			myCommand1.Parameters.Add("@FileType",filetype);
			myCommand1.Parameters.Add("@PhotoNews",photonews);
			myCommand1.Parameters.Add("@FiltrationWord",filtration);
			myCommand1.Parameters.Add("@RemoteImageSavePath",remote_save);
			myCommand1.Parameters.Add("@PageWordCount",page_wordcount);
			myCommand1.Parameters.Add("@ReviewTemplet",reviewTemplet);
			myCommand1.Parameters.Add("@WordWatermark",wmkword);
			myCommand1.Parameters.Add("@WatermarkType",waterMark);
			myCommand1.Parameters.Add("@NewsReviewTemplet",newsReviewTemplet);
			myCommand1.Parameters.Add("@CharSet",charSet);
			myCommand1.Parameters.Add("@SearchTime",searchTime);
			myCommand1.Parameters.Add("@SearchFullTxt",searchFullTxt);

            myCommand1.ExecuteNonQuery();

         }
         else
         {
            try{
                // No WHERE clause, so every JF_Setup row gets these values, including the one
                // Page_Load reads.
                SqlCommand myCommand= new SqlCommand("update JF_Setup set YourDomain=@YourDomain,RegisterNO=@RegisterNO,FileSize=@FileSize,FileType=@FileType,PhotoNews=@PhotoNews,FiltrationWord=@FiltrationWord,RemoteImageSavePath=@RemoteImageSavePath,PageWordCount=@PageWordCount,ReviewTemplet=@ReviewTemplet,WordWatermark=@WordWatermark,WatermarkType=@WatermarkType,NewsReviewTemplet=@NewsReviewTemplet,CharSet=@CharSet,SearchTime=@SearchTime,SearchFullTxt=@SearchFullTxt",conn.dbconn);
				myCommand.Parameters.Add("@YourDomain",your_domain);
				myCommand.Parameters.Add("@RegisterNO",your_no);
				myCommand.Parameters.Add("@FileSize",filesize);
				myCommand.Parameters.Add("@FileType",filetype);
				myCommand.Parameters.Add("@PhotoNews",photonews);
				myCommand.Parameters.Add("@FiltrationWord",filtration);
				myCommand.Parameters.Add("@RemoteImageSavePath",remote_save);
				myCommand.Parameters.Add("@PageWordCount",page_wordcount);
				myCommand.Parameters.Add("@ReviewTemplet",reviewTemplet);
				myCommand.Parameters.Add("@WordWatermark",wmkword);
				myCommand.Parameters.Add("@WatermarkType",waterMark);
				myCommand.Parameters.Add("@NewsReviewTemplet",newsReviewTemplet);
				myCommand.Parameters.Add("@CharSet",charSet);
				myCommand.Parameters.Add("@SearchTime",searchTime);
				myCommand.Parameters.Add("@SearchFullTxt",searchFullTxt);

                myCommand.ExecuteNonQuery();

            }
            catch(Exception e1) 
            {
                // Update errors are passed to inc.Err.
                inc.Err(e1);
            }


         }


        // The alert reloads the page so that Page_Load reads the saved values again.
        Response.Write("<script>alert('修改成功! 点击确定返回');window.location.href='JF_Setup.aspx'</script>"); 
        conn.close();
}

   #region Web 窗体设计器生成的代码

    override protected void OnInit(EventArgs e)
    {

        // Handlers are attached before base.OnInit so they are ready when Load and the click
        // events fire.
        InitializeComponent();
        base.OnInit(e);
    }
        
    private void InitializeComponent()
    {    
	this.btn_StopFullTxt.Click += new System.EventHandler(this.btn_StopFullTxt_Click);
	this.btn_StartFullTxt.Click += new System.EventHandler(this.btn_StartFullTxt_Click);
    this.s_modify.Click += new System.EventHandler(this.s_modify_Click);
	this.Load += new System.EventHandler(this.Page_Load);
   }
    #endregion

  
    
}
}
