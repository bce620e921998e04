// Substituto das mensagens de sessões de trabalho do terminal Solribex: cada período em que um dispositivo
// aplicou num trabalho, com os indicadores acumulados, e a consulta paginada das sessões de um trabalho.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;

    /// <summary>A sessão de número <paramref name="Numero"/> do dispositivo aplicando no trabalho.</summary>
    public sealed record IdentidadeSessaoDeTrabalho(IdentidadeDispositivoAplicando IdentidadeDispositivoAplicando, IdentidadeTrabalho IdentidadeTrabalho, int Numero)
    {
        public IdentidadeSessaoDeTrabalho()
            : this(new IdentidadeDispositivoAplicando(), new IdentidadeTrabalho(), 0)
        {
        }
    }

    public sealed record SessaoDeTrabalho(IdentidadeSessaoDeTrabalho Identidade, ColecaoValorIndicador ColecaoValorIndicador);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho
{
    public enum AvisosSessaoDeTrabalho
    {
        Nenhum,
        TrabalhoNaoEncontrado
    }

    /// <summary>As sessões do dispositivo no trabalho por aplicação, por número (crescente, ou decrescente).</summary>
    public sealed class ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(
        IdentidadeDispositivo identidadeDispositivo,
        IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int inicioPagina,
        int tamanhoPagina,
        bool decrescente = false)
        : IMensagem<Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;

        public int InicioPagina { get; } = inicioPagina;

        public int TamanhoPagina { get; } = tamanhoPagina;

        public bool Decrescente { get; } = decrescente;
    }
}
