/*
 * Contract for configuring a DbModelBuilder, optionally with a default schema.
 */
using System.Data.Entity;

namespace Brirerex.Util.Dal
{
    interface IContextConfigurator
    {
        void Config(DbModelBuilder modelBuilder);

        void Config(DbModelBuilder modelBuilder, string defaultSchema);
    }
}
