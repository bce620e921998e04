// Substituto da base das telas de operação do terminal Solribex: guarda os controladores da tela e dá os comandos
// que os botões comuns da operação ligam (status, seções, corte, contorno, linha de guia, voltar).
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Controladores.ControladorNavegacao.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Cadastro.ModeloAplicacao.DominioCapacidade.Configuracoes;

public abstract class ModeloConfiguracaoBase<TModeloAplicativo> : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;
    private readonly ModeloControlador[] controladores;

    protected ModeloConfiguracaoBase(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
        NavigationController navigationController, IdentidadeConfiguracaoAplicativo identidadeConfiguracaoAplicativo,
        TModeloAplicativo modeloAplicativo, ModeloControlador controlador1, ModeloControlador? controlador2,
        ModeloControlador? controlador3, ModeloControlador? controlador4)
    {
        this.navigationController = navigationController;
        IdentidadeConfiguracaoAplicativo = identidadeConfiguracaoAplicativo;
        ModeloAplicativo = modeloAplicativo;
        controladores = new[] { controlador1, controlador2, controlador3, controlador4 }.OfType<ModeloControlador>().ToArray();

        ComandoAlterarStatus = new SynchronizedCommand(AlterarStatus);
        ComandoAlterarStatusSecao = new SynchronizedCommand(secao => Executar(() => controlador1.AlterarStatusSecao(Convert.ToInt32(secao))));
        ComandoAlterarCorte = new SynchronizedCommand(controlador1.AlterarCorte);
        ComandoAlterarCorteSecao = new SynchronizedCommand(secao => Executar(() => controlador1.AlterarCorteSecao(Convert.ToInt32(secao))));
        ComandoAlterarContorno = new SynchronizedCommand(() =>
        {
            foreach (var navegacao in controladores.OfType<ModeloControladorNavegacao>())
                navegacao.AlterarContorno();
        });
        ComandoAlterarLinha = new SynchronizedCommand(linha => Executar(() =>
        {
            foreach (var navegacao in controladores.OfType<ModeloControladorNavegacao>())
                navegacao.AlterarLinha(Convert.ToInt32(linha));
        }));
        ComandoVoltar = new SynchronizedCommand(() => navigationController.PopAsync(this, Void.Value));
    }

    /// <summary>A configuração do aplicativo que esta tela opera.</summary>
    public IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo { get; }

    public TModeloAplicativo ModeloAplicativo { get; }

    /// <summary>Liga ou desliga todos os controladores da tela juntos.</summary>
    public ICommand ComandoAlterarStatus { get; }

    /// <summary>Liga ou desliga a seção (parâmetro: o número da seção) do primeiro controlador.</summary>
    public ICommand ComandoAlterarStatusSecao { get; }

    public ICommand ComandoAlterarCorte { get; }

    public ICommand ComandoAlterarCorteSecao { get; }

    public ICommand ComandoAlterarContorno { get; }

    /// <summary>Escolhe a linha de guia (parâmetro: o número da linha) dos controladores de navegação.</summary>
    public ICommand ComandoAlterarLinha { get; }

    public ICommand ComandoVoltar { get; }

    private void AlterarStatus()
    {
        var ligar = !controladores[0].Ligado;
        foreach (var controlador in controladores)
            controlador.Ligar(ligar);
    }

    private static Task Executar(Action acao)
    {
        acao();
        return Task.CompletedTask;
    }
}
