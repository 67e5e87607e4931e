/*
 * Runs ad hoc SQL strings as non-queries, scalars or a filled DataTable, each call on a new
 * connection that is closed and disposed before it returns. Every one-argument overload uses the
 * ConnectionString property, which starts as Connection.DBConnectString and can be changed, while
 * the two-argument overloads take a connection string directly. Failures turn into a default
 * result (0, null or the table as filled so far); all methods but NonQueryNoLog also write the
 * exception to ErrorLog with a QuickSql| tag.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace Misadex.DataConn
{
    public class QuickSql
    {
        private string _ConnectionString;

        public string ConnectionString
        {
            get { return _ConnectionString; }
            set { _ConnectionString = value; }
        }

        public QuickSql()
        {
            this._ConnectionString = Connection.DBConnectString;
            
        }


        /// <summary>
        /// Non query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int NonQueryNoLog(string sql)
        {
            return NonQueryNoLog(this.ConnectionString, sql);
        }

        /// <summary>
        /// Non query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int NonQueryNoLog(string ConnectionString, string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                // Open sits outside the try, so an unreachable server or a bad connection string
                // throws to the caller instead of returning 0.
                conn.Open();
                try
                {
                    // A failing statement returns 0 with nothing logged, so 0 cannot tell a
                    // failure from a statement that touched no rows.
                    int rows = cmd.ExecuteNonQuery();
                    conn.Close();


                    return rows;
                }
                catch
                {
                    conn.Close();
                    return 0;
                }



            }
        }

        /// <summary>
        /// Non query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int NonQuery(string sql)
        {
            return NonQuery(this.ConnectionString, sql);
        }

        /// <summary>
        /// Non query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int NonQuery(string ConnectionString, string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                try
                {
                    int rows = cmd.ExecuteNonQuery();
                    conn.Close();


                    return rows;
                }
                catch (Exception x)
                {
                    conn.Close();
                    // The logging insert runs on the main database through SqlCmd; if it throws
                    // too, that exception leaves this method in place of the 0.
                    ErrorLog.Insert(x, "QuickSql|NonQuery");
                    return 0;
                }



            }
        }


        public int StoredNonQuery(string sql)
        {
            return StoredNonQuery(this.ConnectionString, sql);
        }

        public int StoredNonQuery(string ConnectionString, string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                // CommandType.Text sends sql as a batch, so any arguments of a procedure call must
                // be written into the string itself.
                cmd.CommandType = CommandType.Text;
                conn.Open();


                try
                {
                    int rows = cmd.ExecuteNonQuery();
                    conn.Close();
                    return rows;
                }
                catch (Exception x)
                {
                    conn.Close();
                    ErrorLog.Insert(x, "QuickSql|StoredNonQuery");
                    return 0;
                }



            }
        }

        /// <summary>
        /// Scalar query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ScalarQuery(string sql)
        {
            return ScalarQuery(ConnectionString, sql);
        }

        /// <summary>
        /// Scalar query, dispose conn/command
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ScalarQuery(string ConnectionString, string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                try
                {
                    // The boxed result is unboxed straight to int, so an empty result, NULL or a
                    // bigint such as COUNT_BIG(*) throws, is logged and gives 0, while COUNT(*)
                    // returns its int value.
                    int result = (int)cmd.ExecuteScalar();
                    conn.Close();

                    return result;
                }
                catch (Exception x)
                {
                    conn.Close();
                    ErrorLog.Insert(x, "QuickSql|ScalarQuery");
                    return 0;
                }


            }
        }

        public DataTable GetTable(string sql)
        {
            return GetTable(this.ConnectionString, sql);
        }

        public DataTable GetTable(string ConnectionString, string sql)
        {
            using (SqlDataAdapter da = new SqlDataAdapter(sql, ConnectionString))
            {
                DataTable dt = new DataTable();
                try
                {
                    // Opening inside the try means connection failures are logged here too; Fill
                    // leaves an already open connection open, hence the explicit Close.
                    da.SelectCommand.Connection.Open();
                    da.Fill(dt);

                    da.SelectCommand.Connection.Close();
                }
                catch (Exception x)
                {
                    da.SelectCommand.Connection.Close();
                    // On failure the table is returned empty or with the rows filled before the
                    // error, and the log entry uses the QuickSql|ScalarQuery tag.
                    ErrorLog.Insert(x, "QuickSql|ScalarQuery");
                }

                return dt;
            }
        }

        public object ScalarObjectQuery(string sql)
        {
            return ScalarObjectQuery(ConnectionString, sql);
            
        }

        public object ScalarObjectQuery(string ConnectionString, string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                try
                {
                    // ExecuteScalar gives null when no row comes back and DBNull.Value when the
                    // first column is NULL, so a null result can mean either no row or a logged
                    // failure.
                    object result = cmd.ExecuteScalar();
                    conn.Close();

                    return result;
                }
                catch (Exception x)
                {
                    conn.Close();
                    ErrorLog.Insert(x, "QuickSql|ScalarQuery");
                    return null;
                }


            }
        }

    }
}
