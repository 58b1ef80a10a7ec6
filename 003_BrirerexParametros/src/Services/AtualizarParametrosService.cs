/*
 * Updates the stored value of one existing parameter, found by Nome and Sistema, and reports the
 * outcome as an HTTP status code. Executar loads the stored row through ObterParametro and logs
 * its old and new values through ObterValorParametro. It then copies onto the stored row only the
 * value field that matches the row's own Tipo, and calls Update and Complete on the shared unit of
 * work. A failure while committing is logged and turned into BadRequest instead of being rethrown.
 */
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Domain.Exceptions;
using Brirerex.Util.Domain.Validations;
using System;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Brirerex.Parametros.Domain.Services
{
    public class AtualizarParametrosService
    {
        private readonly IParametrosUnitOfWork _unit;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AtualizarParametrosService(IParametrosUnitOfWork unit)
        {
            Guard.ForNull(unit, "A unidade de trabalho não foi informada.");

            _unit = unit;
        }

        /// <summary>
        /// Returns NotFound when no row matches, BadRequest when Update or Complete throws, and OK
        /// otherwise; a Tipo outside the listed cases raises BrirerexException instead of returning
        /// a code.
        /// </summary>
        public HttpStatusCode Executar(Parametro model, int usuarioId)
        {
            log.Info("Iniciando atualização de parâmetro...");
            log.Debug("Usuario: " + usuarioId);
            log.Debug("Sistema: " + model.Sistema + " | Parâmetro: " + model.Nome);

            var parametro = ObterParametro(model);

            // The type description and the new value are derived from the model's Tipo, while the
            // old value is derived from the stored row's Tipo.
            log.Debug("Tipo: " + ObterDescricaoTipoParametro(model) + " | Valor anterior: " + ObterValorParametro(parametro) + " | Valor atualizado: " + ObterValorParametro(model));

            if (parametro == null)
            {
                return HttpStatusCode.NotFound;
            }

            // The switch is on the stored Tipo, so the model cannot change a parameter's type
            // here. For example, a stored Inteiro receives model.ValorInteiro, and any ValorTexto
            // sent alongside it is ignored. Both list types keep their value in ValorTexto.
            switch (parametro.Tipo)
            {
                case Enums.TipoParametro.Blob: parametro.Arquivo = model.Arquivo; break;
                case Enums.TipoParametro.Booleano: parametro.ValorBooleano = model.ValorBooleano; break;
                case Enums.TipoParametro.Data: parametro.ValorData = model.ValorData; break;
                case Enums.TipoParametro.Decimal: parametro.ValorDecimal = model.ValorDecimal; break;
                case Enums.TipoParametro.Inteiro: parametro.ValorInteiro = model.ValorInteiro; break;
                case Enums.TipoParametro.ListaDinamica: parametro.ValorTexto = model.ValorTexto; break;
                case Enums.TipoParametro.ListaFixa: parametro.ValorTexto = model.ValorTexto; break;
                case Enums.TipoParametro.Texto: parametro.ValorTexto = model.ValorTexto; break;
                default: throw new BrirerexException("Tipo de parâmetro não identificado.");
            }

            // Both calls sit inside the try, so an exception from either one is caught; by then
            // the entity has already been modified in memory.
            try
            {
                _unit.Parametros.Update(parametro);
                _unit.Complete();
            }
            catch (Exception ex)
            {
                log.Error("Não foi possível concluir a atualização do parâmetro " + parametro.Nome + "! " + ex.Message);
                return HttpStatusCode.BadRequest;
            }

            return HttpStatusCode.OK;
        }

        private Parametro ObterParametro(Parametro model)
        {
            var parametro = _unit.Parametros.SingleOrDefault(x => x.Nome == model.Nome && x.Sistema == model.Sistema);

            Guard.ForNull(parametro, "Parâmetro não encontrado.");

            return parametro;
        }

        private string ObterDescricaoTipoParametro(Parametro model)
        {
            return Util.Enumerations.GetEnumDescription(model.Tipo);
        }

        /// <summary>
        /// Renders a value only for log text. Blob is replaced by a fixed placeholder, so the log
        /// shows that instead of the file bytes, and empty nullable values yield null.
        /// </summary>
        private string ObterValorParametro(Parametro model)
        {
            switch (model.Tipo)
            {
                case Enums.TipoParametro.Blob:
                    return "<Arquivo>";

                case Enums.TipoParametro.Booleano:
                    return model.ValorBooleano.ToString();

                case Enums.TipoParametro.Data:
                    return model.ValorData?.ToString("dd/MM/yyyy hh:mm:ss");

                case Enums.TipoParametro.Decimal:
                    return model.ValorDecimal?.ToString();

                case Enums.TipoParametro.Inteiro:
                    return model.ValorInteiro?.ToString();

                case Enums.TipoParametro.ListaDinamica:
                    return model.ValorTexto;

                case Enums.TipoParametro.ListaFixa:
                    return model.ValorTexto;

                case Enums.TipoParametro.Texto:
                    return model.ValorTexto;

                default:
                    throw new BrirerexException("Tipo de parâmetro não identificado.");
            }
        }
    }
}
