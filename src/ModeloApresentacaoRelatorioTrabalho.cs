/*
 * Backs the Fertil controller's work report screen. When a run starts, it checks that the device
 * session has a work identity, then asks the bus for that work's sessions and for the work itself,
 * and builds two indicator sets from the answers. The current set copies the indicators of the
 * last session returned. The general set adds up totals, times and areas over all sessions and
 * averages the yields. EscolhaGeral then points Indicadores at one of the two sets and recomputes
 * the percentage texts, and each bindable property raises PropertyChanged only when its value
 * really changes.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

/// <summary>
/// Modelo de Apresentação do relatório de trabalho do Controlador do Fertil. Exibe os indicadores da sessão
/// atual ou o consolidado de todas as sessões do trabalho selecionado.
/// </summary>
public partial class ModeloApresentacaoRelatorioTrabalho
        : ModeloApresentacaoControladorFertilIdentidade
{
    /// <summary>
    /// Backing text for TrabalhadoPorcentagem; its setter is private, so only this class writes it.
    /// </summary>
    private string trabalhadoPorcentagem = string.Empty;

    /// <summary>
    /// Consolidated indicators of every session of the work. OnRunStarting replaces it with a
    /// zeroed instance before CarregarGeral accumulates into it, so that order must hold.
    /// </summary>
    private Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil
    indicadoresGeral = new();

    /// <summary>
    /// Indicators of the last session in the returned page, shown when the first ListaGeral entry
    /// is chosen.
    /// </summary>
    private Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil indicadoresAtual = new();

    /// <summary>
    /// The report's choices: the current session or the whole work.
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
        // Replaces the all-zeros field value with a parameterless instance through the private
        // setter, which raises PropertyChanged only if Equals sees a difference.
        Indicadores = new Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil();
    }

    /// <summary>
    /// Obtém o valor do atributo <see cref="TrabalhadoPorcentagem"/>
    /// </summary>
    public string TrabalhadoPorcentagem
    {
        get => trabalhadoPorcentagem;
        private set
        {
            // Ordinal comparison; an equal value returns early, so bindings get no redundant
            // change notice.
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
            // Runs before the change notice, so Indicadores is already switched when listeners of
            // EscolhaGeral react.
            OnEscolhaGeralChanged();
            OnPropertyChanged(nameof(EscolhaGeral));
        }
    }

    private string emTransladoPorcentagem = string.Empty;

    /// <summary>
    /// The share of the time in transit, as text.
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
    /// The share of the idle time, as text.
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
    /// The name of the selected work.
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

    /// <summary>
    /// Starts with every constructor argument at zero; the constructor replaces it right away.
    /// </summary>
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
    /// The indicators shown: those of the current session or of the whole work.
    /// </summary>
    public Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.IndicadoresFertil Indicadores
    {
        get => indicadores;
        private set
        {
            // Uses whatever equality IndicadoresFertil defines; when it reports equality, the
            // assignment and the notice are both skipped.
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
        // Matches on the text of the ListaGeral entries: index 0 shows the current session and
        // index 1 the whole work. Any other text leaves Indicadores as it is but still recomputes
        // the percentages.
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
        // The base run must finish first, since ModeloControlador is read right after and must be
        // non-null or Requires throws.
        await base.OnRunStarting(input);
        Requires.NotNull(ModeloControlador, nameof(ModeloControlador));

        // Without a work identity nothing can be queried. The user sees a critical dialog, the
        // screen goes back, and the indicator fields keep their previous values; the two later
        // failure paths end the same way.
        if (ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho is null)
        {
            await MessageDialog.ShowAsync(StringsFertil.IdentidadeDoTrabalhoInvalida,
                StringsFertil.Erro,
                View.EventLevel.Critical,
                View.MessageDialogResult.Ok);

            await TaskComandoVoltar();

            return;
        }

        // Queries the sessions of this work under the Fertil application type for the session's
        // device. Only the page the query returns is used, so the report covers exactly the items
        // in it.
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

        var consultaSessoes =
                await Bus.Send<Result<Framework.Modelo.Consulta.PaginaResultado
                        <Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados.SessaoDeTrabalho>,
                        Mensagens.ModuloOperacao.SessoesDeTrabalho.AvisosSessaoDeTrabalho>>
                        (obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao);

        // TryGetValue yields either the page or the warning; on failure the warning text is
        // appended to the message shown.
        if (!consultaSessoes.TryGetValue(out var sessoesDeTrabalho,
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

        // The work is fetched only after the session query succeeded, and its name is the only
        // field used.
        var consultaTrabalho = await Bus.Send<Result<Mensagens.ModuloCapacidade.Trabalhos.Dados.Trabalho,
            Mensagens.ModuloCapacidade.Trabalhos.AvisosTrabalho>>(
            new Mensagens.ModuloCapacidade.Trabalhos.ObterTrabalho(
            ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho));

        if (!consultaTrabalho.TryGetValue(out var trabalho, out var avisoObterTrabalho))
        {
            await MessageDialog.ShowAsync(StringsFertil.TrabalhoNaoEncontrado +
                                          avisoObterTrabalho,
                null,
                View.EventLevel.Critical,
                View.MessageDialogResult.Ok);

            await TaskComandoVoltar();

            return;
        }

        NomeDoTrabalhoSelecionado = trabalho.Nome;

        // Both sets are rebuilt at zero on every run, so a second run does not add onto the totals
        // of the first.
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

        // With an empty page, both sets stay at the zeros just built and the report shows zeros.
        if (sessoesDeTrabalho.Itens.Length > 0)
        {
            var sessoes = sessoesDeTrabalho.Itens.ToArray();
            // The last item of the page is taken as the current session; its indicator list is
            // copied in with false as the second argument.
            var ultimaSessao = sessoes.Last();

            indicadoresAtual.SubstituirValores(ultimaSessao.ColecaoValorIndicador.ListaIndicadores, false);

            CarregarGeral(sessoes);
        }

        // Selecting the first entry shows the current session. The setter calls
        // OnEscolhaGeralChanged only when the text differs from the one already chosen, and
        // GerarPorcentagem runs again below in either case.
        EscolhaGeral = ListaGeral[0];
        GerarPorcentagem();
    }

    /// <summary>
    /// Builds the general set from every session. Tank levels take the values of the last session
    /// in the array. Totals, times and areas are summed, with a missing value counted as zero. Each
    /// yield is the mean over only the sessions where it is above zero.
    /// </summary>
    private void CarregarGeral(Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados.SessaoDeTrabalho[] sessoes)
    {
        // Each counter counts only the sessions that had a positive value for its indicator, so
        // the means below ignore empty sessions.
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

        foreach (var sessaoDeTrabalho in sessoes)
        {
            // A fresh instance per session keeps values from one session from carrying into the
            // next.
            var indicadoresSessao =
                    new Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores.
                        IndicadoresFertil();

            indicadoresSessao.SubstituirValores(sessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores,
                false);

            // Overwritten on each pass, so the last session's levels are the ones kept.
            indicadoresGeral.NivelTanqueP1 = indicadoresSessao.NivelTanqueP1;
            indicadoresGeral.NivelTanqueP2 = indicadoresSessao.NivelTanqueP2;
            indicadoresGeral.NivelTanqueP3 = indicadoresSessao.NivelTanqueP3;

            // A null session total adds 0f; for example, session totals 10, null and 5 give 15.
            indicadoresGeral.TotalAplicadoP1 = indicadoresGeral.TotalAplicadoP1 + (indicadoresSessao.TotalAplicadoP1 ?? 0f);
            indicadoresGeral.TotalAplicadoP2 = indicadoresGeral.TotalAplicadoP2 + (indicadoresSessao.TotalAplicadoP2 ?? 0f);
            indicadoresGeral.TotalAplicadoP3 = indicadoresGeral.TotalAplicadoP3 + (indicadoresSessao.TotalAplicadoP3 ?? 0f);

            indicadoresGeral.TempoTranslado = indicadoresGeral.TempoTranslado + (indicadoresSessao.TempoTranslado ?? 0f);
            indicadoresGeral.TempoProdutivo = indicadoresGeral.TempoProdutivo + (indicadoresSessao.TempoProdutivo ?? 0f);
            indicadoresGeral.TempoImprodutivo = indicadoresGeral.TempoImprodutivo + (indicadoresSessao.TempoImprodutivo ?? 0f);
            indicadoresGeral.TempoTrabalhado = indicadoresGeral.TempoTrabalhado + (indicadoresSessao.TempoTrabalhado ?? 0f);

            indicadoresGeral.AreaTrabalhada = indicadoresGeral.AreaTrabalhada + (indicadoresSessao.AreaTrabalhada ?? 0f);
            indicadoresGeral.AreaEstimada = indicadoresGeral.AreaEstimada + (indicadoresSessao.AreaEstimada ?? 0f);

            // A null yield compares false, as does zero, so both are left out of the sum and the
            // count.
            if (indicadoresSessao.RendimentoTrabalhado > 0f)
            {
                rendimentoTrabalho = rendimentoTrabalho + (float) indicadoresSessao.RendimentoTrabalhado;
                quantidadeDeRendimentoTrabalhoValido++;
            }

            if (indicadoresSessao.RendimentoOperacional > 0f)
            {
                rendimentoOperacional = rendimentoOperacional + (float) indicadoresSessao.RendimentoOperacional;
                quantidadeDeRendimentoOperacionalValido++;
            }

            if (indicadoresSessao.RendimentoGerencial > 0f)
            {
                rendimentoGerencial = rendimentoGerencial + (float) indicadoresSessao.RendimentoGerencial;
                quantidadeDeRendimentoGerencialValido++;
            }

            if (indicadoresSessao.RendimentoGlobal > 0f)
            {
                rendimentoGlobal = rendimentoGlobal + (float) indicadoresSessao.RendimentoGlobal;
                quantidadeDeRendimentoGlobalValido++;
            }

            // Only positive areas go into this separate sum, which can replace the plain sum made
            // above.
            if (indicadoresSessao.AreaTrabalhada > 0f)
            {
                areaTrabalhada = areaTrabalhada + (float) indicadoresSessao.AreaTrabalhada;
                quantidadeAreaTrabalhadaValido++;
            }
        }

        // Example: yields 80, null, 0 and 60 give a sum of 140 over 2 sessions, so the mean is 70.
        // With no positive yield, the general value keeps what the zeroed instance held.
        if (rendimentoTrabalho > 0f && quantidadeDeRendimentoTrabalhoValido > 0)
            indicadoresGeral.RendimentoTrabalhado = rendimentoTrabalho / quantidadeDeRendimentoTrabalhoValido;

        if (rendimentoOperacional > 0f && quantidadeDeRendimentoOperacionalValido > 0)
            indicadoresGeral.RendimentoOperacional = rendimentoOperacional / quantidadeDeRendimentoOperacionalValido;

        if (rendimentoGerencial > 0 && quantidadeDeRendimentoGerencialValido > 0)
            indicadoresGeral.RendimentoGerencial = rendimentoGerencial / quantidadeDeRendimentoGerencialValido;

        if (rendimentoGlobal > 0f && quantidadeDeRendimentoGlobalValido > 0)
            indicadoresGeral.RendimentoGlobal = rendimentoGlobal / quantidadeDeRendimentoGlobalValido;

        // When some area is positive, the total summed in the loop is replaced by the sum of the
        // positive areas only. Areas of 4, -1 and 3 give 7 instead of 6. Otherwise the plain sum
        // stays.
        if (areaTrabalhada > 0f && quantidadeAreaTrabalhadaValido > 0)
            indicadoresGeral.AreaTrabalhada = areaTrabalhada;
    }
}
