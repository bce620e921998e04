// Substituto das identidades de domínio do terminal Solribex (Solribex.Dominio): o dispositivo
// (ECU) e o dispositivo aplicando um tipo de aplicação.
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

public sealed record IdentidadeDispositivo(int Valor = 0);

public sealed record IdentidadeDispositivoAplicando(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeTipoAplicacao IdentidadeTipoAplicacao)
{
    public IdentidadeDispositivoAplicando()
        : this(new IdentidadeDispositivo(), default)
    {
    }
}
