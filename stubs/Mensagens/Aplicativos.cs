// Substituto das mensagens de aplicativos do terminal Solribex: a configuração de um aplicativo guardada
// no terminal (configuração padrão e parâmetros) e a consulta que a lê.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;

    public sealed record IdentidadeAplicativo(string Nome);

    /// <summary>O aplicativo como está configurado no terminal.</summary>
    public sealed record DispositivoAplicativo(
        IdentidadeAplicativo IdentidadeAplicativo,
        IdentidadeConfiguracaoAplicativo ConfiguracaoPadrao,
        ColecaoParametroAplicativo ColecaoParametros);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros
{
    public sealed record ValorParametroAplicativo(string Nome, string Valor);

    public sealed class ColecaoParametroAplicativo(IReadOnlyList<ValorParametroAplicativo> listaParametros)
    {
        public IReadOnlyList<ValorParametroAplicativo> ListaParametros { get; } = listaParametros;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    /// <summary>Uma configuração de um aplicativo: o valor do enum de configurações do aplicativo.</summary>
    public sealed record IdentidadeConfiguracaoAplicativo(IdentidadeAplicativo IdentidadeAplicativo, int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos
{
    public enum AvisosDispositivoAplicativo
    {
        Nenhum,
        NaoConfigurado
    }

    public sealed class ObterDispositivoAplicativo(IdentidadeAplicativo identidadeAplicativo)
        : IMensagem<Result<DispositivoAplicativo, AvisosDispositivoAplicativo>>
    {
        public IdentidadeAplicativo IdentidadeAplicativo { get; } = identidadeAplicativo;
    }
}
