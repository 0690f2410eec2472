// Stand-in for SQL Server, which can't be had here: a small TDS listener on loopback that the
// library's System.Data.SqlClient connects to. It logs in to MariaDB with the login's user name,
// password and database, and hands each stored procedure call on to MariaDB, which does the work.
// Usage: SqlServerStandIn [port] (1433 by default).
using System.Net;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
listener.Start();
while (true)
	new Thread(new Session(listener.AcceptTcpClient()).Run).Start();

class Session(TcpClient client)
{
	readonly NetworkStream net = client.GetStream();
	MySqlConnection db;

	public void Run()
	{
		try
		{
			var head = new byte[8];
			while (true)
			{
				var message = new MemoryStream();
				do
				{
					net.ReadExactly(head);
					var body = new byte[(head[2] << 8 | head[3]) - 8];
					net.ReadExactly(body);
					message.Write(body);
				} while ((head[1] & 1) == 0);
				var reply = new MemoryStream();
				var w = new BinaryWriter(reply);
				// SQL batches and other message types get a reply with no tokens here, whereas SQL
				// Server runs or answers them.
				switch (head[0])
				{
					case 0x12: w.Write(Convert.FromHexString("00001a00060100200001020021000103002200000400220001ff0f0007d00000020000")); break;
					case 0x10: Login(message.ToArray(), w); break;
					case 0x03: Rpc(message.ToArray(), w); break;
					case 0x06: Done(w, 0xfd, 0x20, 0, 0); break;
				}
				Send(reply.ToArray());
			}
		}
		catch (IOException) { }
		finally { db?.Dispose(); client.Dispose(); }
	}

	void Login(byte[] m, BinaryWriter w)
	{
		byte[] Field(int at) => m.AsSpan(BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2).ToArray();
		var password = Field(44).Select(b => (byte)((b ^ 0xa5) << 4 & 0xf0 | (b ^ 0xa5) >> 4)).ToArray();
		db = new MySqlConnection(new MySqlConnectionStringBuilder
		{
			Server = "localhost",
			UserID = Encoding.Unicode.GetString(Field(40)),
			Password = Encoding.Unicode.GetString(password),
			Database = Encoding.Unicode.GetString(Field(68)),
		}.ConnectionString);
		try { db.Open(); }
		catch (MySqlException e)
		{
			Error(w, 18456, e.Message, 14);
			Done(w, 0xfd, 2, 0, 0);
			return;
		}
		w.Write(Convert.FromHexString("e3080007050904d0003400"));
		w.Write((byte)0xad);
		w.Write((ushort)50);
		w.Write(Convert.FromHexString("0174000004"));
		Text1(w, "Microsoft SQL Server");
		w.Write(Convert.FromHexString("0f0007d0"));
		Done(w, 0xfd, 0, 0, 0);
	}

	void Rpc(byte[] m, BinaryWriter w)
	{
		int pos = BitConverter.ToInt32(m, 0), length = BitConverter.ToUInt16(m, pos);
		// Only the last dotted part of the procedure name is kept, so a schema or database prefix
		// is dropped, whereas SQL Server resolves the named schema.
		var name = Encoding.Unicode.GetString(m, pos + 2, length * 2).Split('.')[^1].Trim('[', ']');
		pos += 4 + length * 2;
		var values = new List<object>();
		while (pos < m.Length)
		{
			pos += 1 + m[pos] * 2;
			bool leftNull = (m[pos++] & 2) != 0;
			byte type = m[pos++];
			object value = DBNull.Value;
			if (type == 0xe7 && BitConverter.ToUInt16(m, pos) == 0xffff)
			{
				// nvarchar(max): an 8-byte total (-1 for NULL), then chunks of a 4-byte length and data, ending with 0
				pos += 7;
				if (BitConverter.ToInt64(m, pos) == -1)
					pos += 8;
				else
				{
					var text = new MemoryStream();
					for (pos += 8; (length = BitConverter.ToInt32(m, pos)) != 0; pos += 4 + length)
						text.Write(m, pos + 4, length);
					value = Encoding.Unicode.GetString(text.ToArray());
					pos += 4;
				}
				length = 0;
			}
			else if (type == 0xe7)
			{
				length = BitConverter.ToUInt16(m, pos + 7);
				pos += 9;
				if (length != 0xffff)
					value = Encoding.Unicode.GetString(m, pos, length);
				else
					length = 0;
			}
			else
			{
				length = m[pos + 1];
				pos += 2;
				if (length > 0)
					value = type == 0x68 ? m[pos] != 0 : BitConverter.ToInt32(m, pos);
			}
			pos += length;
			values.Add(leftNull ? DBNull.Value : value);
		}
		try
		{
			if (name == "sp_procedure_params_100_managed")
				Derive((string)values[0], w);
			else
				Call(name, values, w);
			w.Write((byte)0x79);
			w.Write(0);
			Done(w, 0xfe, 0, 0xe0, 0);
		}
		catch (MySqlException e)
		{
			// Errors carry MariaDB's error number and message, not the numbers SQL Server would
			// give.
			Error(w, e.Number, e.Message, 16);
			Done(w, 0xfe, 2, 0xe0, 0);
		}
	}

