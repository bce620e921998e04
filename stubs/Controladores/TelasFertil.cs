// Substituto das telas do módulo Fertil do terminal Solribex: a base das telas abertas para um tipo de controlador
// (acha o modelo do controlador desse tipo) e as telas de tanque, calibração, testes, simulação e instalação que este
// aplicativo empilha — estas guardam a entrada e ficam abertas até o terminal (a sua view) as fechar.
using System.Globalization;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Cadastro.ModeloAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao
{
    /// <summary>Tela aberta para um tipo de controlador Fertil: ao rodar, acha o modelo desse controlador.</summary>
    public abstract class ModeloApresentacaoControladorFertilIdentidade : ModeloApresentacaoBase<IdentidadeTipoControladorFertil>
    {
        protected ModeloApresentacaoControladorFertilIdentidade(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController)
            : base(bus, messageDialog, synchronizationContext, navigationController)
        {
            ComandoSalvar = new SynchronizedCommand(TaskComandoSalvar);
        }

        /// <summary>O modelo do controlador do tipo recebido; nulo se o terminal não tem esse controlador.</summary>
        public ModeloControladorFertil? ModeloControlador
        {
            get;
            private set
            {
                field = value;
                OnPropertyChanged();
            }
        }

        public ICommand ComandoSalvar { get; }

        protected override async Task OnRunStarting(IdentidadeTipoControladorFertil input) =>
            ModeloControlador = await Bus.Send(new ObterModeloControladorFertil(input)).ConfigureAwait(true);

        /// <summary>Salva o que a tela edita; diz se salvou.</summary>
        protected virtual Task<bool> TaskComandoSalvar() => Task.FromResult(true);
    }

    public sealed record EntradaAbastecerTanque(int QuantidadeProduto,
        string NomeProdutoP1, string NomeProdutoP2, string NomeProdutoP3,
        float TanqueP1, float TanqueP2, float TanqueP3,
        float AlertaTanqueP1, float AlertaTanqueP2, float AlertaTanqueP3,
        float NivelTanqueP1, float NivelTanqueP2, float NivelTanqueP3);

    /// <summary>O que o operador abasteceu: para cada produto, se abasteceu e o nível novo do tanque.</summary>
    public sealed record SaidaAbastecerTanque
    {
        public bool AbasteceuP1 { get; init; }
        public bool AbasteceuP2 { get; init; }
        public bool AbasteceuP3 { get; init; }
        public float NivelTanqueP1 { get; init; }
        public float NivelTanqueP2 { get; init; }
        public float NivelTanqueP3 { get; init; }
    }

    public sealed record EntradaTabelaCalibracao(IdentidadeTipoControladorFertil Identidade, float? VoltasCalibracaoP1,
        float DoseTeoricaP1, float? DoseTeoricaP2, float? DoseTeoricaP3);

    public sealed class ModeloApresentacaoAbastecerTanque : TelaExterna<EntradaAbastecerTanque, SaidaAbastecerTanque>;

    public sealed class ModeloApresentacaoTabelaCalibracao : TelaExterna<EntradaTabelaCalibracao, Void>;

    public sealed class ModeloApresentacaoTesteCalibracao : TelaExterna<ModeloControladorFertil, Void>;

    public sealed class ModeloApresentacaoCalibracaoHidraulico : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoCalibracaoPosicional : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoTesteRpmMaximoPosicional : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoTesteRpmMaximoHidraulico : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoTesteVolumeHidraulico : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoTesteVolumePosicional : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoSimulacaoPosicional : TelaExterna<ModeloControladorFertil, Void>;

    public sealed class ModeloApresentacaoSimulacaoHidraulico : TelaExterna<ModeloControladorFertil, Void>;

    public sealed class ModeloApresentacaoCapacidadeTanque : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoConfiguracaoControlador : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoConfiguracaoMotorHidraulicoAvancado : TelaExterna<IdentidadeTipoControladorFertil, Void>;

    public sealed class ModeloApresentacaoConfiguracaoMotorPosicionalAvancado : TelaExterna<IdentidadeTipoControladorFertil, Void>;
}

namespace Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Base
{
    /// <summary>Uma linha da lista de alarmes: o alarme, a data e a hora em que ocorreu e a sessão de trabalho.</summary>
    public sealed class AlarmData(IdentidadeAlarme identidadeAlarme, DateTime dataHora, bool resumido, IdentidadeSessaoDeTrabalho identidadeSessaoDeTrabalho)
    {
        public string Name { get; } = identidadeAlarme.Nome;

        /// <summary>dd/MM/yyyy.</summary>
        public string Date { get; } = dataHora.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        /// <summary>HH:mm:ss.</summary>
        public string Time { get; } = dataHora.ToString("HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>O alarme é um apontamento resumido.</summary>
        public bool Resumido { get; } = resumido;

        public IdentidadeSessaoDeTrabalho IdentidadeSessaoDeTrabalho { get; } = identidadeSessaoDeTrabalho;
    }
}
