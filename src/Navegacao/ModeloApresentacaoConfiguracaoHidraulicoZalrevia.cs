/*
 * Builds the screen model for single-product Zalrevia hydraulic fertilization. It passes the base
 * class the configuration looked up for FERTILIZACAO_HIDRAULICO_ZALREVIA, the product controller,
 * and null where a guidance controller would go. It then exposes the fertilization actions as
 * commands that forward to the shared ModeloAplicacaoFertilizacaoBasica, with no guidance wiring
 * and no display settings on the controller.
 */
using System.Threading;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao
{
    public class ModeloApresentacaoConfiguracaoHidraulicoZalrevia :
        ModeloConfiguracaoFertilizacao<ControladorFertilProduto1HidraulicoZalrevia, ModeloControladorNavegacao>,
        Base.ComandosFertilizacaoBasica
    {
        #region Construtor

        /// <summary>
        /// Holds the shared fertilization model given to the constructor, while the command lambdas
        /// below capture the constructor parameter itself.
        /// </summary>
        private readonly ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica;

        /// <summary>
        /// The base receives null instead of a ControladorVeiculoGuia, so this model runs without a
        /// guidance controller.
        /// </summary>
        public ModeloApresentacaoConfiguracaoHidraulicoZalrevia(
            Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
            NavigationController navigationController, ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica, ModeloAplicativoFertilizacao modeloAplicativo,
            ControladorFertilProduto1HidraulicoZalrevia controladorSolido)
            : base(bus, messageDialog, synchronizationContext, navigationController, ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.FERTILIZACAO_HIDRAULICO_ZALREVIA), modeloAplicativo, controladorSolido, null)
        {
            this.fertilizacaoBasica = fertilizacaoBasica;

            // ModeloControlador is read each time a command runs, not when the command is created.
            this.ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
            this.ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
            this.ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
            // Calibration sends three theoretical doses, each read from the sensors at execution
            // and defaulted through GetValueOrDefault when unset.
            this.ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP2.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP3.GetValueOrDefault()));
            this.ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
            // The GPS action needs no controller model and is bound as a method group.
            this.ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);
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
