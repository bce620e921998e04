/*
 * Tests the operation configuration screen that sets a theoretical dose per product. It is fed by
 * shapefiles that ShapeDeTeste writes to a temporary folder, and the test's OpenShapeFileDialog is
 * pointed at that folder. Importing reads a shape's numeric columns and derives, for the selected
 * column, the maximum, minimum, mean and an area-weighted total. Saving writes these to the
 * terminal's storage as sensor and indicator goals of the job, and reopening reads them back from
 * there. Other tests cover range checks against stored goals, folders without usable shapes, a
 * missing job, and confirmation before removing a map. Each test builds its own terminal and
 * disposes any folder it creates.
 */
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class DoseTeoricaTestes
{
    [Fact]
    public async Task Importar_salvar_e_reabrir_mostra_as_metas_e_o_planejamento_guardados()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await shape.AbrirConfiguracaoOperacao(terminal);

        // The argument "1" selects the product row, and every assertion after it reads Produto1.
        // Only DOSE and K2O become columns because NOME holds text; the first of them, DOSE,
        // becomes the selection.
        await ((SynchronizedCommand)tela.ComandoImportarMapaProduto).ExecuteAsync("1");
        Assert.Equal(["DOSE", "K2O"], tela.Produto1.ColumnasMapaProduto);
        Assert.Equal("DOSE", tela.Produto1.ColumnaSelecionadaMapaProduto);
        // 250 and 100 are the largest and smallest DOSE values, taken from B and A.
        Assert.Equal((250f, 100f), (tela.Produto1.MaximaProduto, tela.Produto1.MinimaProduto));
        Assert.Equal(990f, tela.Produto1.TotalProduto, 0.1f); // 2 ha × 100 + 1 ha × 250 + 3 ha × 180

        await ((SynchronizedCommand)tela.ComandoSalvar).ExecuteAsync();
        Assert.Equal(StringsFertil.ConfiguracoesSalvas, terminal.Mensagens.Exibidas[^1].Texto);
        var guardado = terminal.Armazenamento.LerTrabalhoPorAplicacao(TerminalDeTeste.Dispositivo,
            new IdentidadeTrabalhoPorAplicacao(TerminalDeTeste.Trabalho, IdentidadeTipoAplicacao.Fertil))!;
        // The stored goal keeps Media 0, which is the product's dose since none was typed, not the
        // column mean of 176.67. Maximo and Minimo hold the map's range.
        var meta = ServicoSensorFertil.ObterFertil(guardado.ColecaoMetaSensor).DoseTeoricaP1!;
        Assert.Equal((0f, 250f, 100f), (meta.Media, meta.Maximo, meta.Minimo));
        // The area-weighted total is stored separately, as the Maximo of the TotalAplicadoP1
        // indicator goal.
        Assert.Equal(990f, ServicoIndicadorFertil.ObterFertil(guardado.ColecaoMetaIndicador).TotalAplicadoP1!.Maximo, 0.1f);
        // Popping the screen means the values checked next come from a newly opened screen.
        await terminal.Navegacao.PopAsync(tela, Void.Value);

        // No new folder is prepared for the reopen, so the map shown comes from what the save
        // stored.
        var reaberta = await ShapeDeTeste.AbrirTelaDeDose(terminal);
        var produto = reaberta.Produto1;
        Assert.True(produto.TemShape);
        // "talhao" is the shapefile's file name without its extension, not an attribute value.
        Assert.Equal(("talhao", "DOSE"), (produto.NomeShape, produto.ColumnaSelecionadaMapaProduto));
        Assert.Equal((0f, 250f, 100f), (produto.Dose, produto.MaximaProduto, produto.MinimaProduto));
        Assert.Equal(990f, produto.TotalProduto, 0.1f);
        // Polygon values come back in the order the features were written: A, B, C.
        Assert.Equal([100f, 250f, 180f], produto.InformacaoShapePoligono.Poligonos.Select(p => p.Coluna1));
        // Values loaded from storage count as unchanged, so nothing is pending to save.
        Assert.False(produto.Alterado);
    }

    [Fact]
    public async Task Cada_coluna_do_shape_tem_o_seu_maximo_minimo_media_e_total_e_importar_de_novo_nao_repete_colunas()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await shape.AbrirConfiguracaoOperacao(terminal);
        var importar = (SynchronizedCommand)tela.ComandoImportarMapaProduto;
        await importar.ExecuteAsync("1");
        // The mean is unweighted, while the total is weighted by each polygon's area.
        Assert.Equal(176.67f, tela.Produto1.MediaProduto, 0.01f); // (100 + 250 + 180) / 3

        // Changing the selected column recomputes every figure from that column. For K2O: maximum
        // 90 from C, minimum 40 from B, mean (60 + 40 + 90) / 3 = 63.33.
        tela.Produto1.ColumnaSelecionadaMapaProduto = "K2O";
        Assert.Equal((90f, 40f), (tela.Produto1.MaximaProduto, tela.Produto1.MinimaProduto));
        Assert.Equal(63.33f, tela.Produto1.MediaProduto, 0.01f);
        Assert.Equal(430f, tela.Produto1.TotalProduto, 0.1f); // 2 ha × 60 + 1 ha × 40 + 3 ha × 90

        // Switching back yields the DOSE figures again, so nothing from K2O carries over.
        tela.Produto1.ColumnaSelecionadaMapaProduto = "DOSE";
        Assert.Equal((250f, 100f), (tela.Produto1.MaximaProduto, tela.Produto1.MinimaProduto));
        Assert.Equal(990f, tela.Produto1.TotalProduto, 0.1f);

        // A second shape holding only B, with DOSE raised to 300, goes into another temporary
        // folder. The dialog is pointed at that folder before importing again into the same
        // product.
        using var outro = new ShapeDeTeste([ShapeDeTeste.B with { Dose = 300 }]);
        terminal.Resolver<OpenShapeFileDialog>().PastaSelecionada = outro.Pasta;
        await importar.ExecuteAsync("1");
        Assert.Equal(["DOSE", "K2O"], tela.Produto1.ColumnasMapaProduto);
        // With a single 1 ha polygon, maximum, mean and total all equal 300 (1 ha × 300). The
        // column list is replaced, not appended to.
        Assert.Equal((300f, 300f, 300f), (tela.Produto1.MaximaProduto, tela.Produto1.MediaProduto, tela.Produto1.TotalProduto));
    }

    [Fact]
    public async Task Importar_um_shape_volta_a_dose_digitada_a_dose_carregada_do_trabalho()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var metas = new TrabalhoPorAplicacao(new IdentidadeTrabalhoPorAplicacao(TerminalDeTeste.Trabalho, IdentidadeTipoAplicacao.Fertil));
        // A stored goal with Media 100 for product 1's theoretical dose is what the screen shows
        // as Dose on opening.
        metas.SubstituirMeta([new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP1, new MetaSensor { Media = 100 })]);
        terminal.Armazenamento.DefinirTrabalhoPorAplicacao(TerminalDeTeste.Dispositivo, metas);
        var tela = await shape.AbrirConfiguracaoOperacao(terminal);
        Assert.Equal(100f, tela.Produto1.Dose);

        tela.Produto1.Dose = 160;
        // Importing throws away the typed 160 and restores the 100 loaded from the job.
        await ((SynchronizedCommand)tela.ComandoImportarMapaProduto).ExecuteAsync("1");
        Assert.Equal(100f, tela.Produto1.Dose);
    }

    [Fact]
    public async Task Pasta_sem_shape_ou_shape_sem_poligonos_ou_sem_coluna_numerica_nao_mudam_o_produto()
    {
        using var terminal = new TerminalDeTeste();
        using var vazia = new ShapeDeTeste([]);
        var tela = await vazia.AbrirConfiguracaoOperacao(terminal);
        var importar = (SynchronizedCommand)tela.ComandoImportarMapaProduto;

        // An empty folder makes the import report an error, and the product stays as it was.
        await importar.ExecuteAsync("1");
        Assert.StartsWith("Erro ao importar shape", terminal.Mensagens.Exibidas[^1].Texto);

        var dose = new DbfNumericDoubleField("DOSE");
        // The writer lives inside a using block so the shapefile is closed and complete before the
        // next import reads the folder.
        using (var gravador = Shapefile.OpenWrite(Path.Combine(vazia.Pasta, "nulos.shp"), new ShapefileWriterOptions(ShapeType.Polygon, dose)))
        {
            gravador.Geometry = Polygon.Empty; // registro sem geometria
            // Write records the current Geometry together with each field's current Value. This
            // single record therefore has DOSE 120 but no polygon.
            dose.Value = 120.0;
            gravador.Write();
        }
        await importar.ExecuteAsync("1");
        // A shape whose records carry no polygons is refused with its own warning, and ShapeMaps
        // stays null.
        Assert.Equal(StringsFertil.PopUpAtencaoDoseShapeNaoTemPoligonos, terminal.Mensagens.Exibidas[^1].Texto);
        Assert.False(tela.Produto1.TemShape);
        Assert.Null(tela.Produto1.ShapeMaps);

        // The ring is closed by repeating its first coordinate, and its coordinates are in
        // degrees.
        var talhao = new GeometryFactory().CreatePolygon([new(-47, -23), new(-47, -22.99), new(-46.99, -22.99), new(-47, -23)]);
        // This shape has a polygon but only the text attribute NOME, so it offers no numeric
        // column for a dose.
        Shapefile.WriteAllFeatures([new Feature(talhao, new AttributesTable { { "NOME", "A" } })], Path.Combine(vazia.Pasta, "a.shp"));
        await importar.ExecuteAsync("1");
        // The folder now holds both nulos.shp and a.shp. The import ends with a prompt starting
        // "Selecione a Pasta", and the product still has no shape, maps or columns.
        Assert.StartsWith("Selecione a Pasta", terminal.Mensagens.Exibidas[^1].Texto);
        Assert.False(tela.Produto1.TemShape);
        Assert.Null(tela.Produto1.ShapeMaps);
        Assert.Empty(tela.Produto1.ColumnasMapaProduto);
    }

    [Fact]
    public async Task Dose_fixa_fora_da_faixa_do_produto_e_recusada_com_os_nomes_dos_produtos()
    {
        using var terminal = new TerminalDeTeste();
        // Three-product configuration with an open job. The goals stored below give product 1 the
        // range 80 to 150 and product 2 the range 40 to 60.
        terminal.Configurar(Posicional_1_Grupo_3_Pulverizadores);
        terminal.AbrirTrabalho();
        var identidade = new IdentidadeTrabalhoPorAplicacao(TerminalDeTeste.Trabalho, IdentidadeTipoAplicacao.Fertil);
        var metas = new TrabalhoPorAplicacao(identidade);
        metas.SubstituirMeta([
            new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP1, new MetaSensor { Media = 100, Minimo = 80, Maximo = 150 }),
            new ValorMetaSensor(FabricaIdentidadeSensorFertil.DoseTeoricaP2, new MetaSensor { Media = 50, Minimo = 40, Maximo = 60 })]);
        terminal.Armazenamento.DefinirTrabalhoPorAplicacao(TerminalDeTeste.Dispositivo, metas);
        // No ShapeDeTeste is used here, so the limits come only from the stored Minimo and Maximo.
        var tela = await ShapeDeTeste.AbrirTelaDeDose(terminal);
        var salvar = (SynchronizedCommand)tela.ComandoSalvar;
        // Reads product 1's stored mean back from storage, to tell whether a save reached it.
        float DoseGuardada() => ServicoSensorFertil.ObterFertil(
            terminal.Armazenamento.LerTrabalhoPorAplicacao(TerminalDeTeste.Dispositivo, identidade)!.ColecaoMetaSensor).DoseTeoricaP1!.Media;

        // 160 is above product 1's 150 and 30 is below product 2's 40, so both products are named
        // in the plural warning.
        tela.Produto1.Dose = 160;
        tela.Produto2.Dose = 30;
        await salvar.ExecuteAsync();
        Assert.Equal("Produto 1, Produto 2" + StringsFertil.DoseAviso2, terminal.Mensagens.Exibidas[^1].Texto);

        // 45 lies inside 40 to 60, leaving only product 1 in the warning. The rejected save stores
        // nothing, so the mean is still 100.
        tela.Produto2.Dose = 45;
        await salvar.ExecuteAsync();
        Assert.Equal("Produto 1" + StringsFertil.DoseAviso1, terminal.Mensagens.Exibidas[^1].Texto);
        Assert.Equal(100f, DoseGuardada());

        // 150 equals the maximum and is accepted, so the bound is inclusive; this time the stored
        // mean becomes 150.
        tela.Produto1.Dose = 150;
        await salvar.ExecuteAsync();
        Assert.Equal(StringsFertil.ConfiguracoesSalvas, terminal.Mensagens.Exibidas[^1].Texto);
        Assert.Equal(150f, DoseGuardada());
    }

    [Fact]
    public async Task Sem_trabalho_na_sessao_ou_sem_trabalho_guardado_a_tela_avisa()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        // No job was opened with AbrirTrabalho, so the screen reports an invalid job identity
        // instead of loading one. The test waits until that message appears.
        _ = terminal.Resolver<AplicativoFertilizacao>().ConfiguracaoOperacao();
        var semTrabalho = await terminal.EsperarTela<ModeloApresentacaoDoseTeorica>();
        await TerminalDeTeste.Esperar(() => terminal.Mensagens.Exibidas.Any(m => m.Texto == StringsFertil.IdentidadeDoTrabalhoInvalida));
        Assert.False(semTrabalho.BordeTravarShown);
        await terminal.Navegacao.PopAsync(semTrabalho, Void.Value);

        var sessao = terminal.Resolver<SessaoDoDispositivoCorrente>();
        // After this, the session names a job, but storage holds no TrabalhoPorAplicacao for it.
        sessao.Sessao = new SessaoDoDispositivo(new(TerminalDeTeste.Dispositivo), new(TerminalDeTeste.Trabalho)); // trabalho que o terminal não guardou
        var tela = await ShapeDeTeste.AbrirTelaDeDose(terminal);
        // The screen still becomes saveable. The save reports success, joined by a newline to the
        // note that no device is controlling.
        await ((SynchronizedCommand)tela.ComandoSalvar).ExecuteAsync();
        Assert.Equal(StringsFertil.ConfiguracoesSalvas + "\n" + StringsFertil.NoDispositivoControlando, terminal.Mensagens.Exibidas[^1].Texto);
    }

    [Fact]
    public async Task Remover_o_mapa_so_limpa_o_produto_quando_o_operador_confirma()
    {
        using var terminal = new TerminalDeTeste();
        using var shape = new ShapeDeTeste();
        var tela = await shape.AbrirConfiguracaoOperacao(terminal);
        await ((SynchronizedCommand)tela.ComandoImportarMapaProduto).ExecuteAsync("1");
        var remover = (SynchronizedCommand)tela.ComandoRemoverMapaProduto;

        // The terminal's message dialog replies with Resposta. With No, the map must stay fully in
        // place.
        terminal.Mensagens.Resposta = MessageDialogResult.No;
        await remover.ExecuteAsync("1");
        Assert.Equal(StringsFertil.RemoverShapePlanejado, terminal.Mensagens.Exibidas[^1].Texto);
        Assert.True(tela.Produto1.TemShape);
        Assert.Equal(("talhao", "DOSE", 250f), (tela.Produto1.NomeShape, tela.Produto1.ColumnaSelecionadaMapaProduto, tela.Produto1.MaximaProduto));

        terminal.Mensagens.Resposta = MessageDialogResult.Yes;
        // With Yes, the product is cleared: no shape, maps or columns, the fixed-rate label as its
        // name, and a zero range.
        await remover.ExecuteAsync("1");
        Assert.False(tela.Produto1.TemShape);
        Assert.Null(tela.Produto1.ShapeMaps);
        Assert.Empty(tela.Produto1.ColumnasMapaProduto);
        Assert.Equal((StringsFertil.TaxaFixakg, 0f, 0f), (tela.Produto1.NomeShape, tela.Produto1.MaximaProduto, tela.Produto1.MinimaProduto));
    }
}

