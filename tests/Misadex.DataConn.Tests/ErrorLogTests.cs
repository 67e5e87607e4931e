/*
 * Checks the logging and cache-state helpers against the schema tables: LogError writes to the
 * error database, the ErrorLog forms write fixed-layout, time-stamped rows to the configured one
 * and Clear empties it, long text is cut, and CacheControl compares stored states and finds
 * objects by name pattern.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Misadex.DataConn.Tests
{
    public class ErrorLogTests : DatabaseTest
    {
        [Fact]
        public void LogErrorWritesToTheErrorDatabase()
        {
            Assert.Equal("server=dbserver.example;database=devtest;uid=erroruser;pwd=test", Connection.ErrorDB.ConnectionString);
            Connection.LogError("from LogError");
            Assert.Equal(1, new QuickSql().ScalarQuery(Connection.ErrorDB.ConnectionString, "select count(*) from Misadex_ErrorLog where ErrorTxt = 'from LogError'"));
        }

        [Fact]
        public void InsertFormsWriteStampedRowsAndClearEmptiesTheTable()
        {
            ErrorLog.Clear();
            // Record.Exception catches a genuinely thrown exception, so Source and TargetSite are
            // filled in for the expected texts.
            Exception thrown = Record.Exception(new Action(() => throw new InvalidOperationException("boom")));
            ErrorLog.Insert("plain");
            ErrorLog.Insert(thrown, "caller");
            ErrorLog.Insert(thrown);
            ErrorLog.InsertDebug(1, "a");

            DataTable rows = new QuickSql().GetTable("select ErrorTxt, ErrorDate from Misadex_ErrorLog");
            string target = thrown.TargetSite.ToString();
            Assert.Equal(new[] {
                "plain",
                "Source: Misadex.DataConn.Tests | Target: " + target + " | Error: boom | Text: caller",
                "Source: Misadex.DataConn.Tests | Target: " + target + " | Error: boom | Text: ",
                "Debug: : 1: a" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["ErrorTxt"]));
            // Each row must be stamped within the last minute, so ErrorDate is set at insert time.
            Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.InRange((DateTime)r["ErrorDate"], DateTime.Now.AddMinutes(-1), DateTime.Now));

            ErrorLog.Clear();
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void LongTextIsStoredCutTo1024Characters()
        {
            ErrorLog.Clear();
            ErrorLog.Insert(new string('x', 1500));
            // 1500 characters go in and the first 1024 come back: longer text is cut, not refused.
            Assert.Equal(new string('x', 1024), new QuickSql().ScalarObjectQuery("select ErrorTxt from Misadex_ErrorLog"));
        }
    }

    public class CacheControlTests : DatabaseTest
    {
        [Fact]
        public void TableChangedComparesTheStoredState()
        {
            // TableChanged is true only when a row exists and its State differs from the given
            // one; the out value is the stored State, or -1 when there is no row.
            new QuickSql().NonQuery("insert into Misadex_CacheControl (TableID, State) values (7, 42)");
            long state;
            Assert.True(CacheControl.TableChanged(7, 41, out state));
            Assert.Equal(42, state);
            Assert.False(CacheControl.TableChanged(7, 42, out state));
            Assert.Equal(42, state);
            Assert.False(CacheControl.TableChanged(999, 42, out state));
            Assert.Equal(-1, state);
        }

        [Fact]
        public void GetTableIDFindsAnObjectByPattern()
        {
            // The lower-case pattern must find Misadex_CacheControl; no match gives 0.
            Assert.NotEqual(0, CacheControl.GetTableID("misadex_cache%"));
            Assert.Equal(0, CacheControl.GetTableID("no_such_table%"));
        }
    }
}
