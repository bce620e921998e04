// Substituto das mensagens de mapa do mapa 3D do terminal Solribex (Solribex.Mapa.Mensagens.Mapas[.Dados]):
// cadastro do mapa num controle, clique, grade, câmera, configuração e redesenho.
using System.Numerics;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.Mapas.Dados;

namespace Solribex.Mapa.Mensagens.Mapas.Dados
{
    public sealed record IdentidadeMapa(int Id);

    public sealed record MapConfiguration(float CampoDeVisao, float DistanciaMinima, float VelocidadeZoom, float Escala);
}

namespace Solribex.Mapa.Mensagens.Mapas
{
    /// <summary>Responde a identidade do mapa criado no controle, ou null se o controle falta ou já tem mapa.</summary>
    public sealed record CadastrarMapa(IMapa3DLight Controle) : IMensagem<IdentidadeMapa>;

    public sealed record DescadastrarMapa(IdentidadeMapa Mapa) : IMensagem<AvisosMapa>;

    public sealed record DefinirClickCallback(IdentidadeMapa Mapa, Action<Vector2> Callback) : IMensagem<AvisosMapa>;

    public sealed class AlterarVisibilidadeGrid(IdentidadeMapa mapa, bool visible, bool visibleHelper) : IMensagem<AvisosMapa>
    {
        public IdentidadeMapa Mapa { get; } = mapa;
        public bool Visivel { get; } = visible;
        public bool AuxiliarVisivel { get; } = visibleHelper;
    }

    public sealed record LigarPerspectiva(IdentidadeMapa Mapa, bool Ligada) : IMensagem<AvisosMapa>;

    public sealed record ConfigurarMapa(IdentidadeMapa Mapa, MapConfiguration Configuracao) : IMensagem<AvisosMapa>;

    public sealed record RedesenharMapa(IdentidadeMapa Mapa) : IMensagem<AvisosMapa>;

    /// <summary>Câmera vista de cima enquadrando o retângulo dado (coordenadas do mapa).</summary>
    public sealed record LigarVistaAerea(IdentidadeMapa Mapa, float MinX, float MinY, float MaxX, float MaxY) : IMensagem<AvisosMapa>;

    public sealed record AlterarZoom(IdentidadeMapa Mapa, bool Aproximar) : IMensagem<AvisosMapa>;
}
