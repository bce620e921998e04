// Substituto das mensagens de apontamentos de alarme do terminal Solribex: cada alarme registrado
// (qual, quando, por qual dispositivo aplicando, em qual sessão), sua consulta paginada por trabalho
// e o evento de um novo apontamento.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados
{
    using Solribex.Framework.Modelo.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

    public sealed record IdentidadeAlarme(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, string Nome);

    public sealed record IdentidadeApontamentoAlarme(IdentidadeAlarme IdentidadeAlarme, DataHora DataHora, IdentidadeDispositivoAplicando IdentidadeDispositivoAplicando);

    public sealed record ApontamentoAlarme(IdentidadeApontamentoAlarme Identidade, IdentidadeSessaoDeTrabalho IdentidadeSessao);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme
{
    public enum AvisosApontamentoAlarme
    {
        Nenhum,
        TrabalhoNaoEncontrado
    }

    public sealed class ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(
        IdentidadeDispositivo identidadeDispositivo,
        IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int inicioPagina,
        int tamanhoPagina)
        : IMensagem<Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;

        public int InicioPagina { get; } = inicioPagina;

        public int TamanhoPagina { get; } = tamanhoPagina;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Eventos
{
    public sealed record ApontamentoAlarmeAlterado(ApontamentoAlarme ApontamentoAlarme);
}
