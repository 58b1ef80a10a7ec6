/*
 * Synchronises the stored parameters of Parametro.SistemaPadrao with a complete configuration
 * list. Executar validates the list and caches that system's stored rows in _parametros.
 * AdicionarParametros then adds new entries, skips entries equal to their stored row, and
 * delegates changed entries to ConfigurarParametroService. Finally, ExcluirParametrosAntigos
 * removes stored rows whose Nome is absent from the list. Entries with mismatched fields are
 * logged and skipped. Add, Update and RemoveRange are called on the unit of work, but Complete is
 * not called here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Parametros.Domain.Entities;
using static Brirerex.Util.Enumerations;
using Brirerex.Util.Domain.Enums;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using System.Data;
using Brirerex.Util.Domain.Validations;
using Brirerex.Parametros.Domain.Comparers;
using System.Reflection;

namespace Brirerex.Parametros.Domain.Services
{
    public class IncluirParametrosService
    {
        private readonly IParametrosUnitOfWork _unit;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Snapshot of the stored rows for the default system. Executar fills it before the add and
        /// delete steps read it, and each call to Executar replaces it.
        /// </summary>
        private List<Parametro> _parametros;

        public IncluirParametrosService(IParametrosUnitOfWork unit)
        {
            Guard.ForNull(unit, "A unidade de trabalho não foi informada.");

            _unit = unit;
        }


        /// <summary>
        /// The order matters: both later steps read _parametros, so it must be loaded first.
        /// Deletion runs last and works from the snapshot, so rows added in this run are not in it.
        /// </summary>
        public void Executar(List<Parametro> configuracaoParametros)
        {
            log.Debug(string.Format("Configuração de parâmetros. Dados informados: {0}", configuracaoParametros));
            ValidarDadosInformados(configuracaoParametros);
            _parametros = _unit.Parametros.ObterPorSistema(Parametro.SistemaPadrao).ToList();
            AdicionarParametros(configuracaoParametros);
            ExcluirParametrosAntigos(configuracaoParametros);
        }

        private void ValidarDadosInformados(IEnumerable<Parametro> configuracaoParametros)
        {
            // SistemaPadrao is checked before the list itself, and a failure raises a plain
            // Exception, not BrirerexException, so callers catching only the latter will not see
            // it.
            if (Parametro.SistemaPadrao == Sistema.NaoDefinido)
            {
                throw new Exception("Sistema padrão não foi definido na configuração de parâmetros.");
            }

            if (configuracaoParametros == null)
            {
                throw new BrirerexException("A lista de parâmetros não foi informada.");
            }

            if (!configuracaoParametros.Any())
            {
                throw new BrirerexException("Lista de parâmetros vazia.");
            }
        }

        private void AdicionarParametros(List<Parametro> configuracaoParametros)
        {
            // ToList runs ChecarValidade over every entry before the loop starts. An entry with
            // Sistema NaoDefinido therefore throws before any Add or update is issued, while
            // entries with mismatched fields are only dropped.
            foreach (var parametro in configuracaoParametros.Where(parametro => ChecarValidade(parametro)).ToList())
            {
                // The snapshot holds only SistemaPadrao rows, so an entry for another Sistema
                // never finds a match and goes to Add. List.SingleOrDefault throws if two snapshot
                // rows share Nome and Sistema.
                Parametro parametroDoBanco = _parametros.SingleOrDefault(x => x.Nome == parametro.Nome
                    && x.Sistema == parametro.Sistema);

                if (parametroDoBanco == null)
                {
                    log.Debug("O parâmetro " + parametro.Nome + " não existe e será incluído.");
                    _unit.Parametros.Add(parametro);
                }
                else
                {
                    // ParametroEqualityComparer decides whether the stored row already reflects
                    // this entry; when they are equal, nothing is written.
                    if (new ParametroEqualityComparer().Equals(parametro, parametroDoBanco))
                    {
                        log.Debug("O parâmetro " + parametro.Nome + " já existe, mas não precisa ser atualizado pois a configuração é igual ao que consta no banco de dados.");
                    }
                    else
                    {
                        log.Debug("O parâmetro " + parametro.Nome + " já existe e será atualizado.");
                        // A fresh ConfigurarParametroService shares this unit of work, so its
                        // Update joins the same pending changes. If it raises BrirerexException,
                        // as it does for a value change without a type change, the exception is
                        // logged and the loop moves on to the next entry.
                        var configurarParametro = new ConfigurarParametroService(_unit);
                        try
                        {
                            configurarParametro.Executar(parametro);
                        }
                        catch(BrirerexException e)
                        {
                            log.Error(e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the entry's fields agree with its Tipo. For each scalar type, any
        /// field of another type being set makes the result false; for example, an Inteiro with
        /// ValorInteiro 5 and ValorTexto "x" is rejected. ValorBooleano counts as set only when it
        /// is true. The type's own field is not required, so an Inteiro with ValorInteiro null
        /// passes.
        /// </summary>
        private bool ChecarValidade(Parametro parametro)
        {
            if (parametro.Sistema == Sistema.NaoDefinido)
            {
                var mensagem = "Sistema não informado no parâmetro: " + parametro.Nome + ". Por favor verfique.";
                log.Error(mensagem);
                throw new BrirerexException(mensagem);
            }

            string msgTipoIncorreto = "Não foi possivel incluir o parâmetro, por divergencia no tipo.";
            var msgTipoIncorretoDebug = new StringBuilder("O parâmetro " + parametro.Nome +
                                                             " está definido como " +
                                                             GetEnumDescription(parametro.Tipo) +
                                                             " e tem configuração de outros tipos... ");
            msgTipoIncorretoDebug.Append("Por favor verifique!");

            // Blob only requires every non-file field to be empty; Arquivo itself is not
            // inspected.
            if (parametro.Tipo == TipoParametro.Blob)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorDecimal != null || (parametro.ValorInteiro != null || parametro.ValorBooleano || !string.IsNullOrEmpty(parametro.ValorTexto))))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            // This check and the scalar checks after it read Arquivo.ValorBlob and Arquivo.Tipo,
            // so those entries need Arquivo to be set.
            if (parametro.Tipo == TipoParametro.Texto)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorDecimal != null || (parametro.ValorInteiro != null || parametro.Arquivo.ValorBlob != null || parametro.ValorBooleano || parametro.Arquivo.Tipo != null)))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            if (parametro.Tipo == TipoParametro.Inteiro)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorDecimal != null || parametro.Arquivo.ValorBlob != null || parametro.ValorBooleano || parametro.Arquivo.Tipo != null || !string.IsNullOrEmpty(parametro.ValorTexto)))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            if (parametro.Tipo == TipoParametro.Decimal)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorInteiro != null || parametro.Arquivo.ValorBlob != null || parametro.ValorBooleano || parametro.Arquivo.Tipo != null || !string.IsNullOrEmpty(parametro.ValorTexto)))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            if (parametro.Tipo == TipoParametro.Booleano)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorInteiro != null || parametro.Arquivo.ValorBlob != null || parametro.Arquivo.Tipo != null || parametro.ValorDecimal != null || !string.IsNullOrEmpty(parametro.ValorTexto)))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            if (parametro.Tipo == TipoParametro.Data)
            {
                if (!string.IsNullOrEmpty(parametro.UrlOpcoes) || (parametro.ValorBooleano || (parametro.ValorInteiro != null || parametro.Arquivo.ValorBlob != null || parametro.Arquivo.Tipo != null || parametro.ValorDecimal != null || !string.IsNullOrEmpty(parametro.ValorTexto))))
                {
                    log.Error(msgTipoIncorreto);
                    log.Debug(msgTipoIncorretoDebug);
                    return false;
                }
            }
            // List types are checked only for a non-empty UrlOpcoes; their other fields are not
            // inspected.
            if (parametro.Tipo == TipoParametro.ListaFixa && string.IsNullOrEmpty(parametro.UrlOpcoes))
            {
                log.Error("Não foi possivel incluir o parâmetro " + parametro.Nome + " por falta de configuração de opções da lista! Por favor verifique...");
                return false;
            }
            if (parametro.Tipo == TipoParametro.ListaDinamica && string.IsNullOrEmpty(parametro.UrlOpcoes))
            {
                log.Error("Não foi possivel incluir o parâmetro " + parametro.Nome + " por falta de configuração da URL da Lista Dinâmica! Por favor verifique...");
                return false;
            }
            // A missing Grupo is filled in on the incoming object itself, so this value reaches
            // Add or the comparison with the stored row.
            if (parametro.Grupo == null)
            {
                parametro.Grupo = "Grupo indefinido";
            }

            return true;
        }

        /// <summary>
        /// Names come from the whole configuration, including entries that ChecarValidade rejected,
        /// so a rejected entry still keeps its stored row from being deleted. Matching is by Nome
        /// only; for example, stored rows A, B and C against a list naming A and C removes only B.
        /// </summary>
        private void ExcluirParametrosAntigos(List<Parametro> configuracaoParametros)
        {
            // This Select is deferred, so it is enumerated again for each Contains check below.
            var identificacoesConfiguradas = configuracaoParametros.Select(x => x.Nome);
            var parametrosDescontinuados = _parametros
                .Where(x => !identificacoesConfiguradas.Contains(x.Nome)
                            && x.Sistema == Parametro.SistemaPadrao);
			_unit.Parametros.RemoveRange(parametrosDescontinuados);
        }
    }
}
