/*
 * View model that combines a guidance vehicle controller with a positional solid-fertiliser
 * controller. The constructor gives the base class a fixed application configuration and exposes
 * basic fertilisation actions as commands that delegate to the shared fertilisation model. It also
 * wires the base class's status, contour and line commands into the guidance controller, and sets
 * how each controller reports telemetry and what it draws.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao;

using System.Threading;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Maquina.Mensagens;
using Solribex.Presentation.View;

public class ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia : ModeloConfiguracaoFertilizacao<ControladorFertilProduto1PosicionalZalrevia, ModeloControladorNavegacao>, ComandosFertilizacaoBasica
{
    public ModeloApresentacaoConfiguracaoPosicionalZalreviaGuia(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController, ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, ModeloAplicativoFertilizacao modeloAplicativo, ControladorFertilProduto1PosicionalZalrevia controladorSolido, ControladorVeiculoGuia controladorVeiculoGuia) :
    base(bus, messageDialog, synchronizationContext, navigationController, ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.AplicativoGuiaPosicional1SerieSolidoSerieManual), modeloAplicativo, controladorSolido, controladorVeiculoGuia)
    {
        // Each lambda reads ModeloControlador when the command runs, not when it is built, so it
        // uses whatever controller model the base class holds at that moment.
        this.ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(this.ModeloControlador));
        this.ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(this.ModeloControlador.Identidade));
        this.ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(this.ModeloControlador));
        // Theoretical doses for products 1 to 3 are passed as 0 when the sensor has no value.
        this.ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(this.ModeloControlador, this.ModeloControlador.Sensores.DoseTeoricaP1 ?? 0, this.ModeloControlador.Sensores.DoseTeoricaP2 ?? 0, this.ModeloControlador.Sensores.DoseTeoricaP3 ?? 0));
        this.ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(this.ModeloControlador));
        this.ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);

        // Lets actions raised from the guidance controller run this view model's commands.
        // ControlLinhas may be null, and then no line command is attached.
        controladorVeiculoGuia.ComandoAlterarStatusControlador = this.ComandoAlterarStatus;
        controladorVeiculoGuia.ComandoAlterarContorno = this.ComandoAlterarContorno;
        if (controladorVeiculoGuia.ControlLinhas != null) controladorVeiculoGuia.ControlLinhas.ComandoAlterarLinha = this.ComandoAlterarLinha;

        // The solid controller reports continuous telemetry every two seconds and draws the
        // implement. The guidance controller below gets zero continuous telemetry, no summary
        // telemetry, and neither implement nor polygon edges drawn.
        controladorSolido.Configuracao.TelemetriaContinua = new Mathematics.Model.Dimensions.Time.Second(2.0f);
        controladorSolido.Configuracao.ShowImplemento = true;
           
        controladorVeiculoGuia.Configuracao.TelemetriaContinua = Mathematics.Model.Dimensions.Time.Second.Zero;
        controladorVeiculoGuia.Configuracao.TelemetriaResumida = false;
        controladorVeiculoGuia.Configuracao.ShowImplemento = false;
        controladorVeiculoGuia.Configuracao.ShowArestaPoligono = false;
    }  

    public ICommand ComandoDose { get; }
    public ICommand ComandoAlarme { get; }
    public ICommand ComandoAbastecerTanque { get; }
    public ICommand ComandoCalibracao { get; }
    public ICommand ComandoSimulacao { get; }
    public ICommand ComandoInformacaoGps { get; }

    /// <summary>
    /// Explicit implementations make the inherited commands reachable by callers that hold this
    /// object as ComandosFertilizacaoBasica.
    /// </summary>
    ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao => ComandoAlterarStatusSecao;   
    ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus => ComandoAlterarStatus;   
    ICommand ComandosFertilizacaoBasica.ComandoAlterarCorte => ComandoAlterarCorte;   
    ICommand ComandosFertilizacaoBasica.ComandoAlterarCorteSecao => ComandoAlterarCorteSecao;   
    ICommand ComandosFertilizacaoBasica.ComandoVoltar => ComandoVoltar;
}