/// <summary>
/// Shapefile de teste numa pasta temporária: três talhões retangulares em UTM 23S (perto de -23°, -47°), gravados em
/// graus, com uma coluna de texto e duas numéricas. As áreas em UTM são exatas: A 2 ha, B 1 ha, C 3 ha.
/// </summary>
internal sealed class ShapeDeTeste : IDisposable
{
    /// <summary>Um talhão: retângulo em metros a partir do primeiro vértice do shape (a origem que as telas de mapa usam).</summary>
    public sealed record Talhao(string Nome, double X0, double Y0, double X1, double Y1, double Dose, double K2O)
    {
        /// <summary>
        /// Center of the rectangle in the same meter coordinates; A gives (100, 50).
        /// </summary>
        public System.Numerics.Vector2 Centro => new((float)(X0 + X1) / 2, (float)(Y0 + Y1) / 2);
    }

    /// <summary>
    /// A covers 200 m × 100 m = 2 ha, B 100 m × 100 m = 1 ha, and C 300 m × 100 m = 3 ha. Together
    /// they tile a 300 m × 200 m block without overlap. The last two numbers of each are the DOSE
    /// and K2O values written.
    /// </summary>
    public static readonly Talhao A = new("A", 0, 0, 200, 100, 100, 60);
    public static readonly Talhao B = new("B", 200, 0, 300, 100, 250, 40);
    public static readonly Talhao C = new("C", 0, 100, 300, 200, 180, 90);

