/*
 * Uploads posted files into a folder chosen from JF_FileManage, or into the watermark image
 * folder. The size limit, allowed types and watermark setting come from JF_Setup. Page_Load runs
 * on every request and sets otype and fid from it, so the upload handler sees the same mode on
 * postback; on the first request it also fills the folder list and, for the picpath and watermark
 * modes, a script fragment. f_upfile_Click resolves the target directory, then saves each posted
 * file as a thumbnail, a text-watermarked image, an image-watermarked image or the raw upload. It
 * ends by writing a script for the opener window that depends on otype, with GetThumbNail and
 * GetImageType handling thumbnail scaling and output format.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;

namespace SelnoVex.manageNews.Setup
{
    public class JF_UploadFile : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label chkmsg;
        protected inc conn;
        protected System.Web.UI.WebControls.CheckBox CreateSmallImg;
        protected System.Web.UI.WebControls.Button f_upfile;
        public string fid;
        protected System.Web.UI.WebControls.DropDownList FolderID;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.CheckBox NotReName;
        /// <summary>
        /// Upload mode taken from the request: "picpath" and "watermark" change both the form and
        /// the closing script, and any other value means a plain upload.
        /// </summary>
        public string otype;
        /// <summary>
        /// Set in Page_Load only for the picpath and watermark modes on the first request;
        /// otherwise it stays null.
        /// </summary>
        public string script;
        protected System.Web.UI.WebControls.TextBox ThumbHeight;
        protected System.Web.UI.WebControls.TextBox ThumbWidth;
        protected System.Web.UI.WebControls.TextBox upcount;
        public JF_UploadFile() => conn = new inc();

        private void f_upfile_Click(object sender, System.EventArgs e)
        {
            string truefilepath = "";
            string muluurl = "";
            string wmkword = "";
            string allfiletype = "";
            string msgtxt = "";
            string iswatermark = "0";
            // Defaults used when JF_Setup has no row. maxsize is in kilobytes, since it is
            // multiplied by 1024 before being compared with the byte length.
            int maxsize = 10240;
            int intWidth = 120;
            int intHeight = 120;
            // A non-numeric width or height leaves that dimension at 120. If the width parses and
            // the height fails, only the height falls back.
            try
            {
                intWidth = int.Parse(ThumbWidth.Text.ToString());
                intHeight = int.Parse(ThumbHeight.Text.ToString());
            }
            catch
            {
            }
            try
            {
                conn.open();
                if (otype == "watermark") //水印文件
                {
                    // The watermark folder sits beside this page's directory: for a page in
                    // C:\site\manage\Setup, the path becomes C:\site\manage\images\watermark\.
                    truefilepath = Path.GetDirectoryName(Request.PhysicalPath);
                    string parentpath = truefilepath.Substring(0, truefilepath.LastIndexOf(Path.DirectorySeparatorChar));
                    truefilepath = parentpath + "\\images\\watermark\\";
                }
                else
                {
                    string filedirid = FolderID.SelectedValue;
                    SqlCommand SqlC = new SqlCommand("select FolderPath,WebUrl from JF_FileManage where Fid=@Fid", conn.dbconn);
                    SqlC.Parameters.Add("@Fid", filedirid);
                    SqlDataReader rs = SqlC.ExecuteReader();
                    // If no JF_FileManage row has this Fid, truefilepath stays empty and new
                    // DirectoryInfo throws. The outer catch hands that to inc.Err, and control
                    // still reaches the result script below.
                    if (rs.Read())
                    {
                        truefilepath = rs["FolderPath"].ToString();
                        muluurl = rs["WebUrl"].ToString();
                    }
                    rs.Close();
                }
                DirectoryInfo dirpath = new DirectoryInfo(truefilepath);
                if (!dirpath.Exists) dirpath.Create();
                SqlCommand sqlSetup = new SqlCommand("select FileSize,FileType,WordWatermark,WatermarkType from JF_Setup", conn.dbconn);
                SqlDataReader rs2 = sqlSetup.ExecuteReader();
                if (rs2.Read())
                {
                    maxsize = Convert.ToInt32(rs2["FileSize"]);
                    allfiletype = rs2["FileType"].ToString();
                    wmkword = rs2["WordWatermark"].ToString();
                    iswatermark = rs2["WatermarkType"].ToString();
                }
                // FileType is a comma list of extensions without dots, such as "jpg,gif". It is
                // compared exactly with the lower-cased extension, so entries must be lower case
                // and free of spaces.
                string[] allowfiletype = allfiletype.Split(char.Parse(","));
                rs2.Close();
                HttpFileCollection uploadfilecol = HttpContext.Current.Request.Files;
                for (int i = 0; i < uploadfilecol.Count; i++)
                {
                    HttpPostedFile myfile = uploadfilecol[i];
                    // File inputs left empty have length 0 and are skipped without any message.
                    if (myfile.ContentLength > 0)
                    {
                        // The limit is strict: with FileSize 10240, a file must be under
                        // 10,485,760 bytes.
                        if (myfile.ContentLength < (maxsize * 1024))
                        {
                            bool isupfile = false;
                            string fileExtension = Path.GetExtension(myfile.FileName).ToLower();
                            // The name is a millisecond timestamp followed by the file's index in
                            // the collection, so files posted together get distinct names; for
                            // example, index 2 of a .png ends in "2.png".
                            string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + i + fileExtension;
                            // With NotReName checked, Path.GetFileName keeps only the client's
                            // file name and drops any client-side directory part.
                            if (NotReName.Checked) fileName = Path.GetFileName(myfile.FileName);
                            if (otype == "watermark")
                            {
                                Response.Write(Server.HtmlEncode(fileExtension));
                                // In watermark mode, a file that is not .gif or .jpg ends the
                                // whole request here, after closing conn and before any result
                                // script is written.
                                if (fileExtension != ".gif" && fileExtension != ".jpg")
                                {
                                    Response.Write("<script>alert(\"水印文件请上传GIF、JPG格式的文件\")</script>");
                                    conn.close();
                                    return;
                                }
                                // Watermark uploads always overwrite watermark.gif or
                                // watermark.jpg; the image-watermark branch below reads only
                                // watermark.gif.
                                fileName = "watermark" + fileExtension;
                            }
                            // The extension without its dot is compared with each allowed entry,
                            // and the first match accepts the file.
                            for (int i2 = 0; i2 < allowfiletype.Length; i2++)
                            {
                                if (fileExtension.Replace(".", "") == allowfiletype[i2])
                                {
                                    isupfile = true;
                                    break;
                                }
                            }
                            if (isupfile)
                            {
                                // The thumbnail path takes precedence over any watermark setting.
                                // The Thumb_ prefix applies even when GetThumbNail throws, in
                                // which case the raw upload is saved under that name instead.
                                if (CreateSmallImg.Checked) //创建缩略图
                                {
                                    try
                                    {
                                        fileName = "Thumb_" + fileName;
                                        GetThumbNail(truefilepath + fileName, myfile.FileName, intWidth, intHeight, myfile.ContentType.ToString(), myfile.InputStream);
                                    }
                                    catch
                                    {
                                        myfile.SaveAs(truefilepath + fileName);
                                    }
                                }//创建缩略图结束
                                else
                                {
                                    System.Drawing.Image imgSource = null;
                                    System.Drawing.Image imgWaterMark = null;
                                    // WatermarkType "1" draws WordWatermark as text, "2" overlays
                                    // the watermark.gif image, and any other value saves the
                                    // upload unchanged.
                                    switch (iswatermark)
                                    {
                                        case "1": //创建文字水印
                                            try
                                            {
                                                imgSource = System.Drawing.Image.FromStream(myfile.InputStream);
                                                // Graphics.FromImage throws for indexed-pixel
                                                // images, as many GIFs are; the catch then saves the
                                                // raw upload.
                                                System.Drawing.Graphics gimgSource = System.Drawing.Graphics.FromImage(imgSource);
                                                gimgSource.DrawImage(imgSource, 0, 0, imgSource.Width, imgSource.Height);
                                                Font wmfont = new Font("Verdana", 12);
                                                Brush bWhite = new SolidBrush(System.Drawing.Color.White);
                                                // The text is drawn in white 12-point Verdana, with
                                                // its origin 10 pixels from the top-left corner.
                                                gimgSource.DrawString(wmkword, wmfont, bWhite, 10, 10);
                                                gimgSource.Dispose();
                                                wmfont.Dispose();
                                                bWhite.Dispose();
                                                imgSource.Save(truefilepath + fileName);
                                                imgSource.Dispose();
                                            }
                                            catch
                                            {
                                                if (imgSource != null) imgSource.Dispose();
                                                myfile.SaveAs(truefilepath + fileName);
                                            }
                                            break;
                                        case "2": //创建水印
                                            // Built from the same parent directory as the
                                            // watermark upload folder above, so this reads the
                                            // file that a .gif watermark upload writes.
                                            string watermarkfullpath = Path.GetDirectoryName(Request.PhysicalPath);
                                            watermarkfullpath = watermarkfullpath.Substring(0, watermarkfullpath.LastIndexOf(Path.DirectorySeparatorChar));
                                            watermarkfullpath += "/images/watermark/watermark.gif";
                                            try
                                            {
                                                imgSource = System.Drawing.Image.FromStream(myfile.InputStream);
                                                // Images 50 pixels wide or less are saved without
                                                // the mark.
                                                if (imgSource.Width > 50)
                                                {
                                                    imgWaterMark = System.Drawing.Image.FromFile(watermarkfullpath);
                                                    System.Drawing.Graphics gimgWaterMark = System.Drawing.Graphics.FromImage(imgSource);
                                                    // The mark is placed bottom-right with a 5-pixel
                                                    // margin: an 800x600 image with a 100x40 mark gets
                                                    // the rectangle (695, 555, 100, 40).
                                                    gimgWaterMark.DrawImage(imgWaterMark, new Rectangle(imgSource.Width - imgWaterMark.Width - 5, imgSource.Height - imgWaterMark.Height - 5, imgWaterMark.Width, imgWaterMark.Height), 0, 0, imgWaterMark.Width, imgWaterMark.Height, GraphicsUnit.Pixel);
                                                    gimgWaterMark.Dispose();
                                                    imgWaterMark.Dispose();
                                                    imgSource.Save(truefilepath + fileName);
                                                }
                                                else
                                                    myfile.SaveAs(truefilepath + fileName);
                                                imgSource.Dispose();
                                            }
                                            catch
                                            {
                                                if (imgWaterMark != null) imgWaterMark.Dispose();
                                                if (imgSource != null) imgSource.Dispose();
                                                myfile.SaveAs(truefilepath + fileName);
                                            }
                                            break;
                                        default: //默认直接保存图片
                                            myfile.SaveAs(truefilepath + fileName);
                                            break;
                                    }//创建水印结束
                                }
                            }
                            else  Response.Write("<script>alert(\"当前文件格式拒绝上传，点击确定上传下一个文件\")</script>");
                        //文件格式验证结束
                            muluurl += fileName;
                        }
                        else Response.Write("<script>alert(\"抱歉！当前上传文件大于系统设定值拒绝上传，点击确定上传下一个文件\")</script>");
                    }                   
                }//for上传多文件结束
                conn.close();	
            }
            catch (Exception err)
            {
                inc.Err(err);
            }
            //判断上传文件类型
            if (otype == "picpath")
            {
                // Sets the opener's picpath field to the accumulated URL; JavaScriptStringEncode
                // keeps quotes in the path from ending the script string.
                Response.Write("<script>alert('上传成功　点击确定关闭窗口');" +
                "opener.frames.document.Form1.picpath.value='" + HttpUtility.JavaScriptStringEncode(muluurl) + "';" +
                "window.close();" + "</script>");
            }
            else if (otype == "watermark")
            {
                Response.Write("<script type=\"text/javascript\">");
                Response.Write("opener.location.reload();window.close();");
                Response.Write("</script>");
            }
            else
            {
                Response.Write("<script type=\"text/javascript\">");
                Response.Write("alert('文件上传成功!');opener.location.reload();");
                Response.Write("</script>");
            }
        }

        #region 生成缩略图.返回汇编种ImageFormat变量
        /// <summary>
        /// Maps the client-supplied MIME type, ignoring case, to the format used to save the
        /// thumbnail. Both image/pjpeg and image/jpeg give Jpeg, and any unlisted type falls back
        /// to MemoryBmp.
        /// </summary>
        private ImageFormat GetImageType(object strContentType)
        {
            if (strContentType.ToString().ToLower() == "image/pjpeg" || strContentType.ToString().ToLower() == "image/jpeg") return ImageFormat.Jpeg;
            else if (strContentType.ToString().ToLower() == "image/gif") return ImageFormat.Gif;
            else if (strContentType.ToString().ToLower() == "image/bmp") return ImageFormat.Bmp;
            else if (strContentType.ToString().ToLower() == "image/tiff") return ImageFormat.Tiff;
            else if (strContentType.ToString().ToLower() == "image/x-icon") return ImageFormat.Icon;
            else if (strContentType.ToString().ToLower() == "image/x-png" || strContentType.ToString().ToLower() == "image/png") return ImageFormat.Png;
            else if (strContentType.ToString().ToLower() == "image/x-emf") return ImageFormat.Emf;
            else if (strContentType.ToString().ToLower() == "image/x-exif") return ImageFormat.Exif;
            else if (strContentType.ToString().ToLower() == "image/x-wmf") return ImageFormat.Wmf;
            return ImageFormat.MemoryBmp;
        }

        /// <summary>
        /// Scales the image to fit inside ThumbWidth by ThumbHeight, keeping its aspect ratio, and
        /// saves it at strFilePath. For example, an 800x600 image in a 120x120 box gets the ratio
        /// 800/120 = 6.67 and becomes 120x90.
        /// </summary>
        private void GetThumbNail(string strFilePath, string strFileName, int ThumbWidth, int ThumbHeight,
            string strContentType, Stream ImgStream)
        {
            System.Drawing.Image ImgOriginal = System.Drawing.Image.FromStream(ImgStream);
            float flRatio = 1;
            // This first pass applies only when both sides exceed the box, and it divides by the
            // longer side's ratio; a square image leaves the ratio at 1 here.
            if (ImgOriginal.Width > ThumbWidth && ImgOriginal.Height > ThumbHeight)
                if (ImgOriginal.Width > ImgOriginal.Height) flRatio = (float)ImgOriginal.Width / (float)ThumbWidth;
                else if (ImgOriginal.Width < ImgOriginal.Height) flRatio = (float)ImgOriginal.Height / (float)ThumbHeight;
            // The second pass shrinks anything still too big. A 100x300 image skips the first
            // pass, then gets ratio 300/120 = 2.5 and becomes 40x120; a 500x500 image gets 500/120
            // and becomes 120x120. Images already inside the box keep ratio 1 and are not
            // enlarged.
            if (ImgOriginal.Height / flRatio > ThumbHeight) flRatio = (float)ImgOriginal.Height / (float)ThumbHeight;
            else if (ImgOriginal.Width / flRatio > ThumbWidth) flRatio = (float)ImgOriginal.Width / (float)ThumbWidth;
            // The int casts truncate, so a computed 89.9 pixels becomes 89.
            int intNewW = (int)(ImgOriginal.Width / flRatio);
            int intNewH = (int)(ImgOriginal.Height / flRatio);
            System.Drawing.Bitmap ImgNew = new System.Drawing.Bitmap(intNewW, intNewH);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(ImgNew);
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The canvas is filled blue first. The destination rectangle starts one pixel outside
            // the canvas and extends one pixel past it, so the drawn image covers every edge
            // pixel.
            g.Clear(System.Drawing.Color.Blue);
            g.DrawImage(ImgOriginal, new Rectangle(-1, -1, ImgNew.Width + 1, ImgNew.Height + 1), new Rectangle(-1, -1, ImgOriginal.Width, ImgOriginal.Height), GraphicsUnit.Pixel);
            ImgNew.Save(strFilePath, GetImageType(strContentType));
            ImgOriginal.Dispose();
        }
        #endregion
        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            f_upfile.Click += new System.EventHandler(f_upfile_Click);
            Load += new System.EventHandler(Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on every request, so the click handler, which fires after Load, sees otype and
            // fid from this same request.
            CreateSmallImg.Attributes["onclick"] = "javascript:chkCreateSmallImg();";
            fid = inc.FilterSql(Request.QueryString["Fid"],true,false);
            otype = Request["otype"];
            if (!Page.IsPostBack)
            {
                // picpath mode pre-checks the thumbnail option and sets the count to 1; watermark
                // mode hides the thumbnail and folder rows and also sets the count to 1.
                if (otype == "picpath")
                {
                    CreateSmallImg.Checked = true;
                    script = "<script>td_txt.style.display=\"none\";CreateImg.style.display=\"\";td_input.style.display=\"none\";</script>";
                    upcount.Text = "1";
                }
                else if (otype == "watermark")
                {
                    script = "<script>tr_thumb1.style.display=\"none\";tr_thumb2.style.display=\"none\";tr_currentpath.style.display=\"none\";tr_currentpath1.style.display=\"none\";td_txt.style.display=\"none\";CreateImg.style.display=\"\";td_input.style.display=\"none\";</script>";
                    upcount.Text = "1";
                }

                // On the first request only, the thumbnail size comes from the request; a missing
                // value leaves the box empty, and the click handler then falls back to 120.
                ThumbWidth.Text = Request["ThumbWidth"];
                ThumbHeight.Text = Request["ThumbHeight"];
                conn.open();
                string sqlstr = "select Fid,CompriseCount,FolderTitle,FolderPath from JF_FileManage order by Root desc,orders";
                SqlDataAdapter reg = new SqlDataAdapter(sqlstr, conn.dbconn);
                DataSet mydataset = new DataSet();
                reg.Fill(mydataset);
                int allrecordnum = mydataset.Tables[0].Rows.Count;
                for (int i = 0; i < allrecordnum; i++)
                {
                    string txtelens = "";
                    // Indentation shows depth: a CompriseCount of 2 prefixes the title with
                    // "----".
                    for (int j = 0; j < System.Convert.ToInt16(mydataset.Tables[0].Rows[i]["CompriseCount"]); j++) txtelens += "--";
                    FolderID.Items.Add(new ListItem(txtelens + mydataset.Tables[0].Rows[i]["FolderTitle"].ToString(), mydataset.Tables[0].Rows[i]["Fid"].ToString()));
                }
                // Preselects the folder whose Fid matches the query; when none matches, IndexOf
                // returns -1 and no item is explicitly selected.
                FolderID.SelectedIndex = FolderID.Items.IndexOf(FolderID.Items.FindByValue("" + fid + ""));
                conn.close();
            }
        }
    }
}
