/*
 * Presents a map of planned product doses for one product configuration and reports which dose
 * applies where the user clicks. Assigning a non-null map interface starts a background sequence:
 * register the map, set up the camera, then import the configured shape polygons. Import converts
 * the polygons to UTM metres and gives them a colour legend across the dose range. It also totals
 * hectares and percentages per legend range and places a marker pin. ImportarMapa reads the
 * configuration stored by OnRunStarting, so nothing is imported unless OnRunStarting ran before
 * the map was assigned. Clicks on the map find the polygon under the point through a KD tree whose
 * element IDs index the parallel polygon and dose lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mapa.Mensagens.Veiculos.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao
{
    /// <summary>
    /// The input array is expected to carry exactly one product configuration, of which only the
    /// first element is read.
    /// </summary>
    public class ModeloApresentacaoMapaDoseTeorica:
        ModeloApresentacaoBase<ConfiguracaoProdutoDoses[]>,
        IDisposable
    {
        /// <summary>
        /// Number of legend ranges; AreasRanges, Porcentagens and the placeholder legend items each
        /// get this many entries.
        /// </summary>
        private const Int32 NumDivisoes = 5;
        private IdentidadeMapa identidadeMapa;
        private IMapa3DLight mapa3DInterface = null;


        private IdentidadeMapaLayerImutavel identidadeMapaLayerImutavel = null;
        private IdentidadeMapaLayerMutavel layerPins = null;
        private IdentidadeMapaLayerMutavelGeometria pin = null;
        private LegendaAscendingCustomStrategyFertil legenda = null;
        private ConfiguracaoProdutoDoses modeloApresentacaoConfiguracaoProduto = null;
        /// <summary>
        /// Spatial index over the imported polygons, replaced with a new instance on each import;
        /// each element's ID is the polygon's index in polygons and doses.
        /// </summary>
        private TreeNode2D<PolygonKdTreeElement> treeNode2D = new TreeNode2D<PolygonKdTreeElement>(24);
        /// <summary>
        /// Counts zoom-ins since the view was last framed; TaskEnquadrarView resets it to zero and
        /// TaskZoomOut will not take it below zero.
        /// </summary>
        private int zoomLevel = 0;
        private ICommand comandoEnquadrarView;
        private ICommand comandoZoomOut;
        private ICommand comandoZoomIn;


        /// <summary>
        /// polygons and doses are parallel lists: entry i of each describes the same shape, in the
        /// order the configuration lists them.
        /// </summary>
        private List<Polygon2D> polygons = new List<Polygon2D>();
        private List<Single> doses = new List<Single>();
        /// <summary>
        /// Staging list for legend items, copied into the bound Items collection once all items are
        /// built.
        /// </summary>
        private List<ItemLegenda> items = new List<ItemLegenda>();
        /// <summary>
        /// Last clicked map position; it starts at Single.MaxValue in both coordinates, the same
        /// point the pin is created at before any click.
        /// </summary>
        private Point2D pinsPositions = new Point2D(Single.MaxValue, Single.MaxValue);
        /// <summary>
        /// Bounding box of all imported polygons in UTM metres; it stays Zero until an import runs,
        /// and both framing methods skip a box with zero sides.
        /// </summary>
        private Rectangle2D rectangle = Rectangle2D.Zero;
        /// <summary>
        /// Hectares covered by each legend range, index-aligned with the legend ranges and with
        /// Porcentagens.
        /// </summary>
        public ObservableCollection<Single> AreasRanges { get; } = new ObservableCollection<Single>();
        public ObservableCollection<Single> Porcentagens { get; } = new ObservableCollection<Single>();
        public ObservableCollection<ItemLegenda> Items { get; } = new ObservableCollection<ItemLegenda>();
        public ICommand ComandoEnquadrarView
        {
            get => comandoEnquadrarView;
            set
            {
                if (Equals(comandoEnquadrarView, value)) { return; }
                comandoEnquadrarView = value;
                OnPropertyChanged(nameof(ComandoEnquadrarView));
            }
        }

        public ICommand ComandoZoomOut
        {
            get => comandoZoomOut;
            set
            {
                if (Equals(comandoZoomOut, value)) { return; }
                comandoZoomOut = value;
                OnPropertyChanged(nameof(ComandoZoomOut));
            }
        }

        public ICommand ComandoZoomIn
        {
            get => comandoZoomIn;
            set
            {
                if (Equals(comandoZoomIn, value)) { return; }
                comandoZoomIn = value;
                OnPropertyChanged(nameof(ComandoZoomIn));
            }
        }

        /// <summary>
        /// Assigning the same instance again does nothing, and assigning null raises the change
        /// notification but starts no work.
        /// </summary>
        public IMapa3DLight Mapa3DInterface
        {
            get { return mapa3DInterface; }
            set
            {
                if (Equals(mapa3DInterface, value))
                {
                    return;
                }
                mapa3DInterface = value;
                OnPropertyChanged();
                if (mapa3DInterface != null)
                {
                    // BordeTravarShown stays true while the map is registered and filled. If
                    // CadastrarMapa fails, grid, camera and import are skipped, but the flag is
                    // still cleared at the end.
                    Task.Run(async () =>
                    {
                        BordeTravarShown = true;
                        if (await CadastrarMapa().WithSync())
                        {

                            if (identidadeMapa != null) await Bus.Send(new AlterarVisibilidadeGrid(identidadeMapa, true, false)).NoSync();
                            await ConfigurarCamara().NoSync();
                            await ImportarMapa().NoSync();
                        }
                        // Returns to the SynchronizationContext before clearing the flag, so its
                        // change notification is raised there instead of on the pool thread.
                        await ContextSwitcher.SwitchTo(SynchronizationContext);
                        BordeTravarShown = false;
                    });
                }
            }
        }
        public String Produto
        {
            get { return produto; }
            set
            {
                if (string.Equals(produto, value, StringComparison.Ordinal))
                {
                    return;
                }
                produto = value;
                OnPropertyChanged();
            }
        }
        public Color CorDoseTeorica
        {
            get { return corDoseTeorica; }
            set
            {
                if (corDoseTeorica == value)
                {
                    return;
                }
                corDoseTeorica = value;
                OnPropertyChanged();
            }
        }

        public String DoseTeorica
        {
            get { return doseTeorica; }
            set
            {
                if (string.Equals(doseTeorica, value, StringComparison.Ordinal))
                {
                    return;
                }
                doseTeorica = value;
                OnPropertyChanged();
            }
        }

        public Boolean BordeTravarShown
        {
            get { return bordeTravarShown; }
            set
            {
                if (bordeTravarShown == value)
                {
                    return;
                }
                bordeTravarShown = value;
                OnPropertyChanged(nameof(BordeTravarShown));
            }
        }

        private Color corDoseTeorica;
        private String produto = String.Empty;
        private String doseTeorica = String.Empty;
        /// <summary>
        /// Starts true, so the flag is already set before the map interface is assigned.
        /// </summary>
        private Boolean bordeTravarShown = true;

        public ModeloApresentacaoMapaDoseTeorica(Bus bus,
            NavigationController navigationController,
            SynchronizationContext synchronizationContext,
            MessageDialog messageDialog) :
            base(bus, messageDialog, synchronizationContext, navigationController)
        {
            // Each command wraps one of the async handlers below; the zoom commands share
            // zoomLevel.
            ComandoEnquadrarView = new SynchronizedCommand(TaskEnquadrarView);
            ComandoZoomIn = new SynchronizedCommand(TaskZoomIn);
            ComandoZoomOut = new SynchronizedCommand(TaskZoomOut);
        }
        /// <summary>
        /// Takes only input[0]. The dose text shows a placeholder until a polygon is clicked, and
        /// the configuration is kept for ImportarMapa.
        /// </summary>
        protected override Task OnRunStarting(ConfiguracaoProdutoDoses[] input)
        {
            Debug.Assert(
               input.Length == 1, "Array de tamanho invalido enviado. Sempre envie 3 mapas com null nos mapas não utilizados");

            //Colocando parâmetros na interface
            Produto = input[0].NomeDoProduto;
            DoseTeorica = Produto + ": --- kg/ha";
            // Same colour as the placeholder legend items, used until a clicked polygon supplies a
            // legend colour.
            CorDoseTeorica = new Color(255, 209, 211, 212);
            modeloApresentacaoConfiguracaoProduto = input[0];
            return Task.CompletedTask;
        }


        /// <summary>
        /// The map is unregistered before navigating back. If unregistering fails, an error is
        /// shown and the base navigation is not called, so the view stays. With no registered map
        /// the method returns without navigating.
        /// </summary>
        protected override async Task TaskComandoVoltar()
        {
            if (identidadeMapa == null) { return; }

            var avisos = await Bus.Send(new DescadastrarMapa(identidadeMapa)).WithSync();

            if (avisos != AvisosMapa.Sucesso)
            {
                await MessageDialog.ShowAsync($"{StringsFertil.NaoFoiPossivelCadastrarOMapa}{avisos.ToString()}",
                        StringsFertil.Erro, EventLevel.Error, MessageDialogResult.Ok).WithSync();
                return;
            }



            await base.TaskComandoVoltar().WithSync();
        }

        /// <summary>
        /// Stores the returned map identity in the field that every later bus call uses. On failure
        /// it switches to the SynchronizationContext to show the dialog and returns false. On
        /// success it routes map clicks to On3DMapClick.
        /// </summary>
        private async Task<Boolean> CadastrarMapa()
        {
            identidadeMapa = await Bus.Send(new CadastrarMapa(Mapa3DInterface)).NoSync();
            if (identidadeMapa == null)
            {
                await ContextSwitcher.SwitchTo(SynchronizationContext);
                await MessageDialog.ShowAsync(
                    StringsFertil.NaoFoiPossivelCadastrarOMapa,
                    StringsFertil.Erro, EventLevel.Error, MessageDialogResult.Ok).NoSync();
                return false;
            }
            await Bus.Send(new DefinirClickCallback(identidadeMapa, On3DMapClick)).NoSync();

            return true;
        }

        private async Task ConfigurarCamara()
        {
            if (identidadeMapa == null)
            {
                return;
            }

            await Bus.Send(new LigarPerspectiva(identidadeMapa, false)).NoSync();
            await Bus.Send(new SelecionarVeiculo(new IdentidadeMapaVeiculo(identidadeMapa, 0xFF))).NoSync();

        }


        /// <summary>
        /// Applies the legend to the polygon layer and then asks for a redraw so the new colours
        /// appear; nothing is sent when no layer was registered.
        /// </summary>
        private async Task AlterarLegenda(IdentidadeMapaLayerImutavel identidadeMapaLayerImutavel, LegendWithPaint legenda)
        {
            if (identidadeMapaLayerImutavel == null) return;

            await Bus.Send(new AlterarLegendaImutavel(identidadeMapaLayerImutavel, legenda)).NoSync();
            await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        }



        /// <summary>
        /// Runs only with a registered map, a stored configuration and at least one polygon. The
        /// UTM reference comes from the first point of the first polygon, so every polygon is
        /// projected into the same zone-relative metre frame.
        /// </summary>
        private async Task ImportarMapa()
        {
            var configuracaoProduto = modeloApresentacaoConfiguracaoProduto;

            if (identidadeMapa != null && configuracaoProduto != null && configuracaoProduto.InformacaoShapePoligono != null && configuracaoProduto.InformacaoShapePoligono.Poligonos.Count != 0)
            {
                var utmRef = new UtmZoneRelative(configuracaoProduto.InformacaoShapePoligono.Poligonos[0].Poligono[0]);
                Double dy = 0, dx = 0, maxY = 0, minY = 0, minX = 0, maxX = 0;

                // Bounds are seeded from the first polygon, not left at zero, so the min/max
                // updates in the loop start from real coordinates. The loop revisits this polygon
                // without changing the result.
                if (configuracaoProduto.InformacaoShapePoligono.Poligonos.Count > 0)
                {
                    var polygon0 = configuracaoProduto.InformacaoShapePoligono.Poligonos[0].Poligono.ToUtm(utmRef).ToMetrePolygon();
                    minY = polygon0.PolyLine2D.Points.Min(p => p.Y);
                    maxY = polygon0.PolyLine2D.Points.Max(p => p.Y);
                    minX = polygon0.PolyLine2D.Points.Min(p => p.X);
                    maxX = polygon0.PolyLine2D.Points.Max(p => p.X);
                }
                // Lists and tree are reset on the SynchronizationContext before being refilled.
                // The tree is replaced by a new instance instead of being cleared.
                await ContextSwitcher.SwitchTo(SynchronizationContext);
                polygons.Clear();
                doses.Clear();
                items.Clear();
                treeNode2D = new TreeNode2D<PolygonKdTreeElement>(24);
                foreach (ShapePoligono cp in configuracaoProduto.InformacaoShapePoligono.Poligonos)
                {
                    var polygonInUtm = cp.Poligono.ToUtm(utmRef).ToMetrePolygon();
                    // The ID is polygons.Count taken before the Add, so it equals the index this
                    // polygon and its dose get in both lists.
                    treeNode2D.AddPoint(new PolygonKdTreeElement(polygonInUtm, Convert.ToUInt32(polygons.Count)));
                    polygons.Add(polygonInUtm);


                    Double cyMin = polygonInUtm.PolyLine2D.Points.Min(p => p.Y);
                    Double cyMax = polygonInUtm.PolyLine2D.Points.Max(p => p.Y);
                    Double cxMin = polygonInUtm.PolyLine2D.Points.Min(p => p.X);
                    Double cxMax = polygonInUtm.PolyLine2D.Points.Max(p => p.X);

                    maxY = cyMax > maxY ? cyMax : maxY;
                    minY = cyMin < minY ? cyMin : minY;
                    minX = cxMin < minX ? cxMin : minX;
                    maxX = cxMax > maxX ? cxMax : maxX;



                    // Finds which of the five named columns was selected; IndexOf returns the
                    // first match. Example: if the selected name equals NomeColuna3, the index is
                    // 2 and the dose comes from Coluna3. No match gives -1 and a dose of 0.
                    Int32 indiceColuna = Array.IndexOf(new[] { configuracaoProduto.InformacaoShapePoligono.NomeColuna1, configuracaoProduto.InformacaoShapePoligono.NomeColuna2, configuracaoProduto.InformacaoShapePoligono.NomeColuna3, configuracaoProduto.InformacaoShapePoligono.NomeColuna4, configuracaoProduto.InformacaoShapePoligono.NomeColuna5 }, configuracaoProduto.ColumnaSelecionadaMapaProduto);
                    Single doseColuna;
                    switch (indiceColuna)
                    {
                        case 0:
                            doseColuna = cp.Coluna1;
                            break;
                        case 1:
                            doseColuna = cp.Coluna2;
                            break;
                        case 2:
                            doseColuna = cp.Coluna3;
                            break;
                        case 3:
                            doseColuna = cp.Coluna4;
                            break;
                        case 4:
                            doseColuna = cp.Coluna5;
                            break;
                        default:
                            doseColuna = 0;
                            break;
                    }

                    this.doses.Add(doseColuna);
                }
                rectangle = new Rectangle2D(new Point2D(minX, minY), new Point2D(maxX, maxY));
                // --- Meios para configurar o mapa

                dy = Math.Max(dy, maxY - minY);
                // dy and dx start at zero, so these just take the overall extents. The minimum
                // distance is a third of the larger one: a 900 m by 600 m area gives 300 m.
                dx = Math.Max(dx, maxX - minX);

                var distanciaMinima = Math.Max(dy, dx) / 3;

                var configuracaoAmbiente = new MapConfiguration(50,
                                                                (Single)distanciaMinima, 1, 1.0f);

                // The map configuration is sent before the layer is created, and the polygons are
                // added afterwards.
                await Bus.Send(new ConfigurarMapa(identidadeMapa, configuracaoAmbiente)).NoSync();

                //Cria o layer imutavel para cadastrar os poligonos

                identidadeMapaLayerImutavel = await Bus.Send(
                    new CadastrarLayerImutavel(identidadeMapa, LayerType.Layer1)).NoSync();
                System.Diagnostics.Debug.Assert(identidadeMapaLayerImutavel != null, "Erro a criar layer");

                //Encontra os valores mínimos e máximos em doses
                Single doseMin = doses.Min();
                Single doseMax = doses.Max();

                await ContextSwitcher.SwitchTo(SynchronizationContext);
                // Cria os intervalos de areas
                AreasRanges.Clear();
                for (Int32 i = 0; i < NumDivisoes; i++)
                {
                    AreasRanges.Add(0);
                }

                //Cria os intervalos de magnitudes e a legenda
                legenda = new LegendaAscendingCustomStrategyFertil(new Color(255, 0, 255, 0), new Color(255, 255, 0, 0), doseMin, doseMax > doseMin ? doseMax : doseMin + 1, 0, NumDivisoes, true);

                var ranges = legenda.GetRanges().ToArray();
                Int32 contaRanges = 0;
                foreach (Polygon2D p in polygons)
                {
                    Single doseQueEstaNoPoligono = doses[contaRanges++];

                    await Bus.Send(new CadastrarPoligonoImutavel(identidadeMapaLayerImutavel, p, doseQueEstaNoPoligono)).WithSync();

                    for (Int32 i = 0; i < ranges.Length; i++)
                    {
                        // Ranges are treated as half-open [StartRange, EndRange), except the last
                        // one, which also accepts its EndRange. This lets doseMax, which equals
                        // the top bound, still be counted. A dose that matches no range adds no
                        // area.
                        if (doseQueEstaNoPoligono >= ranges[i].StartRange && (doseQueEstaNoPoligono < ranges[i].EndRange || i == ranges.Length - 1))
                        {
                            // Area() is in square metres here because the polygons were converted
                            // to metres, so 25000 m² becomes 2.5 ha.
                            Single area = (Single)p.Area() / 10000f; //Area em hectares
                            AreasRanges[i] += area;
                            break;
                        }
                    }
                }

                // Calcular a soma total de todas as áreas
                var totalArea = AreasRanges.Sum();

                // Limpar a coleção antes de adicionar novas porcentagens
                Porcentagens.Clear();

                // Calcular e adicionar porcentagens com base na área total
                for (int i = 0; i < NumDivisoes; i++)
                {
                    // With no counted area, every range reports 0 % instead of dividing by zero.
                    if (totalArea > 0)
                    {
                        // Adicionar porcentagem correspondente ao índice i
                        Porcentagens.Add((AreasRanges[i] / totalArea) * 100);
                    }
                    else
                    {
                        Porcentagens.Add(0);
                    }
                }

                // One legend item per range. Indexing AreasRanges and Porcentagens by i, here and
                // in the area loop, requires the legend to return no more than NumDivisoes ranges.
                for (Int32 i = 0; i < ranges.Length; i++)
                {
                    ItemLegenda item = new ItemLegenda
                    {
                        Color = ranges[i].Color,
                        Value = AreasRanges[i],
                        Percentage = Porcentagens[i],
                        RangeStart = ranges[i].StartRange,
                        RangeEnd = ranges[i].EndRange,
                        IsFirstItem = (i == 0),
                        IsLastItem = (i == (ranges.Length - 1)),
                    };

                    items.Add(item);
                }

                // Items is cleared and refilled from the staging list; the else branch instead
                // adds NumDivisoes grey items with zero values.
                Items.Clear();
                if (items != null)
                {
                    for (Int32 i = 0; i < items.Count; i++)
                    {
                        Items.Add(items[i]);
                    }
                }
                else
                {
                    for (Int32 i = 0; i < NumDivisoes; i++)
                    {
                        ItemLegenda item = new ItemLegenda();
                        item.RangeStart = 0;
                        item.RangeEnd = 0;
                        item.Percentage = 0;
                        item.Value = 0;
                        item.IsFirstItem = i == 0;
                        item.IsLastItem = i == (NumDivisoes - 1);
                        item.Color = new Color(255, 209, 211, 212);
                        Items.Add(item);
                    }
                }

                await AlterarLegenda(identidadeMapaLayerImutavel, legenda).WithSync();

                //Cria o layer mutavel responsavel pelos pins
                layerPins = await Bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.Layer3)).NoSync();
                // The pin is first placed at Single.MaxValue coordinates until a click moves it.
                // The view distance and initial framing are applied only when the pin layer was
                // registered.
                if (layerPins != null)
                {
                    //Cria o pin
                    pin = await Bus.Send(new CadastrarImagemMutavel(layerPins, ImageType.MarcadorMapa, new Point2D(Single.MaxValue, Single.MaxValue), 0.6f)).NoSync();

                    await ConfiguraDistanciaDeVizualizacao().ConfigureAwait(false);
                    await TaskEnquadrarView().ConfigureAwait(false);
                }



            }
        }



        /// <summary>
        /// Widens the bounding box by 20 % of each side in total (10 % per edge) and uses the
        /// larger widened side as the polygon layer's view distance. A 1000 m by 500 m box becomes
        /// 1200 m by 600 m, giving 1200. It is skipped when any edge coordinate is exactly 0.
        /// </summary>
        private async Task ConfiguraDistanciaDeVizualizacao()
        {
            if (identidadeMapaLayerImutavel == null) return;

            if (rectangle.Left != 0 && rectangle.Right != 0 && rectangle.Bottom != 0 && rectangle.Top != 0)
            {
                // Margem de 20% para o enquadramento
                Double marginPercent = 0.2;
                Double heightWithMargin = (rectangle.Top - rectangle.Bottom) * marginPercent;
                Double widthWithMargin = (rectangle.Right - rectangle.Left) * marginPercent;

                // Ajustando os limites para incluir a margem de 20%
                Double minX = rectangle.Left + (-widthWithMargin / 2);
                Double maxX = rectangle.Right + (widthWithMargin / 2);
                Double minY = rectangle.Bottom + (-heightWithMargin / 2);
                Double maxY = rectangle.Top + (heightWithMargin / 2);

                // Aumenta a distância de visualização da layer dos poligonos
                if (identidadeMapaLayerImutavel != null)
                {
                    await Bus.Send(new AlterarDistanciaDeVizualizacaoLayerImutavel(identidadeMapaLayerImutavel, MathF.Max((Single)(maxY - minY), (Single)(maxX - minX)))).WithSync();
                }
            }
        }

        /// <summary>
        /// Frames the aerial view on the same 20 %-widened box as ConfiguraDistanciaDeVizualizacao
        /// and resets zoomLevel. It is skipped until import has set a layer and a box with non-zero
        /// width and height.
        /// </summary>
        private async Task TaskEnquadrarView()
        {
            await ContextSwitcher.SwitchTo(SynchronizationContext);
            if (identidadeMapaLayerImutavel == null) return;
            if (rectangle.Right - rectangle.Left != 0 &&
                rectangle.Top - rectangle.Bottom != 0 &&
                identidadeMapa != null)
            {
                // Margem de 20% para o enquadramento
                Double marginPercent = 0.2;
                Double heightWithMargin = (rectangle.Top - rectangle.Bottom) * marginPercent;
                Double widthWithMargin = (rectangle.Right - rectangle.Left) * marginPercent;

                // Ajustando os limites para incluir a margem de 20%
                Double minX = rectangle.Left + (-widthWithMargin / 2);
                Double maxX = rectangle.Right + (widthWithMargin / 2);
                Double minY = rectangle.Bottom + (-heightWithMargin / 2);
                Double maxY = rectangle.Top + (heightWithMargin / 2);
                await Bus.Send(new LigarVistaAerea(identidadeMapa, (Single)minX, (Single)minY, (Single)maxX, (Single)maxY)).WithSync();
                zoomLevel = 0;
            }

        }

        /// <summary>
        /// Each zoom-in is counted so zoom-out can be limited to undoing it.
        /// </summary>
        private async Task TaskZoomIn( )
        {
            if (identidadeMapa == null) return;
            await Bus.Send(new AlterarZoom(identidadeMapa, true)).NoSync();
            await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
            zoomLevel++;
        }

        /// <summary>
        /// Zoom-out is refused once zoomLevel is back at zero, so this command never zooms out past
        /// the framed view.
        /// </summary>
        private async Task TaskZoomOut(  )
        {
            if (identidadeMapa == null) return;
            if (zoomLevel <= 0) return;
            await Bus.Send(new AlterarZoom(identidadeMapa, false)).NoSync();
            await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
            zoomLevel--;
        }

        /// <summary>
        /// Uses the KD tree only to find the single nearest polygon, then IsAt confirms the click
        /// is really inside it. Clicks outside every polygon only write a debug line. On a hit, the
        /// element ID selects the dose for the text (for example "Produto: 120 kg/ha") and the
        /// legend colour. The pin then moves to the click and the map is redrawn.
        /// </summary>
        private async void On3DMapClick(Vector2 onMapPosition)
        {
            if (treeNode2D != null && polygons.Count > 0)
            {
                Point2D click = new Point2D(onMapPosition.X, onMapPosition.Y);
                var intersecoes = treeNode2D.NearestNeighbours(click, 1, -1);
                // First() relies on the tree returning at least one neighbour, which holds while
                // polygons is non-empty because each polygon was added to the tree.
                PolygonKdTreeElement element = intersecoes.First().Value;
                Polygon2D polygonClicado = polygons[(Int32)element.ID];
                if (polygonClicado.IsAt(click))
                {
                    if (doses != null)
                    {
                        DoseTeorica = this.Produto + ": " + doses[(Int32)element.ID] + " kg/ha";
                        if (legenda != null) CorDoseTeorica = legenda.GetColor(doses[(Int32)element.ID]);
                        pinsPositions = click;
                        await Bus.Send(new AlterarImagemMutavel(pin, ImageType.MarcadorMapa, pinsPositions, 0.6f)).NoSync();

                        await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
                    }
                }
                else
                {
                    Debug.WriteLine("Outside shape: " + onMapPosition.ToString());
                }
            }
        }

        void IDisposable.Dispose() => Dispose();
    }
}
