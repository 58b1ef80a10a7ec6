/*
 * Names each mapped property's column in upper case, with an underscore between any character and
 * a following capital or digit, cut to 30 characters.
 */
using System;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Brirerex.Util.Dal.Conventions
{
    public class RemoveUnderlineColumnNameConvention : Convention
    {
        public RemoveUnderlineColumnNameConvention()
        {
            Properties().Configure(config => config.HasColumnName(GetColumnName(config.ClrPropertyInfo)));
        }

        private static string GetColumnName(PropertyInfo property)
        {
            // Matches do not overlap, so "OrderId" becomes "ORDER_ID", but "ABC" becomes "A_BC".
            var columnName = Regex.Replace(property.Name, @".[A-Z0-9]",
                m => m.Value[0] + "_" + m.Value[1]);

            if (columnName.Length > 30) return columnName.Substring(0, 30).ToUpper();

            return columnName.ToUpper();
        }
    }
}
