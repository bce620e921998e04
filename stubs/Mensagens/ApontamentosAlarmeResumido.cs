// Substituto das mensagens de apontamentos de alarme resumidos do terminal Solribex: o mesmo registro de
// alarme em forma resumida, sua consulta paginada por trabalho e o evento de um novo apontamento.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

    public sealed record ApontamentoAlarmeResumido(IdentidadeApontamentoAlarme Identidade, IdentidadeSessaoDeTrabalho IdentidadeSessao);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido
{
    public enum AvisosApontamentoAlarmeResumido
    {
        Nenhum,
        TrabalhoNaoEncontrado
    }

    public sealed class ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(
        IdentidadeDispositivo identidadeDispositivo,
        IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int inicioPagina,
        int tamanhoPagina)
        : IMensagem<Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarmeResumido>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;

        public int InicioPagina { get; } = inicioPagina;

        public int TamanhoPagina { get; } = tamanhoPagina;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Eventos
{
    public sealed record ApontamentoAlarmeResumidoAlterado(ApontamentoAlarmeResumido ApontamentoAlarmeResumido);
}
