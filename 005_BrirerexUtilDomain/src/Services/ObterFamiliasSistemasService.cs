/*
 * ObterFamiliasSistemasService groups Sistema values into five families held in static lists, and
 * treats every enum member left over as the general family. Each family has a parameterless
 * overload that hides the members in _naoListados, and an overload whose flag keeps them. Geral
 * subtracts the filtered families from all declared members and then applies the same hiding rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirerex.Util.Domain.Enums;

namespace Brirerex.Util.Domain.Services
{
    /// <summary>
    /// Every member is static, and the only state is the read-only lists below.
    /// </summary>
    public class ObterFamiliasSistemasService
    {
        private static readonly IEnumerable<Sistema> _administrativos =
            new List<Sistema>
            {
                Sistema.Compras,
                Sistema.ControleAcesso,
                Sistema.Fornecedores,
                Sistema.Frota,
                Sistema.Materiais,
                Sistema.Patrimonio,
                Sistema.PortalLicitacoes
            };

        private static readonly IEnumerable<Sistema> _financeiros =
            new List<Sistema>
            {
                Sistema.Contabilidade,
                Sistema.ContabilidadeFiscal,
                Sistema.ControleInterno,
                Sistema.EfdReinf,
                Sistema.Planejamento,
                Sistema.AutorizacaoPagamento,
                Sistema.GestaoAdministrativaFinanceira
            };

        /// <summary>
        /// AgenciaStm is also in _naoListados, so Tributario() yields only Cemiterio and
        /// Mobiliario.
        /// </summary>
        private static readonly IEnumerable<Sistema> _tributario =
            new List<Sistema>
            {
                Sistema.AgenciaStm,
                Sistema.Cemiterio,
                Sistema.Mobiliario
            };

        private static readonly IEnumerable<Sistema> _saneamento =
            new List<Sistema>
            {
                Sistema.ApropriacaoFinanceira,
                Sistema.BalcaoSsb,
                Sistema.Corte,
                Sistema.Leitura
            };

        private static readonly IEnumerable<Sistema> _recursosHumanos =
            new List<Sistema>
            {
                Sistema.AvaliacaoDesempenho,
                Sistema.ESocial,
                Sistema.PontoEletronico,
                Sistema.SaudeOcupacional
            };

        /// <summary>
        /// Members here are only ever subtracted, never added. A hidden member therefore appears
        /// only in a family list that already holds it, or in Geral.
        /// </summary>
        private static readonly IEnumerable<Sistema> _naoListados =
            new List<Sistema>
            {
                Sistema.AgenciaStm
            };

        public static IEnumerable<Sistema> Administrativos()
        {
            return Administrativos(false);
        }

        public static IEnumerable<Sistema> Administrativos(bool incluirNaoListados)
        {
            // The filtering branch returns a lazy Except sequence, which is recomputed on each
            // enumeration and holds no duplicates. The flagged branch returns the static list
            // itself.
            return incluirNaoListados
                ? _administrativos
                : _administrativos.Except(_naoListados);
        }

        public static IEnumerable<Sistema> Financeiros()
        {
            return Financeiros(false);
        }

        public static IEnumerable<Sistema> Financeiros(bool incluirNaoListados)
        {
            return incluirNaoListados
                ? _financeiros
                : _financeiros.Except(_naoListados);
        }

        public static IEnumerable<Sistema> Tributario()
        {
            return Tributario(false);
        }

        public static IEnumerable<Sistema> Tributario(bool incluirNaoListados)
        {
            return incluirNaoListados
                ? _tributario
                : _tributario.Except(_naoListados);
        }

        public static IEnumerable<Sistema> Saneamento()
        {
            return Saneamento(false);
        }

        public static IEnumerable<Sistema> Saneamento(bool incluirNaoListados)
        {
            return incluirNaoListados
                ? _saneamento
                : _saneamento.Except(_naoListados);
        }

        public static IEnumerable<Sistema> RecursosHumanos()
        {
            return RecursosHumanos(false);
        }

        public static IEnumerable<Sistema> RecursosHumanos(bool incluirNaoListados)
        {
            return incluirNaoListados
                ? _recursosHumanos
                : _recursosHumanos.Except(_naoListados);
        }

        public static IEnumerable<Sistema> Geral()
        {
            return Geral(false);
        }

        public static IEnumerable<Sistema> Geral(bool incluirNaoListados)
        {
            // Enum.GetValues lists every declared member, and the filtered families are removed
            // from that set. For example, Tributario() has already dropped AgenciaStm, so
            // AgenciaStm is not removed here and stays in geral. NaoDefinido, SsbPrincipal and STM
            // are in no list, so they also stay.
            var geral = Enum.GetValues(typeof(Sistema))
                .Cast<Sistema>()
                .Except(Administrativos())
                .Except(Financeiros())
                .Except(Tributario())
                .Except(Saneamento())
                .Except(RecursosHumanos());

            // With the flag false, AgenciaStm is removed at this step. With it true, AgenciaStm is
            // returned here and also by Tributario(true).
            return incluirNaoListados
                ? geral
                : geral.Except(_naoListados);
        }

        public static IEnumerable<Sistema> NaoListados()
        {
            return _naoListados;
        }
    }
}
