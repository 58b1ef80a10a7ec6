/*
 * Reconfigures the definition of an existing parameter from an incoming Parametro, matched by Nome
 * and Sistema. Executar loads the stored row and hands both objects to ValidaParametro.
 * ValidaParametro writes the allowed changes onto the stored instance and returns it, and Executar
 * passes that instance to Update. A value may change only together with the type: when the type is
 * the same and any value field differs, the call raises BrirerexException. Complete is not called
 * here, so the change stays pending in the unit of work.
 */
using System;
using System.Collections;
using System.Linq;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Domain.Dtos;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using Brirerex.Util.Domain.Validations;
using static Brirerex.Util.Enumerations;
using System.Reflection;

namespace Brirerex.Parametros.Domain.Services
{
    public class ConfigurarParametroService
    {
        private readonly IParametrosUnitOfWork _unit;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ConfigurarParametroService(IParametrosUnitOfWork unit)
        {
            Guard.ForNull(unit, "A unidade de trabalho não foi informada.");

            _unit = unit;
        }

        /// <summary>
        /// The incoming object is not what reaches Update; the stored row, modified in place, is.
        /// </summary>
        public void Executar(Parametro parametro)
        {
            log.Debug(string.Format("Configurar parâmetro. Dados informados: {0}", parametro));

            var parametroAntigo = _unit.Parametros.SingleOrDefault(x =>
            x.Nome == parametro.Nome &&
            x.Sistema == parametro.Sistema
            );
            Guard.ForNull(parametroAntigo, "Parâmetro não encontrado.");

            var parametroNovo = ValidaParametro(parametro, parametroAntigo);

            _unit.Parametros.Update(parametroNovo);
        }
        private Parametro ValidaParametro(Parametro novoParametro, Parametro parametroAntigo)
        {
            // True when the incoming definition names a different Tipo than the stored row.
            var diferentesTipos = parametroAntigo.Tipo != novoParametro.Tipo;

            if (!diferentesTipos)
            {
                // When the types match, every value field, UrlOpcoes, and the file's bytes and
                // Tipo must all be equal, or the call fails. For example, a stored Texto "A"
                // against an incoming Texto "B" throws. The byte arrays are compared element by
                // element, so two distinct arrays holding the same bytes count as equal. This
                // check reads Arquivo on both objects, so Arquivo must be set on both.
                if (!(parametroAntigo.ValorTexto == novoParametro.ValorTexto
                    && parametroAntigo.ValorInteiro == novoParametro.ValorInteiro
                    && parametroAntigo.ValorDecimal == novoParametro.ValorDecimal
                    && parametroAntigo.ValorBooleano == novoParametro.ValorBooleano
                    && StructuralComparisons.StructuralEqualityComparer.Equals(parametroAntigo.Arquivo.ValorBlob, novoParametro.Arquivo.ValorBlob)
                    && parametroAntigo.Arquivo.Tipo == novoParametro.Arquivo.Tipo
                    && parametroAntigo.ValorData == novoParametro.ValorData
                    && parametroAntigo.UrlOpcoes == novoParametro.UrlOpcoes))
                {
                    var mensagem = "Não é possível alterar o valor padrão do parâmetro " + parametroAntigo.Nome + " sem mudar seu tipo.";
                    log.Error(mensagem);
                    throw new BrirerexException(mensagem);
                }
            }
            
            // On a type change, only the field belonging to the new type is copied, and the other
            // fields keep their stored values. For example, Texto "A" reconfigured as Inteiro 5
            // ends with Tipo Inteiro, ValorInteiro 5 and ValorTexto still "A". Both list types
            // take UrlOpcoes, not ValorTexto. For a Tipo with no case, only Tipo changes.
            if (diferentesTipos)
            {
                parametroAntigo.Tipo = novoParametro.Tipo;
                
                switch (novoParametro.Tipo)
                {
                    case TipoParametro.Blob:
                        parametroAntigo.Arquivo = novoParametro.Arquivo;
                        break;
                    case TipoParametro.Booleano:
                        parametroAntigo.ValorBooleano = novoParametro.ValorBooleano;
                        break;
                    case TipoParametro.Data:
                        parametroAntigo.ValorData = novoParametro.ValorData;
                        break;
                    case TipoParametro.Decimal:
                        parametroAntigo.ValorDecimal = novoParametro.ValorDecimal;
                        break;
                    case TipoParametro.Inteiro:
                        parametroAntigo.ValorInteiro = novoParametro.ValorInteiro;
                        break;
                    case TipoParametro.ListaDinamica:
                        parametroAntigo.UrlOpcoes = novoParametro.UrlOpcoes;
                        break;
                    case TipoParametro.ListaFixa:
                        parametroAntigo.UrlOpcoes = novoParametro.UrlOpcoes;
                        break;
                    case TipoParametro.Texto:
                        parametroAntigo.ValorTexto = novoParametro.ValorTexto;
                        break;
                }
            }

            // Descriptive fields are copied in every case that reaches this point, with or without
            // a type change.
            parametroAntigo.Descricao = novoParametro.Descricao;
            parametroAntigo.Grupo = novoParametro.Grupo;
            parametroAntigo.CodigoAnterior = novoParametro.CodigoAnterior;
            parametroAntigo.Inativo = novoParametro.Inativo;
            parametroAntigo.Oculto = novoParametro.Oculto;

            return parametroAntigo;
        }
    }
}
