/*
 * Reads parameter values for a Sistema in several forms: one typed value, a name-to-value
 * dictionary chosen by names or by Grupo, all raw rows, or an existence check. Each value read
 * picks the field that matches the row's Tipo: Arquivo for Blob, the matching typed field for
 * scalars, and ValorTexto for text and both list types. The typed and dictionary reads log the
 * rows found as JSON before converting them.
 */
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using Brirerex.Util.Domain.Interfaces;
using Brirerex.Util.Domain.Validations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Brirerex.Util.Enumerations;

namespace Brirerex.Parametros.Domain.Services
{
    public class ObterParametroService : IObterParametrosService
    {
        private readonly IParametrosUnitOfWork _unit;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ObterParametroService(IParametrosUnitOfWork unit)
        {
            Guard.ForNull(unit, "A unidade de trabalho não foi informada.");

            _unit = unit;
        }

        /// <summary>
        /// T is reached through Convert.ChangeType using the current culture. For example, an
        /// Inteiro 5 read as string gives "5", and read as long gives 5L. An empty stored value
        /// returns null for a reference T and throws InvalidCastException for a non-nullable value
        /// type.
        /// </summary>
        public T Executar<T>(Sistema sistema, string nome)
        {
            log.Debug(string.Format("Obtencão de parâmetro tipado. Dados informados: Sistema - {0} / Parâmetro - {1}", GetEnumDescription(sistema), nome));

            var parametro = ObterParametroPorSistemaENome(sistema, nome);

            log.Debug(string.Format("Parâmetro encontrado: {0}", JsonConvert.SerializeObject(parametro)));

            // The switch uses the stored Tipo, so the caller's T must suit that type's field. A
            // Tipo outside the listed cases is logged and raised as BrirerexException.
            switch (parametro.Tipo)
            {
                case TipoParametro.Blob:
                    return (T)Convert.ChangeType(parametro.Arquivo, typeof(T));

                case TipoParametro.Booleano:
                    return (T)Convert.ChangeType(parametro.ValorBooleano, typeof(T));

                case TipoParametro.Data:
                    return (T)Convert.ChangeType(parametro.ValorData, typeof(T));

                case TipoParametro.Decimal:
                    return (T)Convert.ChangeType(parametro.ValorDecimal, typeof(T));

                case TipoParametro.Inteiro:
                    return (T)Convert.ChangeType(parametro.ValorInteiro, typeof(T));

                case TipoParametro.ListaDinamica:
                    return (T)Convert.ChangeType(parametro.ValorTexto, typeof(T));

                case TipoParametro.ListaFixa:
                    return (T)Convert.ChangeType(parametro.ValorTexto, typeof(T));

                case TipoParametro.Texto:
                    return (T)Convert.ChangeType(parametro.ValorTexto, typeof(T));

                default:
                    var mensagem = string.Format("Tipo de parâmetro não previsto: {0}.", parametro.Tipo);
                    log.Error(mensagem);
                    throw new BrirerexException(mensagem);
            }
        }

        private Parametro ObterParametroPorSistemaENome(Sistema sistema, string nome)
        {
            var parametro = _unit.Parametros.SingleOrDefault(x => x.Sistema == sistema && x.Nome == nome);

            Guard.ForNull(parametro, "Parâmetro não encontrado.");

            return parametro;
        }

