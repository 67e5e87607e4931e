/*
 * The static constructor runs once, before the first instance of any derived test class is built,
 * so the schema is in place before any test runs; LogCount reads the error-log row count in the
 * configured database for before-and-after checks.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Misadex.DataConn.Tests
{
    /// <summary>
    /// Applies Schema.sql once, through QuickSql, to the configured database and to devtest.
    /// </summary>
    public abstract class DatabaseTest
    {
        static DatabaseTest()
        {
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
            foreach (string batch in Regex.Split(schema, @"^GO\s*$", RegexOptions.Multiline))
            {
                new QuickSql().NonQuery(batch);
                new QuickSql().NonQuery(Connection.ErrorDB.ConnectionString, batch);
            }
        }

        protected static int LogCount()
        {
            return new QuickSql().ScalarQuery("select count(*) from Misadex_ErrorLog");
        }
    }
}
