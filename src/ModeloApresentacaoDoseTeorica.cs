/*
 * Lets the user edit the theoretical dose of up to three products for a fertilizer controller,
 * either as a fixed rate or from an imported polygon shapefile, and saves the result to the job
 * for the current application. OnRunStarting sets product names, turns on products 2 and 3
 * according to the controller type, and starts CarregarTrabalhoPorAplicacao in the background.
 * That loader fills doses, limits and shapes from the stored sensor and indicator targets, sending
 * every UI change through SynchronizationContext.Send. The import, remove and map-navigation
 * commands each take "1", "2" or "3" to pick a product. TaskComandoSalvar validates the doses,
 * serializes the shapes, writes the targets back and sends AlterarTrabalhoPorAplicacao, relying on
 * the trabalhoPorAplicacao, metasFertil and metasFertilIndicador fields filled by the loader.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public class ModeloApresentacaoDoseTeorica : ModeloApresentacaoControladorFertilIdentidade
{
    /// <summary>
    /// Builds the screen that returns the selected shapefile column (a nullable string); used only
    /// when a product has a raw shapefile but no saved polygon info.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoMapaShape, ConfiguracaoProdutoDoses[], string?>> fabricaApresentacaoMapaShape;
    /// <summary>
    /// Builds the dose map screen for a product whose polygon info came from the saved plan; that
    /// screen returns no value.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoMapaDoseTeorica, ConfiguracaoProdutoDoses[], Void>> fabricaApresentacaoMapaDoseTeorica;
    private IdentidadeTipoControladorFertil identidadeTipoControladorFertil;
    private OpenShapeFileDialog openShapeFileDialog;
    /// <summary>
    /// Starts empty so a save still has target objects to fill if the background load has not
    /// replaced them; the loader swaps in the targets read from the job.
    /// </summary>
    private MetasSensorFertil metasFertil = new();
    private MetasIndicadorFertil metasFertilIndicador = new();
    /// <summary>
    /// Stays null until CarregarTrabalhoPorAplicacao gets or creates the job; while null, a save
    /// skips every persistence step and only reports local success.
    /// </summary>
    private TrabalhoPorAplicacao? trabalhoPorAplicacao;

    /// <summary>
    /// The product labels set here are defaults shown until OnRunStarting replaces them with the
    /// names in the controller parameters.
    /// </summary>
    public ModeloApresentacaoDoseTeorica(Framework.Aplicacao.Messaging.Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, Factory<PresenterBase<ModeloApresentacaoMapaShape, ConfiguracaoProdutoDoses[], string?>> fabricaApresentacaoMapaShape, Factory<PresenterBase<ModeloApresentacaoMapaDoseTeorica, ConfiguracaoProdutoDoses[], Void>> fabricaApresentacaoMapaDoseTeorica, NavigationController navigationController, OpenShapeFileDialog openShapeFileDialog) : base(bus, messageDialog, synchronizationContext, navigationController)
    {
        this.fabricaApresentacaoMapaShape = fabricaApresentacaoMapaShape;
        this.fabricaApresentacaoMapaDoseTeorica = fabricaApresentacaoMapaDoseTeorica;
        this.openShapeFileDialog = openShapeFileDialog;

        Produto1.NomeDoProduto = StringsFertil.Produto1;
        Produto2.NomeDoProduto = StringsFertil.Produto2;
        Produto3.NomeDoProduto = StringsFertil.Produto3;

        // The three commands are built to be disabled while running, so a second tap cannot start
        // another import, removal or navigation before the first finishes.
        ComandoImportarMapaProduto = new SynchronizedCommand(FuncaoComandoImportarMapaProduto, SynchronizationBehavior.DisableWhileExecuting, true);
        ComandoRemoverMapaProduto = new SynchronizedCommand(FuncaoComandoRemoverMapaProduto, SynchronizationBehavior.DisableWhileExecuting, true);
        ComandoNavegarMapa = new SynchronizedCommand(FuncaoNavegarMapa, SynchronizationBehavior.DisableWhileExecuting, true);
    }

    public ConfiguracaoProdutoDoses Produto1 { get; } = new ConfiguracaoProdutoDoses();
    public ConfiguracaoProdutoDoses Produto2 { get; } = new ConfiguracaoProdutoDoses();
    public ConfiguracaoProdutoDoses Produto3 { get; } = new ConfiguracaoProdutoDoses();

    /// <summary>
    /// Raises PropertyChanged only when the new command differs by Equals from the current one.
    /// </summary>
    public ICommand? ShowPopupSalvar
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(ShowPopupSalvar));
        }
    }

    public ICommand ComandoImportarMapaProduto { get; }
    public ICommand ComandoRemoverMapaProduto { get; }
    public ICommand ComandoNavegarMapa { get; }

    /// <summary>
    /// Set to true when loading or saving starts and back to false on every exit path, including
    /// before each error or success dialog.
    /// </summary>
    public bool BordeTravarShown
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(BordeTravarShown));
        }
    }

    /// <summary>
    /// Only OnRunStarting sets this, based on the controller type; it decides whether product 2 is
    /// validated on save.
    /// </summary>
    public bool Produto2Ativo
    {
        get;
        
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Produto2Ativo));
        }
    }

    public bool Produto3Ativo
    {
        get;
        
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Produto3Ativo));
        }
    }


    /// <summary>
    /// The base run must finish first so ModeloControlador is available for the checks below.
    /// </summary>
    protected async override Task OnRunStarting(IdentidadeTipoControladorFertil input)
    {
        await base.OnRunStarting(input).WithSync();

        BordeTravarShown = true;

        this.identidadeTipoControladorFertil = input;
        Requires.NotNull(ModeloControlador, nameof(ModeloControlador));

        // Without a job identity the loader cannot build the job key, so the method stops here:
        // the loader is never started and the product names keep their defaults.
        if (ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho == null)
        {
            BordeTravarShown = false;
            await MessageDialog.ShowAsync(StringsFertil.IdentidadeDoTrabalhoInvalida, StringsFertil.Erro, EventLevel.Alert, MessageDialogResult.OK).WithSync();
            return;
        }

        // Each name falls back to the default label when the controller parameter is null.
        Produto1.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP1 ?? StringsFertil.Produto1;
        Produto2.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP2 ?? StringsFertil.Produto2;
        Produto3.NomeDoProduto = ModeloControlador.Parametros.NomeProdutoP3 ?? StringsFertil.Produto3;

        // Pulverizador and Microerosoria enable two products; Autopropelido and the GPS sprayer
        // types enable three; Aviao and both Distribuidor types leave only product 1.
        switch (identidadeTipoControladorFertil)
        {
            case IdentidadeTipoControladorFertil.Pulverizador:
            case IdentidadeTipoControladorFertil.Microerosoria:
                Produto2Ativo = true;
                break;
            case IdentidadeTipoControladorFertil.Autopropelido:
            case IdentidadeTipoControladorFertil.GPS_Pulverizador:
            case IdentidadeTipoControladorFertil.GPS_Microessorizador:
                Produto2Ativo = true;
                Produto3Ativo = true;
                break;
            case IdentidadeTipoControladorFertil.Aviao:
                break;
            case IdentidadeTipoControladorFertil.Distribuidor:
                break;
            case IdentidadeTipoControladorFertil.GPS_Distribuidor:
                break;
        }

        // The load is started without being awaited, so this method returns while the job is still
        // loading; the loader lowers BordeTravarShown when it ends.
        Task.Run(() => CarregarTrabalhoPorAplicacao());

        // This snapshot happens before the load finishes; the loader takes a new one once the
        // stored doses arrive.
        Produto1.DoseAnterior = Produto1.Dose;
        Produto2.DoseAnterior = Produto2.Dose;
        Produto3.DoseAnterior = Produto3.Dose;
    }

    /// <summary>
    /// Returns false when validation or a bus call fails, and true after the success dialog.
    /// Nothing is persisted when no job was loaded.
    /// </summary>
    protected async override Task<bool> TaskComandoSalvar()
    {
        BordeTravarShown = true;

        // Collects the names of products whose fixed dose is outside their limits. A product with
        // a shape is never checked, and a maximum of 0 means there is no upper limit. Example:
        // minimum 50, maximum 0, dose 300 passes; dose 30 fails.
        var produtosAtivos = string.Empty;
        var index = 0;
        // Product 1 is checked whether or not it is active, while products 2 and 3 are checked
        // only when active.
        if (!Produto1.TemShape && (Produto1.Dose < Produto1.MinimaProduto || ((Produto1.MaximaProduto != 0) && Produto1.Dose > Produto1.MaximaProduto)))
        {
            produtosAtivos = produtosAtivos + Produto1.NomeDoProduto;
            index+=1;
        }
        if (Produto2Ativo && !Produto2.TemShape && (Produto2.Dose < Produto2.MinimaProduto || ((Produto2.MaximaProduto != 0) && Produto2.Dose > Produto2.MaximaProduto)))
        {
            // A comma goes in only when a name is already listed, giving "A, B, C".
            if (index >= 1)
            {
                produtosAtivos = produtosAtivos + ", ";
            }
            produtosAtivos = produtosAtivos + Produto2.NomeDoProduto;
            index += 1;
        }
        if (Produto3Ativo && !Produto3.TemShape && (Produto3.Dose < Produto3.MinimaProduto || ((Produto3.MaximaProduto != 0) && Produto3.Dose > Produto3.MaximaProduto)))
        {
            if (index >= 1)
            {
                produtosAtivos = produtosAtivos + ", ";
            }
            produtosAtivos = produtosAtivos + Produto3.NomeDoProduto;
            index += 1;
        }

        if (index != 0)
        {
            BordeTravarShown = false;
            // One bad product uses the singular warning, two or three use the plural one; either
            // way nothing is saved.
            if (index == 1)
            {
                await MessageDialog.ShowAsync(produtosAtivos + StringsFertil.DoseAviso1, StringsFertil.Erro, EventLevel.Alert, MessageDialogResult.OK).WithSync();
            }
            else
            {
                await MessageDialog.ShowAsync(produtosAtivos + StringsFertil.DoseAviso2, StringsFertil.Erro, EventLevel.Alert, MessageDialogResult.OK).WithSync();
            }
            return false;
        }

        if (trabalhoPorAplicacao != null)
        {
            // Runs for each product that holds a raw shapefile, before InformacaoShapePoligono is
            // read for serialization below.
            if(!Produto1.ShapeMaps.IsNull())
            {
                await Produto1.TransformarShapePoligono().WithSync();
            }
            if (!Produto2.ShapeMaps.IsNull())
            {
                await Produto2.TransformarShapePoligono().WithSync();
            }
            if (!Produto3.ShapeMaps.IsNull())
            {
                await Produto3.TransformarShapePoligono().WithSync();
            }

            // Serializes only when some product changed. A product without polygon info sends an
            // empty InformacaoShapePoligono, so the message always holds three entries.
            if (Produto1.Alterado == true || Produto2.Alterado == true || Produto3.Alterado == true)
            {
                var infoSerializada = new ObterInformacaoSerializada<InformacaoComTresShapesPoligono>(
                    ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    new InformacaoComTresShapesPoligono(
                        Produto1.InformacaoShapePoligono ?? new InformacaoShapePoligono(),
                        Produto2.InformacaoShapePoligono ?? new InformacaoShapePoligono(),
                        Produto3.InformacaoShapePoligono ?? new InformacaoShapePoligono()));

                var resultadoSerializacao = await Bus.Send(infoSerializada).WithSync();
                // Success needs both a value and the warning Nenhum. A null serialized value keeps
                // the plan already on the job.
                if (resultadoSerializacao.TryGetValue(out var informacaoSerializada, out var avisoSerializacao) && avisoSerializacao == AvisosTrabalho.Nenhum)
                {
                    if (informacaoSerializada != null)
                    {
                        trabalhoPorAplicacao.InformacaoPlanejamento = informacaoSerializada;
                    }
                }
                else
                {
                    BordeTravarShown = false;
                    await MessageDialog.ShowAsync(StringsFertil.ErroAoSalvarConfiguracaoDeDoseTeorica, avisoSerializacao.ToString(), EventLevel.Alert, MessageDialogResult.OK).WithSync();
                    return false;
                }
            }

            // A product with neither a shapefile nor polygon info is a fixed rate: the target
            // average is its dose and the minimum, maximum and total are 0. A product with a shape
            // gets average 0 and its own minimum, maximum and total. Example: fixed dose 120 gives
            // Media 120, Minimo 0, Maximo 0.
            if (Produto1.Alterado == true || Produto2.Alterado == true || Produto3.Alterado == true)
            {
                // Creates each target only when missing, so values already loaded from the job are
                // overwritten in place.
                metasFertil.DoseTeoricaP1 ??= new MetaSensor();
                metasFertil.DoseTeoricaP2 ??= new MetaSensor();
                metasFertil.DoseTeoricaP3 ??= new MetaSensor();

                metasFertil.DoseTeoricaP1.Media = (Produto1.ShapeMaps.IsNull() && Produto1.InformacaoShapePoligono.IsNull()) ? Produto1.Dose : 0.0f;
                metasFertil.DoseTeoricaP2.Media = (Produto2.ShapeMaps.IsNull() && Produto2.InformacaoShapePoligono.IsNull()) ? Produto2.Dose : 0.0f;
                metasFertil.DoseTeoricaP3.Media = (Produto3.ShapeMaps.IsNull() && Produto3.InformacaoShapePoligono.IsNull()) ? Produto3.Dose : 0.0f;

                metasFertil.DoseTeoricaP1.Maximo = (Produto1.ShapeMaps.IsNull() && Produto1.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto1.MaximaProduto;
                metasFertil.DoseTeoricaP2.Maximo = (Produto2.ShapeMaps.IsNull() && Produto2.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto2.MaximaProduto;
                metasFertil.DoseTeoricaP3.Maximo = (Produto3.ShapeMaps.IsNull() && Produto3.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto3.MaximaProduto;

                metasFertil.DoseTeoricaP1.Minimo = (Produto1.ShapeMaps.IsNull() && Produto1.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto1.MinimaProduto;
                metasFertil.DoseTeoricaP2.Minimo = (Produto2.ShapeMaps.IsNull() && Produto2.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto2.MinimaProduto;
                metasFertil.DoseTeoricaP3.Minimo = (Produto3.ShapeMaps.IsNull() && Produto3.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto3.MinimaProduto;

                if (metasFertilIndicador.TotalAplicadoP1.IsNull()) metasFertilIndicador.TotalAplicadoP1 = new MetaIndicador();
                if (metasFertilIndicador.TotalAplicadoP2.IsNull()) metasFertilIndicador.TotalAplicadoP2 = new MetaIndicador();
                if (metasFertilIndicador.TotalAplicadoP3.IsNull()) metasFertilIndicador.TotalAplicadoP3 = new MetaIndicador();

                metasFertilIndicador.TotalAplicadoP1.Maximo = (Produto1.ShapeMaps.IsNull() && Produto1.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto1.TotalProduto;
                metasFertilIndicador.TotalAplicadoP2.Maximo = (Produto2.ShapeMaps.IsNull() && Produto2.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto2.TotalProduto;
                metasFertilIndicador.TotalAplicadoP3.Maximo = (Produto3.ShapeMaps.IsNull() && Produto3.InformacaoShapePoligono.IsNull()) ? 0.0f : Produto3.TotalProduto;
            }

            // The targets are replaced on every save, even when nothing changed, so the job always
            // carries the current metasFertil and metasFertilIndicador before it is sent.
            trabalhoPorAplicacao.SubstituirMeta(metasFertil.ListarValorMetaSensor().ToArray());
            trabalhoPorAplicacao.SubstituirMeta(metasFertilIndicador.ListarValorMetaIndicador().ToArray());

            var aviso = await Bus.Send(
                new AlterarTrabalhoPorAplicacao(ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            trabalhoPorAplicacao))
            .WithSync();
            // Any warning other than Nenhum stops the save before the Alterado flags and previous
            // doses are reset, so the user can retry.
            if (aviso != AvisosTrabalhoPorAplicacao.Nenhum)
            {
                BordeTravarShown = false;
                await MessageDialog.ShowAsync(StringsFertil.ErroAoSalvarConfiguracaoDeDoseTeorica, aviso.ToString(), EventLevel.Alert, MessageDialogResult.OK).WithSync();
                return false;
            }
        }

        // With no job loaded, the success message gets an extra line saying the settings are only
        // on the controlling device; with a job, nothing is added.
        var soNoDispositivoControlando = trabalhoPorAplicacao != null ? string.Empty : "\n" + StringsFertil.NoDispositivoControlando;

        BordeTravarShown = false;
        await MessageDialog.ShowAsync(StringsFertil.ConfiguracoesSalvas + soNoDispositivoControlando, StringsFertil.Sucesso, EventLevel.Alert, MessageDialogResult.OK).WithSync();

        // Clearing the flags and taking new snapshots here means the next save serializes only if
        // something changes again, and a later import restores these doses.
        Produto1.Alterado = false;
        Produto2.Alterado = false;
        Produto3.Alterado = false;

        Produto1.DoseAnterior = Produto1.Dose;
        Produto2.DoseAnterior = Produto2.Dose;
        Produto3.DoseAnterior = Produto3.Dose;
        return true;
    }

    /// <summary>
    /// Called at the end of every load path. It enables saving on all three products and clears
    /// Alterado, so values filled in by the loader do not count as user changes.
    /// </summary>
    private void PermitirSalvar()
    {
        Produto1.PodeSalvar = true;
        Produto2.PodeSalvar = true;
        Produto3.PodeSalvar = true;

        Produto1.Alterado = false;
        Produto2.Alterado = false;
        Produto3.Alterado = false;
    }

    /// <summary>
    /// Runs on a thread-pool thread. Every write to a product or to BordeTravarShown goes through
    /// SynchronizationContext.Send, which blocks until the UI thread has applied it.
    /// </summary>
    private async Task CarregarTrabalhoPorAplicacao()
    {
        // The null-forgiving operator relies on OnRunStarting having returned early when the job
        // identity was null, before starting this load.
        var obterTrabalhoPorAplicacao = await ServicoTrabalhoPorAplicacao.ObterOuInicializar(Bus, ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, new IdentidadeTrabalhoPorAplicacao(ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho!, FabricaIdentidadeTipoAplicacao.Fertil)).NoSync();
        // Sets the trabalhoPorAplicacao field through the out parameter. On failure the doses are
        // zeroed, the field stays null, and a save will not persist.
        if (!obterTrabalhoPorAplicacao.TryGetValue(out trabalhoPorAplicacao, out var avisoTrabalhoPorAplicacao))
        {
            SynchronizationContext.Send((d) =>
            {
                Produto1.Dose = 0.0f;
                Produto2.Dose = 0.0f;
                Produto3.Dose = 0.0f;
                BordeTravarShown = false;
                PermitirSalvar();
            }, null);
            return;
        }

        // Turns the job's sensor and indicator target collections into per-product targets; either
        // target may be null and is read as 0 below.
        metasFertil = ServicoSensorFertil.ObterFertil(trabalhoPorAplicacao.ColecaoMetaSensor);
        metasFertilIndicador = ServicoIndicadorFertil.ObterFertil(trabalhoPorAplicacao.ColecaoMetaIndicador);

        SynchronizationContext.Send((d) =>
        {
            Produto1.Dose = metasFertil.DoseTeoricaP1.IsNull() ? 0.0f : metasFertil.DoseTeoricaP1.Media;
            // Dose comes from the stored average; the limits and total come from the target's
            // Maximo, Minimo and the indicator's Maximo, each 0 when the target is missing.
            Produto1.MaximaProduto = metasFertil.DoseTeoricaP1.IsNull() ? 0.0f : metasFertil.DoseTeoricaP1.Maximo != 0 ? metasFertil.DoseTeoricaP1.Maximo : 0.0f;
            Produto1.MinimaProduto = metasFertil.DoseTeoricaP1.IsNull() ? 0.0f : metasFertil.DoseTeoricaP1.Minimo;
            Produto1.TotalProduto = metasFertilIndicador.TotalAplicadoP1.IsNull() ? 0.0f : metasFertilIndicador.TotalAplicadoP1.Maximo;
            
            Produto2.Dose = metasFertil.DoseTeoricaP2.IsNull() ? 0.0f : metasFertil.DoseTeoricaP2.Media;
            Produto2.MaximaProduto = metasFertil.DoseTeoricaP2.IsNull() ? 0.0f : metasFertil.DoseTeoricaP2.Maximo != 0 ? metasFertil.DoseTeoricaP2.Maximo : 0.0f;
            Produto2.MinimaProduto = metasFertil.DoseTeoricaP2.IsNull() ? 0.0f : metasFertil.DoseTeoricaP2.Minimo;
            Produto2.TotalProduto = metasFertilIndicador.TotalAplicadoP2.IsNull() ? 0.0f : metasFertilIndicador.TotalAplicadoP2.Maximo;

            Produto3.Dose = metasFertil.DoseTeoricaP3.IsNull() ? 0.0f : metasFertil.DoseTeoricaP3.Media;
            Produto3.MaximaProduto = metasFertil.DoseTeoricaP3.IsNull() ? 0.0f : metasFertil.DoseTeoricaP3.Maximo != 0 ? metasFertil.DoseTeoricaP3.Maximo : 0.0f;
            Produto3.MinimaProduto = metasFertil.DoseTeoricaP3.IsNull() ? 0.0f : metasFertil.DoseTeoricaP3.Minimo;
            Produto3.TotalProduto = metasFertilIndicador.TotalAplicadoP3.IsNull() ? 0.0f : metasFertilIndicador.TotalAplicadoP3.Maximo;

            // The previous doses now match the stored ones, so an import that restores
            // DoseAnterior brings back these loaded values.
            Produto1.DoseAnterior = Produto1.Dose;
            Produto2.DoseAnterior = Produto2.Dose;
            Produto3.DoseAnterior = Produto3.Dose;
        }, null);

        // An empty planning payload means no shapes were ever saved, so the products stay as fixed
        // rates.
        if (!trabalhoPorAplicacao.InformacaoPlanejamento.Data.Any())
        {
            SynchronizationContext.Send((d) =>
            {
                BordeTravarShown = false;
                PermitirSalvar();
            }, null);
            return;
        }

        var consulta = new ObterInformacaoTrabalho<InformacaoComTresShapesPoligono>(
            ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, trabalhoPorAplicacao.InformacaoPlanejamento);

        var resultado = await Bus.Send(consulta).NoSync();
        // If reading the saved shapes fails or returns a warning, the polygon info is cleared on
        // all products and loading ends without shapes.
        if (!resultado.TryGetValue(out InformacaoComTresShapesPoligono informacaoComTresShapes,
                out var avisoShapeProduto) || avisoShapeProduto != AvisosTrabalho.Nenhum)
        {
            SynchronizationContext.Send((d) =>
            {
                Produto1.InformacaoShapePoligono = null;
                Produto2.InformacaoShapePoligono = null;
                Produto3.InformacaoShapePoligono = null;

                BordeTravarShown = false;
                PermitirSalvar();
            }, null);
            return;
        }

        SynchronizationContext.Send((d) =>
        {
            // A product counts as shaped only when its saved polygon set is not empty. Its first
            // column name is added to the list and selected, so index 0 is the column that was
            // just added.
            if (informacaoComTresShapes.ShapePoligono1.Poligonos.Count > 0)
            {
                Produto1.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono1;
                Produto1.TemShape = true;
                Produto1.NomeShape = informacaoComTresShapes.ShapePoligono1.Nome;
                Produto1.ColumnasMapaProduto.Add(Produto1.InformacaoShapePoligono.NomeColuna1);
                Produto1.ColumnaSelecionadaMapaProduto = Produto1.ColumnasMapaProduto[0];
            }
            else
            {
                Produto1.TemShape = false;
            }
            if (informacaoComTresShapes.ShapePoligono2.Poligonos.Count > 0)
            {
                Produto2.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono2;
                Produto2.TemShape = true;
                Produto2.NomeShape = informacaoComTresShapes.ShapePoligono2.Nome;
                Produto2.ColumnasMapaProduto.Add(Produto2.InformacaoShapePoligono.NomeColuna1);
                Produto2.ColumnaSelecionadaMapaProduto = Produto2.ColumnasMapaProduto[0];
            }
            else
            {
                Produto2.TemShape = false;
            }
            if (informacaoComTresShapes.ShapePoligono3.Poligonos.Count > 0)
            {
                Produto3.InformacaoShapePoligono = informacaoComTresShapes.ShapePoligono3;
                Produto3.TemShape = true;
                Produto3.NomeShape = informacaoComTresShapes.ShapePoligono3.Nome;
                Produto3.ColumnasMapaProduto.Add(Produto3.InformacaoShapePoligono.NomeColuna1);
                Produto3.ColumnaSelecionadaMapaProduto = Produto3.ColumnasMapaProduto[0];
            }
            else
            {
                Produto3.TemShape = false;
            }

            BordeTravarShown = false;
            PermitirSalvar();
        }, null);
    }

    /// <summary>
    /// The parameter "1", "2" or "3" picks the product; any other value reads the file but assigns
    /// it to no product.
    /// </summary>
    private async Task FuncaoComandoImportarMapaProduto(object obj)
    {
        try
        {
            await MessageDialog.ShowAsync("Selecione a Pasta que contem o .SHP e .DBF desejados", StringsFertil.Atencao, EventLevel.Alert, MessageDialogResult.OK).WithSync();
            var shapeMap = await ServicoArquivoShapeFile.Ler(openShapeFileDialog, ShapeType.Polygon).WithSync();
            // Only a polygon shapefile with at least one shape is used. A file that passes but
            // holds no PolygonShape entries gets a warning instead.
            if (shapeMap != null && shapeMap.ShapeType == ShapeType.Polygon && shapeMap.Shapes.Count > 0)
            {
                var poligonos = shapeMap.Shapes.OfType<PolygonShape>().ToList();
                if (poligonos.Count == 0)
                {
                    await MessageDialog.ShowAsync(StringsFertil.PopUpAtencaoDoseShapeNaoTemPoligonos, StringsFertil.PopupTesteTitle, EventLevel.Alert, MessageDialogResult.OK).WithSync();
                    return;
                }

                if ((obj as string) == "1")
                {
                    // Restoring the dose to the last saved or loaded value drops any unsaved
                    // fixed-rate edit. Alterado makes the next save serialize the new shapes and
                    // rewrite the targets.
                    Produto1.Dose = Produto1.DoseAnterior;
                    Produto1.ShapeMaps = shapeMap;
                    Produto1.Alterado = true;
                }
                else if ((obj as string) == "2")
                {
                    Produto2.Dose = Produto2.DoseAnterior;
                    Produto2.ShapeMaps = shapeMap;
                    Produto2.Alterado = true;
                }
                else if ((obj as string) == "3")
                {
                    Produto3.Dose = Produto3.DoseAnterior;
                    Produto3.ShapeMaps = shapeMap;
                    Produto3.Alterado = true;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure while reading is shown with the exception source and message instead of
            // being thrown to the command.
            await MessageDialog.ShowAsync($"Erro ao importar shape:\nLocal: {ex.Source}\nMensagem: {ex.Message}", StringsFertil.Erro, EventLevel.Alert, MessageDialogResult.OK).WithSync();
        }
    }
    private async Task FuncaoComandoRemoverMapaProduto(object obj)
    {
        // Runs only when the user answers Yes to the confirmation.
        var retorno = await MessageDialog.ShowQuestionAsync(StringsFertil.RemoverShapePlanejado, StringsFertil.RemoverShapePlanejadoTitulo, MessageDialogResult.Yes).WithSync();
        if(retorno != MessageDialogResult.Yes)
        {
            return;
        }
        if ((obj as string) == "1")
        {
            // Clears the columns, shapes and limits, so on the next save the product has neither
            // ShapeMaps nor polygon info and is saved as a fixed rate. Alterado forces that save
            // to rewrite the targets, and the shape name is reset to the fixed-rate label.
            Produto1.ColumnasMapaProduto.Clear();
            Produto1.ColumnaSelecionadaMapaProduto = null;
            Produto1.InformacaoShapePoligono = null;
            Produto1.ShapeMaps = null;
            Produto1.MaximaProduto = 0.0f;
            Produto1.MinimaProduto = 0.0f;
            Produto1.MediaProduto = 0.0f;
            Produto1.Alterado = true;
            Produto1.TemShape = false;
            Produto1.NomeShape = StringsFertil.TaxaFixakg;
        }
        else if ((obj as string) == "2")
        {
            Produto2.ColumnasMapaProduto.Clear();
            Produto2.ColumnaSelecionadaMapaProduto = null;
            Produto2.InformacaoShapePoligono = null;
            Produto2.ShapeMaps = null;
            Produto2.MaximaProduto = 0.0f;
            Produto2.MinimaProduto = 0.0f;
            Produto2.MediaProduto = 0.0f;
            Produto2.Alterado = true;
            Produto2.TemShape = false;
            Produto2.NomeShape = StringsFertil.TaxaFixakg;
        }
        else if ((obj as string) == "3")
        {
            Produto3.ColumnasMapaProduto.Clear();
            Produto3.ColumnaSelecionadaMapaProduto = null;
            Produto3.InformacaoShapePoligono = null;
            Produto3.ShapeMaps = null;
            Produto3.MaximaProduto = 0.0f;
            Produto3.MinimaProduto = 0.0f;
            Produto3.MediaProduto = 0.0f;
            Produto3.Alterado = true;
            Produto3.TemShape = false;
            Produto3.NomeShape = StringsFertil.TaxaFixakg;
        }
    }

    /// <summary>
    /// Saved polygon info takes precedence and opens the dose map. Otherwise a raw imported
    /// shapefile opens the shape map, and the column it returns, which may be null, becomes the
    /// selected column. With neither, nothing happens.
    /// </summary>
    private async Task FuncaoNavegarMapa(object produto)
    {
        if ((produto as string) == "1")
        {
            if(Produto1.InformacaoShapePoligono != null)
            {
                await base.NavigationController.PushAsync(fabricaApresentacaoMapaDoseTeorica.Create(), [Produto1]).WithSync();
            } else if(Produto1.ShapeMaps != null)
            {
                var retorno = await base.NavigationController.PushAsync(fabricaApresentacaoMapaShape.Create(), [Produto1]).WithSync();
                Produto1.ColumnaSelecionadaMapaProduto = retorno;
            }
        }
        else if ((produto as string) == "2")
        {
            if(Produto2.InformacaoShapePoligono != null)
            {
                await base.NavigationController.PushAsync(fabricaApresentacaoMapaDoseTeorica.Create(), [Produto2]).WithSync();
            } else if(Produto2.ShapeMaps != null)
            {
                var retorno = await base.NavigationController.PushAsync(fabricaApresentacaoMapaShape.Create(), [Produto2]).WithSync();
                Produto2.ColumnaSelecionadaMapaProduto = retorno;
            }
        }
        else if ((produto as string) == "3")
        {
            if(Produto3.InformacaoShapePoligono != null)
            {
                await base.NavigationController.PushAsync(fabricaApresentacaoMapaDoseTeorica.Create(), [Produto3]).WithSync();
            } else if(Produto3.ShapeMaps != null)
            {
                var retorno = await base.NavigationController.PushAsync(fabricaApresentacaoMapaShape.Create(), [Produto3]).WithSync();
                Produto3.ColumnaSelecionadaMapaProduto = retorno;
            }

        }
    }
}
