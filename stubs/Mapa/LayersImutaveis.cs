// Substituto das mensagens de layers imutáveis do mapa 3D do terminal Solribex
// (Solribex.Mapa.Mensagens.LayersImutaveis[.Dados]): layers de polígonos com valores, pintados pela legenda do layer.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens.LayersImutaveis.Dados
{
    public sealed record IdentidadeMapaLayerImutavel(IdentidadeMapa Mapa, int Id);
}

namespace Solribex.Mapa.Mensagens.LayersImutaveis
{
    /// <summary>Responde a identidade do layer criado, ou null se o mapa não existe.</summary>
    public sealed record CadastrarLayerImutavel(IdentidadeMapa Mapa, LayerType Tipo) : IMensagem<IdentidadeMapaLayerImutavel>;

    public sealed record CadastrarPoligonoImutavel(IdentidadeMapaLayerImutavel Layer, Polygon2D Poligono, float Valor) : IMensagem<AvisosMapa>;

    public sealed record AlterarLegendaImutavel(IdentidadeMapaLayerImutavel Layer, LegendWithPaint Legenda) : IMensagem<AvisosMapa>;

    public sealed record AlterarVisibilidadeLayerImutavel(IdentidadeMapaLayerImutavel Layer, bool Visivel) : IMensagem<AvisosMapa>;

    public sealed record AlterarDistanciaDeVizualizacaoLayerImutavel(IdentidadeMapaLayerImutavel Layer, float Distancia) : IMensagem<AvisosMapa>;
}
