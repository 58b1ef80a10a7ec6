/*
 * Tests the shared data layer. It covers committing with and without explicit transactions,
 * translating Oracle foreign-key errors into messages, and the naming convention for columns.
 * Error translation is driven through a fake DbContext whose saves always fail, so it needs no
 * database. The column checks read Entity Framework's store metadata for each context.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brirerex.Login.Dal;
using Brirerex.Parametros.Dal;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Util.Dal.Base;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using Xunit;

namespace Brirerex.Tests
{
    public class UtilDalTests
    {
        public UtilDalTests()
        {
            Banco.Novo();
        }

        /// <summary>
        /// Counts rows with raw SQL, so it sees only what was actually committed, outside any unit
        /// of work.
        /// </summary>
        private static long Quantidade() => (long)Banco.Executar("SELECT COUNT(*) FROM CB_PARAMETROS");

        [Fact]
        public async Task GravaComOuSemTransacao()
        {
            using (var unit = new ParametrosUnitOfWork())
            {
                unit.Parametros.Add(new Parametro("a", Sistema.Frota) { Tipo = TipoParametro.Texto });
                // Complete returns the number of rows written, one per added parameter.
                Assert.Equal(1, unit.Complete());
                unit.Parametros.Add(new Parametro("b", Sistema.Frota) { Tipo = TipoParametro.Texto });
                Assert.Equal(1, await unit.CompleteAsync());

                unit.BeginTransaction();
                unit.Parametros.Add(new Parametro("c", Sistema.Frota) { Tipo = TipoParametro.Texto });
                unit.Complete();
                // Rollback after Complete discards c, so only a and b remain, giving 2.
                unit.RollbackTransaction();
                Assert.Equal(2, Quantidade());

                unit.BeginTransaction();
                unit.Parametros.Remove(unit.Parametros.SingleOrDefault(x => x.Nome == "a"));
                unit.Complete();
                // Committing the removal of a leaves b alone, giving the count of 1 checked after
                // disposal.
                unit.CommitTransaction();
            }
            Assert.Equal(1, Quantidade());
        }

        /// <summary>
        /// Both save paths fail with the configured error, letting UnitOfWork's translation be
        /// tested in isolation.
        /// </summary>
        private class ContextoComErro : DbContext
        {
            public Exception Erro;

            public override int SaveChanges() => throw Erro;

            public override Task<int> SaveChangesAsync(CancellationToken cancellationToken) => Task.FromException<int>(Erro);
        }

        private class UnidadeComErro : UnitOfWork
        {
            /// <summary>
            /// Nests the Oracle text two levels deep (update → entry → message). A null message
            /// gives a DbUpdateException with no inner exception.
            /// </summary>
            public UnidadeComErro(string erroOracle) : base(new ContextoComErro
            {
                Erro = new DbUpdateException("update", erroOracle == null ? null : new Exception("entry", new Exception(erroOracle)))
            })
            {
            }
        }

        [Fact]
        public async Task TraduzErrosDeChaveEstrangeira()
        {
            // ORA-02291 becomes a message saying the related record was not found.
            Assert.Equal("Não foi possível gravar as alterações pois o registro relacionado não foi encontrado.",
                Assert.Throws<BrirerexException>(() => new UnidadeComErro("ORA-02291: integrity constraint violated - parent key not found").Complete()).Message);
            // ORA-02292 becomes the message about a blocked deletion, and the async path is
            // expected to translate it the same way.
            Assert.Equal("Não foi possível excluir o registro pois o mesmo está relacionado à outra informação.",
                (await Assert.ThrowsAsync<BrirerexException>(() => new UnidadeComErro("ORA-02292: integrity constraint violated - child record found").CompleteAsync())).Message);
            // Other Oracle errors, and an exception with no inner message, are rethrown as the
            // original DbUpdateException.
            Assert.Throws<DbUpdateException>(() => new UnidadeComErro("ORA-00001: unique constraint violated").Complete());
            Assert.Throws<DbUpdateException>(() => new UnidadeComErro(null).Complete());
        }

        /// <summary>
        /// Reads the store-space metadata and returns the column names mapped to the given table.
        /// The using disposes the context passed in.
        /// </summary>
        private static string[] Colunas(DbContext contexto, string tabela)
        {
            using (contexto)
            {
                var container = ((IObjectContextAdapter)contexto).ObjectContext.MetadataWorkspace.GetItems<EntityContainer>(DataSpace.SSpace).Single();
                return container.BaseEntitySets.OfType<EntitySet>().Single(x => x.Table == tabela).ElementType.Properties.Select(x => x.Name).ToArray();
            }
        }

        [Fact]
        public void TodosOsContextosNomeiamColunasPelaConvencao()
        {
            // The context type is looked up by name, and the true flag lets Activator use a
            // non-public constructor.
            var parametros = (DbContext)Activator.CreateInstance(typeof(ParametrosUnitOfWork).Assembly.GetType("Brirerex.Parametros.Dal.ParametrosContext"), true);
            Assert.Contains("CODIGO_ANTERIOR", Colunas(parametros, "CB_PARAMETROS"));
            Assert.Contains("TENTATIVAS_LOGIN_EXCEDIDAS", Colunas(new AuthContext(), "CB_USUARIOS"));
            // ABSOLUTE_REFRESH_TOKEN_LIFETIME has 31 characters, so the convention is expected to
            // cut long names to 30.
            Assert.Contains("ABSOLUTE_REFRESH_TOKEN_LIFETIM", Colunas(new BrirerexClientConfigurationDbContext(), "ID_CLIENTS"));
            Assert.Contains("SHOW_IN_DISCOVERY_DOCUMENT", Colunas(new BrirerexScopeConfigurationDbContext(), "ID_SCOPES"));
            // Exact order matters here: these three columns, in this order.
            Assert.Equal(new[] { "SUBJECT", "CLIENT_ID", "SCOPES" }, Colunas(new BrirerexOperationalDbContext(), "ID_CONSENTS"));
        }
    }
}
