/*
 * IntBool wraps a nullable integer flag in which -1 means true and 0 means false, with implicit
 * conversions to and from bool and int.
 */
namespace Brirerex.Util.Domain
{
    public class IntBool
    {
        public const int True = -1;
        public const int False = 0;

        public int? Valor { get; set; }

        public static implicit operator bool(IntBool ib)
        {
            // Only exactly -1 is true, so 1, 0 or null give false. A null IntBool throws
            // NullReferenceException here.
            return ib.Valor == True;
        }

        public static implicit operator int(IntBool ib)
        {
            // This throws InvalidOperationException when Valor is null, as on a fresh new
            // IntBool(). The conversion from int? never produces that case, because it maps null
            // to 0.
            return ib.Valor.Value;
        }

        public static implicit operator IntBool(int? valor)
        {
            if (valor == null)
            {
                return new IntBool { Valor = False };
            }
            return new IntBool { Valor = valor.Value };
        }

        public static implicit operator IntBool(bool valor)
        {
            return new IntBool { Valor = valor ? True : False };
        }

        public override string ToString()
        {
            return Valor.ToString();
        }

        public bool ToBoolean()
        {
            return Valor == True;
        }
    }
}
