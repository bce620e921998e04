// Substituto do modelo do controlador de navegação (guia do veículo) do terminal Solribex: guarda o que a tela de
// operação liga nele (comandos dos seus botões, contorno, linha de guia) e as telas de configuração do veículo.
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloNavegacao.TiposControlador;

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro
{
    public abstract class ModeloControladorNavegacao : ModeloControlador
    {
        public abstract IdentidadeTipoControladorNavegacao Identidade { get; }

        /// <summary>O contorno do talhão está sendo gravado.</summary>
        public bool GravandoContorno { get; private set; }

        /// <summary>A linha de guia escolhida; nula enquanto nenhuma foi escolhida.</summary>
        public int? Linha { get; private set; }

        public void AlterarContorno() => GravandoContorno = !GravandoContorno;

        public void AlterarLinha(int linha) => Linha = linha;
    }
}

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Controladores
{
    using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;

    public sealed class ControladorVeiculoGuia : ModeloControladorNavegacao
    {
        public override IdentidadeTipoControladorNavegacao Identidade => IdentidadeTipoControladorNavegacao.Padrao;

        /// <summary>O que o botão de status da guia faz (a tela de operação o define).</summary>
        public ICommand? ComandoAlterarStatusControlador { get; set; }

        public ICommand? ComandoAlterarContorno { get; set; }

        public ModeloControlLinhas? ControlLinhas { get; } = new();
    }

    /// <summary>O controle das linhas de guia do veículo.</summary>
    public sealed class ModeloControlLinhas
    {
        public ICommand? ComandoAlterarLinha { get; set; }
    }
}

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloGuia
{
    public sealed class ModeloApresentacaoConfiguracaoGeralVeiculoGuia : TelaExterna<Void, Void>;
}

namespace Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Configuracoes.ModuloBase
{
    public sealed class ModeloApresentacaoConfiguracaoBarraDeLuzVeiculo : TelaExterna<IdentidadeTipoControladorNavegacao, Void>;
}
