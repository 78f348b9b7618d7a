/*
 * Checks Patcher_DB against a live database by inserting three node rows under a random name
 * prefix, two live and one marked deleted, and removing them afterwards. xUnit builds the class
 * anew for each test, so the rows are added before and deleted after every test, and the prefix
 * keeps them apart from other rows and other runs.
 */
using System;
using System.Data;
using System.Linq;
using AutoUpdate;
using MySqlConnector;
using Xunit;

namespace AutoUpdate.Tests
{
	/* Needs the findit catalog of the README on this machine's database server. */
	public class Patcher_DBTests : IDisposable
	{
		const string server = "localhost";
		readonly string prefix = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-";

		static void Execute(string sql, params object[] values)
		{
			// Each statement opens its own connection; values bind in order to @p0, @p1 and so on.
			using (MySqlConnection connection = new MySqlConnection("Server=" + server + ";Database=findit;User ID=DB_USER;Password=DB_PASSWORD"))
			{
				connection.Open();
				MySqlCommand command = new MySqlCommand(sql, connection);
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i]);
				command.ExecuteNonQuery();
			}
		}

		public Patcher_DBTests()
		{
			foreach (string[] node in new[] { new[] { "a", "N" }, new[] { "b", "N" }, new[] { "gone", "Y" } })
				Execute("insert into nodelist (name, rawip, osname, scratchDir, agentrelease, status, isdeleted) values (@p0, '127.0.0.1', 'LINUX', '/tmp', '4.0', 'up', @p1)", prefix + node[0], node[1]);
		}

		public void Dispose()
		{
			Execute("delete from nodelist where name like @p0", prefix + "%");
		}

		[Fact]
		public void Queries_fill_the_named_tables_from_the_site_database()
		{
			Patcher_DB db = new Patcher_DB();
			Assert.Equal(1, db.InitConnection(server));

			Assert.Equal(1, db.Query(db.default_query_string));
			DataTable nodes = db.dataSet.Tables["nodelist"];
			Assert.Equal(new[] { "name", "rawip", "osname", "scratchDir", "agentrelease", "status", "nodeid" },
				nodes.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			// The default query leaves out the row marked deleted, so of the prefixed rows only a
			// and b come back.
			Assert.Equal(new[] { prefix + "a", prefix + "b" },
				nodes.Rows.Cast<DataRow>().Select(r => (string)r["name"]).Where(n => n.StartsWith(prefix)).OrderBy(n => n));
			Assert.True(db.is_connected);

			DataSet before = db.dataSet;
			Assert.Equal(1, db.Query1("select name from nodelist where isdeleted = 'Y'"));
			// Query1 fills dataSet1, under the table name update, and leaves dataSet as the same
			// object.
			Assert.Same(before, db.dataSet);
			Assert.Contains(prefix + "gone", db.dataSet1.Tables["update"].Rows.Cast<DataRow>().Select(r => (string)r["name"]));

			Assert.Equal(1, db.Query("select name from nodelist", "nodes"));
			Assert.Equal("nodes", db.dataSet.DataSetName);
			// This query has no deleted filter, so all three prefixed rows count.
			Assert.Equal(3, db.dataSet.Tables["nodes"].Rows.Cast<DataRow>().Count(r => ((string)r["name"]).StartsWith(prefix)));
		}
	}
}
