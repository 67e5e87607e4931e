/*
 * Appends error and debug text to Misadex_ErrorLog through SqlCmd on the main database, with
 * overloads that format an exception into one line, and can empty the table.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace Misadex.DataConn
{
    public static class ErrorLog
    {
        /// <summary>
        /// Text beyond 1024 characters is cut by the parameter size; the finally closes the
        /// command, but insert failures still reach the caller.
        /// </summary>
        public static void Insert(string Txt)
        {
            SqlCmd cmd = new SqlCmd("INSERT INTO Misadex_ErrorLog (ErrorTxt, ErrorDate) VALUES (@Txt, GETDATE())");
            cmd.AddParamater("@Txt", System.Data.SqlDbType.VarChar, 1024, Txt);
            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                cmd.Close();
            }

        }

        public static void Insert(Exception x, string From)
        {
            Insert(string.Format("Source: {0} | Target: {1} | Error: {2} | Text: {3}", x.Source, x.TargetSite, x.Message, From));
        }

        /// <summary>
        /// Each argument adds ": value", so InsertDebug(1, "a") logs "Debug: : 1: a" and no
        /// arguments log just "Debug: ".
        /// </summary>
        public static void InsertDebug(params Object[] obj)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("Debug: ");

            for (int i = 0; i < obj.Length; i++)
            {
                sb.AppendFormat(": {0}",obj[i]);
            }

            Insert(sb.ToString());
        }

        public static void Insert(Exception x)
        {
            Insert(x, "");
        }

        /// <summary>
        /// Truncate removes every row at once and throws to the caller on failure.
        /// </summary>
        public static void Clear()
        {
            string sql = "truncate table misadex_errorlog";

            using (SqlConnection conn = new SqlConnection(Connection.DBConnectString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            
        }
    }
}
