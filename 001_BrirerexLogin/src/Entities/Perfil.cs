/*
 * Access profile linked to users; its id is issued as a role claim.
 */
namespace Brirerex.Login.Entities
{
    public class Perfil
    {
        public int PerfilId { get; set; }
        public string Descricao { get; set; }
        public bool Inativo { get; set; }
        public bool Externo { get; set; }
    }
}
