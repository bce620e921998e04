/*
 * Builds the screen model that pairs a ControladorFertilProduto1Posicional fertilizer controller
 * with a guide vehicle controller, using the configuration looked up for Padrao_Guia. After the
 * base constructor stores the services, configuration and both controllers, the body creates six
 * commands that forward to the shared ModeloAplicacaoFertilizacaoBasica. It then gives the base
 * class's status, contour and line commands to the guide vehicle controller and sets telemetry and
 * drawing options on both controllers.
 */
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;

public class ModeloApresentacaoConfiguracaoPosicional1PGuia : Cadastro.ModeloConfiguracaoFertilizacao<ControladorFertilProduto1Posicional, ControladorNavegacao.ModeloApresentacao.Cadastro.ModeloControladorNavegacao>, ComandosFertilizacaoBasica
{
    public ModeloApresentacaoConfiguracaoPosicional1PGuia(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController,
        ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, Cadastro.ModeloAplicativoFertilizacao modeloAplicativo, ControladorFertilProduto1Posicional controladorSolido,
        ControladorVeiculoGuia controladorVeiculoGuia)
        : base(bus, messageDialog, synchronizationContext, navigationController, ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.Padrao_Guia), modeloAplicativo, controladorSolido, controladorVeiculoGuia)
    {
        // The lambdas read ModeloControlador at run time, not at construction.
        ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador), SynchronizationBehavior.Block, true);
        ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade), SynchronizationBehavior.Block, true);
        ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador), SynchronizationBehavior.Block, true);
        // Only the first product's dose is read (0 when null); the second and third go as null, so
        // P1 = 25 reaches the task as 25, null, null.
        ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1 ?? 0, null, null), SynchronizationBehavior.Block, true);
        ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador), SynchronizationBehavior.Block, true);
        ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps, SynchronizationBehavior.Block, true);

        // Because the base constructor has already run, these are the base class's commands, and
        // the guide vehicle controller's status and contour actions run through this model.
        controladorVeiculoGuia.ComandoAlterarStatusControlador = ComandoAlterarStatus;
        controladorVeiculoGuia.ComandoAlterarContorno = ComandoAlterarContorno;
        // Without ControlLinhas no line command is wired, and the check keeps the assignment from
        // throwing.
        if (controladorVeiculoGuia.ControlLinhas != null)
            controladorVeiculoGuia.ControlLinhas.ComandoAlterarLinha = ComandoAlterarLinha;

        // The fertilizer controller shows the implement, with continuous telemetry built from 2.
        controladorSolido.Configuracao.TelemetriaContinua = new(2);
        controladorSolido.Configuracao.ShowImplemento = true;

        // The guide vehicle controller gets zero continuous telemetry, and its summary telemetry,
        // implement and polygon edges are switched off.
        controladorVeiculoGuia.Configuracao.TelemetriaContinua = Mathematics.Model.Dimensions.Time.Second.Zero;
        controladorVeiculoGuia.Configuracao.TelemetriaResumida = false;
        controladorVeiculoGuia.Configuracao.ShowImplemento = false;
        controladorVeiculoGuia.Configuracao.ShowArestaPoligono = false;
    }

    /// <summary>
    /// Get-only, so these commands are fixed once the constructor ends.
    /// </summary>
    public System.Windows.Input.ICommand ComandoDose { get; }
    public System.Windows.Input.ICommand ComandoAlarme { get; }
    public System.Windows.Input.ICommand ComandoAbastecerTanque { get; }
    public System.Windows.Input.ICommand ComandoCalibracao { get; }
    public System.Windows.Input.ICommand ComandoSimulacao { get; }
    public System.Windows.Input.ICommand ComandoInformacaoGps { get; }
}
