/*
 * Connects the fertilization application's menu actions to screens by pushing presenters, created
 * from injected factories, onto a navigation controller. Every public override first runs
 * LerConfiguracao, so the model reflects the stored configuration before any identity is read from
 * it. Operation, report and maintenance actions look up the controller whose application type is
 * Fertil and pass its identity to the chosen screen. Installation and maintenance build carousel
 * menus whose items push further screens only when selected. Navegacao instead maps the
 * application configuration identity to one main working screen. The model is the only state
 * shared across calls, and Dispose releases it.
 */
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;

/// <summary>
/// Sealed application entry point that implements the base class's configuration, report and
/// navigation hooks. It owns the model passed in and disposes it in Dispose, while the factories
/// and the navigation controller are only held, not released.
/// </summary>
public sealed class AplicativoFertilizacaoStartup : AplicativoFertilizacao, IDisposable
{
    /// <summary>
    /// Kept here as well as passed to the base, because each override pushes its own screens
    /// through it.
    /// </summary>
    private readonly NavigationController navigationController;
    /// <summary>
    /// Shows the error dialogs raised when reading the configuration fails and when no maintenance
    /// menu matches the controller type.
    /// </summary>
    private readonly MessageDialog messageDialog;

    /// <summary>
    /// Source of the configuration identity, the controller identity list and
    /// DispositivoAplicativo. It is disposed by Dispose, so it must not be shared with an owner
    /// that outlives this instance.
    /// </summary>
    private readonly Cadastro.ModeloAplicativoFertilizacao modeloAplicativoFertilizacao;
    
    /// <summary>
    /// Factories for the main working screens, one per configuration identity handled in Navegacao;
    /// their Void input means they are pushed without an argument.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico1P, Void, Void>> fertilHidraulico1P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico1PGuia, Void, Void>> fertilHidraulico1PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico2P, Void, Void>> fertilHidraulico2P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico2PGuia, Void, Void>> fertilHidraulico2PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico3P, Void, Void>> fertilHidraulico3P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico3PGuia, Void, Void>> fertilHidraulico3PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulicoZalrevia, Void, Void>> fertilHidraulicoZalrevia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia, Void, Void>> fertilHidraulicoZalreviaGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional1P, Void, Void>> fertilPosicional1P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional1PGuia, Void, Void>> fertilPosicional1PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional2P, Void, Void>> fertilPosicional2P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional2PGuia, Void, Void>> fertilPosicional2PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional3P, Void, Void>> fertilPosicional3P;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional3PGuia, Void, Void>> fertilPosicional3PGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicionalZalrevia, Void, Void>> fertilPosicionalZalrevia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia, Void, Void>> fertilPosicionalZalreviaGuia;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoIsobus, Void, Void>> fertilIsobus;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoIsobusGuia, Void, Void>> fertilIsobusGuia;

    /// <summary>
    /// The section screen receives the whole array of controller identities, not only the fertil
    /// one.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao;
    /// <summary>
    /// Shared carousel factory; it is used for the installation menu, the nested GPS menu and the
    /// maintenance menu, with a new presenter created for each push.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoNavegarCarrossel, EntradaNavegarCarrossel, Void>> fabricaNavegacaoCarrossel;
    
    /// <summary>
    /// These screens take the fertil controller identity, obtained by casting the Valor of the
    /// Fertil entry in the model's identity list.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoCapacidadeTanque, IdentidadeTipoControladorFertil, Void>> capacidadeTanque;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoControlador, IdentidadeTipoControladorFertil, Void>> configuracaoControlador;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotorHidraulicoAvancado, IdentidadeTipoControladorFertil, Void>> configuracaoMotorHidraulico;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotorPosicionalAvancado, IdentidadeTipoControladorFertil, Void>> configuracaoMotorPosicional;
    private readonly Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTipoControladorFertil, Void>> fabricaAlarme;
    private readonly Factory<PresenterBase<ModeloApresentacaoMapaTrabalho, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoMapaTrabalho;
    private readonly Factory<PresenterBase<ModeloApresentacaoRelatorioTrabalho, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoRelatorio;
    private readonly Factory<PresenterBase<ModeloApresentacaoDoseTeorica, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoTelaConfiguracaoDoseTeorica;
    /// <summary>
    /// The two GPS screens take no input and are reached only through the nested GPS carousel in
    /// ConfiguracaoInstalacao.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps;
    private readonly Factory<PresenterBase<ModeloApresentacaoDeslocamentoLateral, Void, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;
    /// <summary>
    /// Vehicle settings screen, offered only when a vehicle controller identity is found for the
    /// current configuration.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoGeralVeiculoGuia, Void, Void>> apresentacaoConfiguracaoGeralVeiculoGuia;
    /// <summary>
    /// Light bar screen, keyed by the vehicle controller identity cast to
    /// IdentidadeTipoControladorNavegacao.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, IdentidadeTipoControladorNavegacao, Void>> apresentacaoConfiguracaoBarraDeLuzVeiculo;

