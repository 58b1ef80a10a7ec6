/*
 * Checks local sign-in through BrirerexUserService, either directly or via POST /login on an
 * in-process Servidor, and also covers the login page, password expiry, lockout, directory sign-in
 * and profile claims. Each test starts from a fresh database. Incluir adds users whose stored
 * password is the hash of "segredo", and Parametros saves the system parameters the service and
 * page read. Entrar returns either the service's error message or "sub " plus the user's id, so
 * one string comparison covers both outcomes. Pages are HTML-encoded, so accented messages are
 * matched there as character entities.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using Brirerex.Login.Dal;
using Brirerex.Login.Entities;
using Brirerex.Login.Services;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Util.Criptografia;
using Brirerex.Util.Domain.Enums;
using IdentityServer3.Core.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brirerex.Tests
{
    public class LoginTests
    {
        private const string SenhaIncorreta = "A senha informada está incorreta.";
        private const string BloqueadoPorTentativas = "O acesso deste usuário está bloqueado por exceder o número de tentativas sem sucesso de login. Por favor, troque sua senha.";

        public LoginTests()
        {
            Banco.Novo();
        }

        private static Usuario Incluir(string login, Action<Usuario> ajustar = null)
        {
            using (var db = new AuthContext())
            {
                // Defaults every test relies on: the right password is "segredo", the user is
                // unblocked, and a password dated now has not expired. The ajustar callback then
                // overrides one of these.
                var usuario = new Usuario { Login = login, Senha = CriptografiaSswin.EncriptarSsw("segredo"), Email = login + "@brirerex.com", Bloqueado = false, DataSenha = DateTime.Now };
                ajustar?.Invoke(usuario);
                db.Usuarios.Add(usuario);
                db.SaveChanges();
                return usuario;
            }
        }

        private static void Parametros(Sistema sistema, params (string Nome, object Valor)[] parametros)
        {
            // A static setting, chosen before the parameters are built so they belong to that
            // system; it stays set for later tests in the process.
            Parametro.SistemaPadrao = sistema;
            // An int value becomes an integer parameter; any other value is cast to bool, so other
            // types throw InvalidCastException.
            ParametrosTests.Sincronizar(parametros.Select(p => p.Valor is int dias
                ? new Parametro(p.Nome) { Tipo = TipoParametro.Inteiro, ValorInteiro = dias }
                : new Parametro(p.Nome) { Tipo = TipoParametro.Booleano, ValorBooleano = (bool)p.Valor }).ToArray());
        }

        private static string Entrar(string login, string senha)
        {
            using (var servico = new BrirerexUserService())
            {
                var contexto = new LocalAuthenticationContext { UserName = login, Password = senha };
                servico.AuthenticateLocalAsync(contexto).Wait();
                // ErrorMessage is null on success, and then the subject claim holds the user id.
                return contexto.AuthenticateResult.ErrorMessage ?? "sub " + contexto.AuthenticateResult.User.FindFirst("sub").Value;
            }
        }

        [Fact]
        public void IniciaComEscoposSiteEEstilos()
        {
            using (var servidor = new Servidor())
            {
                var pagina = servidor.Texto(HttpMethod.Get, "/login");
                Assert.Contains("<title>Brirerex Login</title>", pagina);
                Assert.Contains("<link rel=\"stylesheet\" href=\"/assets/admin/pages/css/login3.css\">", pagina);
                // No parameters are set here, so the page shows no links.
                Assert.DoesNotContain("<a ", pagina);
            }
            // Starting the server seeded the four scopes.
            Assert.Equal(4L, Banco.Executar("SELECT COUNT(*) FROM ID_SCOPES"));
        }

        [Theory]
        [InlineData(true, false, "forget-password")]
        [InlineData(false, true, "forget-password create-account")]
        [InlineData(true, true, "forget-password create-account")]
        public void MostraOsLinksQueOsParametrosPedem(bool redefinirSenha, bool externo, string links)
        {
            // Each row's flags give the expected link classes in page order; for example (false,
            // true) still yields both "forget-password" and "create-account".
            Parametros(Sistema.Integrador, ("usuarios.redefinirSenha.ativo", redefinirSenha), ("usuarios.externo.ativo", externo));
            using (var servidor = new Servidor())
            {
                var pagina = servidor.Texto(HttpMethod.Get, "/login");
                Assert.Equal(links, string.Join(" ", System.Text.RegularExpressions.Regex.Matches(pagina, "<a class=\"([^\"]+)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value)));
            }
        }

        [Fact]
        public void EntraComLoginESenhaERegistraCadaTentativa()
        {
            var maria = Incluir("maria");
            using (var servidor = new Servidor())
            {
                // A wrong password re-renders the page with the encoded message, where "á" becomes
                // &#225;.
                Assert.Contains("A senha informada est&#225; incorreta.", servidor.Texto(HttpMethod.Post, "/login", "username", "maria", "password", "errada"));
                var claims = JArray.Parse(servidor.Texto(HttpMethod.Post, "/login", "username", "maria", "password", "segredo"));
                Assert.Contains(claims, c => (string)c["type"] == "sub" && (string)c["value"] == maria.UsuarioId.ToString());
            }
            using (var db = new AuthContext())
            {
                // Both attempts are recorded in order: the first failed and the second succeeded.
                Assert.Equal(new[] { false, true }, db.TentativasLogin.Where(x => x.UsuarioId == maria.UsuarioId).OrderBy(x => x.TentativaLoginId).Select(x => x.Sucesso).ToArray());
            }
        }

        [Fact]
        public void RecusaConformeASituacaoDoUsuario()
        {
            // One user per state flag; two rows share the login "duplo", so that login matches
            // more than one user.
            Incluir("inativo", u => u.Inativo = true);
            Incluir("bloqueado", u => u.Bloqueado = true);
            Incluir("excedido", u => u.TentativasLoginExcedidas = true);
            Incluir("novo", u => u.PrimeiroAcesso = true);
            Incluir("duplo");
            Incluir("duplo");

            Assert.Equal("O usuário informado não foi encontrado.", Entrar("ninguem", "segredo"));
            Assert.Equal("Existe mais de um usuário com o login informado. Favor contactar o administrador do sistema.", Entrar("duplo", "segredo"));
            Assert.Equal("O usuário informado está inativo.", Entrar("inativo", "segredo"));
            Assert.Equal("O acesso deste usuário está bloqueado.", Entrar("bloqueado", "segredo"));
            Assert.Equal(BloqueadoPorTentativas, Entrar("excedido", "segredo"));
            Assert.Equal("Usuário ainda não realizou o primeiro acesso. Por favor, verifique o e-mail enviado durante o cadastrado e siga as instruções.", Entrar("novo", "segredo"));
        }

        [Fact]
        public void ExpiraASenhaPeloPeriodoDoParametro()
        {
            // Password ages straddle the 30-day period set below: 31 days against 29.
            Incluir("antiga", u => u.DataSenha = DateTime.Now.AddDays(-31));
            var recente = Incluir("recente", u => u.DataSenha = DateTime.Now.AddDays(-29));
            // With no period parameter the old password still works. Its user was inserted just
            // before "recente" in a fresh database, so its id is one lower.
            Assert.Equal("sub " + (recente.UsuarioId - 1), Entrar("antiga", "segredo"));

            Parametros(Sistema.Administracao, ("usuarios.cadastro.periodoExpiracaoSenha", 30));
            // With the period at 30 days, 31 days is expired while 29 is not.
            Assert.Equal("A senha deste usuário expirou. Por favor, troque sua senha.", Entrar("antiga", "segredo"));
            Assert.Equal("sub " + recente.UsuarioId, Entrar("recente", "segredo"));
            using (var db = new AuthContext())
            {
                // Only the refused user is saved with SenhaExpirada set.
                Assert.Equal(new[] { "antiga" }, db.Usuarios.Where(x => x.SenhaExpirada).Select(x => x.Login).ToArray());
            }
        }

        [Fact]
        public void BloqueiaAposQuatroFalhasSoComOParametro()
        {
            var livre = Incluir("livre");
            Incluir("vigiado");
            // Four failures each; without the parameter a fifth failure still gives the plain
            // message, and the right password still works.
            for (var i = 0; i < 4; i++)
            {
                Assert.Equal(SenhaIncorreta, Entrar("livre", "errada"));
                Assert.Equal(SenhaIncorreta, Entrar("vigiado", "errada"));
            }
            Assert.Equal(SenhaIncorreta, Entrar("livre", "errada"));
            Assert.Equal("sub " + livre.UsuarioId, Entrar("livre", "segredo"));

            Parametros(Sistema.Administracao, ("usuarios.cadastro.bloquearAcessoTentativasExcedidas", true));
            // With the parameter on, the fifth attempt is refused as blocked, even when it carries
            // the right password.
            Assert.Equal(BloqueadoPorTentativas, Entrar("vigiado", "errada"));
            Assert.Equal(BloqueadoPorTentativas, Entrar("vigiado", "segredo"));
        }

        [Fact]
        public void AutenticaNoDiretorioQuandoOParametroPede()
        {
            var maria = Incluir("maria");
            Incluir("jose");
            // The directory's user list for this run: only maria, with a password other than her
            // stored one.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "diretorio.txt"), "maria:senhaDoDiretorio\n");
            Parametros(Sistema.Login, ("administracao.autenticacaoActiveDirectory", true));

            // O programa host, como seus usuários o rodam: o Membership do Mono só lê a configuração do executável
            var programa = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Brirerex.Login.Host.exe");
            // The URL is read from the executable's own config, so the client targets the same
            // host.url that Main listens on.
            using (var host = Process.Start(new ProcessStartInfo("mono", programa) { UseShellExecute = false, RedirectStandardOutput = true }))
            using (var cliente = new HttpClient { BaseAddress = new Uri(ConfigurationManager.OpenExeConfiguration(programa).AppSettings.Settings["host.url"].Value) })
            {
                try
                {
                    // Waits for the ready line Main prints, so requests are not sent before the
                    // listener starts; if the host exits first, ReadLine gives null and the call
                    // throws.
                    while (!host.StandardOutput.ReadLine().StartsWith("Brirerex.Login em")) { }
                    string Entrar(string login, string senha) => cliente.PostAsync("/login", new FormUrlEncodedContent(new Dictionary<string, string> { { "username", login }, { "password", senha } })).Result.Content.ReadAsStringAsync().Result;

                    // Trace: the directory password signs maria in, her stored password no longer
                    // does, and jose, though present locally, is absent from the directory.
                    Assert.StartsWith("[{\"type\":\"sub\",\"value\":\"" + maria.UsuarioId + "\"}", Entrar("maria", "senhaDoDiretorio"));
                    Assert.Contains("A senha informada est&#225; incorreta.", Entrar("maria", "segredo"));
                    Assert.Contains("O usu&#225;rio informado n&#227;o foi encontrado no Active Directory.", Entrar("jose", "segredo"));
                }
                finally
                {
                    // The host sleeps forever, so it is killed even when an assertion fails.
                    host.Kill();
                }
            }
        }

        [Fact]
        public void EntregaAsClaimsDoPerfilFiltradasPelosTiposPedidos()
        {
            var maria = Incluir("maria", u =>
            {
                u.Funcionario = new Funcionario { Nome = "Maria Silva" };
                u.Perfis.Add(new Perfil { Descricao = "Administrador" });
                u.Perfis.Add(new Perfil { Descricao = "Financeiro" });
            });

            using (var servico = new BrirerexUserService())
            {
                // Builds a principal that carries only the sub claim for maria's id, as a
                // signed-in subject would.
                var sujeito = new AuthenticateResult(maria.UsuarioId.ToString(), "maria").User;
                var todas = new ProfileDataRequestContext { Subject = sujeito, AllClaimsRequested = true };
                servico.GetProfileDataAsync(todas).Wait();
                // Claims come in a fixed order, with one role claim per Perfil.
                Assert.Equal(new[] { "sub", "funcionario_id", "externo", "login", "name", "family_name", "email", "email_verified", "role", "role" }, todas.IssuedClaims.Select(c => c.Type));
                Assert.Equal("Maria Silva", todas.IssuedClaims.Single(c => c.Type == "name").Value);

                var pedidas = new ProfileDataRequestContext { Subject = sujeito, RequestedClaimTypes = new[] { "name", "role" } };
                servico.GetProfileDataAsync(pedidas).Wait();
                // Only the requested types are issued, and role values are the Perfil ids, not
                // their descriptions.
                Assert.Equal(new[] { "name:Maria Silva", "role:" + maria.Perfis.First().PerfilId, "role:" + maria.Perfis.Last().PerfilId }, pedidas.IssuedClaims.Select(c => c.Type + ":" + c.Value));
            }
        }
    }
}
