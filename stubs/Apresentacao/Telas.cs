// Substituto das telas do terminal Solribex (módulos de eletrônica, controladores e navegação entre menus)
// que este aplicativo empilha; o terminal real as mostra, aqui elas guardam a entrada até serem fechadas.
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica
{
    public sealed class ModeloApresentacaoInformacoesGps : TelaExterna<Void, Void>;

    public sealed class ModeloApresentacaoDeslocamentoLateral : TelaExterna<Void, Void>;
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores
{
    public sealed class ModeloApresentacaoConfiguracaoSecao : TelaExterna<IdentidadeTipoControlador[], Void>;
}

namespace Solribex.Presentation.View.UseCase
{
    /// <summary>Um item do carrossel: tocá-lo roda a sua ação.</summary>
    public sealed class ItemNavegarCarrossel(string nome, Func<Task> acao, string imagem, string? imagemPressionada = null, bool habilitado = true)
    {
        public ItemNavegarCarrossel(string nome, Func<Task> acao, string imagem, bool habilitado)
            : this(nome, acao, imagem, null, habilitado)
        {
        }

        public string Nome { get; } = nome;

        public string Imagem { get; } = imagem;

        public string? ImagemPressionada { get; } = imagemPressionada;

        public ICommand Comando { get; } = new SynchronizedCommand(acao, SynchronizationBehavior.Block, habilitado);
    }

    public sealed class EntradaNavegarCarrossel(string titulo, ItemNavegarCarrossel[] itens)
    {
        public string Titulo { get; } = titulo;

        public ItemNavegarCarrossel[] Itens { get; } = itens;
    }

    public sealed class ModeloApresentacaoNavegarCarrossel : TelaExterna<EntradaNavegarCarrossel, Void>;

    public sealed class EntradaNavegarConfiguracao;

    public sealed class ModeloApresentacaoNavegarConfiguracao : TelaExterna<EntradaNavegarConfiguracao, Void>;

    public sealed class EntradaNavegarRelatorio;

    public sealed class ModeloApresentacaoNavegarRelatorio : TelaExterna<EntradaNavegarRelatorio, Void>;
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos
{
    using Solribex.Presentation.View;
    using Solribex.Presentation.View.UseCase;

    /// <summary>O que o terminal chama de um aplicativo: os seus menus de operação, configuração e relatórios.</summary>
    public abstract class AplicativoFertilizacao
    {
        protected AplicativoFertilizacao(NavigationController navigationController,
            Factory<PresenterBase<ModeloApresentacaoNavegarConfiguracao, EntradaNavegarConfiguracao, Void>> fabricaNavegarConfiguracao,
            Factory<PresenterBase<ModeloApresentacaoNavegarRelatorio, EntradaNavegarRelatorio, Void>> fabricaNavegarRelatorio)
        {
        }

        public abstract Task Navegacao(CancellationToken cancellationToken);

        public abstract Task ConfiguracaoOperacao();

        public abstract Task ConfiguracaoInstalacao();

        public abstract Task ConfiguracaoManutencao();

        public abstract Task RelatorioIndicadores();

        public abstract Task RelatorioMapa();

        public abstract Task RelatorioAlarmes();
    }
}
