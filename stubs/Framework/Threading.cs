// Substituto dos utilitários de concorrência do framework Solribex (Solribex.Threading).
using System.Runtime.CompilerServices;

namespace Solribex.Threading;

public static class ContextSwitcher
{
    /// <summary>Continua a execução do método assíncrono no contexto de sincronização dado.</summary>
    public static TrocaDeContexto SwitchTo(SynchronizationContext contexto) => new(contexto);

    public readonly struct TrocaDeContexto(SynchronizationContext contexto) : INotifyCompletion
    {
        public TrocaDeContexto GetAwaiter() => this;

        public bool IsCompleted => SynchronizationContext.Current == contexto;

        public void OnCompleted(Action continuacao) => contexto.Post(_ => continuacao(), null);

        public void GetResult()
        {
        }
    }
}

public sealed class DisposableContainer : IDisposable
{
    private readonly List<IDisposable> itens = new();

    public void Add(IDisposable item) => itens.Add(item);

    public void Dispose()
    {
        foreach (var item in itens)
            item.Dispose();
        itens.Clear();
    }
}
