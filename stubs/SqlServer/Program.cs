// Stand-in for Microsoft SQL Server, which can't be had here. It speaks TDS (the SQL Server wire
// protocol) on 127.0.0.1 to Mono's System.Data.SqlClient (and to System.Data.SqlClient on .NET),
// turns the T-SQL it is sent into SQLite's SQL and runs it on a SQLite database file.
//   dotnet SqlServer.dll <port> <database file> <schema.sql>
// A new database file is made from schema.sql (batches split on GO lines); an existing one is opened as it is.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("usage: SqlServer <port> <database file> <schema.sql>");
				return 2;
			}
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			Engine db;
			try
			{
				db = new Engine(args[1], args[2]);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot load the database: " + e.Message);
				return 1;
			}
			var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
			listener.Start();
			Console.WriteLine("ready");
			Console.Out.Flush();
			while (true)
			{
				var client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(new Session(client, db).Run) { IsBackground = true }.Start();
			}
		}
	}
}