	void Call(string name, List<object> values, BinaryWriter w)
	{
		using var cmd = new MySqlCommand($"CALL `{name}`({string.Join(",", values.Select((_, i) => "@p" + i))})", db);
		for (int i = 0; i < values.Count; i++)
			cmd.Parameters.AddWithValue("@p" + i, values[i]);
		using var r = cmd.ExecuteReader();
		do
		{
			if (r.FieldCount == 0)
				continue;
			var types = Enumerable.Range(0, r.FieldCount).Select(i => Code(r.GetFieldType(i))).ToArray();
			Columns(w, Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray(), types);
			int rows = 0;
			for (var row = new object[r.FieldCount]; r.Read(); rows++)
			{
				r.GetValues(row);
				Row(w, types, row);
			}
			Done(w, 0xff, 0x11, 0xc1, rows);
		} while (r.NextResult());
	}

	/// <summary>
	/// Primitive types other than bool and short, and decimal, go out as a 4-byte int, and
	/// everything else goes out as nvarchar text. SQL Server, by contrast, sends bigint, float,
	/// decimal and date columns in their own types.
	/// </summary>
	static char Code(Type type) =>
		type == typeof(bool) ? 'b' : type == typeof(short) ? 's' : type.IsPrimitive || type == typeof(decimal) ? 'i' : 'n';

	// SqlCommandBuilder.DeriveParameters: one row a parameter, the return value first; no rows for no procedure
	void Derive(string procedure, BinaryWriter w)
	{
		using var cmd = new MySqlCommand("SELECT p.PARAMETER_NAME, p.DATA_TYPE, p.CHARACTER_MAXIMUM_LENGTH, p.PARAMETER_MODE "
			+ "FROM information_schema.ROUTINES r LEFT JOIN information_schema.PARAMETERS p "
			+ "ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME "
			+ "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_NAME = @name ORDER BY p.ORDINAL_POSITION", db);
		cmd.Parameters.AddWithValue("@name", procedure);
		var rows = new List<object[]>();
		using (var r = cmd.ExecuteReader())
			while (r.Read())
			{
				if (rows.Count == 0)
					rows.Add(["@RETURN_VALUE", (short)4, (short)8, DBNull.Value]);
				if (!r.IsDBNull(0))
					rows.Add(["@" + r.GetString(0), (short)(r.GetString(3) == "IN" ? 1 : r.GetString(3) == "OUT" ? 3 : 2),
						(short)(r.GetString(1) == "int" ? 8 : r.GetString(1) == "tinyint" ? 2 : 12), r.GetValue(2)]);
			}
		char[] types = ['n', 's', 's', 'i'];
		Columns(w, ["PARAMETER_NAME", "PARAMETER_TYPE", "MANAGED_DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH"], types);
		foreach (var row in rows)
			Row(w, types, row);
		Done(w, 0xff, 0x11, 0xc1, rows.Count);
	}

	static void Columns(BinaryWriter w, string[] names, char[] types)
	{
		w.Write((byte)0x81);
		w.Write((ushort)names.Length);
		for (int i = 0; i < names.Length; i++)
		{
			w.Write(0);
			w.Write((ushort)1);
			w.Write(types[i] switch { 'i' => [0x26, 4], 's' => [0x26, 2], 'b' => [0x68, 1], _ => new byte[] { 0xe7, 0x40, 0x1f, 9, 4, 0xd0, 0, 0x34 } });
			Text1(w, names[i]);
		}
	}

	static void Row(BinaryWriter w, char[] types, object[] row)
	{
		w.Write((byte)0xd1);
		for (int i = 0; i < row.Length; i++)
		{
			if (row[i] is DBNull)
				w.Write(types[i] == 'n' ? [0xff, 0xff] : new byte[] { 0 });
			else if (types[i] == 'n')
			{
				var text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture));
				w.Write((ushort)text.Length);
				w.Write(text);
			}
			else if (types[i] == 'b')
				w.Write([1, (byte)(Convert.ToBoolean(row[i]) ? 1 : 0)]);
			else if (types[i] == 's')
			{
				w.Write((byte)2);
				w.Write(Convert.ToInt16(row[i]));
			}
			else
			{
				w.Write((byte)4);
				w.Write(Convert.ToInt32(row[i]));
			}
		}
	}

	static void Error(BinaryWriter w, int number, string message, byte severity)
	{
		w.Write((byte)0xaa);
		w.Write((ushort)(14 + message.Length * 2));
		w.Write(number);
		w.Write((byte)1);
		w.Write(severity);
		w.Write((ushort)message.Length);
		w.Write(Encoding.Unicode.GetBytes(message));
		w.Write((ushort)0);
		w.Write(0);
	}

	static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
	{
		w.Write(token);
		w.Write(status);
		w.Write(command);
		w.Write(rows);
	}

	static void Text1(BinaryWriter w, string text)
	{
		w.Write((byte)text.Length);
		w.Write(Encoding.Unicode.GetBytes(text));
	}

	// replies go out in packets of at most 4096 bytes, the last one marked
	void Send(byte[] data)
	{
		for (int at = 0, id = 1; ; id++)
		{
			int n = Math.Min(4088, data.Length - at);
			bool last = at + n == data.Length;
			net.Write([4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0]);
			net.Write(data, at, n);
			at += n;
			if (last)
				break;
		}
	}
}
