// Part of the SQL Server stand-in (see Program.cs): the TDS protocol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServer
{
	// One client connection: TDS 7.x messages in, token streams out (MS-TDS). The login announces
	// collation Chinese_PRC_CI_AS, so clients send non-Unicode text (varchar, text) in code page 936.
	class Session : ISink
	{
		static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
		static readonly DateTime Epoch = new DateTime(1900, 1, 1);

		TcpClient client;
		NetworkStream ns;
		Engine db;
		int packetSize = 4096;
		uint version = 0x74000004;
		MemoryStream o = new MemoryStream();
		BinaryWriter w;
		int lastDone = -1;
		bool inProc;
		bool failed;

		public Session(TcpClient client, Engine db)
		{
			this.client = client;
			this.db = db;
			ns = client.GetStream();
			w = new BinaryWriter(o, Encoding.Unicode);
		}

		public void Run()
		{
			try
			{
				while (true)
				{
					byte type;
					byte[] m = Read(out type);
					if (m == null)
						return;
					Reset();
					if (type == 0x12)
						PreLogin();
					else if (type == 0x10)
						Login(m);
					else if (type == 0x01 || type == 0x03)
						Request(m, type == 0x03);
					else if (type == 0x06)
						Done(0xFD, 0x20, 0, 0);
					else if (type == 0x0E)
						Done(0xFD, 0, 0, 0);
					else
						return;
					Send();
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				client.Close();
			}
		}

		byte[] Read(out byte type)
		{
			var msg = new MemoryStream();
			var h = new byte[8];
			type = 0;
			while (true)
			{
				if (!Fill(h))
					return null;
				type = h[0];
				var b = new byte[Math.Max(0, ((h[2] << 8) | h[3]) - 8)];
				if (!Fill(b))
					return null;
				msg.Write(b, 0, b.Length);
				if ((h[1] & 1) != 0)
					return msg.ToArray();
			}
		}

		bool Fill(byte[] b)
		{
			int off = 0;
			while (off < b.Length)
			{
				int r = ns.Read(b, off, b.Length - off);
				if (r <= 0)
					return false;
				off += r;
			}
			return true;
		}

		void Reset()
		{
			o.SetLength(0);
			lastDone = -1;
			failed = false;
		}

		void Send()
		{
			w.Flush();
			byte[] data = o.ToArray();
			int max = packetSize - 8, id = 1, off = 0;
			do
			{
				int n = Math.Min(max, data.Length - off);
				var h = new byte[] { 0x04, (byte)(off + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, (byte)id++, 0 };
				ns.Write(h, 0, 8);
				ns.Write(data, off, n);
				off += n;
			} while (off < data.Length);
			ns.Flush();
		}

		void PreLogin()
		{
			byte[][] opts = { new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int off = opts.Length * 5 + 1;
			for (int i = 0; i < opts.Length; i++)
			{
				w.Write((byte)i);
				w.Write(new byte[] { (byte)(off >> 8), (byte)off, 0, (byte)opts[i].Length });
				off += opts[i].Length;
			}
			w.Write((byte)0xFF);
			foreach (var b in opts)
				w.Write(b);
		}

		/// <summary>
		/// Any login is accepted: the user name and password are never read, unlike SQL Server,
		/// which checks them and refuses a bad login with error 18456. The requested database name
		/// is echoed back as the current database without checking that it exists, and every
		/// session works on the same database whatever name it asked for.
		/// </summary>
		void Login(byte[] m)
		{
			uint v = BitConverter.ToUInt32(m, 4);
			if (v < version)
				version = v;
			int size = BitConverter.ToInt32(m, 8);
			if (size >= 512 && size <= 32767)
				packetSize = size;
			int dbOff = BitConverter.ToUInt16(m, 68), dbLen = BitConverter.ToUInt16(m, 70);
			string dbName = dbLen > 0 ? Encoding.Unicode.GetString(m, dbOff, dbLen * 2) : "master";
			EnvChange(1, dbName, "master");
			w.Write((byte)0xE3);
			w.Write((ushort)8);
			w.Write((byte)7);
			w.Write((byte)5);
			w.Write(Collation);
			w.Write((byte)0);
			EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
			string name = "Microsoft SQL Server";
			w.Write((byte)0xAD);
			w.Write((ushort)(10 + name.Length * 2));
			w.Write((byte)1);
			w.Write(new byte[] { (byte)(version >> 24), (byte)(version >> 16), (byte)(version >> 8), (byte)version });
			BVarChar(name);
			w.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
			Done(0xFD, 0, 0, 0);
		}

		void EnvChange(byte type, string now, string old)
		{
			w.Write((byte)0xE3);
			w.Write((ushort)(3 + (now.Length + old.Length) * 2));
			w.Write(type);
			BVarChar(now);
			BVarChar(old);
		}

		void BVarChar(string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		void Request(byte[] m, bool rpc)
		{
			inProc = rpc;
			int p = 0;
			if (version >= 0x72000000 && m.Length >= 4)
			{
				int hl = BitConverter.ToInt32(m, 0);
				if (hl >= 4 && hl <= m.Length)
					p = hl;
			}
			try
			{
				// One lock on the database runs the requests of all connections one at a time,
				// whereas SQL Server executes sessions concurrently.
				lock (db.Lock)
				{
					if (rpc)
						Rpc(m, p);
					else
						db.Batch(Encoding.Unicode.GetString(m, p, m.Length - p), new Frame { Sink = this });
				}
			}
			catch (SqlError e)
			{
				Error(e.Number, e.Message);
			}
			catch (Exception e)
			{
				Error(50000, e.Message);
			}
			// The return status of every RPC is sent as 0 and no output parameter values are sent
			// back, unlike SQL Server, which returns the procedure's return code and its OUTPUT
			// parameters.
			if (rpc)
			{
				Next();
				w.Write((byte)0x79);
				w.Write(0);
				Done(0xFE, failed ? 2 : 0, 0, 0);
			}
			else if (lastDone < 0 || failed)
			{
				Next();
				Done(0xFD, failed ? 2 : 0, 0, 0);
			}
		}

		void Rpc(byte[] m, int p)
		{
			int n = BitConverter.ToUInt16(m, p);
			p += 2;
			string name;
			if (n == 0xFFFF)
			{
				int id = BitConverter.ToUInt16(m, p);
				name = id == 10 ? "sp_executesql" : "proc" + id;
				p += 2;
			}
			else
			{
				name = Encoding.Unicode.GetString(m, p, n * 2);
				p += n * 2;
			}
			p += 2;
			var names = new List<string>();
			var values = new List<object>();
			while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
			{
				int nl = m[p++];
				string pn = Encoding.Unicode.GetString(m, p, nl * 2);
				p += nl * 2 + 1;
				names.Add(pn.Length > 1 ? Parser.VarName(pn) : null);
				values.Add(Value(m, ref p));
			}
			if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
				db.ExecuteSql(values.Count > 0 ? Engine.ToStr(values[0]) : null, values.Count > 1 ? Engine.ToStr(values[1]) : null,
					names.GetRange(Math.Min(2, names.Count), Math.Max(0, names.Count - 2)), values.GetRange(Math.Min(2, values.Count), Math.Max(0, values.Count - 2)), this);
			else
				db.Call(name, names, values, this);
		}

		static Encoding Enc(byte[] coll)
		{
			try
			{
				if (coll[4] != 0)
					return Encoding.GetEncoding(1252);
				int lcid = coll[0] | (coll[1] << 8) | ((coll[2] & 0x0F) << 16);
				return Encoding.GetEncoding(new CultureInfo(lcid).TextInfo.ANSICodePage);
			}
			catch (Exception)
			{
				return Encoding.GetEncoding(1252);
			}
		}

		static byte[] Take(byte[] m, ref int p, int n)
		{
			var b = new byte[n];
			Array.Copy(m, p, b, 0, n);
			p += n;
			return b;
		}

		object Value(byte[] m, ref int p)
		{
			byte t = m[p++];
			int len;
			switch (t)
			{
				case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E:
					p++;
					len = m[p++];
					break;
				case 0x30: case 0x32:
					len = 1;
					break;
				case 0x34:
					len = 2;
					break;
				case 0x38:
					len = 4;
					break;
				case 0x7F: case 0x3E: case 0x3D:
					len = 8;
					break;
				case 0x6A: case 0x6C:
					{
						p += 2;
						int scale = m[p++];
						len = m[p++];
						if (len == 0)
							return null;
						var mag = new byte[16];
						Array.Copy(m, p + 1, mag, 0, len - 1);
						var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), m[p] == 0, (byte)scale);
						p += len;
						// Decimal and numeric parameters are handed on as double, so digits beyond
						// double precision are lost, where SQL Server keeps them exact.
						return (double)d;
					}
				case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
					{
						int max = BitConverter.ToUInt16(m, p);
						p += 2;
						byte[] coll = t == 0xA5 || t == 0xAD ? null : Take(m, ref p, 5);
						byte[] data;
						if (max == 0xFFFF)
						{
							long total = BitConverter.ToInt64(m, p);
							p += 8;
							if (total == -1)
								return null;
							var ms = new MemoryStream();
							while (true)
							{
								int chunk = BitConverter.ToInt32(m, p);
								p += 4;
								if (chunk == 0)
									break;
								ms.Write(m, p, chunk);
								p += chunk;
							}
							data = ms.ToArray();
						}
						else
						{
							len = BitConverter.ToUInt16(m, p);
							p += 2;
							if (len == 0xFFFF)
								return null;
							data = Take(m, ref p, len);
						}
						if (coll == null)
							return data;
						return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : Enc(coll).GetString(data);
					}
				case 0x63: case 0x23: case 0x22:
					{
						p += 4;
						byte[] coll = t == 0x22 ? null : Take(m, ref p, 5);
						len = BitConverter.ToInt32(m, p);
						p += 4;
						if (len == -1)
							return null;
						byte[] data = Take(m, ref p, len);
						if (coll == null)
							return data;
						return t == 0x63 ? Encoding.Unicode.GetString(data) : Enc(coll).GetString(data);
					}
				default:
					// Parameter types outside this list are rejected, though SQL Server accepts
					// them, for example uniqueidentifier, time and datetime2.
					throw new SqlError(8016, "Parameter type 0x" + t.ToString("X2") + " is not supported.");
			}
			if (len == 0)
				return null;
			int at = p;
			p += len;
			switch (t)
			{
				case 0x6D: case 0x3E:
					return len == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
				case 0x6F: case 0x3D:
					if (len == 4)
						return Epoch.AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2));
					return Epoch.AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0));
				case 0x6E:
					return len == 4 ? BitConverter.ToInt32(m, at) / 10000.0 : (((long)BitConverter.ToInt32(m, at) << 32) | BitConverter.ToUInt32(m, at + 4)) / 10000.0;
				case 0x68: case 0x32:
					return m[at] != 0;
			}
			return len == 1 ? m[at] : len == 2 ? BitConverter.ToInt16(m, at) : len == 4 ? BitConverter.ToInt32(m, at) : BitConverter.ToInt64(m, at);
		}

		void Next()
		{
			if (lastDone >= 0)
			{
				w.Flush();
				o.GetBuffer()[lastDone] |= 1;
			}
			lastDone = -1;
		}

		void Done(byte token, int status, int cmd, long count)
		{
			w.Write(token);
			w.Flush();
			lastDone = (int)o.Position;
			w.Write((ushort)status);
			w.Write((ushort)cmd);
			if (version >= 0x72000000)
				w.Write(count);
			else
				w.Write((int)count);
		}

		void Error(int number, string msg)
		{
			Next();
			failed = true;
			string server = "SELNOVEX";
			w.Write((byte)0xAA);
			w.Write((ushort)(15 + (msg.Length + server.Length) * 2));
			w.Write(number);
			w.Write((byte)1);
			w.Write((byte)16);
			w.Write((ushort)msg.Length);
			w.Write(Encoding.Unicode.GetBytes(msg));
			BVarChar(server);
			BVarChar("");
			w.Write(1);
		}

		public void Count(long n, int cmd)
		{
			Next();
			Done((byte)(inProc ? 0xFF : 0xFD), 0x10, cmd, n);
		}

		// Wire kind of a result column: from its T-SQL type, or from the values when the type is not known.
		static string Kind(Col c, List<object[]> rows, int i, out int size)
		{
			string b = Parser.Base(c.Type);
			size = 0;
			// Result columns are described with a reduced set of wire types. Smallint and tinyint
			// are sent as int, decimal, numeric and money as float, date and smalldatetime as
			// datetime, and text as ntext. Any other type is sent as nvarchar or ntext, or as
			// float, bigint or int chosen from the values. SQL Server sends each column with its
			// declared type.
			switch (b)
			{
				case "int": case "smallint": case "tinyint": case "bigint": case "bit":
					return b == "bigint" || b == "bit" ? b : "int";
				case "datetime": case "smalldatetime": case "date":
					return "datetime";
				case "float": case "real": case "decimal": case "numeric": case "money":
					return "float";
				case "ntext": case "text":
					return "ntext";
			}
			bool str = Parser.IsStr(c.Type), dbl = false, big = false, any = false;
			int max = 0;
			foreach (var r in rows)
			{
				object v = r[i];
				if (v == null)
					continue;
				any = true;
				if (v is string || v is byte[])
					str = true;
				else if (v is double)
					dbl = true;
				else if (v is long && ((long)v > int.MaxValue || (long)v < int.MinValue))
					big = true;
				string s = Engine.ToStr(v);
				if (s.Length > max)
					max = s.Length;
			}
			if (str || !any)
			{
				if (max > 4000)
					return "ntext";
				int n;
				int open = (c.Type ?? "").IndexOf('(');
				if (open < 0 || !int.TryParse(c.Type.Substring(open + 1).TrimEnd(')'), out n) || n > 4000 || n < max)
					n = 4000;
				size = Math.Max(n, 1);
				return "nvarchar";
			}
			return dbl ? "float" : big ? "bigint" : "int";
		}

		public void Rows(List<Col> cols, List<object[]> rows)
		{
			if (rows.Count > 0 && rows[0].Length != cols.Count)
			{
				cols = new List<Col>();
				for (int i = 0; i < rows[0].Length; i++)
					cols.Add(new Col { Name = "", Type = "" });
			}
			var kinds = new string[cols.Count];
			var sizes = new int[cols.Count];
			for (int i = 0; i < cols.Count; i++)
				kinds[i] = Kind(cols[i], rows, i, out sizes[i]);
			var vals = new List<object[]>();
			foreach (var r in rows)
			{
				var v = new object[cols.Count];
				for (int i = 0; i < v.Length; i++)
				{
					object x = r[i];
					if (x == null)
						continue;
					switch (kinds[i])
					{
						case "int":
							v[i] = (int)(long)Engine.ToInt(x);
							break;
						case "bigint":
							v[i] = (long)Engine.ToInt(x);
							break;
						case "bit":
							v[i] = (long)Engine.ToBit(x) != 0;
							break;
						case "float":
							v[i] = (double)Engine.ToNum(x);
							break;
						case "datetime":
							v[i] = Engine.ParseDate((string)Engine.ToDate(x));
							break;
						default:
							v[i] = Engine.ToStr(x);
							break;
					}
				}
				vals.Add(v);
			}
			Next();
			w.Write((byte)0x81);
			w.Write((ushort)cols.Count);
			for (int i = 0; i < cols.Count; i++)
			{
				w.Write(0);
				w.Write((ushort)1);
				switch (kinds[i])
				{
					case "int": case "bigint":
						w.Write(new byte[] { 0x26, (byte)(kinds[i] == "int" ? 4 : 8) });
						break;
					case "bit":
						w.Write(new byte[] { 0x68, 1 });
						break;
					case "float":
						w.Write(new byte[] { 0x6D, 8 });
						break;
					case "datetime":
						w.Write(new byte[] { 0x6F, 8 });
						break;
					case "nvarchar":
						w.Write((byte)0xE7);
						w.Write((ushort)(sizes[i] * 2));
						w.Write(Collation);
						break;
					default:
						w.Write((byte)0x63);
						w.Write(0x7FFFFFFE);
						w.Write(Collation);
						w.Write((byte)1);
						w.Write((ushort)1);
						w.Write(Encoding.Unicode.GetBytes("t"));
						break;
				}
				BVarChar(cols[i].Name ?? "");
			}
			foreach (var v in vals)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < v.Length; i++)
					Write(kinds[i], v[i]);
			}
			Done((byte)(inProc ? 0xFF : 0xFD), 0x10, 0xC1, rows.Count);
		}

		void Write(string kind, object v)
		{
			switch (kind)
			{
				case "int":
					w.Write((byte)(v == null ? 0 : 4));
					if (v != null)
						w.Write((int)v);
					break;
				case "bigint":
					w.Write((byte)(v == null ? 0 : 8));
					if (v != null)
						w.Write((long)v);
					break;
				case "bit":
					w.Write((byte)(v == null ? 0 : 1));
					if (v != null)
						w.Write((byte)((bool)v ? 1 : 0));
					break;
				case "float":
					w.Write((byte)(v == null ? 0 : 8));
					if (v != null)
						w.Write((double)v);
					break;
				case "datetime":
					w.Write((byte)(v == null ? 0 : 8));
					if (v != null)
					{
						var d = (DateTime)v;
						int days = (d.Date - Epoch).Days;
						uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
						if (ticks >= 25920000)
						{
							days++;
							ticks = 0;
						}
						w.Write(days);
						w.Write(ticks);
					}
					break;
				case "nvarchar":
					if (v == null)
						w.Write((ushort)0xFFFF);
					else
					{
						w.Write((ushort)(((string)v).Length * 2));
						w.Write(Encoding.Unicode.GetBytes((string)v));
					}
					break;
				default:
					if (v == null)
						w.Write((byte)0);
					else
					{
						w.Write((byte)16);
						w.Write(new byte[24]);
						w.Write(((string)v).Length * 2);
						w.Write(Encoding.Unicode.GetBytes((string)v));
					}
					break;
			}
		}
	}
}
