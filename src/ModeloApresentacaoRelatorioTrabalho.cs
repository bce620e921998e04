namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

/// <summary>
/// Modelo de Apresentação do relatório de trabalho do Controlador do Fertil. Exibe os indicadores da sessão
/// atual ou o consolidado de todas as sessões do trabalho selecionado.
/// </summary>
public partial class ModeloApresentacaoRelatorioTrabalho
        : ModeloApresentacaoControladorFertilIdentidade
{
    private string trabalhadoPorcentagem = string.Empty;

    private Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil
    indicadoresGeral = new();

    private Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil indicadoresAtual = new();

    /// <summary>
    /// Gets a ObservableCollection of string representing the general observable list.
    /// </summary>
    public ObservableCollection<string> ListaGeral { get; } = new ObservableCollection<string>
    {
        StringsFertil.ApresentacaoRelatorioSessaoAtual,
        StringsFertil.ApresentacaoRelatorioGeral
    };

    public ModeloApresentacaoRelatorioTrabalho(
            Framework.Aplicacao.Messaging.Bus bus,
            View.MessageDialog messageDialog,
            View.NavigationController navigationController,
            SynchronizationContext synchronizationContext)
            : base(bus, messageDialog, synchronizationContext, navigationController)
    {
        Indicadores = new Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil();
    }

    /// <summary>
    /// Obtém o valor do atributo <see cref="TrabalhadoPorcentagem"/>
    /// Gets or sets the WorkedPercentage string value.
    /// </summary>
    public string TrabalhadoPorcentagem
    {
        get => trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(trabalhadoPorcentagem,
                value,
                StringComparison.Ordinal))
                return;

            trabalhadoPorcentagem = value;
            OnPropertyChanged(nameof(TrabalhadoPorcentagem));
        }
    }

    private string escolhaGeral = string.Empty;

    /// <summary>
    /// Obtém o valor do atributo <see cref="EscolhaGeral"/>
    /// Gets or sets the GeneralString.
    /// </summary>
    public string EscolhaGeral
    {
        get => escolhaGeral;
        set
        {
            if (string.Equals(escolhaGeral,
                value,
                StringComparison.Ordinal))
                return;

            escolhaGeral = value;
            OnEscolhaGeralChanged();
            OnPropertyChanged(nameof(EscolhaGeral));
        }
    }

    private string emTransladoPorcentagem = string.Empty;

    /// <summary>
    /// Gets or sets the InTransitPercentage string value.
    /// </summary>
    public string EmTransladoPorcentagem
    {
        get => emTransladoPorcentagem;
        private set
        {
            if (string.Equals(emTransladoPorcentagem,
                value,
                StringComparison.Ordinal))
                return;

            emTransladoPorcentagem = value;
            OnPropertyChanged(nameof(EmTransladoPorcentagem));
        }
    }

    private string paradoPorcentagem = string.Empty;

    /// <summary>
    /// Gets or sets the IdlePercentage string value.
    /// </summary>
    public string ParadoPorcentagem
    {
        get => paradoPorcentagem;
        private set
        {
            if (string.Equals(paradoPorcentagem,
                value,
                StringComparison.Ordinal))
                return;

            paradoPorcentagem = value;
            OnPropertyChanged(nameof(ParadoPorcentagem));
        }
    }

    private string nomeDoTrabalhoSelecionado = string.Empty;

    /// <summary>
    /// Gets or sets the SelectedWorkName string value.
    /// </summary>
    public string NomeDoTrabalhoSelecionado
    {
        get => nomeDoTrabalhoSelecionado;
        private set
        {
            if (string.Equals(nomeDoTrabalhoSelecionado,
                value,
                StringComparison.Ordinal))
                return;

            nomeDoTrabalhoSelecionado = value;
            OnPropertyChanged(nameof(NomeDoTrabalhoSelecionado));
        }
    }

    private Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil indicadores = new(
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f,
        0f);

    /// <summary>
    /// Gets or sets the Indicators object value.
    /// </summary>
    public Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil Indicadores
    {
        get => indicadores;
        private set
        {
            if (Equals(indicadores, value)) return;
            indicadores = value;
            OnPropertyChanged(nameof(Indicadores));
        }
    }

    /// <summary>
    /// Called when the value of <see cref="EscolhaGeral"/> changes.
    /// </summary>
    protected void OnEscolhaGeralChanged()
    {
        if (EscolhaGeral == ListaGeral[0])
            Indicadores = indicadoresAtual;

        else if (EscolhaGeral == ListaGeral[1])
            Indicadores = indicadoresGeral;

        GerarPorcentagem();
    }

    /// <summary>
    /// Loads the selected work and its work sessions and builds the current and general indicators.
    /// </summary>
    /// <param name="input">The controller type identity.</param>
    /// <returns>A task that finishes when the report is loaded.</returns>
    protected override async Task OnRunStarting(
            Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.
                TiposControlador.IdentidadeTipoControladorFertil input)
    {
        await base.OnRunStarting(input);
        Requires.NotNull(ModeloControlador, nameof(ModeloControlador));

        if (ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho is null)
        {
            await MessageDialog.ShowAsync(StringsFertil.IdentidadeDoTrabalhoInvalida,
                StringsFertil.Erro,
                View.EventLevel.Critical,
                View.MessageDialogResult.Ok);

            await TaskComandoVoltar();

            return;
        }

        var obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao =
            new Mensagens.ModuloOperacao.SessoesDeTrabalho.ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao
                    (ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                        new
                                Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.
                                Dados.IdentidadeTrabalhoPorAplicacao
                                        (ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho,
                                            Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.
                                            TiposAplicacao.FabricaIdentidadeTipoAplicacao.Fertil),
                        0,
                        100,
                        false);

        var consulta2 =
                await Bus.Send<Result<Framework.Modelo.Consulta.PaginaResultado
                        <Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados.SessaoDeTrabalho>,
                        Mensagens.ModuloOperacao.SessoesDeTrabalho.AvisosSessaoDeTrabalho>>
                        (obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao);

        if (!consulta2.TryGetValue(out var sessoesDeTrabalho,
            out var avisoObterSessoesTrabalhoPorAplicacao))
        {
            await MessageDialog.ShowAsync(StringsFertil.SessoesDeTrabalhoNaoEncontradas +
                                          avisoObterSessoesTrabalhoPorAplicacao,
                null,
                View.EventLevel.Critical,
                View.MessageDialogResult.Ok);

            await TaskComandoVoltar();

            return;
        }

        var consulta3 = await Bus.Send<Result<Mensagens.ModuloCapacidade.Trabalhos.Dados.Trabalho,
            Mensagens.ModuloCapacidade.Trabalhos.AvisosTrabalho>>(
            new Mensagens.ModuloCapacidade.Trabalhos.ObterTrabalho(
            ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho));

        if (!consulta3.TryGetValue(out var trabalho, out var avisoObterTrabalho))
        {
            await MessageDialog.ShowAsync(StringsFertil.TrabalhoNaoEncontrado +
                                          avisoObterTrabalho,
                null,
                View.EventLevel.Critical,
                View.MessageDialogResult.Ok);
            return;
        }

        NomeDoTrabalhoSelecionado = trabalho.Nome;

        indicadoresGeral = new Maquina.Cadastro.ServicoAplicacao.
                DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil(0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f);

        indicadoresAtual = new Maquina.Cadastro.ServicoAplicacao.
                DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil(0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f,
                0f);

        if (sessoesDeTrabalho.Itens.Length > 0)
        {
            var sessaoesDeTrabalho = sessoesDeTrabalho.Itens.ToArray();
            var ultimaSessoes = sessaoesDeTrabalho.Last();

            indicadoresAtual.SubstituirValores(ultimaSessoes.ColecaoValorIndicador.ListaIndicadores, false);

            CarregarGeral(sessaoesDeTrabalho);
        }

        EscolhaGeral = ListaGeral[0];
        GerarPorcentagem();
    }

    private void CarregarGeral(Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados.SessaoDeTrabalho[] sessaoesDeTrabalho)
    {
        int quantidadeDeRendimentoTrabalhoValido = 0;
        int quantidadeDeRendimentoOperacionalValido = 0;
        int quantidadeDeRendimentoGerencialValido = 0;
        int quantidadeDeRendimentoGlobalValido = 0;
        int quantidadeAreaTrabalhadaValido = 0;

        float rendimentoTrabalho = 0;
        float rendimentoOperacional = 0;
        float rendimentoGerencial = 0;
        float rendimentoGlobal = 0;
        float areaTrabalhada = 0;

        foreach (var sessoesDeTrabalhos in sessaoesDeTrabalho)
        {
            var page =
                    new Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.
                        IndicadoresFertil();

            page.SubstituirValores(sessoesDeTrabalhos.ColecaoValorIndicador.ListaIndicadores,
                false);

            indicadoresGeral.NivelTanqueP1 = page.NivelTanqueP1;
            indicadoresGeral.NivelTanqueP2 = page.NivelTanqueP2;
            indicadoresGeral.NivelTanqueP3 = page.NivelTanqueP3;

            indicadoresGeral.TotalAplicadoP1 = indicadoresGeral.TotalAplicadoP1 + (page.TotalAplicadoP1 ?? 0f);
            indicadoresGeral.TotalAplicadoP2 = indicadoresGeral.TotalAplicadoP2 + (page.TotalAplicadoP2 ?? 0f);
            indicadoresGeral.TotalAplicadoP3 = indicadoresGeral.TotalAplicadoP3 + (page.TotalAplicadoP3 ?? 0f);

            indicadoresGeral.TempoTranslado = indicadoresGeral.TempoTranslado + (page.TempoTranslado ?? 0f);
            indicadoresGeral.TempoProdutivo = indicadoresGeral.TempoProdutivo + (page.TempoProdutivo ?? 0f);
            indicadoresGeral.TempoImprodutivo = indicadoresGeral.TempoImprodutivo + (page.TempoImprodutivo ?? 0f);
            indicadoresGeral.TempoTrabalhado = indicadoresGeral.TempoTrabalhado + (page.TempoTrabalhado ?? 0f);

            indicadoresGeral.AreaTrabalhada = indicadoresGeral.AreaTrabalhada + (page.AreaTrabalhada ?? 0f);
            indicadoresGeral.AreaEstimada = indicadoresGeral.AreaEstimada + (page.AreaEstimada ?? 0f);

            if (page.RendimentoTrabalhado > 0f)
            {
                rendimentoTrabalho = rendimentoTrabalho + (float) page.RendimentoTrabalhado;
                quantidadeDeRendimentoTrabalhoValido++;
            }

            if (page.RendimentoOperacional > 0f)
            {
                rendimentoOperacional = rendimentoOperacional + (float) page.RendimentoOperacional;
                quantidadeDeRendimentoOperacionalValido++;
            }

            if (page.RendimentoGerencial > 0f)
            {
                rendimentoGerencial = rendimentoGerencial + (float) page.RendimentoGerencial;
                quantidadeDeRendimentoGerencialValido++;
            }

            if (page.RendimentoGlobal > 0f)
            {
                rendimentoGlobal = rendimentoGlobal + (float) page.RendimentoGlobal;
                quantidadeDeRendimentoGlobalValido++;
            }

            if (page.AreaTrabalhada > 0f)
            {
                areaTrabalhada = areaTrabalhada + (float) page.AreaTrabalhada;
                quantidadeAreaTrabalhadaValido++;
            }
        }

        if (rendimentoTrabalho > 0f && quantidadeDeRendimentoTrabalhoValido > 0)
            indicadoresGeral.RendimentoTrabalhado = rendimentoTrabalho / quantidadeDeRendimentoTrabalhoValido;

        if (rendimentoOperacional > 0f && quantidadeDeRendimentoOperacionalValido > 0)
            indicadoresGeral.RendimentoOperacional = rendimentoOperacional / quantidadeDeRendimentoOperacionalValido;

        if (rendimentoGerencial > 0 && quantidadeDeRendimentoGerencialValido > 0)
            indicadoresGeral.RendimentoGerencial = rendimentoGerencial / quantidadeDeRendimentoGerencialValido;

        if (rendimentoGlobal > 0f && quantidadeDeRendimentoGlobalValido > 0)
            indicadoresGeral.RendimentoGlobal = rendimentoGlobal / quantidadeDeRendimentoGlobalValido;

        if (areaTrabalhada > 0f && quantidadeAreaTrabalhadaValido > 0)
            indicadoresGeral.AreaTrabalhada = areaTrabalhada;
    }
}
