/*
 * Opens ODBC connections and runs queries, commands and user-login checks, plus a few SQL Server
 * paths through SqlClient. getConnection adds fixed driver keywords and a time-stamped CON tag to
 * the caller's connection string, opens it and runs a session option statement. Most ExecuteSEL,
 * ExecuteSQL and ExecuteCommand overloads call it, run one statement and close the connection
 * again. Failures are mostly caught rather than thrown: they are appended to DBConnectionError.txt
 * in the application base directory and reported as a false, an error string or an unfilled
 * DataSet. The instance query paths pass the SQL to CreateDebugSQLFile, while the static
 * WithParams methods wrap their outcome in GenericResponse and log nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VS_WebFramework
{
    public class LFIDBConnection
    {
        /// <summary>
        /// Used only to hand each executed SQL text, with the caller name, to CreateDebugSQLFile.
        /// </summary>
        private WELRETROWebServices WebFrameworkServices = new WELRETROWebServices();
        public LFIDBConnection()
        {
        }

        /// <summary>
        /// adsn must be a complete ODBC connection string, because the method appends to it. If
        /// Open throws, the error is logged and the unopened connection is still returned, so
        /// callers check isConnected before using it, as the ExecuteSEL overloads do.
        /// </summary>
        public OdbcConnection getConnection(string adsn)
        {
            string lsConnectionId,lsCon;

            lsConnectionId = "DotNetProject";
            // Builds a timestamp as month/day/year hour:minute:second:millisecond from
            // DateTime.Now with no zero padding, so 9 hours 5 minutes 2 seconds gives 9:5:2 rather
            // than 09:05:02.
            lsCon = System.DateTime.Now.Month.ToString() + "/" ;
            lsCon = lsCon + System.DateTime.Now.Day.ToString() + "/" ;
            lsCon = lsCon + System.DateTime.Now.Year.ToString() + " " ;
            lsCon = lsCon + System.DateTime.Now.Hour.ToString() + ":" ;
            lsCon = lsCon + System.DateTime.Now.Minute.ToString() + ":" ;
            lsCon = lsCon + System.DateTime.Now.Second.ToString() + ":" ;
            lsCon = lsCon + System.DateTime.Now.Millisecond.ToString();

            OdbcConnection aOdbcConnection = new OdbcConnection();

            string lsConnectionString = adsn + ";autostop=YES;integrated=NO;debug=NO;disablemultirowfetch=NO;compress=NO";

            aOdbcConnection.ConnectionString = lsConnectionString;


            // Tags the connection with CON= followed by the fixed id, a space and the timestamp,
            // so connections opened at different moments carry different tags.
            aOdbcConnection.ConnectionString = aOdbcConnection.ConnectionString + ";CON=" + lsConnectionId + " " + lsCon;
            try
            {
                aOdbcConnection.Open();
                // The session option statement runs only after a successful open. ExecuteSQL
                // catches and logs its own failures and its result is ignored here, so the
                // connection is returned open even if the option was not set.
                if (this.isConnected(aOdbcConnection) == true)
                {
                    ExecuteSQL("SET TEMPORARY OPTION connection_authentication='Company=Example Staffing Co;Application=StaffCom;Signature=YOUR_SIGNATURE'", aOdbcConnection);
                }
            }
            catch (Exception e)
            {
                // After a failed Open the connection is returned in whatever state Open left it,
                // so isConnected reports false for it.
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\r\n\r\n" +
                     DateTime.Now.ToString() + "\r\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\r\n" +
                     e.Message + "\r\n");
                return aOdbcConnection;
            }

            return aOdbcConnection;
        }


        /// <summary>
        /// Unlike getConnection, this uses adsn unchanged, with no added keywords or session
        /// option. It returns null rather than the unopened connection when Open throws.
        /// </summary>
        public OdbcConnection getSQLServerConnection(string adsn)
        {
            OdbcConnection aOdbcConnection = new OdbcConnection();
            aOdbcConnection.ConnectionString = adsn;

            try
            {
                aOdbcConnection.Open();
                if (this.isConnected(aOdbcConnection) == true)
                {
                    return aOdbcConnection;
                }

            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n");
                aOdbcConnection = null;
                return aOdbcConnection;
            }

            // Reached when Open returned without an exception but the state is not Open; the
            // connection is then returned as is.
            return aOdbcConnection;
        }

        /// <summary>
        /// Alias for getConnection, with the same result when the open fails.
        /// </summary>
        public OdbcConnection openConnection(string adsn)
        {
            return getConnection(adsn);
        }

        /// <summary>
        /// Compares the state name case-insensitively with OPEN, so any other ConnectionState, such
        /// as Closed or Connecting, counts as not connected. A null argument throws, so a null from
        /// getSQLServerConnection must be checked first.
        /// </summary>
        public bool isConnected(OdbcConnection aconn)
        {
            string lsResult;

            lsResult = aconn.State.ToString();
            if (lsResult.ToUpper() == "OPEN")
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns true when the connection is no longer Open after Close. ADO.NET allows closing
        /// an already closed connection, and that case also returns true.
        /// </summary>
        public bool closeConnection(OdbcConnection aconn)
        {
            aconn.Close();
            string lsResult = aconn.State.ToString();
            if (lsResult.ToUpper() == "OPEN")
            { return false; }
            else
            { return true; }

        }

        /// <summary>
        /// Fills ads through the caller's connection and then closes it, so the connection must be
        /// reopened before another statement. On an exception the message and the SQL are logged
        /// and the connection is closed. The debug file entry is written whether or not the fill
        /// succeeded.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, OdbcConnection aconn, string asCallerMethodName)
        {
            try
            {

                OdbcDataAdapter dbAdapter = new OdbcDataAdapter();
                dbAdapter.SelectCommand = new OdbcCommand(aSQL, aconn);
                // Fill adds a table for each result set to ads. If aconn is closed, Fill opens it
                // for the call and closes it again.
                dbAdapter.Fill(ads);
                closeConnection(aconn);
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + aSQL + "\n");
                if (aconn != null)
                    closeConnection(aconn);
                ads = null;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL);
        }
        /// <summary>
        /// Passes an empty caller name on to the debug file.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, OdbcConnection aconn)
        {
            ExecuteSEL(ads, aSQL, aconn, "");
        }
        /// <summary>
        /// Same as the four-argument DSN overload, except that createLog is passed on to
        /// CreateDebugSQLFile.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, string aDSNConnection, string asCallerMethodName, string createLog)
        {
            OdbcConnection aconn = null;
            try
            {

                aconn = getConnection(aDSNConnection);

                // getConnection logs and swallows open failures, so this state check is what keeps
                // an unopened connection away from Fill. Nothing is logged again on this path, and
                // ads gets no new table.
                if (!isConnected(aconn))
                {
                    ads = null;
                }
                else
                {
                    OdbcDataAdapter dbAdapter = new OdbcDataAdapter();
                    dbAdapter.SelectCommand = new OdbcCommand(aSQL, aconn);
                    dbAdapter.Fill(ads);
                    closeConnection(aconn);
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     ex.Message + "\n SQL=" + aSQL + "\n");
                if (aconn != null)
                    closeConnection(aconn);
                ads = null;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL, createLog);
        }

        /// <summary>
        /// Opens a fresh connection from aDSNConnection for this one query and closes it
        /// afterwards. The method returns nothing, so callers can tell failure only from the
        /// DataSet, for example by finding that no table was added.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, string aDSNConnection, string asCallerMethodName)
        {
            OdbcConnection aconn = null;
            try
            {

                aconn = getConnection(aDSNConnection);

                if (!isConnected(aconn))
                {
                    ads = null;
                }
                else
                {
                    OdbcDataAdapter dbAdapter = new OdbcDataAdapter();
                    dbAdapter.SelectCommand = new OdbcCommand(aSQL, aconn);
                    dbAdapter.Fill(ads);
                    closeConnection(aconn);
                }
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + aSQL + "\n");
                if (aconn != null)
                    closeConnection(aconn);
                ads = null;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL);
        }

        /// <summary>
        /// The ODBC provider binds parameters by position, so parameterList must follow the order
        /// of the ? markers in aSQL; the parameter names do not affect binding.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, string aDSNConnection, string asCallerMethodName, List<OdbcParameter> parameterList)
        {
            OdbcConnection aconn = null;
            try
            {

                aconn = getConnection(aDSNConnection);

                if (!isConnected(aconn))
                {
                    ads = null;
                }
                else
                {
                    OdbcCommand dbCmd = new OdbcCommand(aSQL, aconn);

                    // A null or empty list runs aSQL without parameters, so aSQL should then
                    // contain no ? markers.
                    if (parameterList !=null && parameterList.Count>0)
                    dbCmd.Parameters.AddRange(parameterList.ToArray());

                    OdbcDataAdapter dbAdapter = new OdbcDataAdapter();
                    dbAdapter.SelectCommand = dbCmd;
                    dbAdapter.Fill(ads);
                    closeConnection(aconn);
                }
            }
            catch (Exception ex)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     ex.Message + "\n SQL=" + aSQL + "\n");
                if (aconn != null)
                    closeConnection(aconn);
                ads = null;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL);
        }

        /// <summary>
        /// Runs aSQL through SqlClient on a new connection and returns the filled DataSet, or null
        /// if anything throws. Errors here are not written to DBConnectionError.txt, and the debug
        /// file entry is written on both paths.
        /// </summary>
        public DataSet ExecuteSELSQLServer(string aSQL, string aDSNConnection, string asCallerMethodName)
        {
            DataSet ads = new DataSet();
            SqlTransaction transaction = null;

            using (SqlConnection connection = new SqlConnection(aDSNConnection))
            {
                try
                {
                    connection.Open();
                    //Create a transaction object
                    transaction = connection.BeginTransaction(IsolationLevel.ReadUncommitted);

                    // The transaction is there to read at ReadUncommitted, which lets the select
                    // see rows that other sessions have not committed. It is disposed in finally
                    // without a commit.
                    SqlCommand command = new SqlCommand(aSQL, connection);
                    // SqlClient refuses to run a command on a connection with a pending local
                    // transaction unless the command is assigned to that transaction.
                    command.Transaction = transaction;

                    SqlDataAdapter dbAdapter = new SqlDataAdapter(command);
                    dbAdapter.Fill(ads);
                    connection.Close();
                    dbAdapter.Dispose();
                    command.Dispose();
                }
                catch (Exception)
                {
                    ads = null;
                }
                finally
                {
                    // On success Close was already called in the try, and closing again is
                    // allowed. This block covers the failure path before the using block also
                    // disposes the connection.
                    if (transaction != null)
                        transaction.Dispose();
                    connection.Close();
                    connection.Dispose();
                }
            }

            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL);
            return ads;
        }

        /// <summary>
        /// Returns an empty string on success or the exception message on failure, with no entry in
        /// DBConnectionError.txt. The debug file entry is written only on success, because the
        /// catch returns first.
        /// </summary>
        public string ExecuteCommandSQLServer(string asSQL, string aDSNConnection, string asCallerMethodName)
        {
            SqlConnection sqlConnection1 = null;
            try
            {
                sqlConnection1 = new SqlConnection(aDSNConnection);
                sqlConnection1.Open();
                SqlCommand cmd = new SqlCommand(asSQL, sqlConnection1);
                cmd.ExecuteNonQuery();
                sqlConnection1.Close();
                sqlConnection1 = null;
                cmd = null;
            }
            catch (Exception ex)
            {
                if (sqlConnection1 != null)
                    sqlConnection1.Close();
                return ex.Message;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, asSQL);
            return "";
        }



        /// <summary>
        /// This and the following short overloads pass an empty caller name to the full versions.
        /// </summary>
        public void ExecuteSEL(DataSet ads, string aSQL, string aDSNConnection)
        {
            ExecuteSEL( ads, aSQL,  aDSNConnection, "") ;
        }

        public void ExecuteSEL(DataSet ads, string aSQL, string aDSNConnection, List<OdbcParameter> parameterList )
        {
            ExecuteSEL(ads, aSQL, aDSNConnection, "", parameterList);
        }

        /// <summary>
        /// Same flow as the DataSet overload, but Fill loads the first result set into the caller's
        /// DataTable.
        /// </summary>
        public void ExecuteSEL(DataTable ads, string aSQL, string aDSNConnection, string asCallerMethodName)
        {
            OdbcConnection aconn = null;
            try
            {

                aconn = getConnection(aDSNConnection);

                if (!isConnected(aconn))
                {
                    ads = null;
                }
                else
                {
                    OdbcDataAdapter dbAdapter = new OdbcDataAdapter();
                    dbAdapter.SelectCommand = new OdbcCommand(aSQL, aconn);
                    dbAdapter.Fill(ads);
                    closeConnection(aconn);
                }
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + aSQL + "\n");
                if (aconn != null)
                    closeConnection(aconn);
                ads = null;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, aSQL);
        }

        public void ExecuteSEL(DataTable ads, string aSQL, string aDSNConnection)
        {
            ExecuteSEL(ads, aSQL, aDSNConnection, "");
        }

        /// <summary>
        /// Runs asSQL on the caller's connection and leaves it open. The result is true when
        /// ExecuteNonQuery reports any count other than 0. An UPDATE touching 3 rows gives true,
        /// and one touching none gives false, the same as an error. A statement for which the
        /// provider reports -1 gives true.
        /// </summary>
        public bool ExecuteSQL(string asSQL, OdbcConnection aConn, string asCallerMethodName)
        {
            bool lbResult = false;
            OdbcCommand cmd = null;
            try
            {
                cmd = new OdbcCommand(asSQL, aConn);
                int liCount = cmd.ExecuteNonQuery();
                if (liCount == 0)
                {
                    lbResult = false;
                }
                else { lbResult = true; }
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + asSQL + "\n");
                lbResult = false;
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, asSQL);
            return lbResult;
        }

        public bool ExecuteSQL(string asSQL, OdbcConnection aConn)
        {
            return ExecuteSQL(asSQL, aConn, "");
        }

        /// <summary>
        /// Opens a connection, delegates to the two-argument ExecuteSQL and then closes it. If the
        /// open failed, the inner call throws on the closed connection, logs that itself and
        /// returns false. The inner call also writes a debug entry with an empty caller name, so
        /// one statement produces two entries.
        /// </summary>
        public bool ExecuteSQL(string asSQL, string aDSNConnection, string asCallerMethodName)
        {
            OdbcConnection aConn;
            bool lbResult = false;
            try
            {
                aConn = getConnection(aDSNConnection);
                lbResult = ExecuteSQL(asSQL, aConn);
                closeConnection(aConn);
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + asSQL + "\n");
                lbResult = false;

            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, asSQL);
            return lbResult;

        }

        public bool ExecuteSQL(string asSQL, string aDSNConnection)
        {
            return ExecuteSQL(asSQL, aDSNConnection, "");
        }

        /// <summary>
        /// getConnection is called outside the try, but it catches its own open failures. An
        /// unopened connection then makes ExecuteNonQuery throw, which is logged and returned as
        /// the message. Returns an empty string on success.
        /// </summary>
        public string ExecuteCommand(string asSQL, string aDSNConnection, string asCallerMethodName)
        {
            OdbcConnection aConn;
            string errorMessage;
            aConn = getConnection(aDSNConnection);
            OdbcCommand cmd = null;
            errorMessage = "";
            try
            {
                cmd = new OdbcCommand(asSQL, aConn);
                cmd.ExecuteNonQuery();

                closeConnection(aConn);
                errorMessage = "";
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n SQL=" + asSQL + "\n");
                errorMessage = e.Message;
                closeConnection(aConn);
            }
            WebFrameworkServices.CreateDebugSQLFile(asCallerMethodName, asSQL);
            return errorMessage;
        }

        public string ExecuteCommand(string asSQL, string aDSNConnection)
        {
            return ExecuteCommand(asSQL, aDSNConnection, "");
        }

        /// <summary>
        /// Counts rows joining location_staff, sec_users and agents for the given user name and
        /// password, with both the staff and the agent active. The password is compared as given,
        /// with no encryption function. Only a count of exactly 1 is accepted, so 0 or a duplicate
        /// match of 2 both return false.
        /// </summary>
        public bool AuthenticateUser(String aUserId, string aPassword, string aDSNConnection)
        {

            DataSet ds = new DataSet();
            try
            {
                string strSQL  = " Select count(*) as UserCount from location_staff, sec_users , agents ";

                strSQL += " Where location_staff.location_staff_id = sec_users.location_staff_id ";
                strSQL += " and agents.agent_id = location_staff.location_staff_id ";
                strSQL += " and user_name = ? and password = ?";
                strSQL += " and location_staff.active_indicator = 'Y' ";
                strSQL += " and agents.active_indicator = 'Y' ";

                List<OdbcParameter> parameterList = new List<OdbcParameter>();
                parameterList.Add(new OdbcParameter("user_name", aUserId ?? ""));
                parameterList.Add(new OdbcParameter("password", aPassword ?? ""));

                ExecuteSEL(ds, strSQL, aDSNConnection, parameterList);

                // A count query returns one row. If the query failed, no table was added and
                // Tables[0] throws; the catch logs that with the user id and returns false.
                if (ds.Tables[0].Rows.Count == 1)
                {

                    if (Convert.ToInt32(ds.Tables[0].Rows[0]["UserCount"]) == 1)

                        return true;

                    else

                        return false;

                }

                else
                    return (false);
            }
            catch (Exception e)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "DBConnectionError.txt",
                 "\n\n" +
                     DateTime.Now.ToString() + "\n" +
                      MethodBase.GetCurrentMethod().Name.ToString() + "\n" +
                     e.Message + "\n UserId=" + aUserId + "\n");
                return false;
            }
        }

        /// <summary>
        /// Looks the user up in users, comparing the stored password with sf_encryptpassword of the
        /// given one, and requires exactly one active match. aUserId is cleared first and set only
        /// on success. Exceptions return false without logging.
        /// </summary>
        public bool AuthenticateIssuesTrackingUser(String aUserName, string aPassword, string aDSNConnection, ref string aUserId)
        {

            DataSet ds = new DataSet();
            string sqlscript;

            string userid = "";

            aUserId = "";

            try
            {
                sqlscript = " Select staffcom_user, user_id, location_staff_id " ;

                sqlscript += " from users "; 

                sqlscript += " Where user_name = ? and user_password = sf_encryptpassword(?)   and active_ind = 'Y'";

                List<OdbcParameter> parameterList = new List<OdbcParameter>();
                parameterList.Add(new OdbcParameter("user_name", aUserName ?? ""));
                parameterList.Add(new OdbcParameter("user_password", aPassword ?? ""));

                ExecuteSEL(ds, sqlscript, aDSNConnection, parameterList);

                if (ds.Tables[0].Rows.Count == 1)
                {

                    userid = ds.Tables[0].Rows[0]["user_id"].ToString();

                    // Users flagged staffcom_user = Y pass only if their location_staff row is
                    // also active; all other users succeed on the first query alone.
                    if (ds.Tables[0].Rows[0]["staffcom_user"].ToString() == "Y")
                    {
                        sqlscript  = " Select active_indicator from location_staff where location_Staff_id = '" + ds.Tables[0].Rows[0]["location_staff_id"].ToString() + "'";

                        ds = new DataSet();


                        // If no location_staff row exists, Rows[0] throws and the catch returns
                        // false.
                        ExecuteSEL(ds, sqlscript, aDSNConnection);

                        if (ds.Tables[0].Rows[0]["active_indicator"].ToString()=="Y")
                        {
                            aUserId = userid;
                            return true;
                        }

                     }

                    else { aUserId = userid; return true; }
                    
                }

                else
                    return (false);

                // Reached when the staff row exists but its active_indicator is not Y.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string on success with aLocationStaffId set. When zero or several rows
        /// match, it returns the fixed text Invalid Userid/Password. Otherwise it returns the
        /// exception message, including when the query failed and Tables[0] does not exist.
        /// </summary>
        public string AuthenticateStaffComUser(String aCorpCode, String aUserName, string aPassword, string aDSNConnection, ref string aLocationStaffId)
        {

            DataSet ds = new DataSet();
            aLocationStaffId = "";
            try
            {
                 string sqlscript = " Select location_staff.location_staff_id as LocationStaffId ";
                sqlscript +=  "from location_staff, sec_users ";
                sqlscript +=  "   Where location_staff.location_staff_id = sec_users.location_staff_id ";
                sqlscript +=  "     and location_staff.corp_code = ?";
                sqlscript +=  "    and user_name = ?";
                // The encryption function is applied to the stored column and compared with the
                // parameter, so aPassword must already be in the form that function produces.
                sqlscript +=  "    and sf_encryptpassword(password)  = ?";
                sqlscript +=  "    and location_staff.active_indicator = 'Y'  ";

                List<OdbcParameter> parameterList = new List<OdbcParameter>();
                parameterList.Add(new OdbcParameter("corp_code", aCorpCode ?? ""));
                parameterList.Add(new OdbcParameter("user_name", aUserName ?? ""));
                parameterList.Add(new OdbcParameter("password", aPassword ?? ""));

                ExecuteSEL(ds, sqlscript, aDSNConnection, parameterList);
                if (ds.Tables[0].Rows.Count == 1)
                {
                    aLocationStaffId = ds.Tables[0].Rows[0]["LocationStaffId"].ToString();
                    return "";
                }

                else
                    return "Invalid Userid/Password";
                
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        #region UsingParams

        /// <summary>
        /// Executes a SELECT. Returns an error response upon error.
        /// </summary>
        /// <param name="connection">Connection object</param>
        /// <param name="sql">Command text.</param>
        /// <param name="parameters">Parameter list. To declare a null parameter use: KeyValuePair(OdbcType.null, null)</param>
        /// <returns></returns>
        public static GenericResponse<DataSet> ExecuteSelectWithParams(OdbcConnection connection, string sql, params KeyValuePair<System.Data.Odbc.OdbcType, object>[] parameters)
        {
            DataSet dataSet = new DataSet();
            try
            {
                // The connection is neither opened nor closed here: the caller passes an open
                // connection and keeps ownership of it.
                using (OdbcCommand command = new OdbcCommand(sql, connection))
                {
                    // The @paramN names are generated only for the collection. The ODBC provider
                    // binds by position, so parameters must follow the order of the ? markers in
                    // sql.
                    if (parameters != null && parameters.Length != 0)
                    {
                        for (int i = 0; i < parameters.Length; i++)
                            command.Parameters.Add(string.Format("@param{0}", i), parameters[i].Key).Value = parameters[i].Value;
                    }

                    OdbcDataReader dataReader = command.ExecuteReader();

                    DataTable dataTable = new DataTable();
                    // Load reads the reader's result into one new table, so a successful response
                    // always holds a DataSet with exactly one table.
                    dataTable.Load(dataReader);
                    dataSet.Tables.Add(dataTable);
                }                
            }
            catch (Exception ex)
            {
                return new GenericResponse<DataSet>(ex);
            }
            return new GenericResponse<DataSet>(dataSet);
        }

        /// <summary>
        /// Executes INSERT/UPDATE/DELETE. Returns an error response upon error.
        /// </summary>
        /// <param name="connection">Connection object</param>
        /// <param name="sql">Command text.</param>
        /// <param name="parameters">Parameter list. To declare a null parameter use: KeyValuePair(OdbcType.null, null)</param>
        /// <returns>Number of rows affected.</returns>
        public static GenericResponse<KeyValuePair<string,int>> ExecuteCommandWithParams(OdbcConnection connection, string sql, params KeyValuePair<System.Data.Odbc.OdbcType, object>[] parameters)
        {
            int rowsAffected = 0;
            try
            {
                using (OdbcCommand command = new OdbcCommand(sql, connection))
                {
                    if (parameters != null && parameters.Length != 0)
                    {
                        for (int i = 0; i < parameters.Length; i++)
                            command.Parameters.Add(string.Format("@param{0}", i), parameters[i].Key).Value = parameters[i].Value;
                    }

                    rowsAffected = command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                return new GenericResponse<KeyValuePair<string, int>>(ex);
            }
            // The key of the returned pair is always an empty string; only the value, the
            // ExecuteNonQuery count, carries data.
            return new GenericResponse<KeyValuePair<string, int>>(new KeyValuePair<string, int>("", rowsAffected));
        }


        /// <summary>
        /// Carries either a result or an exception. IsSuccess is true when no exception was stored.
        /// ErrorMessage reads the stored exception's message and throws on a successful response,
        /// so check IsSuccess first. The error constructor leaves Response at its default.
        /// </summary>
        public class GenericResponse<T>
        {
            /// <summary>
            /// Gets or sets the main response object
            /// </summary>
            public T Response { get; set; }
            /// <summary>
            /// Gets whether no exception occurred.
            /// </summary>
            public bool IsSuccess { get { return this.Exception == null; } }
            /// <summary>
            /// Gets the Generic Response error message if any exceptions occurred.
            /// </summary>
            public string ErrorMessage { get { return this.Exception.Message; } }
            /// <summary>
            /// Gets or sets the exception that occurred in this request.
            /// </summary>
            private Exception Exception { get; set; }

            /// <summary>
            /// Creates a successful generic response
            /// </summary>
            /// <param name="response">The response object that must be built and handled by the caller. In case of success, this is the expected response object.</param>
            public GenericResponse(T response)
            {
                this.Response = response;
            }

            /// <summary>
            /// Creates an error generic response.
            /// </summary>
            /// <param name="e">An exception that occurred in a method.</param>
            /// <param name="caller">The caller method. This is set automatically by using the [CallerMemberName] attribute wrapper.</param>
            public GenericResponse(Exception e, [CallerMemberName] string caller = "")
            {
                // Uses the innermost exception's message and prefixes the caller name supplied by
                // CallerMemberName. For example, a failure in ExecuteSelectWithParams with the
                // base message Timeout expired gives ExecuteSelectWithParams: Timeout expired.
                string message = e.GetBaseException() == null ? e.Message : e.GetBaseException().Message;
                this.Exception = string.IsNullOrWhiteSpace(caller) ? new Exception(message) : new Exception(caller + ": " + message);
            }
        }
        #endregion
    }
}
