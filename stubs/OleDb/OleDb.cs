/*
 * Stand-in for System.Data.OleDb, which Mono does not implement ("OleDb is not implemented").
 * It is compiled into AutoUpdate off Windows only, with just the members that Patcher_DB uses.
 * The OLE DB connection string names the server, catalog, user and password; the query runs
 * for real through MySqlConnector against MariaDB, which stands in for SQL Server.
 */
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		public string ConnectionString { get; set; }

		/* The same server, catalog, user and password, as a MySqlConnector connection. */
		internal MySqlConnection ToMySql()
		{
			DbConnectionStringBuilder oledb = new DbConnectionStringBuilder();
			oledb.ConnectionString = ConnectionString;
			MySqlConnectionStringBuilder mysql = new MySqlConnectionStringBuilder();
			mysql.Server = (string)oledb["Data Source"];
			mysql.Database = (string)oledb["Initial Catalog"];
			mysql.UserID = (string)oledb["User ID"];
			mysql.Password = (string)oledb["Password"];
			return new MySqlConnection(mysql.ConnectionString);
		}
	}

	public class OleDbCommand
	{
		internal string command_text;

		public OleDbConnection Connection { get; set; }

		public OleDbCommand(string cmdText)
		{
			command_text = cmdText;
		}
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand { get; set; }

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText);
			SelectCommand.Connection = selectConnection;
		}

		/* Opens and closes the connection itself, and fills (creating it if need be) the named table. */
		public int Fill(DataSet dataSet, string srcTable)
		{
			using (MySqlConnection connection = SelectCommand.Connection.ToMySql())
			using (MySqlDataAdapter adapter = new MySqlDataAdapter(SelectCommand.command_text, connection))
			{
				return adapter.Fill(dataSet, srcTable);
			}
		}
	}
}
