/*
 * Runs SELECT queries against a SQL Server catalog over OLE DB and loads the rows into DataSets
 * that callers read afterwards. InitConnection must run first, because it creates the connection
 * that every query method uses. Each query method builds a new command and adapter, then fills a
 * fresh DataSet. On failure it shows a warning box and returns 0. On success it sets is_connected
 * and returns 1.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;

namespace AutoUpdate
{
	public class Patcher_DB
	{
		public bool is_connected;
		public string ServerName;
		public string default_query_string;
		public string current_query_string;
		public OleDbConnection oleDbConnection_FINDIT;
		public OleDbDataAdapter oleDbDataAdapter_FINDIT;
		public OleDbCommand oleDbSelectCommand1;
		public DataSet dataSet;
		public DataSet dataSet1;
		public Patcher_DB()
		{
			is_connected = false;

			// Both query strings start as the same select of node rows whose isdeleted flag is
			// 'N'; the string ends in spaces, so text appended directly stays separated from the
			// quoted 'N'.
			default_query_string = "select name, rawip, osname, scratchDir,agentrelease, status, nodeid from nodelist where isdeleted = 'N'  ";
			current_query_string = "select name, rawip, osname, scratchDir,agentrelease, status, nodeid from nodelist where isdeleted = 'N'  ";
		}

		public int InitConnection(string dbservername) 
		{
			ServerName = dbservername;
			oleDbConnection_FINDIT = new OleDbConnection();

			// The server name is appended as the Data Source, the final setting. No connection is
			// opened here: the adapter's Fill opens a closed connection for each query and closes
			// it again.
			oleDbConnection_FINDIT.ConnectionString = "User ID=DB_USER;PASSWORD=DB_PASSWORD;Initial Catalog=findit;Use Procedure for Prepare=1;Provider=\"SQLOLEDB.1\";Persist Security Info=False;Use Encryption for Data=False;Packet Size=4096;Data Source="+dbservername;

           
			return 1;
		}
		public int Disconnect() 
		{
			return 1;
		}
		public int Query(string qstr) // defaultquery plus more 
		{
			try 
			{
				OleDbCommand selectCMD = new OleDbCommand(qstr);
				selectCMD.Connection = oleDbConnection_FINDIT;
				OleDbDataAdapter oleDbDataAdapter_FINDIT = new OleDbDataAdapter(qstr, oleDbConnection_FINDIT);

				oleDbDataAdapter_FINDIT.SelectCommand = selectCMD;
				dataSet = new DataSet("nodelist");
				// Each call replaces dataSet with a new one, so the previous result is dropped;
				// the rows land in a table named nodelist.
				oleDbDataAdapter_FINDIT.Fill(dataSet, "nodelist");
			}
			catch (Exception e) 
			{
				// Any failure shows the error together with the query text and returns 0, leaving
				// is_connected unchanged.
				MessageBox.Show(e.Message+" "+qstr, "Db Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return 0; 
			}
			is_connected = true;
			return 1;
		}
		public int Query1(string qstr) // defaultquery plus more 
		{
			try 
			{
				OleDbCommand selectCMD = new OleDbCommand(qstr);
				selectCMD.Connection = oleDbConnection_FINDIT;
				OleDbDataAdapter oleDbDataAdapter_FINDIT = new OleDbDataAdapter(qstr, oleDbConnection_FINDIT);

				oleDbDataAdapter_FINDIT.SelectCommand = selectCMD;
				dataSet1 = new DataSet("nodelist");
				// Results go to dataSet1 in a table named update, so this can run alongside Query
				// without replacing dataSet.
				oleDbDataAdapter_FINDIT.Fill(dataSet1, "update");
			}
			catch (Exception e) 
			{
				MessageBox.Show(e.Message+" "+qstr, "Db Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return 0; 
			}
			is_connected = true;
			return 1;
		}
		public int Query(string qstr, string q_datasetname) // defaultquery plus more 
		{
			try 
			{
				OleDbCommand selectCMD = new OleDbCommand(qstr);
				selectCMD.Connection = oleDbConnection_FINDIT;
				OleDbDataAdapter oleDbDataAdapter_FINDIT = new OleDbDataAdapter(qstr, oleDbConnection_FINDIT);

				oleDbDataAdapter_FINDIT.SelectCommand = selectCMD;
				dataSet = new DataSet(q_datasetname);
				// The given name is used for both the DataSet and its table, so callers read
				// dataSet.Tables[q_datasetname].
				oleDbDataAdapter_FINDIT.Fill(dataSet, q_datasetname);
			}
			catch (Exception e) 
			{
				MessageBox.Show(e.Message+" "+qstr, "Db Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return 0; 
			}
			is_connected = true;
			return 1;
		}
	}
}
