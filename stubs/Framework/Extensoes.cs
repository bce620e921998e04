// Substituto das extensões gerais do framework Solribex, visíveis a todo o código sob o namespace Solribex.
namespace Solribex;

public static class Extensoes
{
    public static bool IsNull(this object? valor) => valor is null;

    public static bool IsNullOrEmpty(this string? valor) => string.IsNullOrEmpty(valor);

    public static float DoubleToFloat(this double valor) => (float)valor;

    public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> itens) => itens.Select(item => item);

    public static bool ContainsAnyOfType<T>(this System.Collections.IEnumerable itens) => itens.OfType<T>().Any();
}
