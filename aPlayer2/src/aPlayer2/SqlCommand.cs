using System;
using System.Data.SQLite;

namespace aPlayer2
{
    /// <summary>
    /// Runs SQL that returns no rows on Database.Connection.
    /// </summary>
    public static class SqlCommand
    {
        /// <summary>Runs one statement, or several separated by ';'.</summary>
        public static void Exec(string Sql)
        {
            using (SQLiteCommand Command = new SQLiteCommand(Sql, Database.Connection))
            {
                Command.ExecuteNonQuery();
            }
        }
    }
}
