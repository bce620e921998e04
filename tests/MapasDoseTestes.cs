/*
 * Tests the dose-map screens reached from the operation configuration: a test shapefile of plots
 * is imported into product 1, then either the per-column shape map (before saving) or the
 * theoretical-dose map of the saved column (after saving) is opened. The tests check the immutable
 * layers registered with the map service, the five-band legend with each band's area and
 * percentage, what a click on a plot reports, camera framing and zoom, rebuilding when a new map
 * control is attached, and the colour-band legend on its own. AssertLegenda turns a plot's
 * rectangle into hectares to predict each band.
 */
using System.Collections.Specialized;
using Solribex.Mapa;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class MapasDoseTestes
{
    /// <summary>
    /// Legend endpoints: the first band takes Verde and the last Vermelho.
    /// </summary>
    private static readonly Color Verde = new(255, 0, 255, 0);
    private static readonly Color Vermelho = new(255, 255, 0, 0);

    [Fact]
    public async Task Mapa_do_shape_mostra_cada_coluna_e_devolve_a_escolhida_a_tela_de_dose()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await ImportarNoProduto1(terminal, shape);

        // The argument "1" picks product 1; the navigation task is awaited after Back, once the
        // chosen column has been handed back to the dose screen.
        var navegar = ((SynchronizedCommand)tela.ComandoNavegarMapa).ExecuteAsync("1");
        var mapa = await terminal.EsperarTela<ModeloApresentacaoMapaShape>();
        var controle = new ControleMapa3D();
        mapa.Mapa3DInterface = controle;
        // Five legend items and a cleared BordeTravarShown mark the end of the build.
        await TerminalDeTeste.Esperar(() => mapa.Items.Count == 5 && !mapa.BordeTravarShown);

        var registrado = terminal.Resolver<ServicoMapa3D>().Mapas.Single();
        // One layer per shape column and one value per plot in the order A, B, C: DOSE is 100,
        // 250, 180 and K2O is 60, 40, 90.
        Assert.Equal([[100f, 250f, 180f], [60f, 40f, 90f]], registrado.LayersImutaveis.Select(l => l.Poligonos.Select(p => p.Valor)));
        Assert.Same(registrado.LayersImutaveis[0], registrado.LayersVisiveis.Single());
        Assert.Equal("DOSE", mapa.Produto);
        // DOSE spans 100 to 250 in five bands of 30: A (100) falls in the first, C (180) in
        // 160–190 and B (250) in the top band, which includes its end.
        AssertLegenda(mapa.Items, 100, 30, [ShapeDeTeste.A, null, ShapeDeTeste.C, null, ShapeDeTeste.B]);
        // The click is handled at once: the label gives the column, the plot's value and unit, and
        // the colour is that of C's band, index 2.
        controle.Clicar(ShapeDeTeste.C.Centro);
        Assert.Equal("DOSE: 180 kg/ha", mapa.DoseTeorica);
        Assert.Equal(mapa.Items[2].Color, mapa.CorDoseTeorica);

        await ((SynchronizedCommand)mapa.ComandoAnterior).ExecuteAsync(); // da primeira coluna volta à última
        // C stays selected, so the label switches to its K2O value.
        await TerminalDeTeste.Esperar(() => mapa.DoseTeorica == "K2O: 90 kg/ha");
        Assert.Same(registrado.LayersImutaveis[1], registrado.LayersVisiveis.Single());
        // K2O spans 40 to 90 in bands of 10: B (40) first, A (60) in 60–70, C (90) in the top
        // band.
        AssertLegenda(mapa.Items, 40, 10, [ShapeDeTeste.B, null, ShapeDeTeste.A, null, ShapeDeTeste.C]);

        await ((SynchronizedCommand)mapa.ComandoVoltar).ExecuteAsync();
        await navegar;
        Assert.Empty(terminal.Resolver<ServicoMapa3D>().Mapas);
        // Leaving the map hands the column on show back to the product: K2O with its maximum 90
        // and minimum 40.
        Assert.Equal(("K2O", 90f, 40f), (tela.Produto1.ColumnaSelecionadaMapaProduto, tela.Produto1.MaximaProduto, tela.Produto1.MinimaProduto));
    }

    [Fact]
    public async Task Mapa_de_dose_teorica_mostra_a_coluna_salva_em_cinco_faixas_e_a_dose_do_talhao_tocado()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await ImportarNoProduto1(terminal, shape);
        // Saving with K2O chosen makes the map command open the theoretical-dose screen instead of
        // the shape map.
        tela.Produto1.ColumnaSelecionadaMapaProduto = "K2O";
        await ((SynchronizedCommand)tela.ComandoSalvar).ExecuteAsync();

        var navegar = ((SynchronizedCommand)tela.ComandoNavegarMapa).ExecuteAsync("1");
        var mapa = await terminal.EsperarTela<ModeloApresentacaoMapaDoseTeorica>();
        // Counts legend list changes raised off the screen context; the handlers are attached
        // before the control so the whole build is observed.
        var contexto = (ContextoDeTela)terminal.Resolver<SynchronizationContext>();
        var mudancasForaDaTela = 0;
        foreach (var lista in new INotifyCollectionChanged[] { mapa.AreasRanges, mapa.Porcentagens, mapa.Items })
            lista.CollectionChanged += (_, _) => mudancasForaDaTela += contexto.Corrente ? 0 : 1;
        var controle = new ControleMapa3D();
        mapa.Mapa3DInterface = controle;
        var registrado = await TerminalDeTeste.Esperar(() => terminal.Resolver<ServicoMapa3D>().Mapas.SingleOrDefault());
        await TerminalDeTeste.Esperar(() => registrado.Camera.VistaAerea);

        Assert.Equal(0, mudancasForaDaTela); // as listas da legenda só mudam no contexto da tela
        // Only the saved column is drawn, one polygon per plot.
        Assert.Equal([60f, 40f, 90f], registrado.LayersImutaveis.Single().Poligonos.Select(p => p.Valor));
        AssertLegenda(mapa.Items, 40, 10, [ShapeDeTeste.B, null, ShapeDeTeste.A, null, ShapeDeTeste.C]);
        Assert.Equal(mapa.Items.Select(i => i.Value), mapa.AreasRanges);
        Assert.Equal(mapa.Items.Select(i => i.Percentage), mapa.Porcentagens);

        controle.Clicar(ShapeDeTeste.A.Centro);
        Assert.Equal("Produto 1: 60 kg/ha", mapa.DoseTeorica);
        Assert.Equal(mapa.Items[2].Color, mapa.CorDoseTeorica);
        // A click outside every plot (−50, −50) keeps the previous label instead of clearing it.
        controle.Clicar(new(-50, -50));
        Assert.Equal("Produto 1: 60 kg/ha", mapa.DoseTeorica);

        // Enquadrado (talhões de 0..300 × 0..200 m, com 20% de margem), não se afasta mais; aproxima e volta.
        Assert.Equal(new CameraMapa(false, true, -30, -20, 330, 220, 0), registrado.Camera);
        // Framed, the 300 × 200 m extent gets 30 m and 20 m on each side, and zoom out is held at
        // level 0.
        await ((SynchronizedCommand)mapa.ComandoZoomOut).ExecuteAsync();
        Assert.Equal(0, registrado.Camera.NivelZoom);
        await ((SynchronizedCommand)mapa.ComandoZoomIn).ExecuteAsync();
        Assert.Equal(1, registrado.Camera.NivelZoom);
        // Framing sets zoom back to 0 and restores the same rectangle.
        await ((SynchronizedCommand)mapa.ComandoEnquadrarView).ExecuteAsync();
        Assert.Equal(new CameraMapa(false, true, -30, -20, 330, 220, 0), registrado.Camera);

        await ((SynchronizedCommand)mapa.ComandoVoltar).ExecuteAsync();
        await navegar;
        Assert.Empty(terminal.Resolver<ServicoMapa3D>().Mapas);
    }

    [Fact]
    public async Task Um_controle_novo_refaz_os_mapas_sem_repetir_talhoes_nem_faixas()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await ImportarNoProduto1(terminal, shape);
        var navegar = (SynchronizedCommand)tela.ComandoNavegarMapa;
        var servico = terminal.Resolver<ServicoMapa3D>();

        var navegando = navegar.ExecuteAsync("1");
        var mapaShape = await terminal.EsperarTela<ModeloApresentacaoMapaShape>();
        var primeiro = new ControleMapa3D();
        mapaShape.Mapa3DInterface = primeiro;
        await TerminalDeTeste.Esperar(() => mapaShape.Items.Count == 5 && !mapaShape.BordeTravarShown);
        // C is selected on the first control, then the view moves on to the K2O column.
        primeiro.Clicar(ShapeDeTeste.C.Centro);
        await ((SynchronizedCommand)mapaShape.ComandoProximo).ExecuteAsync();
        await TerminalDeTeste.Esperar(() => mapaShape.DoseTeorica == "K2O: 90 kg/ha");
        mapaShape.Mapa3DInterface = new ControleMapa3D(); // a vista foi recriada
        // The new control rebuilds from the first column with C still selected; the legend areas
        // match a single build, so nothing was counted twice.
        await TerminalDeTeste.Esperar(() => mapaShape.DoseTeorica == "DOSE: 180 kg/ha");
        AssertLegenda(mapaShape.Items, 100, 30, [ShapeDeTeste.A, null, ShapeDeTeste.C, null, ShapeDeTeste.B]);

        await ((SynchronizedCommand)mapaShape.ComandoVoltar).ExecuteAsync();
        await navegando;
        // Back returned DOSE as the product's column, so saving makes the next map a
        // theoretical-dose map of DOSE.
        await ((SynchronizedCommand)tela.ComandoSalvar).ExecuteAsync();
        _ = navegar.ExecuteAsync("1");
        var mapaDose = await terminal.EsperarTela<ModeloApresentacaoMapaDoseTeorica>();
        // Two controls in turn: each must get its own registered map with an aerial camera before
        // the next one replaces it.
        foreach (var controle in new[] { new ControleMapa3D(), new ControleMapa3D() })
        {
            mapaDose.Mapa3DInterface = controle;
            await TerminalDeTeste.Esperar(() => servico.Mapas.Any(m => m.Controle == controle && m.Camera.VistaAerea) && !mapaDose.BordeTravarShown);
        }
        // After two rebuilds each band still holds one plot's area, not a multiple of it.
        AssertLegenda(mapaDose.Items, 100, 30, [ShapeDeTeste.A, null, ShapeDeTeste.C, null, ShapeDeTeste.B]);
    }

    [Fact]
    public void Legenda_divide_os_valores_em_faixas_contiguas_com_cores_do_inicio_ao_fim()
    {
        // Colours run from Verde at 100 to Vermelho at 250 in five bands; (250 − 100) / 5 = 30
        // gives starts 100, 130, 160, 190 and 220.
        var legenda = new LegendaAscendingCustomStrategyFertil(Verde, Vermelho, 100, 250, 0, 5);

        var faixas = legenda.GetRanges().ToArray();
        Assert.Equal([100f, 130f, 160f, 190f, 220f], faixas.Select(f => f.StartRange));
        Assert.Equal([130f, 160f, 190f, 220f, 250f], faixas.Select(f => f.EndRange));
        Assert.Equal((Verde, Vermelho), (faixas[0].Color, faixas[^1].Color));
        for (var i = 1; i < faixas.Length; i++)
        {
            // Each band is redder and less green than the one below; a value just under a band's
            // start takes the lower band's colour, and the start itself takes the new band's.
            Assert.True(faixas[i].Color.Red > faixas[i - 1].Color.Red && faixas[i].Color.Green < faixas[i - 1].Color.Green);
            Assert.Equal(faixas[i - 1].Color, legenda.GetColor(faixas[i].StartRange - 0.01f));
            Assert.Equal(faixas[i].Color, legenda.GetColor(faixas[i].StartRange));
        }
        // The maximum 250 takes the last colour, so the top band includes its end.
        Assert.Equal(Vermelho, legenda.GetColor(250));
    }

    [Fact]
    public async Task Toque_em_qualquer_ponto_de_um_talhao_acha_esse_talhao_entre_muitos()
    {
        // 6 × 5 talhões de 50 m: mais que uma folha da árvore de busca comporta.
        var talhoes = (from linha in Enumerable.Range(0, 5)
                       from coluna in Enumerable.Range(0, 6)
                       let numero = linha * 6 + coluna
                       select new ShapeDeTeste.Talhao($"T{numero}", coluna * 50, linha * 50, coluna * 50 + 50, linha * 50 + 50, 100 + numero, numero))
            .ToArray();
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste(talhoes);
        var tela = await ImportarNoProduto1(terminal, shape);
        await ((SynchronizedCommand)tela.ComandoSalvar).ExecuteAsync();
        _ = ((SynchronizedCommand)tela.ComandoNavegarMapa).ExecuteAsync("1");
        var mapa = await terminal.EsperarTela<ModeloApresentacaoMapaDoseTeorica>();
        var controle = new ControleMapa3D();
        mapa.Mapa3DInterface = controle;
        await TerminalDeTeste.Esperar(() => terminal.Resolver<ServicoMapa3D>().Mapas.SingleOrDefault()?.Camera.VistaAerea == true);

        foreach (var talhao in talhoes)
        {
            // Each plot is 50 m square, so a 20 m offset from its centre stays inside it; the
            // label must show that plot's dose, 100 plus its number.
            controle.Clicar(talhao.Centro + new System.Numerics.Vector2(20, -20));
            Assert.Equal($"Produto 1: {talhao.Dose} kg/ha", mapa.DoseTeorica);
        }
    }

    /// <summary>Cinco faixas de <paramref name="largura"/> a partir de <paramref name="inicio"/>, cada uma com a área
    /// (ha) e a porcentagem do talhão que cai nela (null: nenhum).</summary>
    private static void AssertLegenda(IReadOnlyList<ItemLegenda> itens, float inicio, float largura, ShapeDeTeste.Talhao?[] talhaoPorFaixa)
    {
        // Total plot area in hectares for the percentages: the plots in these tests span 0..300 ×
        // 0..200 m, which is 6 ha.
        const double areaTotal = 6;
        Assert.Equal(5, itens.Count);
        for (var i = 0; i < 5; i++)
        {
            // Rectangle area in m² divided by 10 000 gives hectares; a band with no plot expects
            // zero area and zero percent.
            var area = talhaoPorFaixa[i] is { } t ? (t.X1 - t.X0) * (t.Y1 - t.Y0) / 10000 : 0;
            Assert.Equal(inicio + i * largura, itens[i].RangeStart, 0.01f);
            Assert.Equal(inicio + (i + 1) * largura, itens[i].RangeEnd, 0.01f);
            Assert.Equal(area, itens[i].Value, 0.01);
            // For example, a band holding 2 ha would expect 2 / 6 × 100 ≈ 33.3 %.
            Assert.Equal(area / areaTotal * 100, itens[i].Percentage, 0.1);
        }
        Assert.Equal((Verde, Vermelho), (itens[0].Color, itens[4].Color));
    }

    private static async Task<ModeloApresentacaoDoseTeorica> ImportarNoProduto1(TerminalDeTeste terminal, ShapeDeTeste shape)
    {
        // Opens the operation configuration with this shape available and imports it into product
        // 1; the returned screen holds product 1's map settings.
        var tela = await shape.AbrirConfiguracaoOperacao(terminal);
        await ((SynchronizedCommand)tela.ComandoImportarMapaProduto).ExecuteAsync("1");
        return tela;
    }
}
