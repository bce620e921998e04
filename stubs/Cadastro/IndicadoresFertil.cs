// Substituto dos indicadores do controlador Fertil no cadastro do terminal Solribex: as identidades dos
// indicadores, os valores (de uma sessão de trabalho ou correntes do controlador) e as metas de um trabalho.
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores;

public static class FabricaIdentidadeIndicadorFertil
{
    public static readonly IdentidadeIndicador NivelTanqueP1 = Fertil(nameof(NivelTanqueP1));
    public static readonly IdentidadeIndicador NivelTanqueP2 = Fertil(nameof(NivelTanqueP2));
    public static readonly IdentidadeIndicador NivelTanqueP3 = Fertil(nameof(NivelTanqueP3));
    public static readonly IdentidadeIndicador TotalAplicadoP1 = Fertil(nameof(TotalAplicadoP1));
    public static readonly IdentidadeIndicador TotalAplicadoP2 = Fertil(nameof(TotalAplicadoP2));
    public static readonly IdentidadeIndicador TotalAplicadoP3 = Fertil(nameof(TotalAplicadoP3));
    public static readonly IdentidadeIndicador DoseMediaP1 = Fertil(nameof(DoseMediaP1));
    public static readonly IdentidadeIndicador DoseMediaP2 = Fertil(nameof(DoseMediaP2));
    public static readonly IdentidadeIndicador DoseMediaP3 = Fertil(nameof(DoseMediaP3));
    public static readonly IdentidadeIndicador AreaTrabalhada = Fertil(nameof(AreaTrabalhada));
    public static readonly IdentidadeIndicador AreaEstimada = Fertil(nameof(AreaEstimada));
    public static readonly IdentidadeIndicador TempoTrabalhado = Fertil(nameof(TempoTrabalhado));
    public static readonly IdentidadeIndicador TempoProdutivo = Fertil(nameof(TempoProdutivo));
    public static readonly IdentidadeIndicador TempoImprodutivo = Fertil(nameof(TempoImprodutivo));
    public static readonly IdentidadeIndicador TempoTranslado = Fertil(nameof(TempoTranslado));
    public static readonly IdentidadeIndicador RendimentoTrabalhado = Fertil(nameof(RendimentoTrabalhado));
    public static readonly IdentidadeIndicador RendimentoOperacional = Fertil(nameof(RendimentoOperacional));
    public static readonly IdentidadeIndicador RendimentoGerencial = Fertil(nameof(RendimentoGerencial));
    public static readonly IdentidadeIndicador RendimentoGlobal = Fertil(nameof(RendimentoGlobal));
    public static readonly IdentidadeIndicador VelocidadeMedia = Fertil(nameof(VelocidadeMedia));

    private static IdentidadeIndicador Fertil(string nome) => new(IdentidadeTipoAplicacao.Fertil, nome);
}

/// <summary>Valores dos indicadores Fertil (null: sem valor).</summary>
public sealed class IndicadoresFertil
{
    private readonly Dictionary<IdentidadeIndicador, float?> valores = new();

    public IndicadoresFertil()
    {
    }

