// Substituto do tipo "sem valor" das entradas e saídas de tela do framework Solribex (Solribex.Presentation.View.UseCase).
namespace Solribex.Presentation.View.UseCase;

public readonly struct Void
{
    public static readonly Void Value = default;
}
