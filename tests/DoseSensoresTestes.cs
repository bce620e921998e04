/*
 * Drives the dose screen that opens from the two-product operation screen, using a fresh
 * TerminalDeTeste for each test. AbrirDose sets up the applicator, starts the fertilizer app's
 * navigation and presses the operation's dose button. Each test then edits product doses, runs the
 * save command through Salvar, and checks two things: the ComandoDoses held by the operation's
 * controller model and the messages the terminal displayed. The cases cover which products are
 * active, rejection of negative doses naming only active products, no resend when nothing changed,
 * and a mapped product taking the controller's theoretical dose instead of the typed one.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Presentation.View;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class DoseSensoresTestes
{
    /// <summary>Abre a operação de 2 produtos e, pelo seu botão de dose, a tela de dose.</summary>
    private static async Task<(ModeloApresentacaoConfiguracaoPosicional2P, ModeloApresentacaoDoseSensores)> AbrirDose(TerminalDeTeste terminal)
    {
        // This configuration decides which product panels are active: products 1 and 2 are active
        // and product 3 is not, as the first test asserts.
        terminal.Configurar(Posicional_1_Grupo_2_Pulverizadores);
        // The navigation task is discarded, not awaited; the test synchronizes on the screen
        // itself through EsperarTela.
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);
        var operacao = await terminal.EsperarTela<ModeloApresentacaoConfiguracaoPosicional2P>();
        // The cast to SynchronizedCommand is what exposes ExecuteAsync here. The dose command's
        // task is also discarded, and the dose screen is awaited the same way.
        _ = ((SynchronizedCommand)operacao.ComandoDose).ExecuteAsync();
        return (operacao, await terminal.EsperarTela<ModeloApresentacaoDoseSensores>());
    }

    /// <summary>
    /// Unlike the opening commands, this one is awaited, so assertions after Salvar see the
    /// finished save, including its messages and the controller command.
    /// </summary>
    private static Task Salvar(ModeloApresentacaoDoseSensores dose) => ((SynchronizedCommand)dose.ComandoSalvar).ExecuteAsync();

    [Fact]
    public async Task Dose_da_operacao_mostra_os_produtos_do_controlador_e_salvar_comanda_as_doses()
    {
        using var terminal = new TerminalDeTeste();
        var (operacao, dose) = await AbrirDose(terminal);

        Assert.Equal((true, false), (dose.Produto2Ativo, dose.Produto3Ativo));
        Assert.Equal((StringsFertil.Produto1, StringsFertil.Produto2), (dose.Produto1.NomeDoProduto, dose.Produto2.NomeDoProduto));

        dose.Produto1.Dose = 120;
        dose.Produto2.Dose = 80;
        await Salvar(dose);

        // Product 3 is commanded as 0 because its dose was never set.
        Assert.Equal(new ComandoDoses(120, 80, 0, false), operacao.ModeloControlador.ComandoAtual);
        Assert.Equal(new MensagemExibida(StringsFertil.ConfiguracoesSalvas, StringsFertil.Sucesso, EventLevel.Information), terminal.Mensagens.Exibidas.Single());
        // Saving clears the changed flags, and the follow-up save below depends on this: with no
        // flag set it sends nothing, so the 100 set on the operation survives.
        Assert.False(dose.Produto1.Alterado || dose.Produto2.Alterado);

        // Sem nada alterado, salvar não manda de novo as doses da tela por cima do que a operação comandou depois.
        operacao.DoseProduto1 = 100;
        await Salvar(dose);
        Assert.Equal(100, operacao.ModeloControlador.ComandoAtual!.DoseP1);
    }

    [Fact]
    public async Task Dose_fora_dos_limites_e_recusada_nomeando_os_produtos()
    {
        using var terminal = new TerminalDeTeste();
        var (operacao, dose) = await AbrirDose(terminal);

        // Product 3 also gets -5 but is inactive in this configuration. The warning therefore
        // names only product 2 and uses the single-product text DoseAviso1.
        dose.Produto2.Dose = -5;
        dose.Produto3.Dose = -5;
        await Salvar(dose);
        Assert.Equal(new MensagemExibida(StringsFertil.Produto2 + StringsFertil.DoseAviso1, StringsFertil.Erro, EventLevel.Error), terminal.Mensagens.Exibidas[^1]);

        // With two active products out of range, their names are joined by ", " and followed by
        // the plural text DoseAviso2.
        dose.Produto1.Dose = -1;
        await Salvar(dose);
        Assert.Equal(StringsFertil.Produto1 + ", " + StringsFertil.Produto2 + StringsFertil.DoseAviso2, terminal.Mensagens.Exibidas[^1].Texto);

        // Rejected saves send no command and show no success message, so the two warnings are the
        // only messages.
        Assert.Null(operacao.ModeloControlador.ComandoAtual);
        Assert.Equal(2, terminal.Mensagens.Exibidas.Count);
    }

    /// <summary>
    /// Here the planned map is attached to the controller model after the screen is already open.
    /// The screen picks the change up by itself, and Esperar polls until product 1 shows the map's
    /// numeric column.
    /// </summary>
    [Fact]
    public async Task Produto_com_mapa_planejado_no_trabalho_aplica_a_dose_teorica_do_controlador()
    {
        using var terminal = new TerminalDeTeste();
        terminal.AbrirTrabalho();
        var (operacao, dose) = await AbrirDose(terminal);
        var controlador = operacao.ModeloControlador;
        // Products 2 and 3 get empty shape information, so only product 1 has a map.
        var vazio = new InformacaoShapePoligono();
        var planejamento = new InformacaoComTresShapesPoligono(new InformacaoShapePoligono
        {
            Nome = "Talhão 3 - ureia",
            NomeColuna1 = "DOSE",
            Poligonos = [new ShapePoligono { Poligono = new GeoPolygon2D([new(new ArcDegree(-47.1), new ArcDegree(-22.1)), new(new ArcDegree(-47.0), new ArcDegree(-22.1)), new(new ArcDegree(-47.0), new ArcDegree(-22.0))]), Coluna1 = 150 }],
        }, vazio, vazio);
        // The planning is serialized through the bus for the test device, which is the form
        // InformacaoPlanejamento takes. Assert.True fails the test unless a value came back.
        var serializado = await terminal.Resolver<Bus>().Send(new ObterInformacaoSerializada<InformacaoComTresShapesPoligono>(TerminalDeTeste.Dispositivo, planejamento));
        Assert.True(serializado.TryGetValue(out var informacao, out _));

        // Assigning a new TrabalhoPorAplicacao whose InformacaoPlanejamento holds the map is the
        // change the dose screen reacts to.
        controlador.TrabalhoPorAplicacao = new TrabalhoPorAplicacao(new IdentidadeTrabalhoPorAplicacao(TerminalDeTeste.Trabalho, IdentidadeTipoAplicacao.Fertil))
        {
            InformacaoPlanejamento = informacao
        };
        await TerminalDeTeste.Esperar(() => dose.Produto1.ColumnaSelecionadaMapaProduto == "DOSE");
        // The shape name comes from the Nome of the first shape information, and TemShape turns
        // true.
        Assert.Equal(("Talhão 3 - ureia", true), (dose.Produto1.NomeShape, dose.Produto1.TemShape));

        // The map polygon holds 150, yet the command below carries 140. For a mapped product, the
        // saved dose is the controller's current DoseTeoricaP1. The typed -3 is neither used nor
        // rejected, since the command is still sent.
        controlador.Sensores.DoseTeoricaP1 = 140;
        dose.Produto1.Dose = -3;
        dose.Produto2.Dose = 60;
        await Salvar(dose);

        Assert.Equal(new ComandoDoses(140, 60, 0, false), controlador.ComandoAtual);
    }
}
