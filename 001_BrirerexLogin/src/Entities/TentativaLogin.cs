/*
 * One logged login try of a known user, stamped with local time; Sucesso is false whenever
 * authentication returned an error.
 */
using System;

namespace Brirerex.Login.Entities
{
    public class TentativaLogin
    {
        public int TentativaLoginId { get; set; }

        public int UsuarioId { get; set; }
        public virtual Usuario Usuario { get; set; }

        public string Login { get; set; }
        public DateTime Data { get; set; }
        public bool Sucesso { get; set; }
    }
}
