// Substituto da navegação de telas do terminal (Solribex.Presentation.View): o terminal real mostra a view de cada
// modelo de apresentação; aqui a pilha guarda os modelos abertos, roda cada um (OnRunStarting) ao empilhar e devolve
// a saída quando o modelo (ou o terminal, como faria a sua view) o desempilha.
namespace Solribex.Presentation.View;

/// <summary>Cria uma instância nova de <typeparamref name="T"/> a cada chamada.</summary>
public interface Factory<out T>
{
    T Create();
}

/// <summary>A tela de um modelo de apresentação, com a entrada que recebe e a saída que devolve.</summary>
public class PresenterBase<TModelo, TEntrada, TSaida>(TModelo model)
    where TModelo : PresentationModelBase<TEntrada, TSaida>
{
    public TModelo Model { get; } = model;
}

public class NavigationController
{
    private readonly List<(object Modelo, TaskCompletionSource<object?> Saida)> pilha = new();

    /// <summary>Os modelos das telas abertas, da primeira à do topo.</summary>
    public IReadOnlyList<object> Telas
    {
        get { lock (pilha) return pilha.Select(t => t.Modelo).ToArray(); }
    }

    public Task<Void> PushAsync<TModelo>(PresenterBase<TModelo, Void, Void> presenter)
        where TModelo : PresentationModelBase<Void, Void> => PushAsync(presenter, Void.Value);

    public async Task<TSaida> PushAsync<TModelo, TEntrada, TSaida>(PresenterBase<TModelo, TEntrada, TSaida> presenter, TEntrada entrada)
        where TModelo : PresentationModelBase<TEntrada, TSaida>
    {
        var saida = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (pilha)
            pilha.Add((presenter.Model, saida));
        try
        {
            await presenter.Model.Iniciar(entrada).ConfigureAwait(true);
        }
        catch
        {
            Remover(presenter.Model);
            throw;
        }
        return (TSaida)(await saida.Task.ConfigureAwait(true))!;
    }

    public Task PopAsync<TEntrada, TSaida>(PresentationModelBase<TEntrada, TSaida> modelo, TSaida saida)
    {
        var tela = Remover(modelo);
        modelo.Dispose();
        tela?.TrySetResult(saida);
        return Task.CompletedTask;
    }

    private TaskCompletionSource<object?>? Remover(object modelo)
    {
        lock (pilha)
        {
            var indice = pilha.FindLastIndex(t => ReferenceEquals(t.Modelo, modelo));
            if (indice < 0)
                return null;
            var tela = pilha[indice].Saida;
            pilha.RemoveAt(indice);
            return tela;
        }
    }
}
