// Substituto da base das telas de módulo do terminal Solribex: as dependências que as telas usam
// e o comando de voltar, que fecha a tela.
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao;

public abstract class ModeloApresentacaoBase<TEntrada> : PresentationModelBase<TEntrada, Void>
{
    protected ModeloApresentacaoBase(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController)
    {
        Bus = bus;
        MessageDialog = messageDialog;
        SynchronizationContext = synchronizationContext;
        NavigationController = navigationController;
        ComandoVoltar = new SynchronizedCommand(TaskComandoVoltar);
    }

    protected Bus Bus { get; }

    protected MessageDialog MessageDialog { get; }

    protected SynchronizationContext SynchronizationContext { get; }

    protected NavigationController NavigationController { get; }

    public ICommand ComandoVoltar { get; }

    protected virtual Task TaskComandoVoltar() => NavigationController.PopAsync(this, Void.Value);
}