    public IndicadoresFertil(
        float nivelTanqueP1,
        float nivelTanqueP2,
        float nivelTanqueP3,
        float totalAplicadoP1,
        float totalAplicadoP2,
        float totalAplicadoP3,
        float doseMediaP1,
        float doseMediaP2,
        float doseMediaP3,
        float areaTrabalhada,
        float areaEstimada,
        float tempoTrabalhado,
        float tempoProdutivo,
        float tempoImprodutivo,
        float tempoTranslado,
        float rendimentoTrabalhado,
        float rendimentoOperacional,
        float rendimentoGerencial,
        float rendimentoGlobal,
        float velocidadeMedia)
    {
        NivelTanqueP1 = nivelTanqueP1;
        NivelTanqueP2 = nivelTanqueP2;
        NivelTanqueP3 = nivelTanqueP3;
        TotalAplicadoP1 = totalAplicadoP1;
        TotalAplicadoP2 = totalAplicadoP2;
        TotalAplicadoP3 = totalAplicadoP3;
        DoseMediaP1 = doseMediaP1;
        DoseMediaP2 = doseMediaP2;
        DoseMediaP3 = doseMediaP3;
        AreaTrabalhada = areaTrabalhada;
        AreaEstimada = areaEstimada;
        TempoTrabalhado = tempoTrabalhado;
        TempoProdutivo = tempoProdutivo;
        TempoImprodutivo = tempoImprodutivo;
        TempoTranslado = tempoTranslado;
        RendimentoTrabalhado = rendimentoTrabalhado;
        RendimentoOperacional = rendimentoOperacional;
        RendimentoGerencial = rendimentoGerencial;
        RendimentoGlobal = rendimentoGlobal;
        VelocidadeMedia = velocidadeMedia;
    }

    public float? NivelTanqueP1 { get => Ler(FabricaIdentidadeIndicadorFertil.NivelTanqueP1); set => valores[FabricaIdentidadeIndicadorFertil.NivelTanqueP1] = value; }

    public float? NivelTanqueP2 { get => Ler(FabricaIdentidadeIndicadorFertil.NivelTanqueP2); set => valores[FabricaIdentidadeIndicadorFertil.NivelTanqueP2] = value; }

    public float? NivelTanqueP3 { get => Ler(FabricaIdentidadeIndicadorFertil.NivelTanqueP3); set => valores[FabricaIdentidadeIndicadorFertil.NivelTanqueP3] = value; }

    public float? TotalAplicadoP1 { get => Ler(FabricaIdentidadeIndicadorFertil.TotalAplicadoP1); set => valores[FabricaIdentidadeIndicadorFertil.TotalAplicadoP1] = value; }

    public float? TotalAplicadoP2 { get => Ler(FabricaIdentidadeIndicadorFertil.TotalAplicadoP2); set => valores[FabricaIdentidadeIndicadorFertil.TotalAplicadoP2] = value; }

    public float? TotalAplicadoP3 { get => Ler(FabricaIdentidadeIndicadorFertil.TotalAplicadoP3); set => valores[FabricaIdentidadeIndicadorFertil.TotalAplicadoP3] = value; }

    public float? DoseMediaP1 { get => Ler(FabricaIdentidadeIndicadorFertil.DoseMediaP1); set => valores[FabricaIdentidadeIndicadorFertil.DoseMediaP1] = value; }

    public float? DoseMediaP2 { get => Ler(FabricaIdentidadeIndicadorFertil.DoseMediaP2); set => valores[FabricaIdentidadeIndicadorFertil.DoseMediaP2] = value; }

    public float? DoseMediaP3 { get => Ler(FabricaIdentidadeIndicadorFertil.DoseMediaP3); set => valores[FabricaIdentidadeIndicadorFertil.DoseMediaP3] = value; }

    public float? AreaTrabalhada { get => Ler(FabricaIdentidadeIndicadorFertil.AreaTrabalhada); set => valores[FabricaIdentidadeIndicadorFertil.AreaTrabalhada] = value; }

    public float? AreaEstimada { get => Ler(FabricaIdentidadeIndicadorFertil.AreaEstimada); set => valores[FabricaIdentidadeIndicadorFertil.AreaEstimada] = value; }

    public float? TempoTrabalhado { get => Ler(FabricaIdentidadeIndicadorFertil.TempoTrabalhado); set => valores[FabricaIdentidadeIndicadorFertil.TempoTrabalhado] = value; }

    public float? TempoProdutivo { get => Ler(FabricaIdentidadeIndicadorFertil.TempoProdutivo); set => valores[FabricaIdentidadeIndicadorFertil.TempoProdutivo] = value; }

    public float? TempoImprodutivo { get => Ler(FabricaIdentidadeIndicadorFertil.TempoImprodutivo); set => valores[FabricaIdentidadeIndicadorFertil.TempoImprodutivo] = value; }

