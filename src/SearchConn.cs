namespace Misadex.DataConn
{
    public class SearchConn
    {
        /// <summary>
        /// endre denne for å endre hvilken database man skal rette seg mot
        /// </summary>
        public static string DBConnectString { get { return Misadex.DataConn.Properties.Settings.Default.SearchConnStr; } }
        /// <summary>
        /// Each read creates a new, unopened connection that the caller must open and dispose.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection DB { get { return new System.Data.SqlClient.SqlConnection(Misadex.DataConn.SearchConn.DBConnectString); } }
    }
}
