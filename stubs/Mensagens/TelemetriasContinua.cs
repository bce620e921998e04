// Substituto das mensagens de telemetria contínua do terminal Solribex: o que cada seção aplicou
// (polígono em graus e valores dos sensores) ao longo de uma sessão, e a consulta paginada por trabalho.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados
{
    using Solribex.Mathematics.Model.Geographic;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

    /// <summary>A faixa coberta por uma seção (polígono em graus) e os valores dos sensores nela.</summary>
    public sealed record SecaoTelemetriaContinua(GeoPolygon2D Geometria, ColecaoValorSensor ColecaoValorSensor);

    public sealed record TelemetriaContinuaGeometria(IdentidadeSessaoDeTrabalho IdentidadeSessao, SecaoTelemetriaContinua[] Secoes);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua
{
    public enum AvisosTelemetriaContinua
    {
        Nenhum,
        TrabalhoNaoEncontrado
    }

    /// <summary>As telemetrias do dispositivo no trabalho por aplicação; o aviso é um <see cref="AvisosTelemetriaContinua"/> como int.</summary>
    public sealed class ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao(
        IdentidadeDispositivo identidadeDispositivo,
        IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacao,
        int inicioPagina,
        int tamanhoPagina)
        : IMensagem<Result<PaginaResultado<TelemetriaContinuaGeometria>, int>>
    {
        public IdentidadeDispositivo IdentidadeDispositivo { get; } = identidadeDispositivo;

        public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacao { get; } = identidadeTrabalhoPorAplicacao;

        public int InicioPagina { get; } = inicioPagina;

        public int TamanhoPagina { get; } = tamanhoPagina;
    }
}
