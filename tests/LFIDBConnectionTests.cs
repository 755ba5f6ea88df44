/*
 * Exercises the ODBC wrapper and the web service's database calls against a PostgreSQL database
 * that is reseeded before each test, so every test starts from the same three apps, three location
 * rows, two agents and three users. Most checks pair a call that should succeed with one that
 * should fail, and assert how each method reports failure: an empty string, false, null or an
 * error text. A second connection string names a database that does not exist and drives the
 * connection-failure paths. The reseeding method is also called by the example tests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Threading;
using VS_WebFramework;
using Xunit;

namespace VS_Web_Framework.Tests
{
    // Runs against the StaffCom stand-in (stubs/staffcom.sql on PostgreSQL), reset before each test.
    public class LFIDBConnectionTests
    {
        private static string DSN = ConfigurationManager.AppSettings.Get("StaffComDSN");
        /// <summary>
        /// Differs from the working DSN only if that DSN contains exactly "Database=staffcom";
        /// otherwise Replace leaves it unchanged and the failure checks would connect.
        /// </summary>
        private static string DownDSN = DSN.Replace("Database=staffcom", "Database=nosuchdatabase");
        private LFIDBConnection DBConnection = new LFIDBConnection();
        private WELRETROWebServices WebServices = new WELRETROWebServices();

        /// <summary>
        /// xUnit builds a new instance for every test, so this reseeds before each one.
        /// </summary>
        public LFIDBConnectionTests()
        {
            ResetStaffComData();
        }

        internal static void ResetStaffComData()
        {
            using (OdbcConnection connection = new OdbcConnection(DSN))
            {
                connection.Open();
                // The deletes come first so that every run starts from exactly these rows.
                // supported_apps rows are (id, name, active flag, authentication flag):
                // NULLFLAGAPP has a null authentication flag and INACTIVEAPP is inactive. users
                // rows store passwords through the database's sf_encryptpassword, and row 102
                // points at location 12, whose flag is 'N'.
                new OdbcCommand(@"delete from supported_apps; delete from location_staff; delete from agents; delete from sec_users; delete from users;
                    insert into supported_apps values (1, 'ACTIVEAPP', 'Y', 'Y'), (2, 'NULLFLAGAPP', 'Y', null), (3, 'INACTIVEAPP', 'N', 'Y');
                    insert into location_staff values (10, 'CORP', 'Y'), (11, 'CORP', 'Y'), (12, 'CORP', 'N');
                    insert into agents values (10, 'Y'), (11, 'N');
                    insert into sec_users values (10, 'jane', 'secret'), (11, 'john', 'secret');
                    insert into users values (100, 'jane', sf_encryptpassword('secret'), 'Y', 'Y', 10), (101, 'bob', sf_encryptpassword('secret'), 'Y', 'N', null),
                        (102, 'mary', sf_encryptpassword('secret'), 'Y', 'Y', 12)", connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void FormatStringThroughDatabase()
        {
            // Worked example: hyphen, apostrophe, "!" and "." are dropped while letters, digits
            // and spaces stay, so "a-b c'd! 1.2" becomes "ab cd 12". With an unreachable database
            // the input comes back unchanged.
            Assert.Equal("ab cd 12", WebServices.FormatString("a-b c'd! 1.2", DSN));
            Assert.Equal("a-b", WebServices.FormatString("a-b", DownDSN));
        }

        [Fact]
        public void ValidateSupportedApp()
        {
            string appId, staffcomAuthentication;
            // Success is an empty message; the outs carry the app id as text and the app's
            // authentication flag.
            Assert.Equal("", WebServices.ValidateSupportedApp("ACTIVEAPP", out appId, out staffcomAuthentication));
            Assert.Equal("1", appId);
            Assert.Equal("Y", staffcomAuthentication);

            // A null flag in the table is reported as "N".
            Assert.Equal("", WebServices.ValidateSupportedApp("NULLFLAGAPP", out appId, out staffcomAuthentication));
            Assert.Equal("2", appId);
            Assert.Equal("N", staffcomAuthentication);

            // The mixed-case name still finds the row, the message repeats it upper-cased, and the
            // app id out is cleared to "".
            Assert.Equal("INACTIVEAPP is not a valid application supported by WELRETRO hosted Webservices", WebServices.ValidateSupportedApp("InactiveApp", out appId, out staffcomAuthentication));
            Assert.Equal("", appId);
            Assert.Equal(" Supported App name cannot be blank to authenticate the WELRETRO hosted Webservices", WebServices.ValidateSupportedApp("", out appId, out staffcomAuthentication));

            // This method takes its connection from the WebServicesDSN setting rather than from an
            // argument, so the setting is swapped here and restored in finally for the tests that
            // follow.
            WELRETROWebServicesTests.SetAppSetting("WebServicesDSN", DownDSN);
            try
            {
                Assert.Equal("Error in connecting to database " + DownDSN, WebServices.ValidateSupportedApp("ACTIVEAPP", out appId, out staffcomAuthentication));
            }
            finally
            {
                WELRETROWebServicesTests.SetAppSetting("WebServicesDSN", DSN);
            }
        }

        [Fact]
        public void Connections()
        {
            // closeConnection reports true and leaves the connection closed.
            OdbcConnection connection = DBConnection.openConnection(DSN);
            Assert.True(DBConnection.isConnected(connection));
            Assert.True(DBConnection.closeConnection(connection));
            Assert.False(DBConnection.isConnected(connection));

            connection = DBConnection.getSQLServerConnection(DSN);
            Assert.True(DBConnection.isConnected(connection));
            DBConnection.closeConnection(connection);
            // A failed connect yields null rather than an exception.
            Assert.Null(DBConnection.getSQLServerConnection(DownDSN));
        }

        [Fact]
        public void ExecuteSELReadsRows()
        {
            DataSet dataSet = new DataSet();
            // The DataSet overload fills Tables[0]; the DataTable overload fills the table it is
            // given.
            DBConnection.ExecuteSEL(dataSet, "select app_name from supported_apps where active_indicator = 'Y' order by app_name", DSN);
            Assert.Equal(new[] { "ACTIVEAPP", "NULLFLAGAPP" }, ColumnValues(dataSet.Tables[0], "app_name"));

            DataTable dataTable = new DataTable();
            DBConnection.ExecuteSEL(dataTable, "select app_name from supported_apps where active_indicator = 'N'", DSN);
            Assert.Equal(new[] { "INACTIVEAPP" }, ColumnValues(dataTable, "app_name"));

            dataSet = new DataSet();
            // ODBC binds "?" markers by position, so the parameter's name plays no part in
            // matching.
            DBConnection.ExecuteSEL(dataSet, "select app_name from supported_apps where supported_app_id = ?", DSN, new List<OdbcParameter> { new OdbcParameter("id", 2) });
            Assert.Equal(new[] { "NULLFLAGAPP" }, ColumnValues(dataSet.Tables[0], "app_name"));

            OdbcConnection connection = DBConnection.getConnection(DSN);
            dataSet = new DataSet();
            // Given an open connection, ExecuteSEL closes it afterwards, as the last assertion
            // shows.
            DBConnection.ExecuteSEL(dataSet, "select count(*) as app_count from supported_apps", connection);
            Assert.Equal("3", dataSet.Tables[0].Rows[0]["app_count"].ToString());
            Assert.False(DBConnection.isConnected(connection));
        }

        [Fact]
        public void ExecuteSQLAndExecuteCommand()
        {
            // Returns true only when a row changed: the NOSUCHAPP update matches nothing and gives
            // false, and so does the error on a missing table.
            Assert.True(DBConnection.ExecuteSQL("update supported_apps set active_indicator = 'N' where app_name = 'ACTIVEAPP'", DSN));
            Assert.False(DBConnection.ExecuteSQL("update supported_apps set active_indicator = 'N' where app_name = 'NOSUCHAPP'", DSN));
            Assert.False(DBConnection.ExecuteSQL("update no_such_table set active_indicator = 'N'", DSN));

            // ExecuteCommand returns "" on success and, on failure, the driver's error text, which
            // names the table.
            Assert.Equal("", DBConnection.ExecuteCommand("delete from supported_apps where app_name = 'INACTIVEAPP'", DSN));
            Assert.Contains("no_such_table", DBConnection.ExecuteCommand("delete from no_such_table", DSN));

            DataTable dataTable = new DataTable();
            // Only NULLFLAGAPP stays active: ACTIVEAPP was set to 'N' above and INACTIVEAPP
            // deleted.
            DBConnection.ExecuteSEL(dataTable, "select app_name from supported_apps where active_indicator = 'Y'", DSN);
            Assert.Equal(new[] { "NULLFLAGAPP" }, ColumnValues(dataTable, "app_name"));
        }

        [Fact]
        public void FailedSelectsAndCommandsLogTheErrorAndCloseTheirConnections()
        {
            // A fresh table name per run keeps the asserted log lines from matching entries that
            // were written before.
            string table = "no_such_table_" + Guid.NewGuid().ToString("N");
            // The baseline is taken before the failing calls; the counting connection is itself
            // included both times, so the two numbers compare.
            int connectionCount = StaffComConnectionCount();
            DBConnection.ExecuteSEL(new DataSet(), "select * from " + table + " where n = 1", DSN);
            // The overload with two more arguments, the last "N", must still log its failure.
            DBConnection.ExecuteSEL(new DataSet(), "select * from " + table + " where n = 2", DSN, "", "N");
            DBConnection.ExecuteSEL(new DataSet(), "select * from " + table + " where n = ? and 3 = 3", DSN, new List<OdbcParameter> { new OdbcParameter("n", 3) });
            DBConnection.ExecuteSEL(new DataTable(), "select * from " + table + " where n = 4", DSN);
            // The connection-taking overload and the ExecuteCommand below are checked only for
            // releasing their connections, not for log entries.
            DBConnection.ExecuteSEL(new DataSet(), "select * from " + table + " where n = 5", DBConnection.getConnection(DSN));
            DBConnection.ExecuteCommand("delete from " + table + " where n = 6", DSN);

            // Each logged failure holds a line " SQL=<statement>" set between newlines.
            string errors = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt");
            foreach (string sql in new[] { "n = 1", "n = 2", "n = ? and 3 = 3", "n = 4" })
                Assert.Contains("\n SQL=select * from " + table + " where " + sql + "\n", errors);
            // A server session can outlast the client's close for a moment, so the count is polled
            // up to 50 times at 100 ms, about five seconds, before the final check.
            for (int i = 0; i < 50 && StaffComConnectionCount() > connectionCount; i++)
                Thread.Sleep(100);
            Assert.True(StaffComConnectionCount() <= connectionCount);
        }

        private static int StaffComConnectionCount()
        {
            using (OdbcConnection connection = new OdbcConnection(DSN))
            {
                connection.Open();
                // pg_stat_activity has one row per server session; filtering on the database name
                // also counts this method's own connection.
                return Convert.ToInt32(new OdbcCommand("select count(*) from pg_stat_activity where datname = 'staffcom'", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void ExecuteWithParams()
        {
            OdbcConnection connection = DBConnection.getConnection(DSN);
            // These static helpers take an open connection and pairs of ODBC type and value, which
            // are bound in order to the "?" markers.
            var select = LFIDBConnection.ExecuteSelectWithParams(connection, "select app_name from supported_apps where active_indicator = ? order by app_name",
                new KeyValuePair<OdbcType, object>(OdbcType.VarChar, "Y"));
            // Results carry IsSuccess, a Response and, on failure, an ErrorMessage.
            Assert.True(select.IsSuccess);
            Assert.Equal(new[] { "ACTIVEAPP", "NULLFLAGAPP" }, ColumnValues(select.Response.Tables[0], "app_name"));

            var command = LFIDBConnection.ExecuteCommandWithParams(connection, "update supported_apps set staffcom_authentication = ? where active_indicator = ?",
                new KeyValuePair<OdbcType, object>(OdbcType.VarChar, "N"), new KeyValuePair<OdbcType, object>(OdbcType.VarChar, "Y"));
            Assert.True(command.IsSuccess);
            // Response.Value is the affected row count: both active apps, ACTIVEAPP and
            // NULLFLAGAPP, match.
            Assert.Equal(2, command.Response.Value);

            var failedSelect = LFIDBConnection.ExecuteSelectWithParams(connection, "select * from no_such_table");
            Assert.False(failedSelect.IsSuccess);
            // Errors come back prefixed with the method's name instead of being thrown.
            Assert.StartsWith("ExecuteSelectWithParams: ", failedSelect.ErrorMessage);
            var failedCommand = LFIDBConnection.ExecuteCommandWithParams(connection, "delete from no_such_table");
            Assert.False(failedCommand.IsSuccess);
            Assert.StartsWith("ExecuteCommandWithParams: ", failedCommand.ErrorMessage);
            DBConnection.closeConnection(connection);
        }

        [Fact]
        public void AuthenticateUser()
        {
            // Both seeded sec_users rows have the same password, and location rows 10 and 11 are
            // alike; the only seeded difference is the agents flag, 'Y' for 10 and 'N' for 11, and
            // the second user is the one refused.
            Assert.True(DBConnection.AuthenticateUser("jane", "secret", DSN));
            Assert.False(DBConnection.AuthenticateUser("jane", "wrong", DSN));
            Assert.False(DBConnection.AuthenticateUser("john", "secret", DSN));
        }

        [Fact]
        public void AuthenticateIssuesTrackingUser()
        {
            string userId = "";
            // The ref argument receives users.id as text on success.
            Assert.True(DBConnection.AuthenticateIssuesTrackingUser("jane", "secret", DSN, ref userId));
            Assert.Equal("100", userId);
            // Row 101 has a null location and passes. Row 102 points at location 12, flagged 'N',
            // and fails with the id cleared to "".
            Assert.True(DBConnection.AuthenticateIssuesTrackingUser("bob", "secret", DSN, ref userId));
            Assert.Equal("101", userId);
            Assert.False(DBConnection.AuthenticateIssuesTrackingUser("mary", "secret", DSN, ref userId));
            Assert.Equal("", userId);
            // A wrong password also fails.
            Assert.False(DBConnection.AuthenticateIssuesTrackingUser("bob", "wrong", DSN, ref userId));
        }

        [Fact]
        public void AuthenticateStaffComUser()
        {
            string locationStaffId = "";
            // The password goes in already encrypted by EncryptString. Success returns "" and sets
            // the location_staff id as text.
            Assert.Equal("", DBConnection.AuthenticateStaffComUser("CORP", "jane", WebServices.EncryptString("secret"), DSN, ref locationStaffId));
            Assert.Equal("10", locationStaffId);
            // Failure returns this fixed text and clears the id.
            Assert.Equal("Invalid Userid/Password", DBConnection.AuthenticateStaffComUser("CORP", "jane", WebServices.EncryptString("wrong"), DSN, ref locationStaffId));
            Assert.Equal("", locationStaffId);
        }

        /// <summary>
        /// Reads one column of every row as text, in row order, so the array comparisons rely on
        /// each query's ORDER BY.
        /// </summary>
        private static string[] ColumnValues(DataTable table, string column)
        {
            string[] values = new string[table.Rows.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = table.Rows[i][column].ToString();
            return values;
        }
    }
}
