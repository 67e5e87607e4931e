/*
 * Checks QuickSql and SqlCmd against the schema tables. xUnit builds a new QuickSqlTests per test,
 * so the constructor clears TableIDs from 100 up before each one; failures are judged by the
 * return value and by the error-log row count before and after the call. SqlCmdTests runs an
 * insert, a scalar and a reader in turn, closing each.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Misadex.DataConn.Tests
{
    public class QuickSqlTests : DatabaseTest
    {
        private readonly QuickSql sql = new QuickSql();

        public QuickSqlTests()
        {
            sql.NonQuery("delete from Misadex_CacheControl where TableID >= 100");
        }

        [Fact]
        public void StatementsReturnRowsAffected()
        {
            Assert.Equal(1, sql.NonQuery("insert into Misadex_CacheControl (TableID, State) values (100, 1)"));
            Assert.Equal(1, sql.NonQueryNoLog("insert into Misadex_CacheControl (TableID, State) values (101, 1)"));
            // Rows 100 and 101, inserted just above, both match, hence 2.
            Assert.Equal(2, sql.StoredNonQuery("update Misadex_CacheControl set State = 2 where TableID >= 100"));
        }

        [Fact]
        public void ExecutionErrorsGiveZeroAndAreLoggedExceptByNonQueryNoLog()
        {
            // The missing table makes all three calls return 0; only NonQuery and StoredNonQuery
            // log, so the count rises by 2.
            int logged = LogCount();
            Assert.Equal(0, sql.NonQueryNoLog("insert into NoSuchTable values (1)"));
            Assert.Equal(logged, LogCount());
            Assert.Equal(0, sql.NonQuery("insert into NoSuchTable values (1)"));
            Assert.Equal(0, sql.StoredNonQuery("insert into NoSuchTable values (1)"));
            Assert.Equal(logged + 2, LogCount());
        }

        [Fact]
        public void ConnectionFailureReachesTheCaller()
        {
            // Nothing listens on port 1 and the timeout caps the wait at two seconds; unlike an
            // execution error, a failed connection must throw SqlException to the caller.
            sql.ConnectionString = "server=127.0.0.1,1;database=Northwind;uid=appuser;pwd=test;Connect Timeout=2";
            Assert.Throws<SqlException>(() => sql.NonQuery("select 1"));
        }

        [Fact]
        public void ConnectionStringChoosesTheDatabase()
        {
            string other = "server=127.0.0.1;database=QuickSqlOther;uid=appuser;pwd=test";
            // The table exists only in the other database, as the sysobjects count through a
            // default QuickSql at the end shows.
            sql.NonQuery(other, "create table Other (Id int)");
            Assert.Equal(1, sql.NonQuery(other, "insert into Other (Id) values (5)"));
            sql.ConnectionString = other;
            Assert.Equal(5, sql.ScalarQuery("select Id from Other"));
            Assert.Equal(0, new QuickSql().ScalarQuery("select count(*) from sysobjects where name = 'Other'"));
        }

        [Fact]
        public void ScalarQueryGivesAnIntElseZeroAndALoggedError()
        {
            sql.NonQuery("insert into Misadex_CacheControl (TableID, State) values (100, 9)");
            int logged = LogCount();
            Assert.Equal(100, sql.ScalarQuery("select TableID from Misadex_CacheControl where TableID = 100"));
            // State holds 9 yet gives 0 and logs an error, like the missing row below, hence
            // logged + 2; the GetTable test further down reads that column back as a long, not an
            // int.
            Assert.Equal(0, sql.ScalarQuery("select State from Misadex_CacheControl where TableID = 100"));
            Assert.Equal(0, sql.ScalarQuery("select TableID from Misadex_CacheControl where TableID = 999"));
            Assert.Equal(logged + 2, LogCount());
        }

        [Fact]
        public void ScalarObjectQueryGivesTheRawValue()
        {
            sql.NonQuery("insert into Misadex_CacheControl (TableID, State) values (100, null)");
            // A NULL column gives DBNull.Value and no row gives null, so the two cases stay apart,
            // unlike ScalarQuery's 0.
            Assert.Equal(100, sql.ScalarObjectQuery("select TableID from Misadex_CacheControl where TableID = 100"));
            Assert.Equal(DBNull.Value, sql.ScalarObjectQuery("select State from Misadex_CacheControl where TableID = 100"));
            Assert.Null(sql.ScalarObjectQuery("select State from Misadex_CacheControl where TableID = 999"));
        }

        [Fact]
        public void GetTableReturnsRowsElseAnEmptyTableAndALoggedError()
        {
            sql.NonQuery("insert into Misadex_CacheControl (TableID, State) values (100, 5000000000)");
            DataTable table = sql.GetTable("select TableID, State from Misadex_CacheControl where TableID >= 100");
            Assert.Equal(new[] { "TableID", "State" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            // 5000000000 is over int.MaxValue (2147483647), so State comes back as long while
            // TableID stays int.
            Assert.Equal(new object[] { 100, 5000000000L }, table.Rows[0].ItemArray);

            int logged = LogCount();
            // A failing query gives an empty table, not null, plus one log row.
            Assert.Equal(0, sql.GetTable("select * from NoSuchTable").Rows.Count);
            Assert.Equal(logged + 1, LogCount());
        }
    }

    public class SqlCmdTests : DatabaseTest
    {
        [Fact]
        public void CommandRunsWithTypedParameters()
        {
            // The log is emptied so the reader below sees only this row.
            new QuickSql().NonQuery("delete from Misadex_ErrorLog");
            SqlCmd insert = new SqlCmd("insert into Misadex_ErrorLog (ErrorTxt, ErrorDate) values (@Txt, @Date)");
            insert.AddParamater("@Txt", SqlDbType.VarChar, 20, "from SqlCmd");
            insert.AddParamater("@Date", SqlDbType.DateTime, 0, new DateTime(2026, 1, 2, 3, 4, 5), ParameterDirection.Input);
            insert.ExecuteNonQuery();
            Assert.Equal(1, insert.RowsAffected);
            insert.Close();

            SqlCmd twice = new SqlCmd("select @Number * 2");
            twice.AddParamater("@Number", SqlDbType.Int, 21);
            twice.ExecuteScalar();
            Assert.Equal(42, twice.ScalarOutput);
            twice.Close();

            SqlCmd read = new SqlCmd("select ErrorTxt, ErrorDate from Misadex_ErrorLog");
            read.ExecuteReader();
            Assert.True(read.ReaderOutput.Read());
            Assert.Equal("from SqlCmd", read.ReaderOutput.GetString(0));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), read.ReaderOutput.GetDateTime(1));
            read.Close();
            // ReaderOutput stays reachable after Close and reports closed, so Close also shuts the
            // reader.
            Assert.True(read.ReaderOutput.IsClosed);
        }
    }
}
