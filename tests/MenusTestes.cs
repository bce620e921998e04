/*
 * Tests the installation and maintenance menus of the fertilization app, which are carousel
 * screens whose items push other screens. Escolher runs an item's command the way the view would
 * and waits for the pushed screen; EntradaDe also pops it and returns the input it was opened
 * with, so each check covers both which screen an item opens and what it received. The
 * configuration set on the terminal decides which items appear.
 */
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos.IdentidadeConfiguracaoAplicativoFertilizacao;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class MenusTestes
{
    /// <summary>Toca o item do carrossel, como a view faria, e devolve a tela que ele empilhou.</summary>
    private static async Task<T> Escolher<T>(TerminalDeTeste terminal, ModeloApresentacaoNavegarCarrossel carrossel, string nome) where T : class
    {
        // The command's task is discarded; the pushed screen is found by polling the top of the
        // navigation stack instead.
        _ = ((SynchronizedCommand)carrossel.Entrada.Itens.Single(i => i.Nome == nome).Comando).ExecuteAsync();
        // The reference check matters when T is itself a carousel, as for the Gps submenu:
        // otherwise the menu already on top would match at once.
        return await TerminalDeTeste.Esperar(() => terminal.Navegacao.Telas[^1] as T is { } tela && !ReferenceEquals(tela, carrossel) ? tela : null);
    }

    private static async Task<TEntrada> EntradaDe<TTela, TEntrada>(TerminalDeTeste terminal, ModeloApresentacaoNavegarCarrossel carrossel, string nome)
        where TTela : TelaExterna<TEntrada, Void>
    {
        var tela = await Escolher<TTela>(terminal, carrossel, nome);
        // Popping with Void returns to the carousel so the next item can be chosen from it.
        await terminal.Navegacao.PopAsync(tela, Void.Value);
        return tela.Entrada;
    }

    private static async Task<ModeloApresentacaoNavegarCarrossel> AbrirInstalacao(TerminalDeTeste terminal, IdentidadeConfiguracaoAplicativoFertilizacao configuracao)
    {
        terminal.Configurar(configuracao);
        _ = terminal.Resolver<AplicativoFertilizacao>().ConfiguracaoInstalacao();
        var carrossel = await terminal.EsperarTela<ModeloApresentacaoNavegarCarrossel>();
        Assert.Equal(StringsFertil.TelaSelecaoMenuInstalacaoTitle, carrossel.Entrada.Titulo);
        return carrossel;
    }

    [Fact]
    public async Task Instalacao_mostra_os_itens_da_configuracao_e_cada_um_abre_a_sua_tela()
    {
        using var terminal = new TerminalDeTeste();
        var semGuia = await AbrirInstalacao(terminal, Posicional_1_Grupo_1_Pulverizador);
        // Without the guide there are four items; the guide configuration adds Veículo and Barra
        // de luz.
        Assert.Equal(["Seções", "Tanque", "Controle", "Gps"], semGuia.Entrada.Itens.Select(i => i.Nome));
        await terminal.Navegacao.PopAsync(semGuia, Void.Value);

        var carrossel = await AbrirInstalacao(terminal, Posicional_1_Grupo_1_Pulverizador_Guia);
        Assert.Equal(["Veículo", "Seções", "Barra de luz", "Tanque", "Controle", "Gps"], carrossel.Entrada.Itens.Select(i => i.Nome));

        await EntradaDe<ModeloApresentacaoConfiguracaoGeralVeiculoGuia, Void>(terminal, carrossel, "Veículo");
        // The sections screen receives both the fertil controller type and the vehicle's default
        // navigation controller type.
        Assert.Equal(
            [new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Fertil, (int)IdentidadeTipoControladorFertil.Posicional_1_Grupo_1_Pulverizador),
             new IdentidadeTipoControlador(IdentidadeTipoAplicacao.Veiculo, (int)IdentidadeTipoControladorNavegacao.Padrao)],
            await EntradaDe<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[]>(terminal, carrossel, "Seções"));
        Assert.Equal(IdentidadeTipoControladorNavegacao.Padrao,
            await EntradaDe<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, IdentidadeTipoControladorNavegacao>(terminal, carrossel, "Barra de luz"));
        Assert.Equal(IdentidadeTipoControladorFertil.Posicional_1_Grupo_1_Pulverizador,
            await EntradaDe<ModeloApresentacaoCapacidadeTanque, IdentidadeTipoControladorFertil>(terminal, carrossel, "Tanque"));
        Assert.Equal(IdentidadeTipoControladorFertil.Posicional_1_Grupo_1_Pulverizador,
            await EntradaDe<ModeloApresentacaoConfiguracaoControlador, IdentidadeTipoControladorFertil>(terminal, carrossel, "Controle"));

        // Gps opens a second carousel, whose two items are then opened and closed in turn.
        var gps = await Escolher<ModeloApresentacaoNavegarCarrossel>(terminal, carrossel, "Gps");
        Assert.Equal([StringsFertil.TelaSelecaoMenuGpsDeslocamentoHorizontal, StringsFertil.TelaSelecaoMenuGpsInformacaoAntena], gps.Entrada.Itens.Select(i => i.Nome));
        await EntradaDe<ModeloApresentacaoDeslocamentoLateral, Void>(terminal, gps, StringsFertil.TelaSelecaoMenuGpsDeslocamentoHorizontal);
        await EntradaDe<ModeloApresentacaoInformacoesGps, Void>(terminal, gps, StringsFertil.TelaSelecaoMenuGpsInformacaoAntena);
    }

    /// <summary>
    /// Each row pairs a configuration with the single maintenance item it shows, the controller
    /// type handed to the motor screen and that screen's type; the two-sprayer configuration hands
    /// over Posicional_2_Grupo_1_Pulverizador.
    /// </summary>
    [Theory]
    [InlineData(Posicional_1_Grupo_2_Pulverizadores, "Motor posicional", IdentidadeTipoControladorFertil.Posicional_2_Grupo_1_Pulverizador, typeof(ModeloApresentacaoConfiguracaoMotorPosicionalAvancado))]
    [InlineData(Hidraulico_1_Zalrevia_Guia, "Motor hidráulico", IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_30_Secao_Zalrevia, typeof(ModeloApresentacaoConfiguracaoMotorHidraulicoAvancado))]
    public async Task Manutencao_abre_o_motor_do_tipo_de_controlador(
        IdentidadeConfiguracaoAplicativoFertilizacao configuracao, string item, IdentidadeTipoControladorFertil tipo, Type tela)
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(configuracao);
        _ = terminal.Resolver<AplicativoFertilizacao>().ConfiguracaoManutencao();
        var carrossel = await terminal.EsperarTela<ModeloApresentacaoNavegarCarrossel>();
        Assert.Equal(StringsFertil.TelaSelecaoMenuManutencaoTitle, carrossel.Entrada.Titulo);
        Assert.Equal(item, carrossel.Entrada.Itens.Single().Nome);

        // Asked for as the shared base type, then checked against the concrete type from the row.
        var motor = await Escolher<TelaExterna<IdentidadeTipoControladorFertil, Void>>(terminal, carrossel, item);
        Assert.IsType(tela, motor);
        Assert.Equal(tipo, motor.Entrada);
    }

    [Fact]
    public async Task Manutencao_sem_motor_para_o_Isobus_avisa()
    {
        using var terminal = new TerminalDeTeste();
        terminal.Configurar(Posicional_Isobus);

        // Awaited directly here: with no motor screen for this configuration the call ends after
        // showing the error, and the navigation stack stays empty.
        await terminal.Resolver<AplicativoFertilizacao>().ConfiguracaoManutencao();

        Assert.Equal(new MensagemExibida("Motor não implementado", "Erro", EventLevel.Error), terminal.Mensagens.Exibidas.Single());
        Assert.Empty(terminal.Navegacao.Telas);
    }
}