        /// <summary>
        /// Names that match no row are simply missing from the result, and an empty name list
        /// yields an empty dictionary. Values are boxed as stored, so nullable fields can map to
        /// null. For example, names X and Y where only X exists, as Inteiro 3, give one entry X
        /// mapped to 3. Dictionary.Add throws if two returned rows share a Nome.
        /// </summary>
        public Dictionary<string, object> Executar(Sistema sistema, params string[] nome)
        {
            log.Debug(string.Format("Obtencão de dicionário de parâmetros. Dados informados: Sistema - {0} / Parâmetros - {1}", GetEnumDescription(sistema), string.Join(", ", nome)));

            var valor = new Dictionary<string, object>();

            var parametros = _unit.Parametros.Find(x => x.Sistema == sistema && nome.Contains(x.Nome));

            // The rows found are serialized for the debug log before the loop below reads them.
            log.Debug(string.Format("Parâmetros encontrados: {0}", JsonConvert.SerializeObject(parametros)));

            foreach (var parametro in parametros)
            {
                switch (parametro.Tipo)
                {

                    case TipoParametro.Blob:
                        valor.Add(parametro.Nome, parametro.Arquivo);
                        break;

                    case TipoParametro.Booleano:
                        valor.Add(parametro.Nome, parametro.ValorBooleano);
                        break;

                    case TipoParametro.Data:
                        valor.Add(parametro.Nome, parametro.ValorData);
                        break;

                    case TipoParametro.Decimal:
                        valor.Add(parametro.Nome, parametro.ValorDecimal);
                        break;

                    case TipoParametro.Inteiro:
                        valor.Add(parametro.Nome, parametro.ValorInteiro);
                        break;

                    case TipoParametro.ListaDinamica:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    case TipoParametro.ListaFixa:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    case TipoParametro.Texto:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    default:
                        var mensagem = string.Format("Tipo de parâmetro não previsto: {0}.", parametro.Tipo);
                        log.Error(mensagem);
                        throw new BrirerexException(mensagem);
                }
            }

            return valor;
        }

        /// <summary>
        /// Returns the rows themselves, unconverted, for every parameter of the system.
        /// </summary>
        public IEnumerable<Parametro> Executar(Sistema sistema)
        {
            return _unit.Parametros.Find(x => x.Sistema == sistema);
        }

        /// <summary>
        /// Uses the same conversion as the name-based overload, but selects rows by exact Grupo.
        /// ChecarValidade in IncluirParametrosService stores "Grupo indefinido" for entries that
        /// had no group, so that string retrieves them.
        /// </summary>
        public Dictionary<string, object> Grupo(Sistema sistema, string grupo)
        {
            log.Debug(string.Format("Obtencão de dicionário de parâmetros. Dados informados: Sistema - {0} / Grupo - {1}", GetEnumDescription(sistema), grupo));

            var valor = new Dictionary<string, object>();

            var parametros = _unit.Parametros.Find(x => x.Sistema == sistema && x.Grupo == grupo);

            log.Debug(string.Format("Parâmetros encontrados: {0}", JsonConvert.SerializeObject(parametros)));

            foreach (var parametro in parametros)
            {
                switch (parametro.Tipo)
                {
                    case TipoParametro.Blob:
                        valor.Add(parametro.Nome, parametro.Arquivo);
                        break;

                    case TipoParametro.Booleano:
                        valor.Add(parametro.Nome, parametro.ValorBooleano);
                        break;

                    case TipoParametro.Data:
                        valor.Add(parametro.Nome, parametro.ValorData);
                        break;

                    case TipoParametro.Decimal:
                        valor.Add(parametro.Nome, parametro.ValorDecimal);
                        break;

                    case TipoParametro.Inteiro:
                        valor.Add(parametro.Nome, parametro.ValorInteiro);
                        break;

                    case TipoParametro.ListaDinamica:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    case TipoParametro.ListaFixa:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    case TipoParametro.Texto:
                        valor.Add(parametro.Nome, parametro.ValorTexto);
                        break;

                    default:
                        var mensagem = string.Format("Tipo de parâmetro não previsto: {0}.", parametro.Tipo);
                        log.Error(mensagem);
                        throw new BrirerexException(mensagem);
                }
            }

            return valor;
        }

        /// <summary>
        /// True when a row matches Sistema and Nome. Unlike Executar&lt;T&gt;, this method makes no
        /// Guard call, so an absent parameter is reported as false.
        /// </summary>
        public bool VerificarExistencia(Sistema sistema, string nome)
        {
            var parametro = _unit.Parametros.SingleOrDefault(x => x.Sistema == sistema && x.Nome == nome);

            if (parametro == null)
            {
                return false;
			}

			return true;
        }

    }
}
