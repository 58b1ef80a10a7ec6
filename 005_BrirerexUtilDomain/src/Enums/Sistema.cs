/*
 * Sistema numbers the platform's subsystems and tags each one with a readable Portuguese label
 * through DescriptionAttribute. ObterFamiliasSistemasService sorts these values into families by
 * listing members explicitly. Any member it does not list is treated as general, so a new member
 * shows up in Geral() unless it is added to one of those lists. IObterParametrosService takes a
 * Sistema to scope its parameter lookups.
 */
using System.ComponentModel;

namespace Brirerex.Util.Domain.Enums
{
    /// <summary>
    /// The leading zeros only pad each number to three digits, because C# has no octal literals:
    /// 010 is ten, not eight. Each member has its own number, which matters wherever a Sistema is
    /// stored or compared as an integer.
    /// </summary>
    public enum Sistema
    {
        /// <summary>
        /// Zero is the default of any Sistema variable or field that is never assigned, so an
        /// uninitialised value reads as NaoDefinido. It is in no family list, so Geral() returns
        /// it.
        /// </summary>
        [Description("Não Definido")]
        NaoDefinido = 000,

        /// <summary>
        /// Usado para a família de Saneamento
        /// </summary>
        [Description("Balcão SSB")]
        BalcaoSsb = 001,

        /// <summary>
        /// Frota, ControleAcesso, Fornecedores, Materiais, Compras, Patrimonio and PortalLicitacoes
        /// make up the administrative family in ObterFamiliasSistemasService.
        /// </summary>
        [Description("Controle de Frota")]
        Frota = 002,

        [Description("Controle Interno")]
        ControleInterno = 003,

        [Description("Controle de Acesso")]
        ControleAcesso = 004,

        /// <summary>
        /// ESocial, PontoEletronico, AvaliacaoDesempenho and SaudeOcupacional make up the human
        /// resources family.
        /// </summary>
        [Description("Folha - E-Social")]
        ESocial = 005,

        /// <summary>
        /// EfdReinf, ControleInterno, ContabilidadeFiscal, Contabilidade, Planejamento,
        /// AutorizacaoPagamento and GestaoAdministrativaFinanceira make up the financial family.
        /// </summary>
        [Description("EFD - Reinf")]
        EfdReinf = 006,

        [Description("Cadastro de Fornecedores")]
        Fornecedores = 007,

        [Description("Controle de Usuários")]
        Usuarios = 008,

        [Description("Ponto Eletrônico")]
        PontoEletronico = 009,

        [Description("Materiais")]
        Materiais = 010,

        [Description("Gerenciamento de Serviços")]
        GerenciamentoServicos = 011,

        [Description("Controle de Remessa para Cobrança")]
        Crc = 012,

        [Description("Contabilidade Fiscal")]
        ContabilidadeFiscal = 013,

        [Description("Cadastro de Pessoas")]
        Pessoas = 014,

        [Description("Controle de Faturamento")]
        Faturamento = 015,

        [Description("Avaliação de Desempenho")]
        AvaliacaoDesempenho = 016,

        [Description("Saúde Ocupacional")]
        SaudeOcupacional = 017,

        [Description("Funcionários")]
        Funcionarios = 018,

        [Description("Compras e Licitações")]
        Compras = 019,

        [Description("Administração")]
        Administracao = 020,

        [Description("Patrimônio")]
        Patrimonio = 021,

        [Description("Analytics")]
        Analytics = 022,

        [Description("Peticionamento")]
        Peticionamento = 023,

        [Description("Arrecadação")]
        Arrecadacao = 024,

        [Description("Mobiliário")]
        Mobiliario = 025,

        /// <summary>
        /// AgenciaStm is both in the tax family and in the hidden-by-default list, so Tributario()
        /// leaves it out unless hidden members are asked for.
        /// </summary>
        [Description("Agência Virtual STM")]
        AgenciaStm = 026,

        [Description("Receitas Diversas")]
        ReceitasDiversas = 027,

        /// <summary>
        /// Leitura, Corte, ApropriacaoFinanceira and BalcaoSsb make up the sanitation family.
        /// </summary>
        [Description("Leitura")]
        Leitura = 028,

        [Description("Contabilidade")]
        Contabilidade = 029,

        [Description("Apropriação Financeira")]
        ApropriacaoFinanceira = 030,

        [Description("Portal Licitações")]
        PortalLicitacoes = 031,

        [Description("Cemitério")]
        Cemiterio = 032,

        [Description("Analytics Designer")]
        AnalyticsDesigner = 033,

        [Description("Planejamento")]
        Planejamento = 034,

        [Description("Corte")]
        Corte = 035,

        [Description("Gestão de Documentos")]
        GestaoDocumentos = 036,

        [Description("Ouvidoria")]
        Ouvidoria = 037,

        [Description("Dívida Ativa")]
        DividaAtiva = 038,

        [Description("Baixa")]
        Baixa = 039,

        [Description("Autorização de Pagamento")]
        AutorizacaoPagamento = 040,

        [Description("Gestão Administrativa e Financeira")]
        GestaoAdministrativaFinanceira = 041,

        [Description("Agendamento de Atendimentos")]
        AgendamentoAtendimentos = 042,

        /// <summary>
        /// SsbPrincipal is in no family list, so Geral() reports it and Saneamento() does not.
        /// </summary>
        [Description("SSB - Principal")]
        SsbPrincipal = 043,

        [Description("Negativação")]
        Negativacao = 044,

        [Description("Qualidade Água")]
        QualidadeAgua = 045,

        [Description("Treinamento e Desenvolvimento")]
        TreinamentoDesenvolvimento = 046,

        [Description("Controle de Remessa para Cobrança Tributação")]
        Crt = 047,

        [Description("Fiscalização STM")]
        FiscalizacaoStm = 048,

        [Description("Cadastro de Diárias")]
        CadastroDiarias = 049,

        [Description("E-Iss")]
        Eiss = 050,

        [Description("Conciliação Bancária SSB")]
        ConciliacaoBancariaSsb = 051,

        [Description("Siafic")]
        Siafic = 052,

        [Description("Portal Licitações - Externo")]
        PortalLicitacoesExterno = 053,

        [Description("Hidrometria")]
        Hidrometria = 054,

        [Description("Gestão de Documentos - Externo")]
        GestaoDocumentosExterno = 055,
        
        [Description("Controle de Leituras")]
        ControleLeituras = 056,
        
        [Description("Dívida Ativa SSB")]
        DividaAtivaSsb = 057,
        
        [Description("Gestão de Documentos - Sem Login")]
        GestaoDocumentosSemLogin = 058,
        
        [Description("Controle Operacional")]
        ControleOperacional = 059,
        
        [Description("Rois de Apoio")]
        RoisApoio = 060,

        [Description("Integrador")]
        Integrador = 061,

        [Description("Login")]
        Login = 062,

        /// <summary>
        /// The consecutive numbering runs from 000 to 062, and STM sits apart at 999. Like every
        /// unlisted member, it falls into Geral().
        /// </summary>
        [Description("STM")]
        STM = 999
    }
}
