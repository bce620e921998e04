/*
 * Builds the screen model for hydraulic three-product fertilization with a guidance vehicle. It
 * hands the base class the configuration looked up for FERTILIZACAO_HIDRAULICO_3_PRODUTOS_GUIA
 * along with both controllers. It exposes the fertilization actions as commands that forward to
 * the shared ModeloAplicacaoFertilizacaoBasica, and routes status, contour and line changes from
 * the guidance controller to this model's inherited commands. It then sets telemetry and display
 * options on each controller.
 */
using System.Threading;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao
{
    public class ModeloApresentacaoConfiguracaoHidraulico3PGuia :
        ModeloConfiguracaoFertilizacao<ControladorFertilProduto3Hidraulico, ModeloControladorNavegacao>,
        Base.ComandosFertilizacaoBasica
    {
        #region Construtor

        public ModeloApresentacaoConfiguracaoHidraulico3PGuia(
            Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
            NavigationController navigationController, ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, ModeloAplicativoFertilizacao modeloAplicativo,
            ControladorFertilProduto3Hidraulico controladorSolido, ControladorVeiculoGuia controladorVeiculoGuia)
            : base(bus, messageDialog, synchronizationContext, navigationController, ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.FERTILIZACAO_HIDRAULICO_3_PRODUTOS_GUIA), modeloAplicativo, controladorSolido, controladorVeiculoGuia)
        {
            // Each lambda reads ModeloControlador when the command runs rather than when it is
            // built, so it acts on the controller model the base exposes at that moment.
            this.ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
            this.ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
            this.ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
            // The three theoretical doses are read from the sensors at execution, and any dose
            // without a value is passed as its type's default through GetValueOrDefault.
            this.ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP2.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP3.GetValueOrDefault()));
            this.ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
            // Bound as a method group because the GPS action takes no controller model.
            this.ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);

            // Lets actions raised on the guidance controller run this model's inherited status,
            // contour and line commands.
            controladorVeiculoGuia.ComandoAlterarStatusControlador = ComandoAlterarStatus;
            controladorVeiculoGuia.ComandoAlterarContorno = ComandoAlterarContorno;
            // ControlLinhas may be null, and then no line-change command is attached.
            if (controladorVeiculoGuia.ControlLinhas != null)
                controladorVeiculoGuia.ControlLinhas.ComandoAlterarLinha = ComandoAlterarLinha;

            // The product controller sends continuous telemetry every 2 seconds and draws the
            // implement.
            controladorSolido.Configuracao.TelemetriaContinua = new Second(2f);
            controladorSolido.Configuracao.ShowImplemento = true;

            // The guidance controller gets a zero continuous-telemetry interval and no summary
            // telemetry, and shows neither implement nor polygon edges, leaving the implement
            // display to the product controller.
            controladorVeiculoGuia.Configuracao.TelemetriaContinua = Second.Zero;
            controladorVeiculoGuia.Configuracao.TelemetriaResumida = false;
            controladorVeiculoGuia.Configuracao.ShowImplemento = false;
            controladorVeiculoGuia.Configuracao.ShowArestaPoligono = false;
        }

        #endregion

        #region Comandos

        public ICommand ComandoDose { get; }
        public ICommand ComandoAlarme { get; }
        public ICommand ComandoAbastecerTanque { get; }
        public ICommand ComandoCalibracao { get; }
        public ICommand ComandoSimulacao { get; }
        public ICommand ComandoInformacaoGps { get; }

        #endregion
    }
}
