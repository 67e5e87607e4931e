/*
 * Reads per-table change counters from Misadex_CacheControl and table ids from sysobjects on the
 * Connection.DBConnectString database, each call on its own connection that is disposed
 * afterwards.
 */
using System.Linq;
using System.Data.SqlClient;

namespace Misadex.DataConn
{
    public class CacheControl
    {
        /// <summary>
        /// Returns true only when the stored State differs from LastState, and passes the value
        /// read out through State; a missing row, a NULL State or one not stored as bigint makes
        /// the unboxing cast throw, so State becomes -1 and the result is false.
        /// </summary>
        public static bool TableChanged(int TableID, long LastState, out long State)
        {
            string sql = "SELECT State FROM Misadex_CacheControl WHERE TableID=@TableID";
            using (SqlConnection conn = new SqlConnection(Connection.DBConnectString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("TableID", TableID);
                cmd.Parameters.AddWithValue("LastState", LastState);

                try
                {
                    conn.Open();
                    State = (long)cmd.ExecuteScalar();

                    return (LastState != State);
                }
                catch
                {
                    State = -1;
                    return false;
                }


            }
            

        }

        /// <summary>
        /// TableName is used as a LIKE pattern, so wildcards match; the first row's id is returned,
        /// and no match or any error gives 0.
        /// </summary>
        public static int GetTableID(string TableName)
        {
            string sql = "select id from sysobjects where name like @TableName";
            using (SqlConnection conn = new SqlConnection(Connection.DBConnectString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("TableName", TableName);

                try
                {
                    conn.Open();
                    return (int)cmd.ExecuteScalar();
                }
                catch
                {
                    return 0;
                }


            }
            

        }

    }
}
