/*
 * StringBool wraps a text flag in which "S" means true and "N" means false, with implicit
 * conversions to and from bool and string.
 */
namespace Brirerex.Util.Domain
{
    public class StringBool
    {
        public const string True = "S";
        public const string False = "N";

        public string Valor { get; set; }

        public static implicit operator bool(StringBool sb)
        {
            // The comparison is ordinal and case-sensitive. Only exactly "S" is true, while "s",
            // null or any other text is false.
            return sb.Valor == True;
        }

        public static implicit operator string(StringBool sb)
        {
            return sb.Valor;
        }

        public static implicit operator StringBool(string valor)
        {
            // Any string, including null, is stored unchanged, and nothing limits it to "S" or
            // "N".
            return new StringBool { Valor = valor };
        }

        public static implicit operator StringBool(bool valor)
        {
            return new StringBool { Valor = valor ? True : False };
        }

        public override string ToString()
        {
            return Valor;
        }

        public bool ToBoolean()
        {
            return Valor == True;
        }
    }
}
