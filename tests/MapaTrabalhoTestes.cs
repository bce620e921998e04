/*
 * Tests the fertilization work-map report: continuous telemetry sections are stored for session 1
 * of the terminal's work, the map screen is opened, a fake 3D map control is attached, and the
 * layers registered with the map service are checked along with clicks, product and sensor
 * changes, legend changes and closing. Sections are small squares in degrees laid side by side
 * eastward, and clicks aim at their centres converted to the same metre coordinates the screen
 * uses. A second test covers a session without work and a control that another map has already
 * registered.
 */
using System.Numerics;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores.FabricaIdentidadeSensorFertil;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class MapaTrabalhoTestes
{
    /// <summary>
    /// Oeste and Sul anchor the first section's south-west corner; Lado is each square's side in
    /// degrees.
    /// </summary>
    private const double Oeste = -47.0, Sul = -22.0, Lado = 0.0001;

    private static Position2D Posicao(double longitude, double latitude) => new(new ArcDegree(longitude), new ArcDegree(latitude));

    /// <summary>A seção de índice dado: um quadrado de <see cref="Lado"/> graus, à leste da anterior.</summary>
    private static SecaoTelemetriaContinua Secao(int indice, params (IdentidadeSensor Sensor, float Valor)[] valores)
    {
        // Index 2 starts two sides east of Oeste, so consecutive indexes share an edge and a
        // repeated index gives an identical square.
        var oeste = Oeste + indice * Lado;
        return new(new GeoPolygon2D([Posicao(oeste, Sul), Posicao(oeste + Lado, Sul), Posicao(oeste + Lado, Sul + Lado), Posicao(oeste, Sul + Lado)]),
            new ColecaoValorSensor(valores.Select(v => new ValorSensor(v.Sensor, v.Valor)).ToArray()));
    }

    /// <summary>O centro da seção em coordenadas do mapa: UTM em metros a partir do primeiro vértice, como a tela as calcula.</summary>
    private static Vector2 CentroDaSecao(int indice)
    {
        // The zone comes from the first section's south-west corner, which becomes the map origin
        // (the test checks it maps to 0,0); the centre lies half a side east of the section's west
        // edge and half a side north of Sul.
        var centro = Posicao(Oeste + (indice + 0.5) * Lado, Sul + Lado / 2).ToUtm(new UtmZoneRelative(Posicao(Oeste, Sul))).ToMetrePoint();
        return new Vector2((float)centro.X, (float)centro.Y);
    }

    [Fact]
    public async Task Relatorio_mapa_desenha_as_secoes_por_sensor_e_produto_e_o_clique_mostra_os_valores_da_secao()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_2_Pulverizadores);
        terminal.AbrirTrabalho();
        var sessao = new IdentidadeSessaoDeTrabalho(new IdentidadeDispositivoAplicando(TerminalDeTeste.Dispositivo, IdentidadeTipoAplicacao.Fertil), TerminalDeTeste.Trabalho, 1);
        // Each section carries dose error, actual dose and RPM for both products plus speed; the
        // values differ by section so each layer and each click can be matched to its source.
        terminal.Armazenamento.AdicionarTelemetriaContinua(new TelemetriaContinuaGeometria(sessao,
        [
            Secao(0, (ErroDaDoseP1, 2), (DoseRealP1, 100), (RpmRealP1, 30), (ErroDaDoseP2, 1), (DoseRealP2, 200), (RpmRealP2, 40), (Velocidade, 6)),
            Secao(1, (ErroDaDoseP1, 8), (DoseRealP1, 110), (RpmRealP1, 31), (ErroDaDoseP2, 2), (DoseRealP2, 210), (RpmRealP2, 41), (Velocidade, 7)),
            Secao(2, (ErroDaDoseP1, 5), (DoseRealP1, 120), (RpmRealP1, 32), (ErroDaDoseP2, 3), (DoseRealP2, 220), (RpmRealP2, 42), (Velocidade, 8)),
            Secao(1, (ErroDaDoseP1, 8), (DoseRealP1, 110), (RpmRealP1, 31), (ErroDaDoseP2, 2), (DoseRealP2, 210), (RpmRealP2, 41), (Velocidade, 7)) // passada de novo sobre a 1
        ]));

        var relatorio = terminal.Resolver<AplicativoFertilizacao>().RelatorioMapa();
        var tela = await terminal.EsperarTela<ModeloApresentacaoMapaTrabalho>();
        // Product 1 is selected once the screen has loaded its products; the control is attached
        // only after that, and the map build runs until Carregando turns false.
        await TerminalDeTeste.Esperar(() => tela.ProdutoAtual == StringsFertil.Produto1);
        Assert.Equal([StringsFertil.Produto1, StringsFertil.Produto2], tela.Produtos);
        var controle = new ControleMapa3D();
        tela.Mapa3DInterface = controle;
        await TerminalDeTeste.Esperar(() => !tela.Carregando);

        var mapa = terminal.Resolver<ServicoMapa3D>().Mapas.Single();
        var layers = mapa.LayersImutaveis;
        // Ten immutable layers are built; layers 0, 4 and 9 hold the product 1 dose error, the
        // product 2 actual dose and the speed, each with one polygon per stored section in storage
        // order, the repeat included.
        Assert.Equal(10, layers.Count);
        Assert.Equal([2f, 8f, 5f, 8f], layers[0].Poligonos.Select(p => p.Valor));
        Assert.Equal([200f, 210f, 220f, 210f], layers[4].Poligonos.Select(p => p.Valor));
        Assert.Equal([6f, 7f, 8f, 7f], layers[9].Poligonos.Select(p => p.Valor));
        // Polygon points are in metres relative to the first section's corner, so its first vertex
        // is the origin.
        Assert.Equal(new Point2D(0, 0), layers[0].Poligonos[0].Poligono.PolyLine2D.Points[0]);
        // Only the first layer starts visible, with a natural-breaks legend whose ranges the
        // screen exposes, spanning that layer's minimum 2 to maximum 8.
        Assert.Equal([layers[0]], mapa.LayersVisiveis);
        Assert.IsType<NaturalJenkBreaks>(layers[0].Legenda);
        Assert.Equal(layers[0].Legenda!.GetRanges(), tela.Ranges);
        Assert.Equal((2f, 8f), (tela.Ranges[0].StartRange, tela.Ranges[^1].EndRange));
        Assert.True(mapa.Camera.VistaAerea);

        var clique = CentroDaSecao(1);
        var redesenhos = mapa.Redesenhos;
        // The centre of section 1 also lies inside the repeated pass; the popup shows that
        // section's product 1 values and the marker image sits at the click point.
        controle.Clicar(clique);
        await TerminalDeTeste.Esperar(() => tela.PopupIsVisible);
        Assert.Equal(redesenhos + 1, mapa.Redesenhos); // um só desenho, mesmo com duas seções no ponto
        Assert.Equal((110f, 8f, 31f, 7f), (tela.DoseReal, tela.ErroDaDose, tela.RPM, tela.Velocidade));
        Assert.Equal(new Point2D(clique.X, clique.Y), mapa.LayersMutaveis.Single().Imagens.Single().Posicao);

        // Changing product and sensor takes effect through TaskAlterarSensor, which leaves layer 4
        // as the only visible one.
        tela.ProdutoAtual = StringsFertil.Produto2;
        tela.SensorAtual = StringsFertil.DoseRealNormal;
        await tela.TaskAlterarSensor();
        Assert.Equal([layers[4]], mapa.LayersVisiveis);

        controle.Clicar(CentroDaSecao(2));
        // Speed changes from 7 to 8 only once section 2's values are loaded, so waiting on it
        // avoids reading the previous click; the dose values now come from product 2.
        await TerminalDeTeste.Esperar(() => tela.Velocidade == 8f);
        Assert.Equal((220f, 3f, 42f), (tela.DoseReal, tela.ErroDaDose, tela.RPM));

        // The legend kind is replaced on every layer, not just the visible one, and the screen's
        // ranges follow the visible layer.
        tela.LegendaAtual = StringsFertil.LegendaQuantis;
        await tela.TaskAlterarLegenda();
        Assert.All(layers, layer => Assert.IsType<Quantil>(layer.Legenda));
        Assert.Equal(layers[4].Legenda!.GetRanges(), tela.Ranges);

        // Back ends the report task and removes its map from the service.
        await ((SynchronizedCommand)tela.ComandoVoltar).ExecuteAsync();
        await relatorio.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Empty(terminal.Resolver<ServicoMapa3D>().Mapas);
    }

    [Fact]
    public async Task Sem_trabalho_na_sessao_o_mapa_fica_vazio_e_pede_o_popup_de_erro_e_um_controle_de_outro_mapa_avisa_sem_travar()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_Isobus);
        _ = terminal.Resolver<AplicativoFertilizacao>().RelatorioMapa();
        var tela = await terminal.EsperarTela<ModeloApresentacaoMapaTrabalho>();
        // This configuration offers three products.
        Assert.Equal(3, tela.Produtos.Count);
        (string Titulo, string Mensagem)? erro = null;
        // The handler records the title and message pair the screen raises for its error popup.
        tela.ShowPopupErro += (_, e) => erro = e;

        // Attaching a control starts the load; with no work it leaves the registered map without
        // layers and stops loading.
        tela.Mapa3DInterface = new ControleMapa3D();

        await TerminalDeTeste.Esperar(() => erro is not null);
        Assert.Equal((StringsFertil.Erro, StringsFertil.IdentidadeDoTrabalhoInvalida), erro);
        Assert.False(tela.Carregando);
        Assert.Empty(terminal.Resolver<ServicoMapa3D>().Mapas.Single().LayersImutaveis);

        var deOutroMapa = new ControleMapa3D();
        // Registering this control through the bus first makes the screen's own registration fail;
        // the failure is shown as a message and loading still ends.
        await terminal.Resolver<Bus>().Send(new CadastrarMapa(deOutroMapa));
        tela.Mapa3DInterface = deOutroMapa;
        await TerminalDeTeste.Esperar(() => terminal.Mensagens.Exibidas.Count == 1);
        Assert.Equal(StringsFertil.NaoFoiPossivelCadastrarOMapa, terminal.Mensagens.Exibidas[0].Texto);
        await TerminalDeTeste.Esperar(() => !tela.Carregando);
    }
}
