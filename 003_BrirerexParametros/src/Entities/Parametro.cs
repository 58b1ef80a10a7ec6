/*
 * Holds one parameter: its id, name, description, type, owning Sistema and group, plus separate
 * typed value slots, file data and visibility flags.
 */
using System;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Parametros.Domain.ValueObjects;
using Brirerex.Util.Domain.Enums;
using Newtonsoft.Json;

namespace Brirerex.Parametros.Domain.Entities
{
    public class Parametro
    {
        #region Static properties
        /// <summary>
        /// Static, so every instance shares it; the parameterless and name-only constructors copy
        /// it, so a change affects only objects built afterwards.
        /// </summary>
        public static Sistema SistemaPadrao { get; set; } = Sistema.NaoDefinido;
        #endregion
        #region Constructors
        public Parametro()
        {
            Sistema = SistemaPadrao;
            Arquivo = new DadosArquivo();
            // Only this constructor sets ValorData; the two named constructors leave it null.
            ValorData = DateTime.MinValue;
        }

        public Parametro(string nome)
        {
            Arquivo = new DadosArquivo();
            Nome = nome;
            Sistema = SistemaPadrao;
        }

        /// <summary>
        /// Uses the given sistema and ignores SistemaPadrao.
        /// </summary>
        public Parametro(string nome, Sistema sistema)
        {
            Arquivo = new DadosArquivo();
            Nome = nome;
            Sistema = sistema;
        }
        #endregion

        public int ParametroId { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public TipoParametro Tipo { get; set; }
        public Sistema Sistema { get; set; }
        public string Grupo { get; set; }
        public string ValorTexto { get; set; }
        public int? ValorInteiro { get; set; }
        public decimal? ValorDecimal { get; set; }
        public DateTime? ValorData { get; set; }
        public bool ValorBooleano { get; set; }
        public DadosArquivo Arquivo { get; set; }
        public string UrlOpcoes { get; set; }
        public int CodigoAnterior { get; set; }
        public bool Oculto { get; set; }
        public bool Inativo { get; set; }
    }
}
