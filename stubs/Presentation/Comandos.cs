// Substituto dos comandos das telas do framework Solribex (Solribex.Presentation.View): o botão da view chama
// Execute; o comando roda a tarefa e, conforme o comportamento, fica desabilitado enquanto ela roda.
using System.Windows.Input;

namespace Solribex.Presentation.View;

public enum SynchronizationBehavior
{
    Block,
    DisableWhileExecuting
}

public sealed class SynchronizedCommand : ICommand
{
    private readonly Func<object?, Task> tarefa;
    private readonly SynchronizationBehavior comportamento;
    private int executando;

    public SynchronizedCommand(Func<object?, Task> tarefa, SynchronizationBehavior comportamento = SynchronizationBehavior.Block, bool habilitado = true)
    {
        this.tarefa = tarefa;
        this.comportamento = comportamento;
        Habilitado = habilitado;
    }

    public SynchronizedCommand(Func<Task> tarefa, SynchronizationBehavior comportamento = SynchronizationBehavior.Block, bool habilitado = true)
        : this(_ => tarefa(), comportamento, habilitado)
    {
    }

    public SynchronizedCommand(Action acao, SynchronizationBehavior comportamento = SynchronizationBehavior.Block, bool habilitado = true)
        : this(_ => { acao(); return Task.CompletedTask; }, comportamento, habilitado)
    {
    }

    public bool Habilitado { get; }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => Habilitado && Volatile.Read(ref executando) == 0;

    public async void Execute(object? parameter) => await ExecuteAsync(parameter);

    /// <summary>Roda o comando e termina com ele (o que a view faz ao tocar o botão, esperando o fim).</summary>
    public async Task ExecuteAsync(object? parameter = null)
    {
        if (!CanExecute(parameter))
            return;
        Interlocked.Increment(ref executando);
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        try
        {
            await tarefa(parameter);
        }
        finally
        {
            Interlocked.Decrement(ref executando);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
