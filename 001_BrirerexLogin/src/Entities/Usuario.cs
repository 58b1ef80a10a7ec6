/*
 * User account record that the login service reads and updates. The constructor makes new accounts
 * active but blocked, with the email unconfirmed, the registration time set to now and no
 * profiles.
 */
using System;
using System.Collections.Generic;

namespace Brirerex.Login.Entities
{
    public class Usuario
    {
        public Usuario()
        {
            Inativo = false;
            // Bloqueado starts true, so a new account cannot log in until it is cleared.
            Bloqueado = true;
            DataCadastro = DateTime.Now;
            EmailConfirmado = false;
            Perfis = new List<Perfil>();
        }

        public int UsuarioId { get; set; }

        public int? FuncionarioId { get; set; }
        public virtual Funcionario Funcionario { get; set; }

        public string Login { get; set; }
        public string Senha { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmado { get; set; }
        public DateTime DataCadastro { get; set; }
        public bool Bloqueado { get; set; }
        public bool Inativo { get; set; }
        public bool PrimeiroAcesso { get; set; }
        public virtual ICollection<Perfil> Perfis { get; set; }
        public bool Externo { get; set; }
        public int? PessoaId { get; set; }
        public bool SenhaExpirada { get; set; }
        /// <summary>
        /// The constructor does not set DataSenha, so it stays DateTime.MinValue until assigned,
        /// and the expiry check in the login service treats that as long past.
        /// </summary>
        public DateTime DataSenha { get; set; }
        public bool TentativasLoginExcedidas { get; set; }
    }
}
