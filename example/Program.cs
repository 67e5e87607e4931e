/*
 * Prepares both databases from Schema.sql, then calls the library as an application would:
 * NonQuery and ScalarQuery counts, a parameterized SqlCmd update, a TableChanged check, and
 * error-log entries read back.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Misadex.DataConn;

// Sets up the configured database (App.config) and the error database, then uses the library as a caller would.
string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
QuickSql sql = new QuickSql();
// GO separates batches only in SQL tools and is not SQL the server runs, so the text is split at
// lines holding just GO; Multiline makes ^ and $ match at each line.
foreach (string batch in Regex.Split(schema, @"^GO\s*$", RegexOptions.Multiline))
{
    sql.NonQuery(batch);
    sql.NonQuery(Connection.ErrorDB.ConnectionString, batch);
}

Console.WriteLine("Rows inserted: " + sql.NonQuery("insert into Misadex_CacheControl (TableID, State) values (1, 10)"));
Console.WriteLine("Tables cached: " + sql.ScalarQuery("select count(*) from Misadex_CacheControl"));

SqlCmd cmd = new SqlCmd("update Misadex_CacheControl set State = @State where TableID = 1");
cmd.AddParamater("@State", SqlDbType.BigInt, 11L);
cmd.ExecuteNonQuery();
cmd.Close();
Console.WriteLine("Rows updated by SqlCmd: " + cmd.RowsAffected);

long state;
// The row was set to 11 above, so comparing with 10 gives true and state 11.
Console.WriteLine("Table 1 changed since state 10: " + CacheControl.TableChanged(1, 10, out state) + ", state now " + state);

ErrorLog.Insert("written by the example");
Connection.LogError("logged by the example");
foreach (DataRow row in sql.GetTable("select ErrorTxt, ErrorDate from Misadex_ErrorLog").Rows)
{
    Console.WriteLine("Error log: " + row["ErrorTxt"] + " at " + row["ErrorDate"]);
}
Console.WriteLine("Error database log: " + sql.ScalarObjectQuery(Connection.ErrorDB.ConnectionString, "select ErrorTxt from Misadex_ErrorLog"));
