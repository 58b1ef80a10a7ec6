// Stand-in for an Entity Framework 6 provider for SQLite: the provider services that EF finds by the invariant name System.Data.SQLite.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;

namespace System.Data.SQLite.EF6
{
    public sealed class SQLiteProviderServices : DbProviderServices
    {
        public static readonly SQLiteProviderServices Instance = new SQLiteProviderServices();

        /// <summary>
        /// The public System.Data.SQLite.EF6 provider registers no UPPER override; this stub
        /// replaces SQLite's built-in UPPER.
        /// </summary>
        static SQLiteProviderServices()
        {
            // Edm.ToUpper is String.ToUpper: SQLite's own UPPER leaves letters outside ASCII as they are
            SQLiteFunction.RegisterFunction(typeof(Upper));
        }

        protected override string GetDbProviderManifestToken(DbConnection connection) => SQLiteProviderManifest.Token;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new SQLiteProviderManifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(SqlGenerator.CreateCommand(commandTree));
        }

        [SQLiteFunction(Name = "UPPER", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Upper : SQLiteFunction
        {
            public override object Invoke(object[] args) => (args[0] as string)?.ToUpperInvariant() ?? args[0];
        }
    }
}
