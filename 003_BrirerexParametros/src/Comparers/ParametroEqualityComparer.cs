/*
 * Decides whether two Parametro objects describe the same parameter by comparing six descriptive
 * fields. The id and every stored value are ignored. The hash is built from those same six fields,
 * so hashed collections agree with Equals.
 */
using System.Collections.Generic;
using Brirerex.Parametros.Domain.Entities;

namespace Brirerex.Parametros.Domain.Comparers
{

    public class ParametroEqualityComparer : EqualityComparer<Parametro> { 
        public override bool Equals(Parametro param1, Parametro param2)
        {
            // Two nulls count as equal and exactly one null is unequal, so the field checks below
            // never dereference null.
            if (param1 == null && param2 == null)
                return true;
            if (param1 == null || param2 == null)
                return false;
            if (param1.Nome == param2.Nome &&
                param1.Descricao == param2.Descricao &&
                param1.Tipo == param2.Tipo &&
                param1.Sistema == param2.Sistema &&
                param1.Grupo == param2.Grupo &&
                param1.Oculto == param2.Oculto)
                return true;
            else
                return false;
        }

        public override int GetHashCode(Parametro obj)
        {
            if (obj == null)
                return 0;
            // unchecked lets the multiply-by-23-and-add steps wrap on overflow instead of
            // throwing, and a null string field adds 0.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + (obj.Nome?.GetHashCode() ?? 0);
                hash = hash * 23 + (obj.Descricao?.GetHashCode() ?? 0);
                hash = hash * 23 + obj.Tipo.GetHashCode();
                hash = hash * 23 + obj.Sistema.GetHashCode();
                hash = hash * 23 + (obj.Grupo?.GetHashCode() ?? 0);
                hash = hash * 23 + obj.Oculto.GetHashCode();
                return hash;
            }
        }
    }
}
