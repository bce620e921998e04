// Substituto das grandezas da biblioteca Solribex.Mathematics usadas pelos controladores (tempo em segundos).
namespace Solribex.Mathematics.Model.Dimensions.Time;

public readonly record struct Second(double Valor)
{
    public static Second Zero => default;
}
