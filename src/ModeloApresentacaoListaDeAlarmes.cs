/*
 * Loads the alarm records of the current device's work for the Fertil application type and shows
 * them to the view five at a time. OnRunStarting fetches full and summarized alarms over the bus
 * into one list, sorted newest first. It then derives a second list holding only the alarms of the
 * current work session and registers bus handlers that prepend alarms arriving later. The report
 * choice, type filter, sort column and page number all lead back to one of the two Load methods,
 * which rebuild PaginacaoAlarmes. Both lists, TiposDeAlarme and the session identity are shared
 * state, and the handlers change them only after switching to the stored synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao.Cadastro;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Eventos;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Eventos;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Mathematics.Model;
using Solribex.Presentation.View;
using Solribex.Threading;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public class ModeloApresentacaoListaDeAlarmes : ModeloApresentacaoControladorFertilIdentidade
{
    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;
    private readonly NavigationController navigationController;

    /// <summary>
    /// Fixed page size: with 12 alarms, TotalPages is ceil(12 / 5) = 3, and page 3 skips 10 items
    /// and shows the last 2.
    /// </summary>
    private readonly int itemsPerPage = 5; 
    private int currentPage = 1; 
    private int totalPages = 1; 
    private bool sortAscending;
    /// <summary>
    /// Last column actually sorted on, compared with the bound value in sortColumnNameSelecionado
    /// to decide whether to flip the direction or start ascending.
    /// </summary>
    private string sortColumnName = string.Empty;
    private string sortColumnNameSelecionado = string.Empty;
    /// <summary>
    /// Null or "---" means no type filter is applied.
    /// </summary>
    private string tipoDeAlarmeFiltradoSelecionado;
    /// <summary>
    /// Holds the bus event registrations of the latest run and is disposed when replaced or when
    /// the model is disposed.
    /// </summary>
    private DisposableContainer disposable;

    /// <summary>
    /// Starts on the current-session report, so the assignment at the end of OnRunStarting counts
    /// as a change and runs OnEscolhaGeralChanged.
    /// </summary>
    private string escolhaGeral = StringsFertil.ApresentacaoRelatorioSessaoAtual;
    /// <summary>
    /// An empty identity means no current session was found, and the session list then stays empty.
    /// </summary>
    private IdentidadeSessaoDeTrabalho identidadeSessaoDeTrabalho = new IdentidadeSessaoDeTrabalho();
    private bool nenhumAlarmeGerado;

    /// <summary>
    /// Every alarm of the work, full and summarized, kept newest first until a column sort reorders
    /// it.
    /// </summary>
    private List<AlarmData> listTodasAlarmes = new List<AlarmData>();
    /// <summary>
    /// Subset of listTodasAlarmes that belongs to identidadeSessaoDeTrabalho.
    /// </summary>
    private List<AlarmData> listaTodosAlarmesAtual = new List<AlarmData>();
    /// <summary>
    /// "---" is the no-filter entry; alarm names are appended as alarms are loaded or arrive, each
    /// name once.
    /// </summary>
    public ObservableCollection<String> TiposDeAlarme { get; } = new ObservableCollection<String> { "---"};

    public ObservableCollection<String> ListaGeral { get; } = new ObservableCollection<String> { 
        StringsFertil.ApresentacaoRelatorioSessaoAtual,
        StringsFertil.ApresentacaoRelatorioGeral };

    public ObservableCollection<AlarmData> PaginacaoAlarmes { get; } = new ObservableCollection<AlarmData>();

    /// <summary>
    /// Set in OnRunStarting and used by ObterAlarmes to find the session applied by this device.
    /// </summary>
    private IdentidadeDispositivo idDispositivo = new IdentidadeDispositivo();

    public ModeloApresentacaoListaDeAlarmes(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController) 
        : base(bus, messageDialog, synchronizationContext, navigationController)
    {
        this.bus = bus;
        this.synchronizationContext = synchronizationContext;
        this.navigationController = navigationController;

        // The commands only change CurrentPage, whose setter reloads the visible page.
        ComandoNextPage = new SynchronizedCommand(() => FuncaoNextPage());
        ComandoPreviousPage = new SynchronizedCommand(() => FuncaoPreviousPage());
        ComandoFirstPage = new SynchronizedCommand(() => FuncaoFirstPage());
        ComandoLastPage = new SynchronizedCommand(() => FuncaoLastPage());
    }
    #region PropriedadesVisiveis
    public ICommand ComandoNextPage
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ComandoNextPage));
        }
    }

    public ICommand ComandoPreviousPage
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ComandoPreviousPage));
        }
    }

    public ICommand ComandoFirstPage
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ComandoFirstPage));
        }
    }

    public ICommand ComandoLastPage
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ComandoLastPage));
        }
    }

    /// <summary>
    /// Changing the page reloads PaginacaoAlarmes from the list chosen by EscolhaGeral before
    /// notifying the view.
    /// </summary>
    public int CurrentPage
    {
        get => currentPage;
        set
        {
            if (currentPage == value) return;
            currentPage = value;
            OnCurrentPageChanged();
            OnPropertyChanged(nameof(CurrentPage));
        }
    }

    /// <summary>
    /// The setter has no equality check, so choosing the same column again still runs
    /// OnSortColumnNameChanged, which flips the sort direction.
    /// </summary>
    [PropertyChanged.DoNotCheckEquality]
    public string SortColumnName
    {
        get => sortColumnNameSelecionado;
        set
        {
            sortColumnNameSelecionado = value;
            OnSortColumnNameChanged();
            OnPropertyChanged(nameof(SortColumnName));
        }
    }

    /// <summary>
    /// Ordinal comparison; a real change reloads the page and then resets CurrentPage to 1.
    /// </summary>
    public string TipoDeAlarmeSelecionado
    {
        get => tipoDeAlarmeFiltradoSelecionado;
        set
        {
            if (string.Equals(tipoDeAlarmeFiltradoSelecionado, value, StringComparison.Ordinal)) return;
            tipoDeAlarmeFiltradoSelecionado = value;
            OnTipoDeAlarmeSelecionadoChanged();
            OnPropertyChanged(nameof(TipoDeAlarmeSelecionado));
        }
    }

    /// <summary>
    /// Written only by the Load methods; it is never below 1, even when there are no alarms.
    /// </summary>
    public int TotalPages
    {
        get => totalPages;
        set
        {
            if (totalPages == value) return;
            totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }

    /// <summary>
    /// Selects which list is paged: general gives every alarm, current session gives the session
    /// subset, and any other value loads nothing.
    /// </summary>
    public string EscolhaGeral
    {
        get => escolhaGeral;
        set
        {
            if (string.Equals(escolhaGeral, value, StringComparison.Ordinal)) return;
            escolhaGeral = value;
            OnEscolhaGeralChanged();
            OnPropertyChanged(nameof(EscolhaGeral));
        }
    }

    /// <summary>
    /// True when the visible page is empty, not only when no alarm exists at all.
    /// </summary>
    public bool NenhumAlarmeGerado
    {
        get => nenhumAlarmeGerado;
        set
        {
            if (nenhumAlarmeGerado == value) return;
            nenhumAlarmeGerado = value;
            OnPropertyChanged(nameof(NenhumAlarmeGerado));
        }
    }
    #endregion

    #region Paginacao
    /// <summary>
    /// Pages listTodasAlarmes, filtered by exact Name when a type is selected. CurrentPage is not
    /// bounded here, so a page beyond the new TotalPages comes out empty.
    /// </summary>
    public void LoadPagedItems()
    {
        if (TipoDeAlarmeSelecionado is null or "---")
        {
            TotalPages = Math.Max(1, (int)Math.Ceiling((double)listTodasAlarmes.Count / itemsPerPage));
            var itensNaPagina = listTodasAlarmes.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
            PaginacaoAlarmes.Clear();
            foreach (var item in itensNaPagina)
            {
                PaginacaoAlarmes.Add(item);
            }
        }
        else
        {
            // The count of the filtered array drives TotalPages, so with 7 alarms of the chosen
            // type there are ceil(7 / 5) = 2 pages.
            var itensFiltradosPorTipo = listTodasAlarmes.Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
            TotalPages = Math.Max(1, (int)Math.Ceiling((double)itensFiltradosPorTipo.Length / itemsPerPage));
            var itensNaPagina = itensFiltradosPorTipo.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
            PaginacaoAlarmes.Clear();
            foreach (var item in itensNaPagina)
            {
                PaginacaoAlarmes.Add(item);
            }
        }

        NenhumAlarmeGerado = PaginacaoAlarmes.Count == 0;
    }

    /// <summary>
    /// Same paging and filter as LoadPagedItems, but over the current-session list.
    /// </summary>
    public void LoadPagedItemsAtual()
    {
        if (TipoDeAlarmeSelecionado is null or "---")
        {
            TotalPages = Math.Max(1, (int)Math.Ceiling((double)listaTodosAlarmesAtual.Count / itemsPerPage));
            var itensNaPagina = listaTodosAlarmesAtual.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
            PaginacaoAlarmes.Clear();
            foreach (var item in itensNaPagina)
            {
                PaginacaoAlarmes.Add(item);
            }
        }
        else
        {
            var itensFiltradosPorTipo = listaTodosAlarmesAtual.Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
            TotalPages = Math.Max(1, (int)Math.Ceiling((double)itensFiltradosPorTipo.Length / itemsPerPage));
            var itensNaPagina = itensFiltradosPorTipo.Skip((CurrentPage - 1) * itemsPerPage).Take(itemsPerPage);
            PaginacaoAlarmes.Clear();
            foreach (var item in itensNaPagina)
            {
                PaginacaoAlarmes.Add(item);
            }
        }

        NenhumAlarmeGerado = PaginacaoAlarmes.Count == 0;
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        disposable?.Dispose();
    }

    /// <summary>
    /// Loading and handler registration happen only when the controller has a work identity;
    /// otherwise an error is shown and the previous handlers stay in place.
    /// </summary>
    protected override async Task OnRunStarting(IdentidadeTipoControladorFertil input)
    {
        await base.OnRunStarting(input);

        NenhumAlarmeGerado = false;

        Requires.NotNull(ModeloControlador, nameof(ModeloControlador));
        if (ModeloControlador!.SessaoDoDispositivo.Comando.IdentidadeTrabalho == null)
        {
            await MessageDialog.ShowAsync(StringsFertil.IdentidadeDoTrabalhoInvalida, StringsFertil.Erro, EventLevel.Error);
            return; 
        }

        idDispositivo = ModeloControlador!.SessaoDoDispositivo.Identidade.IdentidadeDispositivo;

        // Waits until both queries have filled the lists before the first page is built.
        await ObterAlarmes(idDispositivo, ModeloControlador!.SessaoDoDispositivo.Comando.IdentidadeTrabalho!, FabricaIdentidadeTipoAplicacao.Fertil);

        LoadPagedItems();

        // On the first run this is a change, so OnEscolhaGeralChanged loads the general page again
        // and resets CurrentPage to 1; on later runs the value is already general and the setter
        // returns early.
        EscolhaGeral = StringsFertil.ApresentacaoRelatorioGeral;

        // The new registrations are built before the old container is disposed, so only this run's
        // handlers remain attached.
        var container = new DisposableContainer();
        container.Add(bus.RegisterEventHandler<ApontamentoAlarmeAlterado>(FuncaoEventoApontamentoAlarmeAlterada));
        container.Add(bus.RegisterEventHandler<ApontamentoAlarmeResumidoAlterado>(FuncaoEventoApontamentoAlarmeResumidoAlterada));
        
        disposable?.Dispose();
        disposable = container;
    }

    private void OnCurrentPageChanged()
    {
        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
    }

    /// <summary>
    /// Clears both lists and the session before querying, so a rerun does not duplicate alarms.
    /// Each query asks for all items at once, starting at 0 with page size int.MaxValue. Full
    /// alarms are marked false and summarized ones true in the third AlarmData argument. A failed
    /// query shows its warnings and the other query still runs.
    /// </summary>
    private async Task ObterAlarmes(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalho identidadeTrabalho, IdentidadeTipoAplicacao identidadeTipoAplicacao)
    {
        listTodasAlarmes.Clear();
        listaTodosAlarmesAtual.Clear();
        identidadeSessaoDeTrabalho = new IdentidadeSessaoDeTrabalho();

        var comandoObterTodosAlarmes = new ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(identidadeDispositivo, new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao), inicioPagina: 0, tamanhoPagina: int.MaxValue);
        var retornoObterTodosAlarmes = await bus.Send(comandoObterTodosAlarmes);
        if (retornoObterTodosAlarmes.TryGetValue(out var alarmes, out var avisos))
        {
            if (alarmes.Itens.Length > 0)
            {
                foreach (ApontamentoAlarme apontamentoAlarme in alarmes.Itens)
                {
                    listTodasAlarmes.Add(new AlarmData(apontamentoAlarme.Identidade.IdentidadeAlarme, apontamentoAlarme.Identidade.DataHora.ToDateTime(), false, apontamentoAlarme.IdentidadeSessao));//false
                    // [^1] is the alarm just added; its name joins TiposDeAlarme only if not
                    // present yet.
                    if(!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                        TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                }
            }
        }
        else
        {
            await MessageDialog.ShowAsync(avisos.ToString(), StringsFertil.Erro, EventLevel.Error);
        }

        var comandoObterTodosAlarmesResumidos = new ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(identidadeDispositivo, new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao), inicioPagina: 0, tamanhoPagina: int.MaxValue);
        var retornoObterTodosAlarmesResumidos = await bus.Send(comandoObterTodosAlarmesResumidos);
        if (retornoObterTodosAlarmesResumidos.TryGetValue(out var alarmesResumidos, out var avisosResumidos))
        {
            if (alarmesResumidos.Itens.Length > 0)
            {
                foreach (ApontamentoAlarmeResumido apontamentoAlarmeResumido in alarmesResumidos.Itens)
                {
                    listTodasAlarmes.Add(new AlarmData(apontamentoAlarmeResumido.Identidade.IdentidadeAlarme, apontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(), true, apontamentoAlarmeResumido.IdentidadeSessao));//true
                    if (!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                        TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                }
            }
        }
        else
        {
            await MessageDialog.ShowAsync(avisosResumidos.ToString(), StringsFertil.Erro, EventLevel.Error);
        }

        // Sorts by the date and time that ParseDateTime rebuilds from the alarm's Date and Time
        // strings, newest first.
        listTodasAlarmes = listTodasAlarmes.OrderByDescending(ParseDateTime).ToList();

        // The newest alarm whose session was applied by idDispositivo decides which session counts
        // as current; the search stops at the first match.
        for (int i = 0; i < listTodasAlarmes.Count; i++)
        {
            if (listTodasAlarmes[i].IdentidadeSessaoDeTrabalho.IdentidadeDispositivoAplicando.IdentidadeDispositivo == idDispositivo)
            {
                identidadeSessaoDeTrabalho = listTodasAlarmes[i].IdentidadeSessaoDeTrabalho;
                break;
            }
        }

        if (!identidadeSessaoDeTrabalho.IsNull())
        {
            for (int i = 0; i < listTodasAlarmes.Count; i++)
            {
                // Collects every alarm of that session, in the same newest-first order.
                if (listTodasAlarmes[i].IdentidadeSessaoDeTrabalho == identidadeSessaoDeTrabalho)
                {
                    listaTodosAlarmesAtual.Add(listTodasAlarmes[i]);
                }
            }
        }
    }

    /// <summary>
    /// Date is read as day/month/year and Time as hours:minutes:seconds; the parts are passed to
    /// DateTime as year, month, day. Text in another shape makes int.Parse or the array index
    /// throw.
    /// </summary>
    private DateTime ParseDateTime(AlarmData alarm)
    {
        string[] dateParts = alarm.Date.Split('/');
        string[] timeParts = alarm.Time.Split(':');

        return new DateTime(
            int.Parse(dateParts[2]), int.Parse(dateParts[1]), int.Parse(dateParts[0]),
            int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2])
        );
    }



    /// <summary>
    /// Reorders both lists by reflection on the property named SortColumnName, which must be a
    /// public property of AlarmData. It then reloads the visible page without resetting
    /// CurrentPage.
    /// </summary>
    private void SortPaginacaoAlarmes()
    {
        if (string.IsNullOrEmpty(SortColumnName))
            return;

        listTodasAlarmes = sortAscending
            ? listTodasAlarmes.OrderBy(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList()
            : listTodasAlarmes.OrderByDescending(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList();
        listaTodosAlarmesAtual = sortAscending
            ? listaTodosAlarmesAtual.OrderBy(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList()
            : listaTodosAlarmesAtual.OrderByDescending(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList();

        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
    }

    /// <summary>
    /// Ignores alarms of other application types. The new alarm is inserted at index 0 of the
    /// general list whatever the current sort. It goes into the session list only when its session
    /// equals the current one.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeAlterada(ApontamentoAlarmeAlterado notification, CancellationToken cancellationToken)
    {
        if (notification.ApontamentoAlarme.Identidade.IdentidadeDispositivoAplicando.IdentidadeTipoAplicacao != FabricaIdentidadeTipoAplicacao.Fertil)
            return;

        // Moves to the UI context before touching the lists and the observable collections bound
        // to the view.
        await ContextSwitcher.SwitchTo(synchronizationContext);
        listTodasAlarmes.Insert(0, new AlarmData(notification.ApontamentoAlarme.Identidade.IdentidadeAlarme, notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(), false, notification.ApontamentoAlarme.IdentidadeSessao));//false
        if(identidadeSessaoDeTrabalho == notification.ApontamentoAlarme.IdentidadeSessao)
            listaTodosAlarmesAtual.Insert(0, new AlarmData(notification.ApontamentoAlarme.Identidade.IdentidadeAlarme, notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(), false, notification.ApontamentoAlarme.IdentidadeSessao));

        // Index 0 is the alarm just inserted.
        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
    }

    /// <summary>
    /// Same flow as the full-alarm handler, with the summarized flag set to true.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeResumidoAlterada(ApontamentoAlarmeResumidoAlterado notification, CancellationToken cancellationToken)
    {
        if (notification.ApontamentoAlarmeResumido.Identidade.IdentidadeDispositivoAplicando.IdentidadeTipoAplicacao != FabricaIdentidadeTipoAplicacao.Fertil)
            return;

        await ContextSwitcher.SwitchTo(synchronizationContext);
        listTodasAlarmes.Insert(0, new AlarmData(notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme, notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(), true, notification.ApontamentoAlarmeResumido.IdentidadeSessao));//true
        if (identidadeSessaoDeTrabalho == notification.ApontamentoAlarmeResumido.IdentidadeSessao)
            listaTodosAlarmesAtual.Insert(0, new AlarmData(notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme, notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(), true, notification.ApontamentoAlarmeResumido.IdentidadeSessao));

        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
    }

    private void FuncaoNextPage()
    {
        // Stops at TotalPages; the CurrentPage setter performs the reload.
        if (CurrentPage < TotalPages)
        {
            CurrentPage++;
        }
    }
    private void FuncaoPreviousPage()
    {
        if (CurrentPage > 1)
        {
            CurrentPage--;
        }
    }

    private void FuncaoFirstPage()
    {
        CurrentPage = 1;
    }

    private void FuncaoLastPage()
    {
        CurrentPage = TotalPages;
    }

    #region PropertiesChanged
    /// <summary>
    /// Loads with the old page number and then resets to page 1. If the page was already 1, the
    /// setter returns early and that first load is what stays shown.
    /// </summary>
    private void OnEscolhaGeralChanged()
    {
        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();

        CurrentPage = 1;
    }

    private void OnTipoDeAlarmeSelecionadoChanged()
    {
        if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral)
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();

        CurrentPage = 1; 
    }

    /// <summary>
    /// Picking the same column again flips the direction; a new column starts ascending. Picking
    /// the same column twice sorts it ascending, then descending. With an empty column name the
    /// direction still flips, but SortPaginacaoAlarmes returns without sorting.
    /// </summary>
    private void OnSortColumnNameChanged()
    {
        if (sortColumnName == SortColumnName)
        {
            sortAscending = !sortAscending;
            SortPaginacaoAlarmes();
        }
        else
        {
            sortColumnName = SortColumnName;
            sortAscending = true;
            SortPaginacaoAlarmes();
        }
    }

    #endregion
}
