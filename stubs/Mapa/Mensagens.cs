// Substituto dos tipos comuns das mensagens do mapa 3D do terminal Solribex (Solribex.Mapa.Mensagens):
// o controle onde o mapa é desenhado, os avisos das respostas e os tipos de layer e de imagem.
using System.Numerics;

namespace Solribex.Mapa.Mensagens;

/// <summary>Controle da vista onde o mapa 3D é desenhado; avisa os toques do operador em coordenadas do mapa.</summary>
public interface IMapa3DLight
{
    event Action<Vector2> Clicado;
}

public enum AvisosMapa
{
    Nenhum,
    Sucesso = Nenhum,
    MapaNaoEncontrado,
    LayerNaoEncontrado,
    ImagemNaoEncontrada
}

public enum LayerType
{
    Layer1,
    Layer3,
    Polygon,
    Shape,
    Point,
    Image
}

public enum ImageType
{
    PIN,
    MarcadorMapa = PIN,
    Drawable
}
