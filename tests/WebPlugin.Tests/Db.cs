/*
 * Test helper that sets up rows in the database that the WDAccess setting names, opening a new
 * MySqlConnector connection for each statement. All test classes share this one database and wipe
 * its tables in their constructors, so the assembly attribute turns off parallel test runs to stop
 * one class's setup from deleting rows that another class is reading.
 */
using System.Configuration;
using System.Linq;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebPlugin.Tests
{
    /// <summary>
    /// Puts the rows that a test needs into the database that the WDAccess setting names.
    /// </summary>
    static class Db
    {
        public static void Clear(params string[] tables)
        {
            foreach (string table in tables)
                Run("DELETE FROM " + table);
        }

        public static void Insert(string table, params object[] values)
        {
            // Writes one '?' mark per value, so Insert("t", "a", 1) runs INSERT INTO t VALUES
            // (?,?); the values must therefore fill every column of the table, in column order.
            Run("INSERT INTO " + table + " VALUES (" + string.Join(",", Enumerable.Repeat("?", values.Length)) + ")", values);
        }

        public static void Run(string sql, params object[] values)
        {
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.AppSettings["WDAccess"]))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                // Each parameter is unnamed, so MySqlConnector binds it to the next '?' mark in
                // order.
                foreach (object value in values)
                    cmd.Parameters.Add(new MySqlParameter { Value = value });
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
