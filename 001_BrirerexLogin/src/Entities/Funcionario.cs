/*
 * Employee record whose Nome fills a linked user's name claims.
 */
namespace Brirerex.Login.Entities
{
	public class Funcionario
	{
		public int FuncionarioId { get; set; }
		public string Nome { get; set; }
	}
}
