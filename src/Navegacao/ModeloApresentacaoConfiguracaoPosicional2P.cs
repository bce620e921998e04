/*
 * Builds the presentation model for manual-dose fertilization with a two-product positional
 * controller. It hands the FertilizacaoDoseManual2P application configuration to the generic base,
 * with no guidance vehicle controller. It then creates six commands that delegate to the shared
 * basic-fertilization model. Each command's lambda reads ModeloControlador when it runs, not when
 * it is created, so it acts on whatever controller model the base exposes at that moment. The
 * explicit ComandosFertilizacaoBasica members forward to commands inherited from the base, so
 * callers through the interface and through the base reach the same command objects.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;

public class ModeloApresentacaoConfiguracaoPosicional2P : ModeloConfiguracaoFertilizacao<ControladorFertilProduto2Posicional, ControladorNavegacao.ModeloApresentacao.Cadastro.ModeloControladorNavegacao>, ComandosFertilizacaoBasica
{
    private readonly ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica;

    public ModeloApresentacaoConfiguracaoPosicional2P(Bus bus,
        MessageDialog messageDialog,
        System.Threading.SynchronizationContext synchronizationContext,
        NavigationController navigationController,
        ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica,
        ModeloAplicativoFertilizacao modeloAplicativo,
        ControladorFertilProduto2Posicional controladorSolido) :
        base(bus,
            messageDialog,
            synchronizationContext,
            navigationController,
            ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.FertilizacaoDoseManual2P),
            modeloAplicativo,
            controladorSolido,
            null)
    {
        this.fertilizacaoBasica = fertilizacaoBasica;

        ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
        ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
        ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
        // Calibration passes the two theoretical doses from the controller's sensors, and a
        // missing reading becomes 0 instead of blocking the call. For example, P1 = 120 and P2 =
        // null calls TaskCalibracao with 120 and 0.
        ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(
            ModeloControlador,
            ModeloControlador.Sensores.DoseTeoricaP1 ?? 0,
            ModeloControlador.Sensores.DoseTeoricaP2 ?? 0));
        ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
        // The GPS command binds TaskInformacaoGps as a method group, so unlike the other commands
        // it takes no controller model argument.
        ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);

    }

    public System.Windows.Input.ICommand ComandoDose { get; }

    public System.Windows.Input.ICommand ComandoAlarme { get; }

    public System.Windows.Input.ICommand ComandoAbastecerTanque { get; }

    public System.Windows.Input.ICommand ComandoCalibracao { get; }

    public System.Windows.Input.ICommand ComandoSimulacao { get; }

    public System.Windows.Input.ICommand ComandoInformacaoGps { get; }

    /// <summary>
    /// These explicit interface members return the base class's commands rather than new ones,
    /// keeping one shared instance per action.
    /// </summary>
    System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao => base.ComandoAlterarStatusSecao;

    System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus => base.ComandoAlterarStatus;

    System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarCorte => base.ComandoAlterarCorte;

    System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarCorteSecao => base.ComandoAlterarCorteSecao;

    System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoVoltar => base.ComandoVoltar;

}
