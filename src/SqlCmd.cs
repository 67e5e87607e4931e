/*
 * Wraps one SqlCommand on a new Connection.DB connection: parameters are added first, then one
 * Execute method opens the connection and stores its result in RowsAffected, ScalarOutput or
 * ReaderOutput, and Close must follow to release the reader, command and connection.
 */
using System.Data.SqlClient;
using System.Data;

namespace Misadex.DataConn
{
    public class SqlCmd
    {
        private SqlConnection _Conn;
        private SqlCommand _Cmd;
        private string _Sql;

        /// <summary>
        /// Stays 0 until ExecuteNonQuery sets it.
        /// </summary>
        private int _RowsAffected;
        private object _ScalarOutput;

        private SqlDataReader _ReaderOutput;

        public SqlCmd(string Sql)
        {
            _RowsAffected = 0;
            _Conn = Connection.DB;
            _Sql = Sql;
            _Cmd = new SqlCommand(_Sql, _Conn);

        }

        public void Close()
        {
            // The reader is closed before the connection because it reads over that connection;
            // after Close, ReaderOutput can no longer be read.
            if (_ReaderOutput != null)
            {
                _ReaderOutput.Close();
                _ReaderOutput.Dispose();
            }


            _Cmd.Connection.Close();
            _Cmd.Dispose();
            _Conn.Dispose();
        }

        /// <summary>
        /// Sql sent to server
        /// </summary>
        public string Sql
        {
            get
            {
                return (_Sql);
            }
        }

        public int RowsAffected
        {
            get
            {
                return (_RowsAffected);
            }
        }

        public object ScalarOutput
        {
            get
            {
                return (_ScalarOutput);
            }
        }

        public SqlDataReader ReaderOutput
        {
            get
            {
                return _ReaderOutput;
            }
        }

        public void ExecuteNonQuery()
        {
            // Each Execute opens the connection, so a second Execute on the same instance throws
            // because the connection is already open; a new SqlCmd is needed per run.
            _Cmd.Connection.Open();
            _RowsAffected = _Cmd.ExecuteNonQuery();
        }

        public void ExecuteScalar()
        {
            _Cmd.Connection.Open();
            _ScalarOutput = _Cmd.ExecuteScalar();
        }

        public void ExecuteReader()
        {
            _Cmd.Connection.Open();
            _ReaderOutput = _Cmd.ExecuteReader();
        }


        public void AddParamater(string ParameterName, SqlDbType SqlType, int Size, object Value, ParameterDirection Direction)
        {

           SqlParameter param = new SqlParameter();

            param.ParameterName = ParameterName;
            param.SqlDbType = SqlType;
            // Size 0 leaves Size unset so the provider infers it from the value; the
            // three-argument overload passes 0, and both shorter overloads use Input direction.
            if (Size != 0)
            {
                param.Size = Size;
            }
            param.Value = Value;
            param.Direction = Direction;
            
            _Cmd.Parameters.Add(param);
        }

        public void AddParamater(string ParameterName, SqlDbType SqlType, object Value)
        {
            AddParamater(ParameterName, SqlType, 0, Value,ParameterDirection.Input);
        }

        public void AddParamater(string ParameterName, SqlDbType SqlType, int Size, object Value)
        {
            AddParamater(ParameterName, SqlType,Size,Value, ParameterDirection.Input);
        }


    }
}
