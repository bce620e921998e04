// Substituto das mensagens de layers mutáveis do mapa 3D do terminal Solribex
// (Solribex.Mapa.Mensagens.LayersMutaveis[.Dados]): layers de imagens (pins) que se movem.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens.LayersMutaveis.Dados
{
    public sealed record IdentidadeMapaLayerMutavel(IdentidadeMapa Mapa, int Id);

    public sealed record IdentidadeMapaLayerMutavelGeometria(IdentidadeMapaLayerMutavel Layer, int Id);
}

namespace Solribex.Mapa.Mensagens.LayersMutaveis
{
    /// <summary>Responde a identidade do layer criado, ou null se o mapa não existe.</summary>
    public sealed record CadastrarLayerMutavel(IdentidadeMapa Mapa, LayerType Tipo) : IMensagem<IdentidadeMapaLayerMutavel>;

    /// <summary>Responde a identidade da imagem criada, ou null se o layer não existe.</summary>
    public sealed record CadastrarImagemMutavel(IdentidadeMapaLayerMutavel Layer, ImageType Tipo, Point2D Posicao, float Escala)
        : IMensagem<IdentidadeMapaLayerMutavelGeometria>;

    public sealed class AlterarImagemMutavel(IdentidadeMapaLayerMutavelGeometria imagem, ImageType tipo, Point2D posicao, float scaleFactor)
        : IMensagem<AvisosMapa>
    {
        public IdentidadeMapaLayerMutavelGeometria Imagem { get; } = imagem;
        public ImageType Tipo { get; } = tipo;
        public Point2D Posicao { get; } = posicao;
        public float Escala { get; } = scaleFactor;
    }
}
