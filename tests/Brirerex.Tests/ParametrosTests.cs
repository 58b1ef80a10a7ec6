/*
 * Exercises the parameter services end to end against the database. Parameters are written through
 * IncluirParametrosService in a committed unit of work, then read back, updated, reconfigured,
 * synchronized again or counted through fresh units. xUnit builds a new instance for each test, so
 * the constructor runs before every case. Sincronizar and Ler are the shared write and read
 * helpers. Novo builds a parameter whose default description the search test relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brirerex.Parametros.Dal;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Parametros.Domain.Services;
using Brirerex.Parametros.Domain.ValueObjects;
using Brirerex.Util.Domain.Enums;
using Brirerex.Util.Domain.Exceptions;
using Newtonsoft.Json;
using Xunit;

namespace Brirerex.Tests
{
    public class ParametrosTests
    {
        public ParametrosTests()
        {
            // Runs before each test, so later assertions on counts and generated codes start from
            // whatever Banco.Novo leaves in place.
            Banco.Novo();
            // SistemaPadrao is static and some tests change it (to NaoDefinido or Integrador), so
            // it is reset here to keep one test's change from leaking into the next.
            Parametro.SistemaPadrao = Sistema.Administracao;
        }

        /// <summary>
        /// Writes the given parameters in a single unit and commits it. Without Complete nothing
        /// would be visible to the units that later read the data.
        /// </summary>
        internal static void Sincronizar(params Parametro[] parametros)
        {
            using (var unit = new ParametrosUnitOfWork())
            {
                new IncluirParametrosService(unit).Executar(parametros.ToList());
                unit.Complete();
            }
        }

        /// <summary>
        /// Opens a short-lived unit only for one read and disposes it after the lambda returns.
        /// </summary>
        private static T Ler<T>(Func<ParametrosUnitOfWork, T> leitura)
        {
            using (var unit = new ParametrosUnitOfWork()) return leitura(unit);
        }

        /// <summary>
        /// ToList runs inside the lambda so the list is built before Ler disposes the unit. It
        /// returns only the Administracao parameters.
        /// </summary>
        private static List<Parametro> Todos() => Ler(unit => new ObterParametroService(unit).Executar(Sistema.Administracao).ToList());

        /// <summary>
        /// The description "Descrição de " + nome is what PesquisarDescricao("descrição de") later
        /// matches, for example "Descrição de a". No typed value is set, which leaves the value
        /// open for each test to fill in.
        /// </summary>
        internal static Parametro Novo(string nome, TipoParametro tipo, string grupo = null) => new Parametro(nome) { Descricao = "Descrição de " + nome, Tipo = tipo, Grupo = grupo };

        [Fact]
        public void LeParametrosTipadosEmDicionarioPorGrupoEExistencia()
        {
            var inteiro = Novo("dias", TipoParametro.Inteiro, "Cadastro");
            inteiro.ValorInteiro = 90;
            var booleano = Novo("bloquear", TipoParametro.Booleano, "Cadastro");
            booleano.ValorBooleano = true;
            var texto = Novo("empresa", TipoParametro.Texto);
            texto.ValorTexto = "Brirerex";
            Sincronizar(inteiro, booleano, texto);

            using (var unit = new ParametrosUnitOfWork())
            {
                var obter = new ObterParametroService(unit);
                Assert.Equal(90, obter.Executar<int>(Sistema.Administracao, "dias"));
                // Reading several names returns a dictionary keyed by name with each value in its
                // own type, here true for the boolean and "Brirerex" for the text.
                Assert.Equal(new Dictionary<string, object> { { "bloquear", true }, { "empresa", "Brirerex" } }, obter.Executar(Sistema.Administracao, "empresa", "bloquear"));
                // Grupo returns only the parameters in that group, so "empresa" (no group) is left
                // out.
                Assert.Equal(new[] { "bloquear", "dias" }, obter.Grupo(Sistema.Administracao, "Cadastro").Keys.OrderBy(x => x));
                Assert.Equal(3, obter.Executar(Sistema.Administracao).Count());
                Assert.True(obter.VerificarExistencia(Sistema.Administracao, "dias"));
                // Existence is checked per system, so the same name in another system reads as
                // absent.
                Assert.False(obter.VerificarExistencia(Sistema.Integrador, "dias"));
                Assert.Equal("Parâmetro não encontrado.", Assert.Throws<BrirerexException>(() => obter.Executar<int>(Sistema.Integrador, "dias")).Message);
                // Unknown names such as "outro" are skipped rather than failing, so only the two
                // stored parameters come back.
                Assert.Equal(new[] { "dias", "empresa" }, unit.Parametros.ObterParametrosLista(new List<string> { "dias", "empresa", "outro" }, Sistema.Administracao).Select(x => x.Nome).OrderBy(x => x));
            }
        }

        [Fact]
        public void AtualizaOValorConformeOTipo()
        {
            var listaFixa = Novo("fixa", TipoParametro.ListaFixa);
            // A fixed list carries its options inline, separated by ';'. Its later value "B" is
            // one of them.
            listaFixa.UrlOpcoes = "A;B";
            var listaDinamica = Novo("dinamica", TipoParametro.ListaDinamica);
            listaDinamica.UrlOpcoes = "/opcoes";
            Sincronizar(Novo("texto", TipoParametro.Texto), Novo("inteiro", TipoParametro.Inteiro), Novo("decimal", TipoParametro.Decimal),
                Novo("booleano", TipoParametro.Booleano), Novo("data", TipoParametro.Data), Novo("blob", TipoParametro.Blob), listaFixa, listaDinamica);

            // The time part is included so the round trip through the database must keep hours and
            // minutes, not only the date.
            var data = new DateTime(2026, 12, 11, 10, 30, 0);
            var modelos = new[]
            {
                new Parametro("texto") { Tipo = TipoParametro.Texto, ValorTexto = "novo" },
                new Parametro("inteiro") { Tipo = TipoParametro.Inteiro, ValorInteiro = 7 },
                new Parametro("decimal") { Tipo = TipoParametro.Decimal, ValorDecimal = 1.2345m },
                new Parametro("booleano") { Tipo = TipoParametro.Booleano, ValorBooleano = true },
                new Parametro("data") { Tipo = TipoParametro.Data, ValorData = data },
                new Parametro("blob") { Tipo = TipoParametro.Blob, Arquivo = new DadosArquivo { ValorBlob = new byte[] { 1, 2, 3 }, Tipo = "pdf" } },
                new Parametro("fixa") { Tipo = TipoParametro.ListaFixa, ValorTexto = "B" },
                new Parametro("dinamica") { Tipo = TipoParametro.ListaDinamica, ValorTexto = "X" }
            };
            using (var unit = new ParametrosUnitOfWork())
            {
                // Every typed model is expected to return OK, including "X" for the dynamic list,
                // whose options live behind a URL rather than inline.
                Assert.All(modelos, modelo => Assert.Equal(HttpStatusCode.OK, new AtualizarParametrosService(unit).Executar(modelo, 1)));
                // Updating a name that was never synchronized must fail.
                Assert.Throws<BrirerexException>(() => new AtualizarParametrosService(unit).Executar(new Parametro("outro") { Tipo = TipoParametro.Texto }, 1));
            }

            // No Complete was called on the previous unit, yet this fresh unit must see the new
            // values, so the update service is expected to persist on its own.
            using (var unit = new ParametrosUnitOfWork())
            {
                var obter = new ObterParametroService(unit);
                Assert.Equal("novo", obter.Executar<string>(Sistema.Administracao, "texto"));
                Assert.Equal(7, obter.Executar<int>(Sistema.Administracao, "inteiro"));
                Assert.Equal(1.2345m, obter.Executar<decimal>(Sistema.Administracao, "decimal"));
                Assert.True(obter.Executar<bool>(Sistema.Administracao, "booleano"));
                Assert.Equal(data, obter.Executar<DateTime>(Sistema.Administracao, "data"));
                // Blob parameters read back as DadosArquivo, keeping both the bytes and the file
                // type.
                var arquivo = obter.Executar<DadosArquivo>(Sistema.Administracao, "blob");
                Assert.Equal(new byte[] { 1, 2, 3 }, arquivo.ValorBlob);
                Assert.Equal("pdf", arquivo.Tipo);
                Assert.Equal("B", obter.Executar<string>(Sistema.Administracao, "fixa"));
                Assert.Equal("X", obter.Executar<string>(Sistema.Administracao, "dinamica"));
            }
        }

        [Fact]
        public void ReconfiguraODefinicaoSoMudandoOTipoParaMudarOValor()
        {
            var texto = Novo("limite", TipoParametro.Texto);
            texto.ValorTexto = "10";
            var modelo = Novo("modelo", TipoParametro.Blob);
            // Assigning into modelo.Arquivo relies on a new Parametro already having a non-null
            // Arquivo.
            modelo.Arquivo.ValorBlob = new byte[] { 1, 2 };
            Sincronizar(texto, modelo);

            using (var unit = new ParametrosUnitOfWork())
            {
                Assert.Equal("Parâmetro não encontrado.", Assert.Throws<BrirerexException>(() => new ConfigurarParametroService(unit).Executar(new Parametro("inexistente") { Tipo = TipoParametro.Texto })).Message);
                // Same type and same bytes with only a new description is accepted.
                new ConfigurarParametroService(unit).Executar(new Parametro("modelo") { Tipo = TipoParametro.Blob, Arquivo = new DadosArquivo { ValorBlob = new byte[] { 1, 2 } }, Descricao = "Modelo" });
                // Keeping the type Texto while changing the value from "10" to "20" is refused
                // with the message below.
                var erro = Assert.Throws<BrirerexException>(() => new ConfigurarParametroService(unit).Executar(new Parametro("limite") { Tipo = TipoParametro.Texto, ValorTexto = "20" }));
                Assert.Equal("Não é possível alterar o valor padrão do parâmetro limite sem mudar seu tipo.", erro.Message);

                // Changing the type to Inteiro is what allows the new value. Description, group
                // and hidden flag change in the same call and are persisted by the Complete that
                // follows.
                new ConfigurarParametroService(unit).Executar(new Parametro("limite") { Tipo = TipoParametro.Inteiro, ValorInteiro = 20, Descricao = "Limite", Grupo = "Geral", Oculto = true });
                unit.Complete();
            }

            Assert.Equal("Modelo", Todos().Single(x => x.Nome == "modelo").Descricao);
            var limite = Todos().Single(x => x.Nome == "limite");
            Assert.Equal(TipoParametro.Inteiro, limite.Tipo);
            Assert.Equal(20, limite.ValorInteiro);
            Assert.Equal("Limite", limite.Descricao);
            Assert.Equal("Geral", limite.Grupo);
            Assert.True(limite.Oculto);
        }

        [Fact]
        public void SincronizaIncluindoAtualizandoERemovendoDescontinuados()
        {
            // Seeds three parameters in the default system, Administracao.
            Sincronizar(Novo("mantido", TipoParametro.Texto), Novo("alterado", TipoParametro.Texto), Novo("descontinuado", TipoParametro.Texto));
            var outroSistema = new Parametro("alheio", Sistema.Frota) { Tipo = TipoParametro.Texto, Descricao = "Alheio" };
            // This call omits alterado and descontinuado for Administracao. alheio belongs to
            // Frota, which shows that synchronization is scoped per system.
            Sincronizar(Novo("mantido", TipoParametro.Texto), outroSistema);

            var alterado = Novo("alterado", TipoParametro.Texto, "Novo grupo");
            alterado.Descricao = "Nova descrição";
            var inconsistente = Novo("inconsistente", TipoParametro.Texto);
            // A Texto parameter carrying an integer value is inconsistent and must be left out
            // without failing the whole call.
            inconsistente.ValorInteiro = 1;
            Sincronizar(Novo("mantido", TipoParametro.Texto), alterado, Novo("novo", TipoParametro.Booleano), inconsistente);

            var parametros = Todos().ToDictionary(x => x.Nome);
            // descontinuado is absent and inconsistente was never stored. Because the second call
            // already omitted alterado, its final state holds whether it was kept or re-created by
            // the third call.
            Assert.Equal(new[] { "alterado", "mantido", "novo" }, parametros.Keys.OrderBy(x => x));
            Assert.Equal("Nova descrição", parametros["alterado"].Descricao);
            Assert.Equal("Novo grupo", parametros["alterado"].Grupo);
            // A parameter synchronized without a group ends up in "Grupo indefinido".
            Assert.Equal("Grupo indefinido", parametros["novo"].Grupo);
            // alheio survives the third call even though it is not listed there, because that call
            // only touches Administracao.
            Assert.True(Ler(unit => new ObterParametroService(unit).VerificarExistencia(Sistema.Frota, "alheio")));
        }

        [Fact]
        public void SincronizacaoRecusaTiposDivergentesEListasInvalidas()
        {
            var invalidos = new List<Parametro>();
            // Builds one parameter per enum value. Each gets a value of the wrong kind, and the
            // list types are left without UrlOpcoes.
            foreach (TipoParametro tipo in Enum.GetValues(typeof(TipoParametro)))
            {
                var parametro = Novo("invalido." + tipo, tipo);
                if (tipo == TipoParametro.Texto || tipo == TipoParametro.Decimal) parametro.ValorInteiro = 1;
                if (tipo == TipoParametro.Inteiro || tipo == TipoParametro.Blob) parametro.ValorTexto = "1";
                if (tipo == TipoParametro.Booleano) parametro.ValorDecimal = 1;
                if (tipo == TipoParametro.Data) parametro.ValorBooleano = true;
                invalidos.Add(parametro);
            }
            // The call must not throw. Each invalid entry is simply skipped, so nothing is stored.
            Sincronizar(invalidos.ToArray());
            Assert.Empty(Todos());

            using (var unit = new ParametrosUnitOfWork())
            {
                var incluir = new IncluirParametrosService(unit);
                Assert.Equal("A lista de parâmetros não foi informada.", Assert.Throws<BrirerexException>(() => incluir.Executar(null)).Message);
                Assert.Equal("Lista de parâmetros vazia.", Assert.Throws<BrirerexException>(() => incluir.Executar(new List<Parametro>())).Message);
                // A parameter whose own system is NaoDefinido is refused with a BrirerexException.
                Assert.Throws<BrirerexException>(() => incluir.Executar(new List<Parametro> { new Parametro("sem.sistema", Sistema.NaoDefinido) }));
                Parametro.SistemaPadrao = Sistema.NaoDefinido;
                // Assert.Throws matches the exact type, so this case must raise a plain Exception,
                // not BrirerexException. This differs from the validation errors above.
                Assert.Equal("Sistema padrão não foi definido na configuração de parâmetros.", Assert.Throws<Exception>(() => incluir.Executar(new List<Parametro> { Novo("x", TipoParametro.Texto) })).Message);
            }
        }

        [Fact]
        public void ContaPorSistemaEPesquisaPelaDescricao()
        {
            Sincronizar(Novo("a", TipoParametro.Texto), Novo("b", TipoParametro.Texto));
            // Later parameters go to Integrador, giving two systems with different counts.
            Parametro.SistemaPadrao = Sistema.Integrador;
            var razao = Novo("c", TipoParametro.Texto);
            razao.Descricao = "Razão social";
            Sincronizar(razao);

            using (var unit = new ParametrosUnitOfWork())
            {
                var informacoes = new ObterInformacoesParametrosService(unit);
                // ObterBadges yields one entry per system with its count, 2 and 1 here. The
                // literal fixes both the order and the property names.
                Assert.Equal("[{\"Sistema\":20,\"Quantidade\":2},{\"Sistema\":61,\"Quantidade\":1}]", JsonConvert.SerializeObject(informacoes.ObterBadges()));
                // The search ignores case ("RAZÃO" finds "Razão social"). Code 3 relies on the
                // fresh database, with c as the third parameter written.
                Assert.Equal("[{\"Codigo\":3,\"Valor\":\"Razão social\"}]", JsonConvert.SerializeObject(informacoes.PesquisarDescricao("RAZÃO")));
                // Counting '{' counts the serialized results. Only a and b keep the default
                // "Descrição de …" text, giving 2.
                Assert.Equal(2, JsonConvert.SerializeObject(informacoes.PesquisarDescricao("descrição de")).Split('{').Length - 1);
            }
        }
    }
}