    /// <summary>
    /// UTM easting and northing added to every talhão coordinate before conversion, so local (0, 0)
    /// maps to this point.
    /// </summary>
    private const double Leste0 = 295000, Norte0 = 7455000;

    /// <summary>Grava os talhões dados (A, B e C se nenhum for dado); com uma lista vazia a pasta fica vazia.</summary>
    public ShapeDeTeste(IReadOnlyList<Talhao>? talhoes = null)
    {
        // The folder is created before the empty-list check, so Pasta always exists and Dispose
        // can delete it.
        Pasta = Directory.CreateTempSubdirectory("talhao").FullName;
        // Only null is replaced by A, B and C; an empty list stays empty and no file is written.
        talhoes ??= [A, B, C];
        if (talhoes.Count == 0)
            return;
        // In ProjNet the false argument selects the southern-hemisphere zone. MathTransform
        // converts UTM meters to WGS84 degrees.
        var paraGraus = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
            ProjectedCoordinateSystem.WGS84_UTM(23, false), GeographicCoordinateSystem.WGS84).MathTransform;
        Coordinate Graus(double x, double y)
        {
            // The geographic result comes as longitude, then latitude, which Coordinate takes as X
            // and Y.
            var (longitude, latitude) = paraGraus.Transform(Leste0 + x, Norte0 + y);
            return new Coordinate(longitude, latitude);
        }

