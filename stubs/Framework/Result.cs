// Substituto do resultado das consultas do framework Solribex: um valor, ou o aviso que explica a falta dele.
namespace Solribex;

public readonly struct Result<TValor, TAviso>
{
    private readonly bool temValor;
    private readonly TValor valor;
    private readonly TAviso aviso;

    public Result(TValor valor)
    {
        temValor = true;
        this.valor = valor;
        aviso = default!;
    }

    public Result(TAviso aviso)
    {
        temValor = false;
        valor = default!;
        this.aviso = aviso;
    }

    public static implicit operator Result<TValor, TAviso>(TValor valor) => new(valor);

    public static implicit operator Result<TValor, TAviso>(TAviso aviso) => new(aviso);

    public bool TryGetValue(out TValor valor, out TAviso aviso)
    {
        valor = this.valor;
        aviso = this.aviso;
        return temValor;
    }
}
