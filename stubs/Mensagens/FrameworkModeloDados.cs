// Substituto dos tipos de dados do framework Solribex (Solribex.Framework.Modelo.Dados):
// o carimbo de data e hora dos registros e uma informação serializada guardada como bytes.
namespace Solribex.Framework.Modelo.Dados;

public readonly struct DataHora(DateTime valor)
{
    public DateTime ToDateTime() => valor;
}

public sealed class InformacaoSerializada(byte[] data)
{
    public byte[] Data { get; } = data;
}