        var fabrica = new GeometryFactory();
        // Each ring runs (X0,Y0), (X0,Y1), (X1,Y1), (X1,Y0) and back to the start, a closed ring
        // as CreatePolygon requires. The attributes give one text column and two numeric ones.
        var features = talhoes.Select(t => new Feature(
            fabrica.CreatePolygon([Graus(t.X0, t.Y0), Graus(t.X0, t.Y1), Graus(t.X1, t.Y1), Graus(t.X1, t.Y0), Graus(t.X0, t.Y0)]),
            new AttributesTable { { "NOME", t.Nome }, { "DOSE", t.Dose }, { "K2O", t.K2O } }));
        // The file name talhao becomes the shape name the screens show.
        Shapefile.WriteAllFeatures(features, Path.Combine(Pasta, "talhao.shp"));
    }

    public string Pasta { get; }

    /// <summary>Com um aplicador de um produto e um trabalho aberto, abre a configuração de operação com o diálogo
    /// de pasta apontando para este shape.</summary>
    public Task<ModeloApresentacaoDoseTeorica> AbrirConfiguracaoOperacao(TerminalDeTeste terminal)
    {
        // The job must be open before the screen opens so it can load, and the folder must be on
        // the dialog before any import.
        terminal.Configurar(Posicional_1_Grupo_1_Pulverizador);
        terminal.AbrirTrabalho();
        terminal.Resolver<OpenShapeFileDialog>().PastaSelecionada = Pasta;
        return AbrirTelaDeDose(terminal);
    }

    /// <summary>Abre a configuração de operação e espera a tela carregar o trabalho.</summary>
    public static async Task<ModeloApresentacaoDoseTeorica> AbrirTelaDeDose(TerminalDeTeste terminal)
    {
        // The task is discarded; the method waits for the screen and then for PodeSalvar.
        // PodeSalvar also turns true for a job absent from storage, as the test without a stored
        // job shows.
        _ = terminal.Resolver<AplicativoFertilizacao>().ConfiguracaoOperacao();
        var tela = await terminal.EsperarTela<ModeloApresentacaoDoseTeorica>();
        await TerminalDeTeste.Esperar(() => tela.Produto1.PodeSalvar);
        return tela;
    }

    /// <summary>
    /// The recursive delete removes the folder with every file in it, including ones tests add such
    /// as nulos.shp.
    /// </summary>
    public void Dispose() => Directory.Delete(Pasta, true);
}
