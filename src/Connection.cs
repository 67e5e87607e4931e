/*
 * Exposes connection strings and new, unopened connections for the main, YellowBase and error
 * databases, all read from application settings, and writes error text through the error
 * database's LogError stored procedure; each DB or ErrorDB read gives a fresh connection the
 * caller must open and dispose.
 */
namespace Misadex.DataConn
{
    public static class Connection
    {
        public static string DBConnectString { get { return Misadex.DataConn.Properties.Settings.Default.NavConnStr; } }
        public static string YellowBaseConnStr { get { return Misadex.DataConn.Properties.Settings.Default.YellowBaseConnStr; } }


        /// <summary>Open new sql connection with Connectionstring</summary>
        /// <returns>new connection</returns>
        public static System.Data.SqlClient.SqlConnection DB { get { return new System.Data.SqlClient.SqlConnection(DBConnectString); } }
        /// <summary>
        /// The error database from application settings (ErrorDBConnStr), so LogError writes here.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection ErrorDB { get { return new System.Data.SqlClient.SqlConnection(Misadex.DataConn.Properties.Settings.Default.ErrorDBConnStr); } }
        /// <summary>
        /// Open runs before the try, so a failed Open throws without reaching the Close; once the
        /// connection is open, the finally closes it even when the procedure call fails, and that
        /// failure still reaches the caller.
        /// </summary>
        public static void LogError(string ErrorTxt)
        {
            System.Data.SqlClient.SqlConnection DB = ErrorDB;
            System.Data.SqlClient.SqlCommand logCommand = new System.Data.SqlClient.SqlCommand();
            logCommand.CommandText = "LogError";
            logCommand.CommandType = System.Data.CommandType.StoredProcedure;
            logCommand.Parameters.AddWithValue("@ErrorTxt",ErrorTxt);
            logCommand.Connection = DB;
            DB.Open();
            try
            {
                logCommand.ExecuteNonQuery();
            }
            finally
            {
                DB.Close();
            }
        }
    }
}
