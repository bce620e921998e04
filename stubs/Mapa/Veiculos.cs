// Substituto das mensagens de veículo do mapa 3D do terminal Solribex (Solribex.Mapa.Mensagens.Veiculos[.Dados]):
// escolha do veículo que a câmera segue.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos.Dados;

namespace Solribex.Mapa.Mensagens.Veiculos.Dados
{
    public sealed record IdentidadeMapaVeiculo(IdentidadeMapa Mapa, byte Id);
}

namespace Solribex.Mapa.Mensagens.Veiculos
{
    public sealed record SelecionarVeiculo(IdentidadeMapaVeiculo Veiculo) : IMensagem<AvisosMapa>;
}
