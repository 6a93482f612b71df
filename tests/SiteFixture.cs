/*
 * Copies the site from src/ into a fresh temp folder and points the copy's Web.config at newly
 * chosen loopback ports. It then runs start.sh as one child process and polls the captcha page
 * until it answers 200. Tests reach the site through BaseUrl with Browser objects and reach the
 * database directly through Query and Scalar on DbPort. Dispose kills the process tree and deletes
 * Work, so anything the tests write should sit under Work. SiteCollection makes xunit build one
 * instance and share it across every class marked with the "site" collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace SelnoVex.Tests
{
	// Starts the site once for all tests through start.sh (SQL Server stand-in, fastcgi-mono-server4,
	// nginx), on free ports, over a copy of src/ and a fresh database from db/schema.sql.
	public class SiteFixture : IDisposable
	{
		public string Root;
		public string Work;
		public string Site;
		public string BaseUrl;
		public int DbPort;
		Process stack;

		public SiteFixture()
		{
			// Walks up from the test binary's folder until it finds the folder that holds
			// SelnoVex.sln, and takes that as the repository root.
			Root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(Root, "SelnoVex.sln")))
				Root = Path.GetDirectoryName(Root);
			Work = Path.Combine(Path.GetTempPath(), "selnovex-tests-" + Guid.NewGuid().ToString("N"));
			Site = Path.Combine(Work, "site");
			CopyFolder(Path.Combine(Root, "src"), Site);
			int port = FreePort();
			DbPort = FreePort();
			BaseUrl = "http://127.0.0.1:" + port + "/";
			string config = Path.Combine(Site, "Web.config");
			File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,1433", "127.0.0.1," + DbPort).Replace("http://127.0.0.1/", BaseUrl));
			// The captcha code stays in the session; this page of the copy shows it to the tests.
			File.WriteAllText(Path.Combine(Site, "manageNews", "include", "SessionCode.aspx"), "<%@ Page Language=\"C#\" %><%= Session[\"CheckCode\"] %>");

			ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh"));
			start.Environment["PORT"] = port.ToString();
			start.Environment["DB_PORT"] = DbPort.ToString();
			// The FastCGI port is used only by start.sh, so it is not kept in a field.
			start.Environment["FASTCGI_PORT"] = FreePort().ToString();
			start.Environment["SITE"] = Site;
			start.Environment["RUN"] = Path.Combine(Work, "run");
			start.Environment["BUILD"] = "0";
			start.RedirectStandardOutput = true;
			stack = Process.Start(start);

			HttpClient client = new HttpClient();
			// A refused connection surfaces from .Result as an AggregateException and is
			// swallowed. The loop gives up only when bash has exited or 120 seconds have passed,
			// and then throws with the three logs attached.
			DateTime until = DateTime.Now.AddSeconds(120);
			while (true)
			{
				try
				{
					if (client.GetAsync(BaseUrl + "manageNews/include/CheckCode.aspx").Result.StatusCode == HttpStatusCode.OK)
						break;
				}
				catch (AggregateException)
				{
				}
				if (stack.HasExited || DateTime.Now > until)
					throw new Exception("the site did not start: " + Log("fastcgi.log") + Log("sqlserver.log") + Log("nginx-error.log"));
				Thread.Sleep(500);
			}
		}

		// A name that no other test uses.
		public string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		// A browser signed in as the seeded administrator.
		public Browser Admin()
		{
			Browser browser = new Browser(this);
			browser.SignIn("admin", "admin");
			return browser;
		}

		public string Log(string name)
		{
			// These logs are written by start.sh under Work/run; a log that does not exist yet
			// reads as empty text, so the start-up error can still be built.
			string path = Path.Combine(Work, "run", name);
			return File.Exists(path) ? File.ReadAllText(path) : "";
		}

		// Runs SQL through the stand-in, as the site does.
		public DataTable Query(string sql, params object[] nameValues)
		{
			using (SqlConnection conn = new SqlConnection("Data Source=127.0.0.1," + DbPort + ";Initial Catalog=SelnoVex;User ID=sa;Password=sa;Encrypt=false;Pooling=false"))
			{
				SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
				// nameValues holds flat name/value pairs. For example, ("@n", "x", "@d", 5) binds
				// @n to "x" and @d to 5, and an odd count throws on the missing last value.
				for (int i = 0; i < nameValues.Length; i += 2)
					adapter.SelectCommand.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
				DataTable table = new DataTable();
				adapter.Fill(table);
				return table;
			}
		}

		public object Scalar(string sql, params object[] nameValues)
		{
			DataTable table = Query(sql, nameValues);
			// Returns null when there are no rows. count(*) comes back as a boxed int, which is
			// why callers cast the result with (int).
			return table.Rows.Count == 0 ? null : table.Rows[0][0];
		}

		public void Dispose()
		{
			// Kill(true) ends every process started under bash, so no server still holds files in
			// Work when the folder is deleted after WaitForExit.
			stack.Kill(true);
			stack.WaitForExit();
			Directory.Delete(Work, true);
		}

		static int FreePort()
		{
			// Port 0 makes the OS pick a free port, which is released before the method returns,
			// so another process could take it before start.sh binds it.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static void CopyFolder(string from, string to)
		{
			// Copies files level by level, recursing into each subfolder; File.Copy without
			// overwrite throws if a target file already exists.
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}

	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}
}
