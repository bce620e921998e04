// Substituto da caixa de mensagens do terminal (Solribex.Presentation.View): guarda o que mostrou
// (texto, título, nível) e responde às perguntas com a resposta que o terminal definiu.
namespace Solribex.Presentation.View;

public enum EventLevel
{
    Information,
    Alert,
    Error,
    Critical
}

public enum MessageDialogResult
{
    None,
    OK,
    Ok = OK,
    Cancel,
    Yes,
    No
}

public sealed record MensagemExibida(string Texto, string? Titulo, EventLevel Nivel);

public class MessageDialog
{
    private readonly List<MensagemExibida> exibidas = new();

    /// <summary>O que as telas mostraram, na ordem.</summary>
    public IReadOnlyList<MensagemExibida> Exibidas
    {
        get { lock (exibidas) return exibidas.ToArray(); }
    }

    /// <summary>A resposta que o operador dá às perguntas; sem ela, vale o botão padrão da pergunta.</summary>
    public MessageDialogResult? Resposta { get; set; }

    public Task<MessageDialogResult> ShowAsync(string texto, string? titulo, EventLevel nivel, MessageDialogResult botoes = MessageDialogResult.OK)
    {
        Registrar(texto, titulo, nivel);
        return Task.FromResult(botoes);
    }

    public Task<MessageDialogResult> ShowQuestionAsync(string texto, string? titulo, MessageDialogResult padrao)
    {
        Registrar(texto, titulo, EventLevel.Alert);
        return Task.FromResult(Resposta ?? padrao);
    }

    private void Registrar(string texto, string? titulo, EventLevel nivel)
    {
        lock (exibidas)
            exibidas.Add(new MensagemExibida(texto, titulo, nivel));
    }
}
