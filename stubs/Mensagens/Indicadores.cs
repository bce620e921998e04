// Substituto dos dados de indicadores das mensagens do terminal Solribex: identidade de um indicador,
// valores acumulados numa sessão de trabalho e metas (máximo) definidas para um trabalho.
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;

public sealed record IdentidadeIndicador(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, string Nome);

public sealed record ValorIndicador(IdentidadeIndicador IdentidadeIndicador, float Valor);

public sealed class ColecaoValorIndicador(IReadOnlyList<ValorIndicador> listaIndicadores)
{
    public IReadOnlyList<ValorIndicador> ListaIndicadores { get; } = listaIndicadores;
}

public sealed class MetaIndicador
{
    public float Maximo { get; set; }
}

public sealed record ValorMetaIndicador(IdentidadeIndicador IdentidadeIndicador, MetaIndicador Meta);

public sealed class ColecaoMetaIndicador(IReadOnlyList<ValorMetaIndicador> listaMetas)
{
    public IReadOnlyList<ValorMetaIndicador> ListaMetas { get; } = listaMetas;
}
