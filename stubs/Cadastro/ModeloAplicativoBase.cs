// Substituto da base dos modelos de aplicativo do cadastro do terminal Solribex: lê do armazenamento do
// terminal a configuração do aplicativo (ObterDispositivoAplicativo) e a entrega ao aplicativo derivado.
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.DominioCapacidade.Aplicativos;

public abstract class ModeloAplicativoBase : ModeloAplicacaoBase
{
    protected ModeloAplicativoBase(Bus bus, SynchronizationContext synchronizationContext)
        : base(bus, synchronizationContext)
    {
    }

    public IdentidadeAplicativo IdentidadeAplicativo { get; protected set; }

    /// <summary>Os tipos de controlador que a configuração lida usa.</summary>
    public IdentidadeTipoControlador[] IdentidadesTiposControlador
    {
        get;
        protected set
        {
            field = value;
            OnPropertyChanged(nameof(IdentidadesTiposControlador));
        }
    } = [];

    /// <summary>A configuração do aplicativo lida por último; null enquanto nenhuma foi lida.</summary>
    public DispositivoAplicativo? DispositivoAplicativo
    {
        get;
        private set
        {
            field = value;
            OnPropertyChanged(nameof(DispositivoAplicativo));
        }
    }

    /// <summary>Lê a configuração do aplicativo guardada no terminal; false se não há nenhuma.</summary>
    public async Task<bool> LerConfiguracao()
    {
        var resultado = await Bus.Send(new ObterDispositivoAplicativo(IdentidadeAplicativo)).ConfigureAwait(false);
        if (!resultado.TryGetValue(out var dispositivoAplicativo, out _))
        {
            DispositivoAplicativo = null;
            return false;
        }

        DispositivoAplicativo = dispositivoAplicativo;
        await ConfiguracaoesAlterada(CancellationToken.None).ConfigureAwait(false);
        return true;
    }

    protected abstract Task ConfiguracaoesAlterada(CancellationToken cancellationToken);

    protected abstract ColecaoParametroAplicativo ObterParametrosEditaveis();
}