    /// <summary>
    /// The configuration and report navigation factories go straight to the base constructor
    /// together with the navigation controller and are not stored here. No argument is checked for
    /// null, so a missing dependency only surfaces when its screen is opened.
    /// </summary>
    public AplicativoFertilizacaoStartup(Cadastro.ModeloAplicativoFertilizacao modeloAplicativoFertilizacao,
                                         MessageDialog messageDialog,
                                         NavigationController navigationController,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico1P, Void, Void>> fertilHidraulico1P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico1PGuia, Void, Void>> fertilHidraulico1PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico2P, Void, Void>> fertilHidraulico2P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico2PGuia, Void, Void>> fertilHidraulico2PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico3P, Void, Void>> fertilHidraulico3P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulico3PGuia, Void, Void>> fertilHidraulico3PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulicoZalrevia, Void, Void>> fertilHidraulicoZalrevia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoHidraulicoZalreviaGuia, Void, Void>> fertilHidraulicoZalreviaGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional1P, Void, Void>> fertilPosicional1P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional1PGuia, Void, Void>> fertilPosicional1PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional2P, Void, Void>> fertilPosicional2P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional2PGuia, Void, Void>> fertilPosicional2PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional3P, Void, Void>> fertilPosicional3P,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicional3PGuia, Void, Void>> fertilPosicional3PGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicionalZalrevia, Void, Void>> fertilPosicionalZalrevia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia, Void, Void>> fertilPosicionalZalreviaGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoIsobus, Void, Void>> fertilIsobus,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoIsobusGuia, Void, Void>> fertilIsobusGuia,
                                         Factory<PresenterBase<ModeloApresentacaoNavegarConfiguracao, EntradaNavegarConfiguracao, Void>> fabricaTaskNavegarConfiguracao,
                                         Factory<PresenterBase<ModeloApresentacaoNavegarRelatorio, EntradaNavegarRelatorio, Void>> fabricaTaskNavegarRelatorio,
                                         Factory<PresenterBase<ModeloApresentacaoNavegarCarrossel, EntradaNavegarCarrossel, Void>>
                                         fabricaNavegacaoCarrossel,
                                         Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, Mensagens.ModuloControlador.TiposControlador.Dados.IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao,
                                         Factory<PresenterBase<ModeloApresentacaoCapacidadeTanque, IdentidadeTipoControladorFertil, Void>> capacidadeTanque,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoControlador, IdentidadeTipoControladorFertil, Void>> configuracaoControlador,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotorHidraulicoAvancado, IdentidadeTipoControladorFertil, Void>> configuracaoMotorHidraulico,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotorPosicionalAvancado, IdentidadeTipoControladorFertil, Void>> configuracaoMotorPosicional,
                                         Factory<PresenterBase<ModeloApresentacaoDoseTeorica, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoTelaConfiguracaoDoseTeorica,
                                         Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTipoControladorFertil, Void>> fabricaAlarme,
                                         Factory<PresenterBase<ModeloApresentacaoMapaTrabalho, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoMapaTrabalho,
                                         Factory<PresenterBase<ModeloApresentacaoRelatorioTrabalho, IdentidadeTipoControladorFertil, Void>> fabricaApresentacaoRelatorio,
                                         Factory<PresenterBase<ModeloApresentacaoDeslocamentoLateral, Void, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoGeralVeiculoGuia, Void, Void>> apresentacaoConfiguracaoGeralVeiculoGuia,
                                         Factory<PresenterBase<ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo, IdentidadeTipoControladorNavegacao, Void>> apresentacaoConfiguracaoBarraDeLuzVeiculo)
        : base(navigationController, fabricaTaskNavegarConfiguracao, fabricaTaskNavegarRelatorio)
    {
        // Fields are only assigned; nothing is read or loaded at construction, and the
        // configuration is first read when an override calls LerConfiguracao.
        this.modeloAplicativoFertilizacao = modeloAplicativoFertilizacao;
        
        this.messageDialog = messageDialog;
        this.navigationController = navigationController;
        
        this.fabricaAlarme = fabricaAlarme;
        this.fabricaApresentacaoMapaTrabalho = fabricaApresentacaoMapaTrabalho;
        this.fabricaApresentacaoRelatorio = fabricaApresentacaoRelatorio;
        this.fabricaNavegacaoCarrossel = fabricaNavegacaoCarrossel;
        this.fabricaApresentacaoConfiguracaoSecao = fabricaApresentacaoConfiguracaoSecao;

        // Main screen factories, one for each case of the switch in Navegacao.
        this.fertilHidraulico1P = fertilHidraulico1P;
        this.fertilHidraulico1PGuia = fertilHidraulico1PGuia;
        this.fertilHidraulico2P = fertilHidraulico2P;
        this.fertilHidraulico2PGuia = fertilHidraulico2PGuia;
        this.fertilHidraulico3P = fertilHidraulico3P;
        this.fertilHidraulico3PGuia = fertilHidraulico3PGuia;
        this.fertilHidraulicoZalrevia = fertilHidraulicoZalrevia;
        this.fertilHidraulicoZalreviaGuia = fertilHidraulicoZalreviaGuia;
        this.fertilPosicional1P = fertilPosicional1P;
        this.fabricaApresentacaoTelaConfiguracaoDoseTeorica = fabricaApresentacaoTelaConfiguracaoDoseTeorica;
        this.fertilPosicional1PGuia = fertilPosicional1PGuia;
        this.fertilPosicional2P = fertilPosicional2P;
        this.fertilPosicional2PGuia = fertilPosicional2PGuia;
        this.fertilPosicional3P = fertilPosicional3P;
        this.fertilPosicional3PGuia = fertilPosicional3PGuia;
        this.fertilPosicionalZalrevia = fertilPosicionalZalrevia;
        this.fertilPosicionalZalreviaGuia = fertilPosicionalZalreviaGuia;
        this.fertilIsobus = fertilIsobus;
        this.fertilIsobusGuia = fertilIsobusGuia;
        
        // Installation screens opened from the carousel built in ConfiguracaoInstalacao.
        this.capacidadeTanque = capacidadeTanque;
        this.configuracaoControlador = configuracaoControlador;

        // Maintenance screens; ConfiguracaoManutencao selects one of the two based on the fertil
        // controller identity.
        this.configuracaoMotorHidraulico = configuracaoMotorHidraulico;
        this.configuracaoMotorPosicional = configuracaoMotorPosicional;

        // GPS and vehicle screens used only by ConfiguracaoInstalacao.
        this.fabricaApresentacaoConfiguracaoInformacoesGps = fabricaApresentacaoConfiguracaoInformacoesGps;
        this.fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps = fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;
        this.apresentacaoConfiguracaoGeralVeiculoGuia = apresentacaoConfiguracaoGeralVeiculoGuia;
        this.apresentacaoConfiguracaoBarraDeLuzVeiculo = apresentacaoConfiguracaoBarraDeLuzVeiculo;
    }

