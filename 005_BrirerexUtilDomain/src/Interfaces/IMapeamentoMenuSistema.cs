/*
 * IMapeamentoMenuSistema describes a menu as a tree. Each node holds a title, URL, icon and
 * required permission, and Menus holds its child entries.
 */
using System.Collections.Generic;

namespace Brirerex.Util.Domain.Interfaces
{
    public interface IMapeamentoMenuSistema
    {
        string Identificacao { get; set; }
        string Titulo { get; set; }
        bool Principal { get; set; }
        string Url { get; set; }
        string Icone { get; set; }
        string Permissao { get; set; }
        IEnumerable<IMapeamentoMenuSistema> Menus { get; set; }
    }
}
