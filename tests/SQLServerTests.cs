/*
 * Connects to a local TDS server through the SQLServerDSN setting and checks the SQL Server
 * helpers. Commands return "" or the server's error text, and selects return a DataSet or null. A
 * failing command must release its connection.
 */
using System.Configuration;
using System.Data;
using VS_WebFramework;
using Xunit;

namespace VS_Web_Framework.Tests
{
    // Runs against the SQL Server stand-in that .ci/run starts: stubs/tds_server.py on localhost:14330.
    public class SQLServerTests
    {
        private static string SQLServerDSN = ConfigurationManager.AppSettings.Get("SQLServerDSN");
        private LFIDBConnection DBConnection = new LFIDBConnection();

        [Fact]
        public void CommandsAndSelectOnSQLServer()
        {
            // Dropping the table first lets the test run again against a server that kept it.
            Assert.Equal("", DBConnection.ExecuteCommandSQLServer("drop table if exists offices", SQLServerDSN, "CommandsAndSelectOnSQLServer"));
            Assert.Equal("", DBConnection.ExecuteCommandSQLServer("create table offices (office_id integer, office_name varchar(50), rate float)", SQLServerDSN, ""));
            Assert.Equal("", DBConnection.ExecuteCommandSQLServer("insert into offices values (1, 'Main Office', 1.5), (2, null, null)", SQLServerDSN, ""));

            DataSet dataSet = DBConnection.ExecuteSELSQLServer("select office_id, office_name, rate from offices order by office_id", SQLServerDSN, "CommandsAndSelectOnSQLServer");
            DataTable offices = dataSet.Tables[0];
            Assert.Equal(2, offices.Rows.Count);
            // The integer column comes back as a long, the float as a double, and a SQL null as
            // DBNull.Value.
            Assert.Equal(1L, offices.Rows[0]["office_id"]);
            Assert.Equal("Main Office", offices.Rows[0]["office_name"]);
            Assert.Equal(1.5, offices.Rows[0]["rate"]);
            Assert.Equal(System.DBNull.Value, offices.Rows[1]["office_name"]);
        }

        [Fact]
        public void FailingStatementOnSQLServer()
        {
            Assert.Contains("no such table: no_such_table", DBConnection.ExecuteCommandSQLServer("delete from no_such_table", SQLServerDSN, ""));
            // With a pool of one connection, the next command only gets a connection if the failed one was closed.
            Assert.Contains("no such table: no_such_table", DBConnection.ExecuteCommandSQLServer("delete from no_such_table", SQLServerDSN + ";Max Pool Size=1;Connect Timeout=2", ""));
            // This uses the same string as the call above, so it draws on the same one-connection
            // pool. Connect Timeout=2 caps the wait for a connection, so one left open by the
            // failed command would make this return an error within about two seconds instead of
            // "".
            Assert.Equal("", DBConnection.ExecuteCommandSQLServer("select 1", SQLServerDSN + ";Max Pool Size=1;Connect Timeout=2", ""));
            // A failing select returns null instead of a DataSet.
            Assert.Null(DBConnection.ExecuteSELSQLServer("select * from no_such_table", SQLServerDSN, ""));
        }
    }
}
