/*
 * Authenticates local logins for IdentityServer3 against the user table and supplies profile
 * claims for issued tokens. AuthenticateLocalAsync runs a chain of account checks. It then
 * validates the password through the Membership provider when an Active Directory parameter is on,
 * or otherwise compares an encrypted form with the stored one, and finally records the try.
 * Password expiry and lockout after repeated failures depend on parameters read through
 * ObterParametroService and are kept as flags on the user. GetProfileDataAsync turns the subject
 * id produced at login back into a user and builds the claims. One AuthContext serves every call
 * and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Security;
using Brirerex.Login.Dal;
using Brirerex.Login.Entities;
using Brirerex.Parametros.Dal;
using Brirerex.Parametros.Domain.Services;
using Brirerex.Util.Criptografia;
using Brirerex.Util.Domain.Enums;
using IdentityServer3.Core.Extensions;
using IdentityServer3.Core.Logging;
using IdentityServer3.Core.Models;
using IdentityServer3.Core.Services.Default;

namespace Brirerex.Login.Services
{
    public class BrirerexUserService : UserServiceBase, IDisposable
    {
        private static readonly ILog Logger = LogProvider.For<BrirerexUserService>();

        /// <summary>
        /// One context serves all lookups and every SaveChanges in this class, so a flag set on a
        /// loaded Usuario is written by whichever SaveChanges runs next.
        /// </summary>
        private readonly AuthContext _db;
        private readonly ObterParametroService _parametrosService;

        public BrirerexUserService()
        {
            _db = new AuthContext();
            _parametrosService = new ObterParametroService(new ParametrosUnitOfWork());
        }

        public override Task AuthenticateLocalAsync(LocalAuthenticationContext context)
        {
            // The result is computed before the try is recorded, so the current try is not yet
            // among the attempts that DeterminarBloqueioUsuarioPorTentativasIndevidas counts.
            context.AuthenticateResult = ObterResultadoAutenticacao(context);
            RegistrarTentativaLogin(context.UserName, context.AuthenticateResult);
            return Task.FromResult(0);
        }

        private AuthenticateResult ObterResultadoAutenticacao(LocalAuthenticationContext context)
        {
            // Loading a list rather than calling SingleOrDefault lets duplicate logins return a
            // message instead of throwing.
            var usuarios = _db.Usuarios.Where(x => x.Login == context.UserName).ToList();
            if (usuarios.Count > 1) return new AuthenticateResult("Existe mais de um usuário com o login informado. Favor contactar o administrador do sistema.");
            var usuario = usuarios.SingleOrDefault();
            if (usuario == null) return new AuthenticateResult("O usuário informado não foi encontrado.");
            if (usuario.Inativo) return new AuthenticateResult("O usuário informado está inativo.");
            if (usuario.Bloqueado) return new AuthenticateResult("O acesso deste usuário está bloqueado.");
            // Expiry is evaluated just before the flag check on the next line, so a password that
            // has just passed its period is rejected on this same try.
            DeterminarExpiracaoSenha(usuario);
            if (usuario.SenhaExpirada) return new AuthenticateResult("A senha deste usuário expirou. Por favor, troque sua senha.");
            // Once this flag is set, login stops before any password comparison, so further tries
            // cannot lift it; each such try is still logged as a failure.
            if (usuario.TentativasLoginExcedidas) return new AuthenticateResult("O acesso deste usuário está bloqueado por exceder o número de tentativas sem sucesso de login. Por favor, troque sua senha.");
            if (usuario.PrimeiroAcesso) return new AuthenticateResult("Usuário ainda não realizou o primeiro acesso. Por favor, verifique o e-mail enviado durante o cadastrado e siga as instruções.");
            // With the Active Directory parameter on, the stored-password comparison and the
            // failure counting below are skipped.
            if (VerificarParametroAD()) return AutenticarUsuarioActiveDirectory(context, usuario);

            // The typed password is encrypted and compared as a string with Senha, so Senha must
            // hold output of CriptografiaSswin.EncriptarSsw.
            var senhaCriptografada = CriptografiaSswin.EncriptarSsw(context.Password);
            if (usuario.Senha != senhaCriptografada)
            {
                // A wrong password may also set the lockout flag, and then the lockout message
                // replaces the wrong-password message.
                if (DeterminarBloqueioUsuarioPorTentativasIndevidas(usuario)) return new AuthenticateResult("O acesso deste usuário está bloqueado por exceder o número de tentativas sem sucesso de login. Por favor, troque sua senha.");
                return new AuthenticateResult("A senha informada está incorreta.");
            }

            // On success the subject is the user id and the name is the login; GetProfileDataAsync
            // parses that subject back into an int.
            return new AuthenticateResult(usuario.UsuarioId.ToString(), usuario.Login);
        }

        /// <summary>
        /// A missing parameter returns false, so Active Directory login is off unless the parameter
        /// is present and true.
        /// </summary>
        private bool VerificarParametroAD()
        {
            if (!_parametrosService.VerificarExistencia(Sistema.Login, "administracao.autenticacaoActiveDirectory")) return false;
            return _parametrosService.Executar<bool>(Sistema.Login, "administracao.autenticacaoActiveDirectory");
        }

        private AuthenticateResult AutenticarUsuarioActiveDirectory(LocalAuthenticationContext context, Usuario usuario)
        {
            // The typed name must exist in the Membership store and must validate there with the
            // password; the local usuario only supplies the subject and the name.
            if (Membership.GetUser(context.UserName) == null) return new AuthenticateResult("O usuário informado não foi encontrado no Active Directory.");
            if (!Membership.ValidateUser(context.UserName, context.Password)) return new AuthenticateResult("A senha informada está incorreta.");
            return new AuthenticateResult(usuario.UsuarioId.ToString(), usuario.Login);
        }

        /// <summary>
        /// Logs one attempt per call for a known login, and an unknown login leaves no record,
        /// which the required user relation also needs. Any error result counts as a failed
        /// attempt, including inactive, blocked or expired accounts.
        /// </summary>
        private void RegistrarTentativaLogin(string userName, AuthenticateResult authenticateResult)
        {
            var usuario = _db.Usuarios.Where(x => x.Login.ToUpper() == userName.ToUpper()).FirstOrDefault();
            if (usuario == null) return;
            _db.TentativasLogin.Add(new TentativaLogin
            {
                Usuario = usuario,
                Login = usuario.Login,
                Data = DateTime.Now,
                Sucesso = !authenticateResult.IsError
            });
            _db.SaveChanges();
        }

        /// <summary>
        /// Returns true only when the parameter is on and the four newest attempts since DataSenha
        /// all failed. Because the current try is logged afterwards, a user with four recorded
        /// failures since the last password change is locked on the fifth wrong password. Fewer
        /// than four attempts, or any success among them, leaves the flag unset.
        /// </summary>
        private bool DeterminarBloqueioUsuarioPorTentativasIndevidas(Usuario usuario)
        {
            if (!VerificarParametroBloqueioPorTentativasExcedidas()) return false;
            // The filter Data >= DataSenha restarts the count after every password change.
            var tentativas = _db.TentativasLogin
                .OrderByDescending(x => x.Data)
                .Where(x => x.UsuarioId == usuario.UsuarioId && x.Data >= usuario.DataSenha)
                .Take(4)
                .ToList();
            if (tentativas.Count() < 4) return false;
            if (tentativas.All(x => !x.Sucesso)) usuario.TentativasLoginExcedidas = true;
            _db.SaveChanges();
            return usuario.TentativasLoginExcedidas;
        }

        /// <summary>
        /// A missing parameter means no lockout.
        /// </summary>
        private bool VerificarParametroBloqueioPorTentativasExcedidas()
        {
            if (!_parametrosService.VerificarExistencia(Sistema.Administracao, "usuarios.cadastro.bloquearAcessoTentativasExcedidas")) return false;
            return _parametrosService.Executar<bool>(Sistema.Administracao, "usuarios.cadastro.bloquearAcessoTentativasExcedidas");
        }

        /// <summary>
        /// Flags the user when DataSenha plus the configured number of days is in the past. For
        /// example, with a period of 90, a password changed 100 days ago is expired and one changed
        /// 80 days ago is not. The flag is only set here, never cleared, and is saved at once.
        /// </summary>
        private void DeterminarExpiracaoSenha(Usuario usuario)
        {
            var expiracao = ObterParametroExpiracaoSenha();
            if (expiracao == null) return;
            if (usuario.DataSenha.AddDays(expiracao.Value) >= DateTime.Now) return;
            usuario.SenhaExpirada = true;
            _db.SaveChanges();
        }

        /// <summary>
        /// Returns null when the parameter is absent, which disables expiry. The multi-key Executar
        /// call returns a dictionary, SingleOrDefault takes its only entry, and the dynamic Value
        /// is converted to int? on return.
        /// </summary>
        private int? ObterParametroExpiracaoSenha()
        {
            if (!_parametrosService.VerificarExistencia(Sistema.Administracao, "usuarios.cadastro.periodoExpiracaoSenha")) return null;
            var parametro = ((Dictionary<string, dynamic>)_parametrosService.Executar(Sistema.Administracao, new[] { "usuarios.cadastro.periodoExpiracaoSenha" })).SingleOrDefault();
            return parametro.Value;
        }

        /// <summary>
        /// The subject must be the numeric UsuarioId set at login; Single throws if that user no
        /// longer exists.
        /// </summary>
        public override Task GetProfileDataAsync(ProfileDataRequestContext context)
        {
            var usuarioId = int.Parse(context.Subject.GetSubjectId());
            var usuario = _db.Usuarios.Single(x => x.UsuarioId == usuarioId);

            var claims = new List<Claim>();
            claims.AddRange(ObterClaimsOpenId(usuario));
            claims.AddRange(ObterClaimsDoProfile(usuario));
            claims.AddRange(ObterClaimsEmail(usuario));
            claims.AddRange(ObterClaimsPerfis(usuario));

            // When only some claim types are requested, claims of any other type are dropped; when
            // all types are requested, every built claim is issued.
            if (!context.AllClaimsRequested)
            {
				claims = claims.Where(x => context.RequestedClaimTypes.Contains(x.Type)).ToList();
			}

            context.IssuedClaims = claims;
            return Task.FromResult(0);
        }

        /// <summary>
        /// externo is always emitted, as True or False; funcionario_id and pessoa_id are emitted
        /// only when set.
        /// </summary>
        private List<Claim> ObterClaimsOpenId(Usuario usuario)
        {
            var claims = new List<Claim>();
            IncluirClaim(claims, "sub", usuario.UsuarioId.ToString());
            if (usuario.FuncionarioId != null) IncluirClaim(claims, "funcionario_id", usuario.FuncionarioId.ToString());
            if (usuario.PessoaId != null) IncluirClaim(claims, "pessoa_id", usuario.PessoaId.ToString());
            IncluirClaim(claims, "externo", usuario.Externo.ToString());
            return claims;
        }

        private List<Claim> ObterClaimsEmail(Usuario usuario)
        {
            var claims = new List<Claim>();
            IncluirClaim(claims, "email", usuario.Email);
            // email_verified is typed as an XML Schema boolean; IncluirClaim skips the email claim
            // when Email is null or empty.
            IncluirClaim(claims, "email_verified", usuario.EmailConfirmado.ToString(), "http://www.w3.org/2001/XMLSchema#boolean");
            return claims;
        }

        private List<Claim> ObterClaimsDoProfile(Usuario usuario)
        {
            var claims = new List<Claim>();
            IncluirClaim(claims, "login", usuario.Login);
            // Without a linked Funcionario, the login fills both name and family_name; otherwise
            // the employee's Nome fills both.
            if (usuario.Funcionario == null)
            {
				IncluirClaim(claims, "name", usuario.Login);
				IncluirClaim(claims, "family_name", usuario.Login);
			}
			else
			{
				IncluirClaim(claims, "name", usuario.Funcionario.Nome);
				IncluirClaim(claims, "family_name", usuario.Funcionario.Nome);
			}
            return claims;
        }

        /// <summary>
        /// Emits one role claim per linked Perfil holding its id; for example, profiles 2 and 5
        /// yield role claims "2" and "5" typed as XML Schema integer.
        /// </summary>
        private List<Claim> ObterClaimsPerfis(Usuario usuario)
        {
            var claims = new List<Claim>();
            foreach (var perfil in usuario.Perfis)
            {
                IncluirClaim(claims, "role", perfil.PerfilId.ToString(), "http://www.w3.org/2001/XMLSchema#integer");
            }
            return claims;
        }

        /// <summary>
        /// Skips null or empty values so that absent data produces no claim, and sets the value
        /// type to XML Schema string when none is given.
        /// </summary>
        private void IncluirClaim(List<Claim> claims, string claim, string valor, string tipoValor = null)
        {
            if (claims == null) return;
            if (string.IsNullOrEmpty(valor)) return;
            claims.Add(new Claim(claim, valor, tipoValor ?? "http://www.w3.org/2001/XMLSchema#string"));
        }

        /// <summary>
        /// Releases the AuthContext created in the constructor.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }
    }
}
