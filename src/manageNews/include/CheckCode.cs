/*
 * Serves a GIF image showing a random five-character code and stores the same code in
 * Session["CheckCode"], where the login page reads and removes it. Page_Load generates the code
 * first, so the session value is set before the image is drawn.
 */
namespace SelnoVex.manageNews.Include
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	public class CheckCode: System.Web.UI.Page
	{
		public CheckCode()
		{}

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
			//验证码
			CreateCheckCodeImage(GenerateCheckCode());			
		}

		/// <summary>
		/// 创建验证码图片
		/// </summary>
		/// <param name="checkCode">验证码</param>
		private void CreateCheckCodeImage(string checkCode)
		{
			if (checkCode == null || checkCode.Trim() == String.Empty)
				return;

			// Width grows with the code length: 5 characters give ceil(62.5) = 63 pixels, at a
			// fixed height of 22 pixels.
			System.Drawing.Bitmap image = new System.Drawing.Bitmap((int)Math.Ceiling((checkCode.Length * 12.5)), 22);
			Graphics g = Graphics.FromImage(image);
		
			try
			{
				//生成随机生成器
				Random random = new Random();

				//清空图片背景色
				g.Clear(Color.White);

				//画图片的背景噪音线
				for (int i = 0; i < 25; i++)
				{
					int x1 = random.Next(image.Width);
					int x2 = random.Next(image.Width);
					int y1 = random.Next(image.Height);
					int y2 = random.Next(image.Height);

					g.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
				}

				Font font = new System.Drawing.Font("Arial", 12, (System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic));
				System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height),Color.Blue, Color.DarkRed, 1.2f, true);
				g.DrawString(checkCode, font, brush, 2, 2);

				//画图片的前景噪音点
				for (int i = 0; i < 100; i++)
				{
					int x = random.Next(image.Width);
					int y = random.Next(image.Height);

					// Color.FromArgb on a random int takes all four bytes, alpha included, so the
					// dots vary in opacity as well as colour.
					image.SetPixel(x, y, Color.FromArgb(random.Next()));
				}

				//画图片的边框线
				g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);	

				//保存图片数据
				MemoryStream stream = new MemoryStream();
				// The image is encoded to memory first, so its bytes can be written after any
				// content already in the response is cleared.
				image.Save(stream, ImageFormat.Gif);
					
				//输出图片流
				Response.ClearContent();
				Response.ContentType = "image/Gif";
				Response.BinaryWrite(stream.ToArray());
			}
			finally
			{
				// Runs on every path once the bitmap exists, including an exception while drawing.
				g.Dispose();
				image.Dispose();
			}
		}

		/// <summary>
		/// 生成验证码
		/// </summary>
		/// <returns></returns>
		private string GenerateCheckCode()
		{
			String checkCode = String.Empty;
			Random random = new Random();
			for (int i=0; i<5; i++)
			{
				int number = random.Next();

				// The parity of one random number picks a digit or a letter. For example, 14 is
				// even and gives '0'+4 = '4', while 7 is odd and gives 'A'+7 = 'H'.
				if (number % 2 == 0)
					checkCode += (char)('0' + (char)(number % 10));
				else
					checkCode += (char)('A' + (char)(number % 26));
			}
			//验证码只留在服务器端的会话里
			Session["CheckCode"] = checkCode;
			return checkCode;
		}
	}
}
