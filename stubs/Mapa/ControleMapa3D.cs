// Substituto do controle de mapa 3D do terminal Solribex (a vista onde o mapa é desenhado): o anfitrião o entrega
// à tela em Mapa3DInterface e chama Clicar como o toque do operador num ponto do mapa.
using System.Numerics;
using Solribex.Mapa.Mensagens;

namespace Solribex.Mapa;

public sealed class ControleMapa3D : IMapa3DLight
{
    public event Action<Vector2>? Clicado;

    /// <summary>Toque do operador na posição dada, em coordenadas do mapa (metros, as dos polígonos cadastrados).</summary>
    public void Clicar(Vector2 posicaoNoMapa) => Clicado?.Invoke(posicaoNoMapa);
}
