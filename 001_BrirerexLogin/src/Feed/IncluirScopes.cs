/*
 * Seeds the four IdentityServer3 scopes this server needs: openid, email, profile and
 * Brirerex.Api. Each scope is looked up by name and is built and added only when missing. A single
 * SaveChanges at the end writes all additions, so running this again on a seeded database adds
 * nothing. The first three are identity scopes that list the claim types tied to each;
 * Brirerex.Api is a resource scope with no scope claims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brirerex.Login.Dal;
using IdentityServer3.EntityFramework.Entities;

namespace Brirerex.Login.Feed
{
	public static class IncluirScopes
	{
		public static void Executar()
		{
			var context = new BrirerexScopeConfigurationDbContext();
			// SingleOrDefault throws if two scopes share a name, so scope names must stay unique
			// in the table.
			var openIdScope = context.Scopes.SingleOrDefault(x => x.Name == "openid");
			if (openIdScope == null)
			{
				openIdScope = CriarOpenId();
				context.Scopes.Add(openIdScope);
			}
			var emailScope = context.Scopes.SingleOrDefault(x => x.Name == "email");
			if (emailScope == null)
			{
				emailScope = CriarEmail();
				context.Scopes.Add(emailScope);
			}
			var profileScope = context.Scopes.SingleOrDefault(x => x.Name == "profile");
			if (profileScope == null)
			{
				profileScope = CriarProfile();
				context.Scopes.Add(profileScope);
			}
			var brirerexApiScope = context.Scopes.SingleOrDefault(x => x.Name == "Brirerex.Api");
			if (brirerexApiScope == null)
			{
				brirerexApiScope = CriarBrirerexApi();
				context.Scopes.Add(brirerexApiScope);
			}
			
			// Nothing is written before this call, and EF6 saves in one transaction, so if it
			// fails none of the missing scopes are stored.
			context.SaveChanges();
		}

		/// <summary>
		/// This scope alone is marked Required and Emphasize. Its sub claim matches the subject
		/// that BrirerexUserService issues, which is the numeric UsuarioId.
		/// </summary>
		private static Scope CriarOpenId()
		{
			return new Scope
			{
				Id = 1,
				Enabled = true,
				Name = "openid",
				DisplayName = "Sua identificação de usuário",
				Description = "Permite acesso à sua chave de identificação",
				Required = true,
				Emphasize = true,
				Type = (int)IdentityServer3.Core.Models.ScopeType.Identity,
				IncludeAllClaimsForUser = true,
				ShowInDiscoveryDocument = true,
				AllowUnrestrictedIntrospection = false,
				ScopeClaims = new List<ScopeClaim>
				{
					new ScopeClaim { Name = "sub", Description="Chave única de identificação", AlwaysIncludeInIdToken = true },
					new ScopeClaim { Name = "id", Description="Chave única de identificação (legado)", AlwaysIncludeInIdToken = true }
				}
			};
		}

		/// <summary>
		/// BrirerexUserService issues email only when it is non-empty, and issues email_verified
		/// typed as an XML Schema boolean.
		/// </summary>
		private static Scope CriarEmail()
		{
			return new Scope
			{
				Id = 2,
				Enabled = true,
				Name = "email",
				DisplayName = "Seu endereço de e-mail",
				Description = "Permite acesso ao seu endereço de email.",
				Required = false,
				Emphasize = false,
				Type = (int)IdentityServer3.Core.Models.ScopeType.Identity,
				IncludeAllClaimsForUser = true,
				ShowInDiscoveryDocument = true,
				AllowUnrestrictedIntrospection = false,
				ScopeClaims = new List<ScopeClaim>
				{
					new ScopeClaim { Name = "email", Description="Endereço eletrônico", AlwaysIncludeInIdToken = true },
					new ScopeClaim { Name = "email_verified", Description="Endereço eletrônico já verificado", AlwaysIncludeInIdToken = true }
				}
			};
		}

		/// <summary>
		/// Of these claim types, BrirerexUserService fills name and family_name, both with the same
		/// value; it creates no given_name or middle_name claim.
		/// </summary>
		private static Scope CriarProfile()
		{
			return new Scope
			{
				Id = 3,
				Enabled = true,
				Name = "profile",
				DisplayName = "Perfil de usuário",
				Description = "Permite acesso aos dados do seu perfil.",
				Required = false,
				Emphasize = false,
				Type = (int)IdentityServer3.Core.Models.ScopeType.Identity,
				IncludeAllClaimsForUser = true,
				ShowInDiscoveryDocument = true,
				AllowUnrestrictedIntrospection = false,
				ScopeClaims = new List<ScopeClaim>
				{
					new ScopeClaim { Name = "name", Description="Nome", AlwaysIncludeInIdToken = true },
					new ScopeClaim { Name = "family_name", Description="Sobrenome", AlwaysIncludeInIdToken = true },
					new ScopeClaim { Name = "given_name", Description="Nome completo (?)", AlwaysIncludeInIdToken = true },
					new ScopeClaim { Name = "middle_name", Description="Nome do meio", AlwaysIncludeInIdToken = true }
				}
			};
		}

		/// <summary>
		/// Type Resource marks this as an API scope rather than an identity scope, and it declares
		/// no ScopeClaims.
		/// </summary>
		private static Scope CriarBrirerexApi()
		{
			return new Scope
			{
				Id = 4,
				Enabled = true,
				Name = "Brirerex.Api",
				DisplayName = "Api's BRIREREX Informática",
				Description = "Permite o acesso às Api's da BRIREREX Informática.",
				Required = false,
				Emphasize = false,
				Type = (int)IdentityServer3.Core.Models.ScopeType.Resource,
				IncludeAllClaimsForUser = true,
				ShowInDiscoveryDocument = true,
				AllowUnrestrictedIntrospection = false
			};
		}
	}
}
