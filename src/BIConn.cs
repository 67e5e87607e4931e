namespace Misadex.DataConn
{
    /// <summary>
    /// Connection details for the Northwind_bi database, from application settings (BIConnStr).
    /// </summary>
    public static class BIConn
    {
        /// <summary>
        /// endre denne for å endre hvilken database man skal rette seg mot
        /// </summary>
        public static string DBConnectString { get { return Misadex.DataConn.Properties.Settings.Default.BIConnStr; } }
        /// <summary>
        /// Each read builds a new, unopened connection that the caller must open and dispose.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection DB { get { return new System.Data.SqlClient.SqlConnection(Misadex.DataConn.BIConn.DBConnectString); } }
    }
}
