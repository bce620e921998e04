/*
 * Presentation model that ties a ControladorFertilProduto2Hidraulico and a ControladorVeiculoGuia
 * to the base ModeloConfiguracaoFertilizacao, with the base getting the configuration that
 * ServicoConfiguracaoAplicativoFertilizacao returns for Configuracao7. The constructor builds
 * SynchronizedCommand wrappers that delegate to ModeloAplicacaoFertilizacaoBasica. It exposes the
 * inherited status, section, cut and back commands through ComandosFertilizacaoBasica and hands
 * base commands to the guide controller so its controls trigger them. It then sets the telemetry
 * and display options of both controllers. All wiring happens once, in the constructor, and the
 * type keeps no fields of its own.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao
{
    public class ModeloApresentacaoConfiguracaoHidraulico2PGuia : ModeloConfiguracaoFertilizacao<ControladorFertilProduto2Hidraulico,
        ControladorNavegacao.ModeloApresentacao.Cadastro.ModeloControladorNavegacao>, ComandosFertilizacaoBasica
    {
        #region PROPRIEDADES 


        #endregion

        #region COMANDOS
        /// <summary>
        /// The command properties are get-only and assigned once in the constructor, so bindings
        /// see a fixed command for the lifetime of the model.
        /// </summary>
        public ICommand ComandoDose { get; }
        public ICommand ComandoAlarme { get; }
        public ICommand ComandoAbastecerTanque { get; }
        public ICommand ComandoCalibracao { get; }
        public ICommand ComandoSimulacao { get; }
        public ICommand ComandoInformacaoGps { get; }
        /// <summary>
        /// Explicit interface members forward each read to the inherited property, so callers
        /// holding a ComandosFertilizacaoBasica get what the base class exposes rather than
        /// separate commands.
        /// </summary>
        ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao => base.ComandoAlterarStatusSecao;
        ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus => base.ComandoAlterarStatus;
        ICommand ComandosFertilizacaoBasica.ComandoAlterarCorte => base.ComandoAlterarCorte;
        ICommand ComandosFertilizacaoBasica.ComandoAlterarCorteSecao => base.ComandoAlterarCorteSecao;
        ICommand ComandosFertilizacaoBasica.ComandoVoltar => base.ComandoVoltar;
        #endregion
        #region CONSTRUTOR
        public ModeloApresentacaoConfiguracaoHidraulico2PGuia(Bus bus, MessageDialog messageDialog,
            System.Threading.SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, Cadastro.ModeloAplicativoFertilizacao modeloAplicativo,
            ControladorFertilProduto2Hidraulico controladorSolido,
            ControladorVeiculoGuia controladorVeiculoGuia) :
            base(bus,
                messageDialog, synchronizationContext, navigationController,
            ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.Configuracao7), modeloAplicativo,
            controladorSolido, controladorVeiculoGuia)
        {
            // The lambdas read ModeloControlador when the command executes, not when it is built,
            // so they act on whatever controller model the base holds at that moment.
            ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
            ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
            ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
            // GetValueOrDefault turns a null theoretical dose into its type's default instead of
            // throwing, so calibration is still called when a sensor has no P1 or P2 value.
            ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP2.GetValueOrDefault()));
            ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
            ComandoInformacaoGps = new SynchronizedCommand(() => fertilizacaoBasica.TaskInformacaoGps());
            // Assigns the inherited command objects to the guide controller, so actions raised
            // from its own controls run the same status and contour handling as this screen.
            controladorVeiculoGuia.ComandoAlterarStatusControlador = ComandoAlterarStatus;
            controladorVeiculoGuia.ComandoAlterarContorno = ComandoAlterarContorno;
            // ControlLinhas may be null; line switching is wired only when it exists, which avoids
            // a NullReferenceException.
            if (controladorVeiculoGuia.ControlLinhas != null) controladorVeiculoGuia.ControlLinhas.ComandoAlterarLinha = ComandoAlterarLinha;
            // The product controller gets a continuous telemetry interval of two seconds and shows
            // the implement, while the guide controller below gets Second.Zero, no summarised
            // telemetry, and hides the implement and polygon edges.
            controladorSolido.Configuracao.TelemetriaContinua = new Second(2);
            controladorSolido.Configuracao.ShowImplemento = true;
            controladorVeiculoGuia.Configuracao.TelemetriaContinua = Second.Zero;
            controladorVeiculoGuia.Configuracao.TelemetriaResumida = false;
            controladorVeiculoGuia.Configuracao.ShowImplemento = false;
            controladorVeiculoGuia.Configuracao.ShowArestaPoligono = false;
        }
        #endregion
    }
}
