/*
 * Gives each test a fresh SQLite file, brirerex.db in the test output folder, built by running
 * schema.sql, and runs SQL against it. Parallel tests are turned off for the assembly because
 * every test shares that one file.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brirerex.Tests
{
    /// <summary>
    /// Um banco novo, feito de schema.sql, no arquivo que a configuração "BrirerexContext" indica
    /// </summary>
    internal static class Banco
    {
        public static void Novo()
        {
            var arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brirerex.db");
            // File.Delete does nothing when the file is absent, so the first run needs no special
            // case.
            File.Delete(arquivo);
            Executar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
        }

        public static object Executar(string sql)
        {
            using (var conexao = new SQLiteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brirerex.db")))
            {
                conexao.Open();
                var comando = conexao.CreateCommand();
                comando.CommandText = sql;
                // ExecuteScalar returns the first column of the first row: COUNT(*) gives a long
                // (hence 1L in the tests), and plain updates or inserts give null.
                return comando.ExecuteScalar();
            }
        }
    }
}
