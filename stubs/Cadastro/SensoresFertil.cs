// Substituto dos sensores do controlador Fertil no cadastro do terminal Solribex: as identidades dos sensores,
// os valores correntes que o controlador expõe e as metas de dose de um trabalho.
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;

public static class FabricaIdentidadeSensorFertil
{
    public static readonly IdentidadeSensor DoseTeoricaP1 = Fertil(nameof(DoseTeoricaP1));
    public static readonly IdentidadeSensor DoseTeoricaP2 = Fertil(nameof(DoseTeoricaP2));
    public static readonly IdentidadeSensor DoseTeoricaP3 = Fertil(nameof(DoseTeoricaP3));
    public static readonly IdentidadeSensor DoseRealP1 = Fertil(nameof(DoseRealP1));
    public static readonly IdentidadeSensor DoseRealP2 = Fertil(nameof(DoseRealP2));
    public static readonly IdentidadeSensor DoseRealP3 = Fertil(nameof(DoseRealP3));
    public static readonly IdentidadeSensor ErroDaDoseP1 = Fertil(nameof(ErroDaDoseP1));
    public static readonly IdentidadeSensor ErroDaDoseP2 = Fertil(nameof(ErroDaDoseP2));
    public static readonly IdentidadeSensor ErroDaDoseP3 = Fertil(nameof(ErroDaDoseP3));
    public static readonly IdentidadeSensor RpmRealP1 = Fertil(nameof(RpmRealP1));
    public static readonly IdentidadeSensor RpmRealP2 = Fertil(nameof(RpmRealP2));
    public static readonly IdentidadeSensor RpmRealP3 = Fertil(nameof(RpmRealP3));
    public static readonly IdentidadeSensor Velocidade = Fertil(nameof(Velocidade));

    private static IdentidadeSensor Fertil(string nome) => new(IdentidadeTipoAplicacao.Fertil, nome);
}

/// <summary>Valores correntes dos sensores do controlador Fertil (null: sem leitura).</summary>
public sealed class SensoresFertil
{
    public float? DoseTeoricaP1 { get; set; }

    public float? DoseTeoricaP2 { get; set; }

    public float? DoseTeoricaP3 { get; set; }
}

/// <summary>Metas dos sensores Fertil de um trabalho (null: sem meta).</summary>
public sealed class MetasSensorFertil
{
    public MetaSensor? DoseTeoricaP1 { get; set; }

    public MetaSensor? DoseTeoricaP2 { get; set; }

    public MetaSensor? DoseTeoricaP3 { get; set; }

    public IEnumerable<ValorMetaSensor> ListarValorMetaSensor()
    {
        if (DoseTeoricaP1 != null)
            yield return new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP1, DoseTeoricaP1);
        if (DoseTeoricaP2 != null)
            yield return new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP2, DoseTeoricaP2);
        if (DoseTeoricaP3 != null)
            yield return new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP3, DoseTeoricaP3);
    }
}

public static class ServicoSensorFertil
{
    public static MetasSensorFertil ObterFertil(ColecaoMetaSensor colecao) =>
        new()
        {
            DoseTeoricaP1 = Meta(colecao, FabricaIdentidadeSensorFertil.DoseTeoricaP1),
            DoseTeoricaP2 = Meta(colecao, FabricaIdentidadeSensorFertil.DoseTeoricaP2),
            DoseTeoricaP3 = Meta(colecao, FabricaIdentidadeSensorFertil.DoseTeoricaP3)
        };

    private static MetaSensor? Meta(ColecaoMetaSensor colecao, IdentidadeSensor sensor) =>
        colecao.ListaMetas.FirstOrDefault(m => m.IdentidadeSensor == sensor)?.Meta;
}
