// Substituto da página de resultado das consultas paginadas do framework Solribex.
namespace Solribex.Framework.Modelo.Consulta;

public sealed class PaginaResultado<T>(T[] itens, int total)
{
    public T[] Itens { get; } = itens;

    public int Total { get; } = total;

    /// <summary>Recorta a página [inicio, inicio + tamanho) de todos os itens.</summary>
    public static PaginaResultado<T> Paginar(IReadOnlyCollection<T> todos, int inicio, int tamanho) =>
        new(todos.Skip(inicio).Take(tamanho).ToArray(), todos.Count);
}
