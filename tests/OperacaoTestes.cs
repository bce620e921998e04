/*
 * Tests that opening the fertilization app shows the operation screen and controllers that match
 * each stored configuration, and that the screen's commands open their follow-up screens. Each
 * test builds its own TerminalDeTeste, stores a configuration, and starts navigation without
 * awaiting it. It then polls the navigation stack for the screen it expects. Screens that come
 * from a command are closed with PopAsync. The test then awaits the command, so it can check that
 * the controller, which is paused while such a screen is open, is running again.
 */
using Autofac;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class OperacaoTestes
{
    /// <summary>
    /// Each row gives a configuration identity, the screen type and controller type it should
    /// produce, and whether it is guided; a guided row reuses its unguided twin's controller type,
    /// e.g. Posicional_1_Grupo_1_Pulverizador_Guia still expects
    /// ControladorFertilProduto1Posicional.
    /// </summary>
    [Theory]
    [InlineData(Posicional_1_Grupo_1_Pulverizador, typeof(ModeloApresentacaoConfiguracaoPosicional1P), typeof(ControladorFertilProduto1Posicional), false)]
    [InlineData(Hidraulico_1_Grupo_1_Pulverizador, typeof(ModeloApresentacaoConfiguracaoHidraulico1P), typeof(ControladorFertilProduto1Hidraulico), false)]
    [InlineData(Posicional_1_Grupo_1_Pulverizador_Guia, typeof(ModeloApresentacaoConfiguracaoPosicional1PGuia), typeof(ControladorFertilProduto1Posicional), true)]
    [InlineData(Hidraulico_1_Grupo_1_Pulverizador_Guia, typeof(ModeloApresentacaoConfiguracaoHidraulico1PGuia), typeof(ControladorFertilProduto1Hidraulico), true)]
    [InlineData(Posicional_1_Grupo_2_Pulverizadores, typeof(ModeloApresentacaoConfiguracaoPosicional2P), typeof(ControladorFertilProduto2Posicional), false)]
    [InlineData(Hidraulico_1_Grupo_2_Pulverizadores, typeof(ModeloApresentacaoConfiguracaoHidraulico2P), typeof(ControladorFertilProduto2Hidraulico), false)]
    [InlineData(Posicional_1_Grupo_2_Pulverizadores_Guia, typeof(ModeloApresentacaoConfiguracaoPosicional2PGuia), typeof(ControladorFertilProduto2Posicional), true)]
    [InlineData(Hidraulico_1_Grupo_2_Pulverizadores_Guia, typeof(ModeloApresentacaoConfiguracaoHidraulico2PGuia), typeof(ControladorFertilProduto2Hidraulico), true)]
    [InlineData(Posicional_1_Grupo_3_Pulverizadores, typeof(ModeloApresentacaoConfiguracaoPosicional3P), typeof(ControladorFertilProduto3Posicional), false)]
    [InlineData(Hidraulico_1_Grupo_3_Pulverizadores, typeof(ModeloApresentacaoConfiguracaoHidraulico3P), typeof(ControladorFertilProduto3Hidraulico), false)]
    [InlineData(Posicional_1_Grupo_3_Pulverizadores_Guia, typeof(ModeloApresentacaoConfiguracaoPosicional3PGuia), typeof(ControladorFertilProduto3Posicional), true)]
    [InlineData(Hidraulico_1_Grupo_3_Pulverizadores_Guia, typeof(ModeloApresentacaoConfiguracaoHidraulico3PGuia), typeof(ControladorFertilProduto3Hidraulico), true)]
    [InlineData(Posicional_1_Grupo_30_Secao_Zalrevia, typeof(ModeloApresentacaoConfiguracaoPosicionalZalrevia), typeof(ControladorFertilProduto1PosicionalZalrevia), false)]
    [InlineData(Hidraulico_1_Grupo_30_Secao_Zalrevia, typeof(ModeloApresentacaoConfiguracaoHidraulicoZalrevia), typeof(ControladorFertilProduto1HidraulicoZalrevia), false)]
    [InlineData(Posicional_1_Zalrevia_Guia, typeof(ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia), typeof(ControladorFertilProduto1PosicionalZalrevia), true)]
    [InlineData(Hidraulico_1_Zalrevia_Guia, typeof(ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia), typeof(ControladorFertilProduto1HidraulicoZalrevia), true)]
    [InlineData(Posicional_Isobus, typeof(ModeloApresentacaoConfiguracaoIsobus), typeof(ControladorFertilIsobus), false)]
    [InlineData(Posicional_Isobus_Guia, typeof(ModeloApresentacaoConfiguracaoIsobusGuia), typeof(ControladorFertilIsobus), true)]
    public async Task Navegacao_abre_a_tela_de_operacao_da_configuracao_com_os_seus_controladores(
        IdentidadeConfiguracaoAplicativoFertilizacao configuracao, Type tipoTela, Type tipoControlador, bool guiada)
    {
        // A fresh terminal per row keeps container singletons from one configuration out of the
        // next; the using disposes the container at the end.
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(configuracao);

        // The navigation task is discarded rather than awaited; the test instead polls the stack
        // until the screen appears.
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);

        var tela = await TerminalDeTeste.Esperar(() => terminal.Navegacao.Telas.LastOrDefault());
        Assert.IsType(tipoTela, tela);
        // The screen types are unrelated here, so dynamic binds ModeloControlador and
        // ModeloControladorNavegacao by name at run time; renaming either only fails when the test
        // runs.
        dynamic operacao = tela;
        // Assert.Same against a container resolve proves the screen holds the container's shared
        // controller instance, not a copy of its own.
        Assert.Same(terminal.Container.Resolve(tipoControlador), operacao.ModeloControlador);
        if (guiada)
        {
            var guia = terminal.Resolver<ControladorVeiculoGuia>();
            Assert.Same(guia, operacao.ModeloControladorNavegacao);
            // On guided screens the status command the screen exposes must be the very object
            // handed to the guide controller.
            Assert.Same(((ComandosFertilizacaoBasica)tela).ComandoAlterarStatus, guia.ComandoAlterarStatusControlador);
            Assert.Equal(Mathematics.Model.Dimensions.Time.Second.Zero, guia.Configuracao.TelemetriaContinua);
        }
        else
            Assert.Null(operacao.ModeloControladorNavegacao);
    }

    [Fact]
    public async Task Configuracao_nao_guardada_ou_desconhecida_para_a_navegacao()
    {
        using var terminal = new TerminalDeTeste();
        var aplicativo = terminal.Resolver<AplicativoFertilizacao>();

        // With no Configurar call no app is stored, so navigation must throw and show exactly one
        // message.
        await Assert.ThrowsAsync<InvalidOperationException>(() => aplicativo.Navegacao(CancellationToken.None));
        Assert.Equal("Configuração do aplicativo não inicializada.", terminal.Mensagens.Exibidas.Single().Texto);

        // A raw value cast into the enum that navigation is expected to reject; the empty stack
        // shows nothing is pushed before the failure.
        terminal.Configurar((IdentidadeConfiguracaoAplicativoFertilizacao)99);
        await Assert.ThrowsAsync<InvalidOperationException>(() => aplicativo.Navegacao(CancellationToken.None));
        Assert.Empty(terminal.Navegacao.Telas);
    }

    [Fact]
    public async Task Doses_da_tela_comandam_o_controlador()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_3_Pulverizadores);
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);
        var tela = await terminal.EsperarTela<ModeloApresentacaoConfiguracaoPosicional3P>();

        // P2 is left untouched, so the command is expected as ComandoDoses(120, 0, 80, false): 120
        // and 80 go to slots 1 and 3 and slot 2 stays 0.
        tela.DoseProduto1 = 120;
        tela.DoseProduto3 = 80;

        Assert.Equal(new ComandoDoses(120, 0, 80, false), tela.ModeloControlador.ComandoAtual);
    }

    [Fact]
    public async Task Abastecer_tanque_pausa_abastece_os_produtos_marcados_e_retoma()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Hidraulico_1_Grupo_2_Pulverizadores);
        // Resolved before navigation, this is the same instance the screen uses, so the levels 300
        // and 450 set here are what the tank screen reads.
        var controlador = terminal.Resolver<ControladorFertilProduto2Hidraulico>();
        controlador.Indicadores.NivelTanqueP1 = 300;
        controlador.Indicadores.NivelTanqueP2 = 450;
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);
        var tela = await terminal.EsperarTela<ModeloApresentacaoConfiguracaoHidraulico2P>();

        // The command is started but awaited only after the tank screen is popped, since it keeps
        // running while that screen is open.
        var comando = ((SynchronizedCommand)tela.ComandoAbastecerTanque).ExecuteAsync();
        var tanque = await terminal.EsperarTela<ModeloApresentacaoAbastecerTanque>();
        Assert.True(controlador.Pausado);
        Assert.Equal(2, tanque.Entrada.QuantidadeProduto);
        Assert.Equal(controlador.Parametros.NomeProdutoP2, tanque.Entrada.NomeProdutoP2);
        // The level 450 comes from NivelTanqueP2 set above on the controller.
        Assert.Equal((1000f, 10f, 450f), (tanque.Entrada.TanqueP2, tanque.Entrada.AlertaTanqueP2, tanque.Entrada.NivelTanqueP2));

        // Only AbasteceuP2 is marked, while both levels are filled in.
        await terminal.Navegacao.PopAsync(tanque, new SaidaAbastecerTanque { AbasteceuP2 = true, NivelTanqueP1 = 999, NivelTanqueP2 = 900 });
        await comando;

        // P1 stays at 300 even though the output carries 999, because P1 was not marked; P2 takes
        // the new 900.
        Assert.Equal((300f, 900f), (controlador.Indicadores.NivelTanqueP1, controlador.Indicadores.NivelTanqueP2));
        Assert.False(controlador.Pausado);
    }

    [Theory]
    [InlineData(Posicional_1_Grupo_1_Pulverizador, typeof(ModeloApresentacaoTesteRpmMaximoPosicional), typeof(ModeloApresentacaoCalibracaoPosicional), typeof(ModeloApresentacaoTesteVolumePosicional))]
    [InlineData(Hidraulico_1_Grupo_1_Pulverizador, typeof(ModeloApresentacaoTesteRpmMaximoHidraulico), typeof(ModeloApresentacaoCalibracaoHidraulico), typeof(ModeloApresentacaoTesteVolumeHidraulico))]
    public async Task Calibracao_abre_o_carrossel_com_as_telas_do_tipo_de_controlador(
        IdentidadeConfiguracaoAplicativoFertilizacao configuracao, Type rpm, Type calibracao, Type volume)
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(configuracao);
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);
        // The cast exposes the shared command properties, and dynamic reaches the controller,
        // whose property differs per screen type.
        var tela = (ComandosFertilizacaoBasica)await TerminalDeTeste.Esperar(() => terminal.Navegacao.Telas.LastOrDefault());
        var controlador = (ModeloControladorFertil)((dynamic)tela).ModeloControlador;
        // This is set before the carousel opens so the calibration table can be checked to carry
        // 150.
        controlador.Sensores.DoseTeoricaP1 = 150;

        var comando = ((SynchronizedCommand)tela.ComandoCalibracao).ExecuteAsync();
        var carrossel = await terminal.EsperarTela<ModeloApresentacaoNavegarCarrossel>();
        Assert.True(controlador.Pausado);
        // Order matters: item i of the carousel must open esperadas[i].
        Type[] esperadas = [rpm, calibracao, volume, typeof(ModeloApresentacaoTabelaCalibracao)];
        Assert.Equal(esperadas.Length, carrossel.Entrada.Itens.Length);
        for (var i = 0; i < esperadas.Length; i++)
        {
            _ = ((SynchronizedCommand)carrossel.Entrada.Itens[i].Comando).ExecuteAsync();
            // The carousel stays on the stack under the screen it opens, so the search skips it
            // and matches the exact type.
            var item = await TerminalDeTeste.Esperar(() => terminal.Navegacao.Telas.LastOrDefault(t => t != carrossel && t.GetType() == esperadas[i]));
            // The table receives the sensor dose, here 150; every other item receives the
            // controller's identity as its input.
            if (item is ModeloApresentacaoTabelaCalibracao tabela)
                Assert.Equal(150f, tabela.Entrada.DoseTeoricaP1);
            else
                Assert.Equal(controlador.Identidade, ((dynamic)item).Entrada);
        }

        // Closing the carousel with a default output lets the calibration command finish and the
        // controller resume.
        await terminal.Navegacao.PopAsync(carrossel, default);
        await comando;
        Assert.False(controlador.Pausado);
    }

    [Fact]
    public async Task Dose_e_alarme_abrem_as_suas_telas_com_o_controlador()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_1_Grupo_2_Pulverizadores);
        _ = terminal.Resolver<AplicativoFertilizacao>().Navegacao(CancellationToken.None);
        var tela = await terminal.EsperarTela<ModeloApresentacaoConfiguracaoPosicional2P>();

        _ = ((SynchronizedCommand)tela.ComandoDose).ExecuteAsync();
        var dose = await terminal.EsperarTela<ModeloApresentacaoDoseSensores>();
        // The dose screen must share the operation screen's controller instance rather than get a
        // new one.
        Assert.Same(tela.ModeloControlador, dose.ModeloControlador);

        // For the alarm command, the test only checks that the alarm list screen opens.
        _ = ((SynchronizedCommand)tela.ComandoAlarme).ExecuteAsync();
        await terminal.EsperarTela<ModeloApresentacaoListaDeAlarmes>();
    }
}
