/*
 * Read-only helpers over the parameter repository. ObterBadges returns whatever BadgeSistemas
 * yields, and PesquisarDescricao searches parameters by description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Interfaces;
using Brirerex.Util.Domain.Dtos;
using Brirerex.Util.Domain.Validations;
using static Brirerex.Util.Enumerations;
using System.Reflection;

namespace Brirerex.Parametros.Domain.Services
{
    public class ObterInformacoesParametrosService
    {
        private readonly IParametrosUnitOfWork _unit;

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ObterInformacoesParametrosService(IParametrosUnitOfWork unit)
        {
            Guard.ForNull(unit, "A unidade de trabalho não foi informada.");

            _unit = unit;
        }


        public IEnumerable ObterBadges()
        {
            return _unit.Parametros.BadgeSistemas();
        }

        /// <summary>
        /// Matches substrings without regard to case by upper-casing both sides, and projects each
        /// match to a pair of ParametroId and Descricao. For example, "taxa" matches a description
        /// "Taxa Mensal".
        /// </summary>
        public IEnumerable PesquisarDescricao(string descricao)
        {
            return _unit.Parametros.Find(x => x.Descricao.ToUpper().Contains(descricao.ToUpper())).Select(x => new Chave<int, string>(x.ParametroId, x.Descricao));
        }
    }
}
