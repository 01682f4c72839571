// Stand-in for SQL Server, the .Text database's host: the System.Data.SqlClient members that MiteFen
// calls, running its queries on a SQLite file (stubs/dottext.sql) through Microsoft.Data.Sqlite and
// giving values back typed as SQL Server does: BIT as bool, DATETIME as DateTime, NULL as DBNull.
namespace System.Data.SqlClient
{
	using System;
	using System.Globalization;

	using Microsoft.Data.Sqlite;

	public class SqlConnection : SqliteConnection
	{
		public SqlConnection(string connectionString) : base(connectionString)
		{
		}
	}

	public class SqlCommand : SqliteCommand
	{
		public SqlCommand(string commandText, SqlConnection connection) : base(commandText, connection)
		{
		}

		public new SqlDataReader ExecuteReader()
		{
			return new SqlDataReader(base.ExecuteReader());
		}

		// An aggregate such as MAX(DateAdded) has no declared type in SQLite: a date comes back as its text.
		public override object ExecuteScalar()
		{
			object value = base.ExecuteScalar();
			DateTime date;
			// Only this exact text form becomes a DateTime; SQL Server always returns DATETIME
			// values as DateTime.
			if (value is string && DateTime.TryParseExact((string) value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				return date;
			}
			return value;
		}
	}

	public class SqlDataReader
	{
		private SqliteDataReader m_Reader;

		public SqlDataReader(SqliteDataReader reader)
		{
			this.m_Reader = reader;
		}

		public object this[string name]
		{
			get
			{
				int ordinal = this.m_Reader.GetOrdinal(name);
				if (this.m_Reader.IsDBNull(ordinal))
				{
					return DBNull.Value;
				}
				switch (this.m_Reader.GetDataTypeName(ordinal))
				{
					case "BIT":
						return this.m_Reader.GetBoolean(ordinal);
					case "DATETIME":
						return this.m_Reader.GetDateTime(ordinal);
					default:
						return this.m_Reader.GetValue(ordinal);
				}
			}
		}

		public bool Read()
		{
			return this.m_Reader.Read();
		}

		public int GetOrdinal(string name)
		{
			return this.m_Reader.GetOrdinal(name);
		}

		public bool IsDBNull(int ordinal)
		{
			return this.m_Reader.IsDBNull(ordinal);
		}

		public void Close()
		{
			this.m_Reader.Close();
		}
	}
}
