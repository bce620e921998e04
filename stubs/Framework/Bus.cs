// Substituto do barramento de mensagens do framework Solribex (Solribex.Framework.Aplicacao.Messaging):
// entrega cada mensagem ao tratador que o terminal (ou um substituto) registrou para o seu tipo,
// e cada evento publicado a todos os tratadores de evento inscritos.
namespace Solribex.Framework.Aplicacao.Messaging;

/// <summary>Mensagem enviada pelo <see cref="Bus"/> cuja resposta é do tipo <typeparamref name="TResultado"/>.</summary>
public interface IMensagem<TResultado>;

public class Bus
{
    private readonly Dictionary<Type, Func<object, Task<object>>> tratadores = new();
    private readonly List<(Type Tipo, Func<object, CancellationToken, Task> Tratador)> tratadoresEvento = new();

    /// <summary>Registra quem responde às mensagens do tipo <typeparamref name="TMensagem"/>.</summary>
    public void RegistrarTratador<TMensagem, TResultado>(Func<TMensagem, Task<TResultado>> tratador)
        where TMensagem : IMensagem<TResultado>
    {
        lock (tratadores)
            tratadores[typeof(TMensagem)] = async mensagem => (await tratador((TMensagem)mensagem).ConfigureAwait(false))!;
    }

    public async Task<TResultado> Send<TResultado>(IMensagem<TResultado> mensagem)
    {
        Func<object, Task<object>>? tratador;
        lock (tratadores)
            tratadores.TryGetValue(mensagem.GetType(), out tratador);
        if (tratador is null)
            throw new InvalidOperationException($"Nenhum tratador registrado para {mensagem.GetType().Name}.");
        return (TResultado)await tratador(mensagem).ConfigureAwait(false);
    }

    public IDisposable RegisterEventHandler<TEvento>(Func<TEvento, CancellationToken, Task> tratador)
    {
        var item = (typeof(TEvento), (Func<object, CancellationToken, Task>)((e, c) => tratador((TEvento)e, c)));
        lock (tratadoresEvento)
            tratadoresEvento.Add(item);
        return new Inscricao(() => { lock (tratadoresEvento) tratadoresEvento.Remove(item); });
    }

    public async Task Publish<TEvento>(TEvento evento, CancellationToken cancellationToken = default)
    {
        (Type Tipo, Func<object, CancellationToken, Task> Tratador)[] inscritos;
        lock (tratadoresEvento)
            inscritos = tratadoresEvento.Where(t => t.Tipo.IsInstanceOfType(evento)).ToArray();
        foreach (var inscrito in inscritos)
            await inscrito.Tratador(evento!, cancellationToken).ConfigureAwait(false);
    }

    private sealed class Inscricao(Action cancelar) : IDisposable
    {
        public void Dispose() => cancelar();
    }
}