    /// <summary>
    /// Disposes only the model; the injected factories and controllers are left to their owner.
    /// Repeated calls are forwarded to the model as they are.
    /// </summary>
    public void Dispose()
    {
        modeloAplicativoFertilizacao.Dispose();
    }

    /// <summary>
    /// Opens the theoretical dose screen for the current fertil controller.
    /// </summary>
    public override async Task ConfiguracaoOperacao()
    {
        // Reading the configuration first makes the identity list below reflect the current
        // configuration rather than an earlier one.
        await LerConfiguracao().WithSync();
        // First throws InvalidOperationException when no entry has the Fertil application type, so
        // a configuration without a fertil controller ends the action here.
        var fertilId = modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        // Valor is cast to IdentidadeTipoControladorFertil because the dose screen is keyed by
        // that enum.
        await navigationController.PushAsync(fabricaApresentacaoTelaConfiguracaoDoseTeorica.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
    }

    /// <summary>
    /// Builds the installation carousel: sections, tank, control and GPS, plus vehicle and light
    /// bar items when the configuration includes a vehicle controller.
    /// </summary>
    public override async Task ConfiguracaoInstalacao()
    {
        // Must run before fertilId and the identity arrays below are read.
        await LerConfiguracao().WithSync();
        var fertilId = modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        // Controller identities are derived statically from the configuration identity; they are
        // used here only to find the vehicle entry, while the sections item still uses the model's
        // own list.
        var idsControladores = Cadastro.ModeloAplicativoFertilizacao.ObterIdentidadeTipoControladors(modeloAplicativoFertilizacao.IdentidadeConfiguracaoAplicativoFertilizacao);
        // FirstOrDefault yields null when the configuration has no vehicle controller, and that
        // null is what leaves out the vehicle and light bar items.
        var idNavegacao = idsControladores.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Veiculo);

        // The lambdas capture fertilId and the factories but run only when an item is chosen, so
        // each presenter is created at selection time, not while the menu is built.
        var itemsList = new List<ItemNavegarCarrossel>
        {
            new(StringsFertil.TelaSelecaoMenuInstalacaoSecoes,() => navigationController.PushAsync(fabricaApresentacaoConfiguracaoSecao.Create(), modeloAplicativoFertilizacao.IdentidadesTiposControlador.ToArray()),
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/secoes.png",
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/secoesPressed.png"),
            new(StringsFertil.TelaSelecaoMenuInstalacaoTanque,async () =>
                {
                    // Opens tank capacity for the fertil controller found above; a presenter is
                    // created from the factory on each selection.
                    await navigationController.PushAsync(capacidadeTanque.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
                },
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/tanque.png",
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/tanquePressed.png"),
            new(StringsFertil.Controle,async () =>
                {
                    // Opens controller settings with the same fertil identity used by the tank
                    // item.
                    await navigationController.PushAsync(configuracaoControlador.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
                },
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/crosshairs.png",
                "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/crosshairsPressed.png"),
            new("Gps", async () =>
                {
                    // The GPS submenu is built only when the GPS item is chosen, and its two items
                    // give short icon keys instead of resource paths.
                    var items = new[]
                    {
                        new ItemNavegarCarrossel(
                            StringsFertil.TelaSelecaoMenuGpsDeslocamentoHorizontal,
                            () => navigationController.PushAsync(fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps.Create()),
                            "deslocamentoHorizontal"),
                        new(
                            StringsFertil.TelaSelecaoMenuGpsInformacaoAntena,
                            () => navigationController.PushAsync(fabricaApresentacaoConfiguracaoInformacoesGps.Create()),
                            "informacao")
                    };

                    // Pushes a second carousel on top of the installation menu; it reuses the
                    // installation title and holds the two GPS screens.
                    await navigationController.PushAsync(fabricaNavegacaoCarrossel.Create(), new EntradaNavegarCarrossel(StringsFertil.TelaSelecaoMenuInstalacaoTitle, items)).WithSync();
                },
                "gps")
        };

        // The vehicle and light bar items are added only when a vehicle controller was found;
        // other configurations show the four base items.
        if (idNavegacao != null)
        {
            // Inserting at index 0 first matters for the next insert. Starting from [sections,
            // tank, control, GPS], this gives [vehicle, sections, tank, control, GPS], and index 2
            // below then places the light bar between sections and tank. In the opposite order the
            // light bar would land after tank.
            itemsList.Insert(0,
                new ItemNavegarCarrossel(StringsFertil.BotaoNavegacaoConfiguracaoVeiculo, () => navigationController.PushAsync(apresentacaoConfiguracaoGeralVeiculoGuia.Create()),
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/veiculo.png",
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/veiculoPressed.png"));
            // Result: [vehicle, sections, light bar, tank, control, GPS].
            itemsList.Insert(2,
                new ItemNavegarCarrossel(StringsFertil.TelaSelecaoMenuInstalacaoBarraDeLuz,
                    async () =>
                    {
                        // idNavegacao is captured by the lambda; the enclosing null check ensures
                        // it is non-null when this runs.
                        await navigationController.PushAsync(
                            apresentacaoConfiguracaoBarraDeLuzVeiculo.Create(),
                            (IdentidadeTipoControladorNavegacao)idNavegacao.Valor).WithSync();
                    },"avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/barradeluz.png",
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/barradeluzPressed.png"));
        }

        // Pushes the finished menu as an array, so later changes to itemsList do not reach the
        // screen.
        await navigationController.PushAsync(fabricaNavegacaoCarrossel.Create(), new EntradaNavegarCarrossel(StringsFertil.TelaSelecaoMenuInstalacaoTitle, itemsList.ToArray())).WithSync();
    }

    /// <summary>
    /// Offers a one-item maintenance menu for the motor type of the fertil controller, or shows an
    /// error dialog when the type is not listed.
    /// </summary>
    public override async Task ConfiguracaoManutencao()
    {
        await LerConfiguracao().WithSync();
        // The cast is done once here, so the switch and both pushes use the typed enum value.
        var fertilId = (IdentidadeTipoControladorFertil)modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        // Stays null when the identity matches no case, and that null selects the error dialog
        // below.
        ItemNavegarCarrossel[]? itens = null;
        // Only the eight identities listed choose a menu; any other value falls through with itens
        // still null.
        switch (fertilId)
        {
            // Positional controllers, including the Zalrevia positional variant, all lead to the
            // positional motor screen.
            case IdentidadeTipoControladorFertil.Posicional_1_Grupo_1_Pulverizador:
            case IdentidadeTipoControladorFertil.Posicional_2_Grupo_1_Pulverizador:
            case IdentidadeTipoControladorFertil.Posicional_3_Grupo_1_Pulverizador:
            case IdentidadeTipoControladorFertil.Posicional_1_Grupo_30_Secao_Zalrevia:
                itens = [new(StringsFertil.MotorPosicional, async () => { await navigationController.PushAsync(configuracaoMotorPosicional.Create(), fertilId).WithSync(); },
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/motorHidraulico.png",
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/motorHidraulicoPressed.png"),];
                break;
            // Hydraulic controllers, including the Zalrevia hydraulic variant, all lead to the
            // hydraulic motor screen.
            case IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_1_Pulverizador:
            case IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_2_Pulverizadores:
            case IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_3_Pulverizadores:
            case IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_30_Secao_Zalrevia:
                itens = [new(StringsFertil.TelaSelecaoMenuManutencaoConfiguracaoMotor, async () => { await navigationController.PushAsync(configuracaoMotorHidraulico.Create(), fertilId).WithSync(); },
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/motorHidraulico.png",
                    "avares://Solribex.Maquina.Apresentacao.Avalonia/Assets/motorHidraulicoPressed.png")];
                break;
        }

        // With a match the menu is pushed; otherwise only the dialog is shown and nothing is
        // pushed.
        if (itens != null)
        {
            await navigationController.PushAsync(fabricaNavegacaoCarrossel.Create(), new EntradaNavegarCarrossel(StringsFertil.TelaSelecaoMenuManutencaoTitle, itens)).WithSync();
        }
        else await messageDialog.ShowAsync("Motor não implementado", "Erro", EventLevel.Error).WithSync();
    }

    /// <summary>
    /// Opens the work indicators report for the fertil controller; it throws from First like the
    /// other actions when no fertil entry exists.
    /// </summary>
    public override async Task RelatorioIndicadores()
    {
        await LerConfiguracao().WithSync();
        var fertilId = modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        await navigationController.PushAsync(fabricaApresentacaoRelatorio.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
    }

    /// <summary>
    /// Opens the work map for the fertil controller, following the same read, look up and push
    /// steps as the other report actions.
    /// </summary>
    public override async Task RelatorioMapa()
    {
        await LerConfiguracao().WithSync();
        var fertilId = modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        await navigationController.PushAsync(fabricaApresentacaoMapaTrabalho.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
    }

    /// <summary>
    /// Opens the alarm list for the fertil controller, using the same lookup as the other report
    /// actions.
    /// </summary>
    public override async Task RelatorioAlarmes()
    {
        await LerConfiguracao().WithSync();
        var fertilId = modeloAplicativoFertilizacao
            .IdentidadesTiposControlador.First(x => x.IdentidadeTipoAplicacao == FabricaIdentidadeTipoAplicacao.Fertil)
            .Valor;

        await navigationController.PushAsync(fabricaAlarme.Create(), (IdentidadeTipoControladorFertil)fertilId).WithSync();
    }

    /// <summary>
    /// Chooses the main working screen from the configuration identity. Each configuration family
    /// comes in a positional and a hydraulic form, each with and without guidance, plus an ISOBUS
    /// pair.
    /// </summary>
    public override async Task Navegacao(CancellationToken cancellationToken)
    {
        await LerConfiguracao().WithSync();
        // Every case assigns task and the default throws, so the compiler accepts task as assigned
        // before it is awaited.
        Task task;
        switch (modeloAplicativoFertilizacao.IdentidadeConfiguracaoAplicativoFertilizacao)
        {
            // Each case creates a new presenter from its factory and starts the push; the push is
            // awaited only after the switch.
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_1_Pulverizador:
                task = navigationController.PushAsync(fertilPosicional1P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_1_Pulverizador:
                task = navigationController.PushAsync(fertilHidraulico1P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_1_Pulverizador_Guia:
                task = navigationController.PushAsync(fertilPosicional1PGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_1_Pulverizador_Guia:
                task = navigationController.PushAsync(fertilHidraulico1PGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_2_Pulverizadores:
                task = navigationController.PushAsync(fertilPosicional2P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_2_Pulverizadores:
                task = navigationController.PushAsync(fertilHidraulico2P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_2_Pulverizadores_Guia:
                task = navigationController.PushAsync(fertilPosicional2PGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_2_Pulverizadores_Guia:
                task = navigationController.PushAsync(fertilHidraulico2PGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_3_Pulverizadores:
                task = navigationController.PushAsync(fertilPosicional3P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_3_Pulverizadores:
                task = navigationController.PushAsync(fertilHidraulico3P.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_3_Pulverizadores_Guia:
                task = navigationController.PushAsync(fertilPosicional3PGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_3_Pulverizadores_Guia:
                task = navigationController.PushAsync(fertilHidraulico3PGuia.Create());
                break;
            // The Zalrevia 30-section configurations have their own main screens, separate from
            // the one, two and three sprayer groups.
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Grupo_30_Secao_Zalrevia:
                task = navigationController.PushAsync(fertilPosicionalZalrevia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Grupo_30_Secao_Zalrevia:
                task = navigationController.PushAsync(fertilHidraulicoZalrevia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_1_Zalrevia_Guia:
                task = navigationController.PushAsync(fertilPosicionalZalreviaGuia.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Hidraulico_1_Zalrevia_Guia:
                task = navigationController.PushAsync(fertilHidraulicoZalreviaGuia.Create());
                break;
            // The ISOBUS configurations are only positional, with and without guidance.
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_Isobus:
                task = navigationController.PushAsync(fertilIsobus.Create());
                break;
            case IdentidadeConfiguracaoAplicativoFertilizacao.Posicional_Isobus_Guia:
                task = navigationController.PushAsync(fertilIsobusGuia.Create());
                break;
            // An unlisted configuration identity stops navigation with an exception whose message
            // includes that identity.
            default: throw new InvalidOperationException($"Configuração do aplicativo Fertilizacao não suportada: {modeloAplicativoFertilizacao.IdentidadeConfiguracaoAplicativoFertilizacao}.");
        }

        // Waiting after the switch keeps one await for all cases.
        await task.WithSync();
    }

    /// <summary>
    /// Reloads the model's configuration and checks that a device was resolved; every public action
    /// calls it before reading identities from the model.
    /// </summary>
    private async Task LerConfiguracao()
    {
        // A false result does not return early: the dialog is shown and execution goes on to the
        // device check below.
        if (!await modeloAplicativoFertilizacao.LerConfiguracao().WithSync())
            await messageDialog.ShowAsync("Configuração do aplicativo não inicializada.", "Configuração Inválida", EventLevel.Error).WithSync();

        // The check on DispositivoAplicativo runs whether or not the read above succeeded, so it
        // is the step that rejects a model without a device.
        Verify.Operation(modeloAplicativoFertilizacao.DispositivoAplicativo != null, "Configuração do aplicativo não inicializada.");
    }
}
