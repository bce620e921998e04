/*
 * Builds the operation model for two hydraulic products without vehicle guidance. It passes the
 * fixed configuration INSTANCIA1_TELEMETRIA and a null guidance controller to the base. The
 * constructor wraps the ModeloAplicacaoFertilizacaoBasica tasks as commands, and the explicit
 * ComandosFertilizacaoBasica members forward to the base's commands. Unlike the guided one-product
 * model, it changes no telemetry or display settings on the controller.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;

using System.Threading;
using System.Windows.Input;
using Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Mathematics.Model.Dimensions.Time;
using Presentation.View;

public class ModeloApresentacaoConfiguracaoHidraulico2P : ModeloConfiguracaoFertilizacao<ControladorFertilProduto2Hidraulico, ModeloControladorNavegacao>,
    ComandosFertilizacaoBasica
{
    private readonly ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica;
    /// <summary>
    /// The null last argument means the base is built with no guidance controller.
    /// </summary>
    public ModeloApresentacaoConfiguracaoHidraulico2P(Framework.Aplicacao.Messaging.Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController, ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, ModeloAplicativoFertilizacao modeloAplicativo, ControladorFertilProduto2Hidraulico controladorSolido) :
        base(bus, messageDialog, synchronizationContext, navigationController, ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.INSTANCIA1_TELEMETRIA), modeloAplicativo, controladorSolido, null)
    {
        this.fertilizacaoBasica = fertilizacaoBasica;
        // The lambdas read ModeloControlador each time a command runs, so they follow the base's
        // current controller model.
        ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
        ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
        ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
        // Calibration gets both theoretical doses, and each null becomes 0. For example,
        // DoseTeoricaP1 = 120 with DoseTeoricaP2 null passes (120, 0).
        ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1 ?? 0, ModeloControlador.Sensores.DoseTeoricaP2 ?? 0));
        ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
        // The GPS information task needs no controller, so the method group is used.
        ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);
    }
    /// <summary>
    /// Set only in the constructor.
    /// </summary>
    public ICommand ComandoDose { get; }
    public ICommand ComandoAlarme { get; }
    public ICommand ComandoAbastecerTanque { get; }
    public ICommand ComandoCalibracao { get; }
    public ICommand ComandoSimulacao { get; }
    public ICommand ComandoInformacaoGps { get; }
    /// <summary>
    /// These explicit members return the base's command instances unchanged, and the two cut
    /// commands may be null.
    /// </summary>
    ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao => base.ComandoAlterarStatusSecao;
    ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus => base.ComandoAlterarStatus;
    ICommand ? ComandosFertilizacaoBasica.ComandoAlterarCorte => base.ComandoAlterarCorte;
    ICommand ? ComandosFertilizacaoBasica.ComandoAlterarCorteSecao => base.ComandoAlterarCorteSecao;
    ICommand ComandosFertilizacaoBasica.ComandoVoltar => base.ComandoVoltar;
}
