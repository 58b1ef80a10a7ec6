/*
 * Returns an enum value's Description text, or else its ToString, as for a flags combination that
 * matches no field.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Brirerex.Util
{
    public static class Enumerations
    {
        public static string GetEnumDescription(Enum value)
        {
            var descricao = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();

            return descricao?.Description ?? value.ToString();
        }
    }
}
