/*
 * Creates a folder path, along with any parent folders not yet present.
 */
using System;
using System.IO;

namespace SelnoVex
{
	/// <summary>
	/// 文件夹操作
	/// </summary>
	public class Util
	{
		public static void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}
	}
}
