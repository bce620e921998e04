// Substituto das verificações de contrato do framework Solribex (Solribex.Validation).
namespace Solribex.Validation;

public static class Verify
{
    public static void Operation(bool condicao, string mensagem)
    {
        if (!condicao)
            throw new InvalidOperationException(mensagem);
    }
}

public static class Requires
{
    public static void NotNull(object? valor, string nome)
    {
        if (valor is null)
            throw new ArgumentNullException(nome);
    }
}
