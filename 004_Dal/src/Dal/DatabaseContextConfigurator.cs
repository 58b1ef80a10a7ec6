/*
 * Adds RemoveUnderlineColumnNameConvention to a model builder, for contexts to call while building
 * their model.
 */
using System.Data.Entity;
using Brirerex.Util.Dal.Conventions;

namespace Brirerex.Util.Dal
{
    public static class DatabaseContextConfigurator
    {
        public static void Config(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Add(new RemoveUnderlineColumnNameConvention());
        }
    }
}
