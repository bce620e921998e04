// Substituto dos serviços de aplicativos do cadastro do terminal Solribex: a identidade do aplicativo de
// fertilização e a conversão entre os parâmetros guardados e os parâmetros do aplicativo.
namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Aplicativos
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

    public static class FabricaIdentidadeAplicativo
    {
        public static readonly IdentidadeAplicativo Fertilizacao = new(nameof(Fertilizacao));
    }
}

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.Aplicativos
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;

    /// <summary>Os parâmetros do aplicativo de fertilização, cópia da coleção guardada no terminal.</summary>
    public sealed class ParametrosAplicativoFertilizacao(IReadOnlyList<ValorParametroAplicativo> valores)
    {
        internal IReadOnlyList<ValorParametroAplicativo> Valores { get; } = valores;
    }

    public static class ServicoAplicativoFertilizacao
    {
        public static ParametrosAplicativoFertilizacao ObterFertilizacao(ColecaoParametroAplicativo colecao) =>
            new(colecao.ListaParametros.ToArray());

        public static ColecaoParametroAplicativo ObterColecao(ParametrosAplicativoFertilizacao parametros) =>
            new(parametros.Valores.ToArray());
    }
}
