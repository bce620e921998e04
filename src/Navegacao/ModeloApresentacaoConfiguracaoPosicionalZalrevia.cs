/*
 * Builds the screen model for the single-product positional fertilization setup, which has no
 * vehicle guidance controller. The base class receives this setup's fixed application
 * configuration and the solid-product controller, and null in place of a guidance controller. The
 * constructor builds the same basic fertilization commands as the three-product guided screen,
 * each handing work to the shared basic-application model, and the base class's section, status,
 * cut and back commands are exposed through the interface.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Navegacao
{
    using System.Threading;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Presentation.View;
    using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
    using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Cadastro;
    using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores;
    using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
    using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloFertilizacao.ConfiguracaoAplicativos;
    using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;

    public class ModeloApresentacaoConfiguracaoPosicionalZalrevia : ModeloConfiguracaoFertilizacao<ControladorFertilProduto1PosicionalZalrevia, ModeloControladorNavegacao>, ComandosFertilizacaoBasica
    {
        /// <summary>
        /// Keeps the basic-application model the constructor receives; the command lambdas below
        /// use the constructor parameter itself.
        /// </summary>
        private readonly ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica;
        /// <summary>
        /// Unlike the guided screen, this one gives the base class no guidance controller and
        /// changes no controller display or telemetry settings.
        /// </summary>
        public ModeloApresentacaoConfiguracaoPosicionalZalrevia(
            Bus bus,
            MessageDialog messageDialog,
            SynchronizationContext synchronizationContext,
            NavigationController navigationController,
            ModeloAplicacaoFertilizacaoBasica fertilizacaoBasica,
            ModeloAplicativoFertilizacao modeloAplicativo,
            ControladorFertilProduto1PosicionalZalrevia controladorSolido)
            : base(
                bus,
                messageDialog,
                synchronizationContext,
                navigationController,
                ServicoConfiguracaoAplicativoFertilizacao.ConfiguracaoAplicativo(IdentidadeConfiguracaoAplicativoFertilizacao.ConfiguracaoPosicionalZalrevia),
                modeloAplicativo,
                controladorSolido,
                null)
        {
            // Saved before the commands are built, though the commands do not depend on it.
            this.fertilizacaoBasica = fertilizacaoBasica;
            // Each lambda reads ModeloControlador only when its command runs, so all commands act
            // on whichever controller model the base class holds at that moment.
            ComandoDose = new SynchronizedCommand(() => fertilizacaoBasica.TaskDose(ModeloControlador));
            ComandoAlarme = new SynchronizedCommand(() => fertilizacaoBasica.TaskAlarme(ModeloControlador.Identidade));
            ComandoAbastecerTanque = new SynchronizedCommand(() => fertilizacaoBasica.TaskTanque(ModeloControlador));
            // Reads all three theoretical doses at run time, including P2 and P3, and
            // GetValueOrDefault passes an unset one as its default value.
            ComandoCalibracao = new SynchronizedCommand(() => fertilizacaoBasica.TaskCalibracao(ModeloControlador, ModeloControlador.Sensores.DoseTeoricaP1.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP2.GetValueOrDefault(), ModeloControlador.Sensores.DoseTeoricaP3.GetValueOrDefault()));
            ComandoSimulacao = new SynchronizedCommand(() => fertilizacaoBasica.TaskSimulacao(ModeloControlador));
            // Given as a method group, so the GPS command does not receive the controller model.
            ComandoInformacaoGps = new SynchronizedCommand(fertilizacaoBasica.TaskInformacaoGps);
        }

        public System.Windows.Input.ICommand ComandoDose { get; }
        public System.Windows.Input.ICommand ComandoAlarme { get; }
        public System.Windows.Input.ICommand ComandoAbastecerTanque { get; }
        public System.Windows.Input.ICommand ComandoCalibracao { get; }
        public System.Windows.Input.ICommand ComandoSimulacao { get; }
        public System.Windows.Input.ICommand ComandoInformacaoGps { get; }

        /// <summary>
        /// Explicit interface members, seen only through the interface, each hand back the base
        /// class's own command object.
        /// </summary>
        System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarStatusSecao => base.ComandoAlterarStatusSecao;
        System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarStatus => base.ComandoAlterarStatus;
        System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarCorte => base.ComandoAlterarCorte;
        System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoAlterarCorteSecao => base.ComandoAlterarCorteSecao;
        System.Windows.Input.ICommand ComandosFertilizacaoBasica.ComandoVoltar => base.ComandoVoltar;
    }
}
