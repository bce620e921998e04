// Substituto dos modelos de controlador Fertil do terminal Solribex e das ECUs que eles representam (dosadores
// posicionais/hidráulicos de 1 a 3 produtos, barra Zalrevia, ISOBUS): em vez de falar com o dispositivo, cada modelo
// guarda em memória os valores de sensores, indicadores e parâmetros e recebe os comandos (dose, tanque, pausa).
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Parametros;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro
{
    /// <summary>As doses que o terminal mandou o controlador aplicar.</summary>
    public sealed record ComandoDoses(float DoseP1, float DoseP2, float DoseP3, bool Automatico);

    public abstract class ModeloControladorFertil : ModeloControlador
    {
        private ParametrosFertil parametros;
        private ParametrosFertil parametrosEditaveis;
        private TrabalhoPorAplicacao? trabalhoPorAplicacao;

        private readonly SessaoDoDispositivoCorrente sessaoDoDispositivo;

        /// <param name="sessaoDoDispositivo">A sessão do dispositivo, a mesma para todos os controladores.</param>
        /// <param name="quantidadeProdutos">Quantos produtos (1 a 3) o controlador dosa: só esses têm nome nos parâmetros.</param>
        protected ModeloControladorFertil(SessaoDoDispositivoCorrente sessaoDoDispositivo, int quantidadeProdutos)
        {
            this.sessaoDoDispositivo = sessaoDoDispositivo;
            parametros = CriarParametros(quantidadeProdutos);
            parametrosEditaveis = CriarParametros(quantidadeProdutos);
        }

        public abstract IdentidadeTipoControladorFertil Identidade { get; }

        public SessaoDoDispositivo SessaoDoDispositivo => sessaoDoDispositivo.Sessao;

        public SensoresFertil Sensores { get; } = new();

        public IndicadoresFertil Indicadores { get; } = new();

        /// <summary>Os parâmetros gravados no dispositivo.</summary>
        public ParametrosFertil Parametros
        {
            get => parametros;
            set
            {
                parametros = value;
                ParametrosFertilChanged?.Invoke();
            }
        }

        /// <summary>Os parâmetros que o operador edita.</summary>
        public ParametrosFertil ParametrosEditaveis
        {
            get => parametrosEditaveis;
            set
            {
                parametrosEditaveis = value;
                ParametrosFertilChanged?.Invoke();
            }
        }

        public event Action? ParametrosFertilChanged;

        /// <summary>O trabalho por aplicação em execução (metas e planejamento); nulo enquanto nenhum foi iniciado.</summary>
        public TrabalhoPorAplicacao? TrabalhoPorAplicacao
        {
            get => trabalhoPorAplicacao;
            set
            {
                trabalhoPorAplicacao = value;
                TrabalhoPorAplicacaoAlterado?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler? TrabalhoPorAplicacaoAlterado;

        /// <summary>O último comando de doses recebido; nulo enquanto nenhum foi mandado.</summary>
        public ComandoDoses? ComandoAtual { get; private set; }

        public bool Pausado { get; private set; }

        public void TrocarComando(float doseP1, float doseP2, float doseP3, bool automatico) =>
            ComandoAtual = new ComandoDoses(doseP1, doseP2, doseP3, automatico);

        /// <summary>Grava os níveis de tanque abastecidos; nulo deixa o nível do produto como está.</summary>
        public Task AbastecerTanque(float? nivelTanqueP1, float? nivelTanqueP2, float? nivelTanqueP3)
        {
            if (nivelTanqueP1.HasValue)
                Indicadores.NivelTanqueP1 = nivelTanqueP1;
            if (nivelTanqueP2.HasValue)
                Indicadores.NivelTanqueP2 = nivelTanqueP2;
            if (nivelTanqueP3.HasValue)
                Indicadores.NivelTanqueP3 = nivelTanqueP3;
            return Task.CompletedTask;
        }

        public Task Pausar(bool pausar = true)
        {
            Pausado = pausar;
            return Task.CompletedTask;
        }

        private static ParametrosFertil CriarParametros(int quantidadeProdutos) => new()
        {
            NomeProdutoP1 = StringsFertil.Produto1,
            NomeProdutoP2 = quantidadeProdutos >= 2 ? StringsFertil.Produto2 : null,
            NomeProdutoP3 = quantidadeProdutos >= 3 ? StringsFertil.Produto3 : null
        };
    }

    /// <summary>Pede o modelo do controlador Fertil de um tipo (nulo se o terminal não tem esse controlador).</summary>
    public sealed record ObterModeloControladorFertil(IdentidadeTipoControladorFertil Identidade) : IMensagem<ModeloControladorFertil?>;

    /// <summary>Responde <see cref="ObterModeloControladorFertil"/> com os controladores que o terminal mantém.</summary>
    public sealed class TratadorObterModeloControladorFertil
    {
        public TratadorObterModeloControladorFertil(Bus bus, IEnumerable<ModeloControladorFertil> controladores)
        {
            var todos = controladores.ToArray();
            bus.RegistrarTratador<ObterModeloControladorFertil, ModeloControladorFertil?>(mensagem =>
                Task.FromResult(todos.FirstOrDefault(c => c.Identidade == mensagem.Identidade)));
        }
    }
}

namespace Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Controladores
{
    using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;

    public sealed class ControladorFertilProduto1Posicional(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 1)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Posicional_1_Grupo_1_Pulverizador;
    }

    public sealed class ControladorFertilProduto2Posicional(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 2)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Posicional_2_Grupo_1_Pulverizador;
    }

    public sealed class ControladorFertilProduto3Posicional(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 3)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Posicional_3_Grupo_1_Pulverizador;
    }

    public sealed class ControladorFertilProduto1PosicionalZalrevia(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 1)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Posicional_1_Grupo_30_Secao_Zalrevia;
    }

    public sealed class ControladorFertilProduto1Hidraulico(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 1)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_1_Pulverizador;
    }

    public sealed class ControladorFertilProduto2Hidraulico(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 2)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_2_Pulverizadores;
    }

    public sealed class ControladorFertilProduto3Hidraulico(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 3)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_3_Pulverizadores;
    }

    public sealed class ControladorFertilProduto1HidraulicoZalrevia(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 1)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Hidraulico_1_Grupo_30_Secao_Zalrevia;
    }

    /// <summary>A ECU ISOBUS: dosa até 3 produtos.</summary>
    public sealed class ControladorFertilIsobus(SessaoDoDispositivoCorrente sessaoDoDispositivo) : ModeloControladorFertil(sessaoDoDispositivo, 3)
    {
        public override IdentidadeTipoControladorFertil Identidade => IdentidadeTipoControladorFertil.Fertilizacao8;
    }
}
