/*
 * Demonstrates the parameter libraries as a console run. It sets the default system, then opens
 * three ParametrosUnitOfWork scopes one after another. The first scope adds five parameters of
 * different types. The second changes the rate value and reconfigures the company name; both
 * scopes call Complete before they are disposed. The third scope only reads, using
 * ObterParametroService (typed values, several names at once, a group, existence checks), the
 * unit's repository directly, and ObterInformacoesParametrosService. It prints each result,
 * serializing collections to JSON with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using Brirerex.Parametros.Dal;
using Brirerex.Parametros.Domain.Entities;
using Brirerex.Parametros.Domain.Enums;
using Brirerex.Parametros.Domain.Services;
using Brirerex.Util.Domain.Enums;
using Newtonsoft.Json;

namespace Brirerex.Parametros.Exemplo
{
    /// <summary>
    /// Exemplo das bibliotecas de parâmetros sobre o banco "BrirerexContext"
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Assigned first, before any Parametro is created below. None of those parameters
            // names a system, while every read in the third block passes Sistema.Administracao
            // explicitly, which is the same value.
            Parametro.SistemaPadrao = Sistema.Administracao;

            using (var unit = new ParametrosUnitOfWork())
            {
                // Each Parametro fills only the Valor property that matches its Tipo, for example
                // ValorDecimal for Decimal. The first one also sets ValorData to null explicitly.
                new IncluirParametrosService(unit).Executar(new List<Parametro>
                {
                    new Parametro("usuarios.cadastro.periodoExpiracaoSenha") { Descricao = "Dias até a senha expirar", Tipo = TipoParametro.Inteiro, ValorInteiro = 90, ValorData = null, Grupo = "Cadastro" },
                    new Parametro("usuarios.cadastro.bloquearAcessoTentativasExcedidas") { Descricao = "Bloquear o acesso após tentativas sem sucesso", Tipo = TipoParametro.Booleano, ValorBooleano = true, Grupo = "Cadastro" },
                    new Parametro("empresa.nome") { Descricao = "Nome da empresa", Tipo = TipoParametro.Texto, ValorTexto = "Brirerex" },
                    new Parametro("financeiro.taxa") { Descricao = "Taxa padrão", Tipo = TipoParametro.Decimal, ValorDecimal = 1.5m },
                    new Parametro("financeiro.inicio") { Descricao = "Início do exercício", Tipo = TipoParametro.Data, ValorData = new DateTime(2026, 1, 1) }
                });
                unit.Complete();
            }

            using (var unit = new ParametrosUnitOfWork())
            {
                // Shares this unit with the configuration call on the next line, so both changes
                // go through the single Complete call below.
                new AtualizarParametrosService(unit).Executar(new Parametro("financeiro.taxa") { Tipo = TipoParametro.Decimal, ValorDecimal = 2.25m }, 1);
                // The description and group differ from those inserted for empresa.nome in the
                // first block, while ValorTexto repeats the same text.
                new ConfigurarParametroService(unit).Executar(new Parametro("empresa.nome") { Descricao = "Razão social da empresa", Tipo = TipoParametro.Texto, ValorTexto = "Brirerex", Grupo = "Empresa" });
                unit.Complete();
            }

            using (var unit = new ParametrosUnitOfWork())
            {
                var obter = new ObterParametroService(unit);
                // Each generic argument matches the Tipo the parameter was inserted with: Inteiro
                // is read as int, Decimal as decimal and Data as DateTime.
                Console.WriteLine("Dias até a senha expirar: " + obter.Executar<int>(Sistema.Administracao, "usuarios.cadastro.periodoExpiracaoSenha"));
                Console.WriteLine("Taxa padrão: " + obter.Executar<decimal>(Sistema.Administracao, "financeiro.taxa"));
                Console.WriteLine("Início do exercício: " + obter.Executar<DateTime>(Sistema.Administracao, "financeiro.inicio").ToString("yyyy-MM-dd"));
                Console.WriteLine("Dicionário: " + JsonConvert.SerializeObject(obter.Executar(Sistema.Administracao, "empresa.nome", "usuarios.cadastro.bloquearAcessoTentativasExcedidas")));
                Console.WriteLine("Grupo Cadastro: " + JsonConvert.SerializeObject(obter.Grupo(Sistema.Administracao, "Cadastro")));
                Console.WriteLine("Existe financeiro.taxa: " + obter.VerificarExistencia(Sistema.Administracao, "financeiro.taxa"));
                // financeiro.juros was never added by the earlier blocks, so this line prints the
                // result for an unknown name.
                Console.WriteLine("Existe financeiro.juros: " + obter.VerificarExistencia(Sistema.Administracao, "financeiro.juros"));
                // Bypasses the services and calls the unit's Parametros repository, passing the
                // names as a list and the system second. ConvertAll shows the result is a List
                // whose items carry Nome and Descricao.
                Console.WriteLine("Lista: " + string.Join(", ", unit.Parametros.ObterParametrosLista(new List<string> { "empresa.nome", "financeiro.taxa" }, Sistema.Administracao).ConvertAll(p => p.Nome + " (" + p.Descricao + ")")));

                var informacoes = new ObterInformacoesParametrosService(unit);
                Console.WriteLine("Parâmetros por sistema: " + JsonConvert.SerializeObject(informacoes.ObterBadges()));
                // The search text is upper case, while the description stored in the second block
                // is "Razão social da empresa". The printed result therefore shows how
                // PesquisarDescricao handles case.
                Console.WriteLine("Pesquisa por \"RAZÃO\": " + JsonConvert.SerializeObject(informacoes.PesquisarDescricao("RAZÃO")));
            }
        }
    }
}
