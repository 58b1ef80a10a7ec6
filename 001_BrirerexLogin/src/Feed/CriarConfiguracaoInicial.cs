/*
 * Entry point for initial configuration seeding; it runs only the scope seeding in IncluirScopes.
 */
using Brirerex.Login.Dal;
using IdentityServer3.EntityFramework.Entities;

namespace Brirerex.Login.Feed
{
	public static class CriarConfiguracaoInicial
	{
		public static void Executar()
		{
			// Scopes
			IncluirScopes.Executar();
		}
	}
}
