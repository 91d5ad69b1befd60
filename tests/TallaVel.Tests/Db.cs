/*
 * Runs one SQL statement against the database named by the TALLAVEL_DB connection string. Scalar
 * returns the first column of the first row, and Execute runs a statement for its effect alone.
 * Each call opens and disposes its own connection, so no calls share state.
 */
using System;
using MySqlConnector;

namespace TallaVel.Tests
{
    // Reads and writes the private MariaDB the tests run against (TALLAVEL_DB).
    public static class Db
    {
        public static object Scalar(string sql)
        {
            using (MySqlConnection con = new MySqlConnection(Environment.GetEnvironmentVariable("TALLAVEL_DB")))
            {
                con.Open();
                using (MySqlCommand cmd = new MySqlCommand(sql, con))
                    return cmd.ExecuteScalar();
            }
        }

        public static void Execute(string sql)
        {
            using (MySqlConnection con = new MySqlConnection(Environment.GetEnvironmentVariable("TALLAVEL_DB")))
            {
                con.Open();
                using (MySqlCommand cmd = new MySqlCommand(sql, con))
                    cmd.ExecuteNonQuery();
            }
        }
    }
}
