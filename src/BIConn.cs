namespace Misadex.DataConn
{
    /// <summary>
    /// Connection details for the Northwind_bi database; nothing here reads application settings.
    /// </summary>
    public static class BIConn
    {
        /// <summary>
        /// endre denne for å endre hvilken database man skal rette seg mot
        /// </summary>
        public static string DBConnectString { get { return "server=dbserver.example;database=Northwind_bi;uid=appuser;pwd=<password>"; } }
        /// <summary>
        /// Each read builds a new, unopened connection that the caller must open and dispose.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection DB { get { return new System.Data.SqlClient.SqlConnection(Misadex.DataConn.BIConn.DBConnectString); } }
    }
}
