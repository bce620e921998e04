// Substituto dos dados de sensores das mensagens do terminal Solribex: identidade de um sensor,
// valores lidos e metas (média, máximo, mínimo) definidas para um trabalho.
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

public sealed record IdentidadeSensor(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, string Nome);

public sealed record ValorSensor(IdentidadeSensor IdentidadeSensor, float Valor);

public sealed class ColecaoValorSensor(IReadOnlyList<ValorSensor> listaSensores)
{
    public IReadOnlyList<ValorSensor> ListaSensores { get; } = listaSensores;
}

public sealed class MetaSensor
{
    public float Media { get; set; }

    public float Maximo { get; set; }

    public float Minimo { get; set; }
}

public sealed record ValorMetaSensor(IdentidadeSensor IdentidadeSensor, MetaSensor Meta);

public sealed class ColecaoMetaSensor(IReadOnlyList<ValorMetaSensor> listaMetas)
{
    public IReadOnlyList<ValorMetaSensor> ListaMetas { get; } = listaMetas;
}
