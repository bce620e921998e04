// Substituto das identidades de tipo de aplicação e de tipo de controlador das mensagens do terminal Solribex.
namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados
{
    public enum IdentidadeTipoAplicacao
    {
        Fertil,
        Veiculo
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    /// <summary>Tipo de controlador: o tipo de aplicação que ele controla e o valor do enum do seu módulo.</summary>
    public sealed record IdentidadeTipoControlador(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, int Valor);
}
