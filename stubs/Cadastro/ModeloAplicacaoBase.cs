// Substituto da base dos modelos de aplicação do cadastro do terminal Solribex: notificação de propriedades
// para as views e as dependências comuns (barramento e contexto de sincronização).
using System.ComponentModel;
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao;

public abstract class ModeloAplicacaoBase : INotifyPropertyChanged, IDisposable
{
    protected ModeloAplicacaoBase(Bus bus, SynchronizationContext synchronizationContext)
    {
        Bus = bus;
        SynchronizationContext = synchronizationContext;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected Bus Bus { get; }

    protected SynchronizationContext SynchronizationContext { get; }

    protected void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>Solta as views inscritas.</summary>
    public virtual void Dispose() => PropertyChanged = null;
}