    public float? TempoTranslado { get => Ler(FabricaIdentidadeIndicadorFertil.TempoTranslado); set => valores[FabricaIdentidadeIndicadorFertil.TempoTranslado] = value; }

    public float? RendimentoTrabalhado { get => Ler(FabricaIdentidadeIndicadorFertil.RendimentoTrabalhado); set => valores[FabricaIdentidadeIndicadorFertil.RendimentoTrabalhado] = value; }

    public float? RendimentoOperacional { get => Ler(FabricaIdentidadeIndicadorFertil.RendimentoOperacional); set => valores[FabricaIdentidadeIndicadorFertil.RendimentoOperacional] = value; }

    public float? RendimentoGerencial { get => Ler(FabricaIdentidadeIndicadorFertil.RendimentoGerencial); set => valores[FabricaIdentidadeIndicadorFertil.RendimentoGerencial] = value; }

    public float? RendimentoGlobal { get => Ler(FabricaIdentidadeIndicadorFertil.RendimentoGlobal); set => valores[FabricaIdentidadeIndicadorFertil.RendimentoGlobal] = value; }

    public float? VelocidadeMedia { get => Ler(FabricaIdentidadeIndicadorFertil.VelocidadeMedia); set => valores[FabricaIdentidadeIndicadorFertil.VelocidadeMedia] = value; }

    /// <summary>
    /// Põe os valores Fertil da lista nos indicadores; com <paramref name="limparAusentes"/>, os indicadores
    /// que a lista não traz ficam sem valor, senão mantêm o que tinham.
    /// </summary>
    public void SubstituirValores(IEnumerable<ValorIndicador> listaIndicadores, bool limparAusentes)
    {
        if (limparAusentes)
            valores.Clear();
        foreach (var valor in listaIndicadores.Where(v => v.IdentidadeIndicador.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil))
            valores[valor.IdentidadeIndicador] = valor.Valor;
    }

    private float? Ler(IdentidadeIndicador indicador) => valores.GetValueOrDefault(indicador);
}

/// <summary>Metas dos indicadores Fertil de um trabalho (null: sem meta).</summary>
public sealed class MetasIndicadorFertil
{
    public MetaIndicador? TotalAplicadoP1 { get; set; }

    public MetaIndicador? TotalAplicadoP2 { get; set; }

    public MetaIndicador? TotalAplicadoP3 { get; set; }

    public IEnumerable<ValorMetaIndicador> ListarValorMetaIndicador()
    {
        if (TotalAplicadoP1 != null)
            yield return new ValorMetaIndicador(FabricaIdentidadeIndicadorFertil.TotalAplicadoP1, TotalAplicadoP1);
        if (TotalAplicadoP2 != null)
            yield return new ValorMetaIndicador(FabricaIdentidadeIndicadorFertil.TotalAplicadoP2, TotalAplicadoP2);
        if (TotalAplicadoP3 != null)
            yield return new ValorMetaIndicador(FabricaIdentidadeIndicadorFertil.TotalAplicadoP3, TotalAplicadoP3);
    }
}

public static class ServicoIndicadorFertil
{
    public static MetasIndicadorFertil ObterFertil(ColecaoMetaIndicador colecao) =>
        new()
        {
            TotalAplicadoP1 = Meta(colecao, FabricaIdentidadeIndicadorFertil.TotalAplicadoP1),
            TotalAplicadoP2 = Meta(colecao, FabricaIdentidadeIndicadorFertil.TotalAplicadoP2),
            TotalAplicadoP3 = Meta(colecao, FabricaIdentidadeIndicadorFertil.TotalAplicadoP3)
        };

    private static MetaIndicador? Meta(ColecaoMetaIndicador colecao, IdentidadeIndicador indicador) =>
        colecao.ListaMetas.FirstOrDefault(m => m.IdentidadeIndicador == indicador)?.Meta;
}
