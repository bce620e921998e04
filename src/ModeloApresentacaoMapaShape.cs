/*
 * Loads a polygon shape map into a 3D map view, with one hidden immutable layer per numeric
 * attribute column. The user cycles through the columns, sees a legend with the area in each color
 * range, and reads the value under a clicked point. Assigning Mapa3DInterface starts a background
 * task that registers the map, sets up the camera and runs ImportarMapa. ImportarMapa projects
 * every polygon into one UTM zone, sends the polygons to the layers, fills a KD tree and computes
 * legends, areas and percentages. It then creates the pin, selects map 0 and frames the view.
 * Clicks and SelectMap query the tree at the pin position to update DoseTeorica and
 * CorDoseTeorica. Polygon index, tree ID and position inside each sensores list are the same
 * number, so these collections must stay aligned. OnRunStarting must store the configuration
 * before the import runs.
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
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioCapacidade.ModuloBase.Trabalhos;
using Solribex.Mathematics.Infraestrutura.KDTree;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model.Data;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mapa.Mensagens.Veiculos.Dados;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Base;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;
using Color = Solribex.Mathematics.Model.Drawing.Color;
using MensagensMapas = Solribex.Mapa.Mensagens.Mapas;
using Rectangle2D = Solribex.Mathematics.Model.Geometry.DoublePrecision.Rectangle2D;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

/// <summary>
///		Modelo de apresentação para mapa 3D com suporte a MapShape layers
/// </summary>
/// <remarks>
///		Características:
///		- Suporta até 5 colunas de sensores de MapShape dinamicamente
///		- Uma layer de shape por sensor de MapShape (limite de 5)
/// </remarks>
public class ModeloApresentacaoMapaShape : PresentationModelBase<ConfiguracaoProdutoDoses[], string>, IDisposable
{
    #region Constants
    /// <summary>
    /// Used as the number of color ranges in each legend, as the number of area and percentage
    /// slots per column, and as the cap on how many maps NextMap and PreviousMap cycle through.
    /// </summary>
    private const int NumDivisoes = 5;
    #endregion
    #region Constructors

    /// <summary>
    ///		Inicializa uma nova instância da classe <see cref="ModeloApresentacaoMapaShape"/>.
    /// </summary>
    public ModeloApresentacaoMapaShape
    (
        Bus bus,
        NavigationController navigationController,
        SynchronizationContext synchronizationContext,
        MessageDialog messageDialog
    )
    {
        // Inicializar estado
        Bus = bus;
        MessageDialog = messageDialog;
        SynchronizationContext = synchronizationContext;
        NavigationController = navigationController;
        ExibirCarregamento = true;

        // Inicializar comandos
        ComandoVoltar = new SynchronizedCommand(TaskComandoVoltar);
        ComandoEnquadrarView = new SynchronizedCommand(TaskEnquadrarView);
        ComandoZoomIn = new SynchronizedCommand(TaskZoomIn);
        ComandoZoomOut = new SynchronizedCommand(TaskZoomOut);
        ComandoAnterior = new SynchronizedCommand(PreviousMap);
        ComandoProximo = new SynchronizedCommand(NextMap);
    }

    #endregion

    #region Properties
    // Loading property
    public bool ExibirCarregamento
    {
        get => _exibirCarregamento;
        set
        {
            if (_exibirCarregamento == value) return;
            _exibirCarregamento = value;
            OnPropertyChanged(nameof(ExibirCarregamento));
        }
    }

    // Commands
    public ICommand ComandoVoltar { get; }
    /// <summary>
    /// The collection the view binds to for the legend. SelectMap clears it and refills it from the
    /// per-column lists in items on every map change.
    /// </summary>
    public ObservableCollection<ItemLegenda> Items { get; } = new();

    public ICommand ComandoEnquadrarView
    {
        get => _ComandoEnquadrarView;
        set
        {
            if (Equals(_ComandoEnquadrarView, value)) return;
            _ComandoEnquadrarView = value;
            OnPropertyChanged(nameof(ComandoEnquadrarView));
        }
    }

    public ICommand ComandoZoomOut
    {
        get => _ComandoZoomOut;
        set
        {
            if (Equals(_ComandoZoomOut, value)) return;
            _ComandoZoomOut = value;
            OnPropertyChanged(nameof(ComandoZoomOut));
        }
    }

    public ICommand ComandoZoomIn
    {
        get => _ComandoZoomIn;
        set
        {
            if (Equals(_ComandoZoomIn, value)) return;
            _ComandoZoomIn = value;
            OnPropertyChanged(nameof(ComandoZoomIn));
        }
    }

    public ICommand ComandoAnterior
    {
        get => _ComandoAnterior;
        set
        {
            if (Equals(_ComandoAnterior, value)) return;
            _ComandoAnterior = value;
            OnPropertyChanged(nameof(ComandoAnterior));
        }
    }

    public ICommand ComandoProximo
    {
        get => _ComandoProximo;
        set
        {
            if (Equals(_ComandoProximo, value)) return;
            _ComandoProximo = value;
            OnPropertyChanged(nameof(ComandoProximo));
        }
    }

    // Mapa Interface
    public IMapa3DLight? Mapa3DInterface
    {
        get => mapa3DInterface;
        set
        {
            if (Equals(mapa3DInterface, value)) return;
            mapa3DInterface = value;
            OnPropertyChanged(nameof(Mapa3DInterface));
            // Only a non-null interface starts loading. The task is not awaited, so the setter
            // returns at once while registration, camera setup and import run in the background.
            if (mapa3DInterface != null)
            {
                _ = Task.Run
                (
                    async () =>
                    {
                        // The flag stays true for the whole load. If registration fails, camera
                        // setup and import are skipped, but the flag is still reset below.
                        BordeTravarShown = true;
                        if (await CadastrarMapa().WithSync())
                        {
                            if (identidadeMapa != null)
                            {
                                await Bus.Send
                                (
                                    new AlterarVisibilidadeGrid(identidadeMapa,
                                        visible: true,
                                        visibleHelper: false)
                                ).NoSync();
                            }

                            await ConfigurarCamara().NoSync();
                            await ImportarMapa().NoSync();
                        }

                        // Returns to the synchronization context so the change notification for
                        // BordeTravarShown is raised on that context.
                        await ContextSwitcher.SwitchTo(SynchronizationContext);
                        BordeTravarShown = false;
                    }
                );
            }
        }
    }

    public string Produto
    {
        get => _produto;
        set
        {
            if (string.Equals(_produto, value, StringComparison.Ordinal)) return;
            _produto = value;
            OnPropertyChanged(nameof(Produto));
        }
    }

    public Color CorDoseTeorica
    {
        get => _corDoseTeorica;
        set
        {
            if (_corDoseTeorica == value) return;
            _corDoseTeorica = value;
            OnPropertyChanged(nameof(CorDoseTeorica));
        }
    }

    public string DoseTeorica
    {
        get => _doseTeorica;
        set
        {
            if (string.Equals(_doseTeorica, value, StringComparison.Ordinal)) return;
            _doseTeorica = value;
            OnPropertyChanged(nameof(DoseTeorica));
        }
    }

    public bool BordeTravarShown
    {
        get => bordeTravarShown;
        set
        {
            if (bordeTravarShown == value) return;
            bordeTravarShown = value;
            OnPropertyChanged(nameof(BordeTravarShown));
        }
    }

    #endregion

    #region Protected Members

    protected Bus Bus { get; }
    protected NavigationController NavigationController { get; }
    protected MessageDialog MessageDialog { get; }
    protected SynchronizationContext SynchronizationContext { get; }

    #endregion

    #region Base Methods

    /// <inheritdoc/>
    protected override Task OnRunStarting(ConfiguracaoProdutoDoses[] input)
    {
        // Only one product configuration is expected per run. Only the first entry is stored
        // below.
        Debug.Assert(input.Length == 1, "Array de tamanho invalido enviado. Sempre envie 1 shape");

        Produto = input[selected].NomeDoProduto;
        // The dose text and gray color are placeholders until a polygon is clicked or a map is
        // selected.
        DoseTeorica = $"{Produto}: --- kg/ha";
        CorDoseTeorica = new Color(255, 209, 211, 212);

        // ImportarMapa, NextMap, PreviousMap, GetSensorName and SelectMap all read this stored
        // configuration. ImportarMapa returns without loading anything while it is null.
        modeloApresentacaoConfiguracaoProduto = input[0];
        return Task.CompletedTask;
    }

    #endregion

    #region Commands Implementation

    /// <summary>
    ///		Comando para voltar à tela anterior.
    /// </summary>
    protected async Task TaskComandoVoltar()
    {
        // Descadastrar mapa antes de voltar
        if (identidadeMapa != null)
        {
            // The map is unregistered before leaving the screen. Any result other than Nenhum
            // shows an error dialog and returns, so navigation does not happen.
            AvisosMapa avisos = await Bus.Send(new DescadastrarMapa(identidadeMapa)).WithSync();
            if (avisos != AvisosMapa.Nenhum)
            {
                await MessageDialog.ShowAsync
                (
                    StringsFertil.NaoFoiPossivelCadastrarOMapa + avisos,
                    StringsFertil.Erro,
                    EventLevel.Error
                ).WithSync();
                return;
            }
        }

        // Voltar para tela anterior
        await NavigationController.PopAsync(this, colunaSelecionadaName).WithSync();
    }

    /// <summary>
    ///		Encontra as colunas numéricas de um shape.
    /// </summary>
    private static List<string> FindNumericColumns(ColumnCollection columns)
    {
        // Keeps the original column order, so position i in the returned list is sensor index i in
        // layersSensores, sensores, legendas and items. The list is rebuilt on each call, and
        // columns without a name or with a type not in numericType are skipped.
        List<string> numericColumns = new();
        foreach (Column column in columns)
        {
            if (column.DataType != null && numericType.Contains(column.DataType) && column.Name != null)
            {
                numericColumns.Add(column.Name);
            }
        }

        return numericColumns;
    }

    /// <summary>
    ///		Cadastra o mapa no controlador.
    /// </summary>
    private async Task<bool> CadastrarMapa()
    {
        // A null identity means registration failed. The error dialog is shown on the
        // synchronization context, and false stops the caller from configuring the camera or
        // importing.
        identidadeMapa = await Bus.Send
        (
            new MensagensMapas.CadastrarMapa(Mapa3DInterface!)
        ).NoSync();

        if (identidadeMapa == null)
        {
            await ContextSwitcher.SwitchTo(SynchronizationContext);
            await MessageDialog.ShowAsync
            (
                StringsFertil.NaoFoiPossivelCadastrarOMapa,
                StringsFertil.Erro,
                EventLevel.Error
            ).NoSync();
            return false;
        }

        // Routes map clicks to On3DMapClick. This is done only after the map has an identity.
        await Bus.Send
        (
            new DefinirClickCallback(identidadeMapa, On3DMapClick)
        ).NoSync();
        return true;
    }

    /// <summary>
    ///		Configura a câmera do mapa.
    /// </summary>
    private async Task ConfigurarCamara()
    {
        if (identidadeMapa == null)
        {
            return;
        }

        // Perspective is switched off before a vehicle on this map is selected. Both calls are
        // skipped when the map has no identity.
        await Bus.Send(new LigarPerspectiva(identidadeMapa,
            false)).NoSync();


        await Bus.Send(new SelecionarVeiculo(new IdentidadeMapaVeiculo(identidadeMapa, 255)
        )).NoSync();
    }


    private async Task AlterarLegenda
    (
        IdentidadeMapaLayerImutavel? identidadeMapaLayerImutavel,
        LegendWithPaint legenda
    )
    {
        // Does nothing for a null layer. Otherwise the legend change is followed by a redraw so
        // the new colors appear.
        if (identidadeMapaLayerImutavel == null)
            return;

        await Bus.Send(
            new AlterarLegendaImutavel(identidadeMapaLayerImutavel, legenda)).NoSync();
        await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
    }

    /// <summary>
    ///		Importa shape 2D para o mapa.
    /// </summary>
    private async Task ImportarMapa()
    {
        if (identidadeMapa == null || modeloApresentacaoConfiguracaoProduto == null)
            return;


        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps == null)
            return;

        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps.Shapes.Count == 0)
            return;

        ShapeMap shapeMap = modeloApresentacaoConfiguracaoProduto.ShapeMaps;
        IEnumerable<PolygonShape> polygonShapes = shapeMap.Shapes.OfType<PolygonShape>();

        // The first polygon that has points fixes the UTM zone. Every later projection uses this
        // same zone, so all coordinates, bounds and areas are metres in one shared frame.
        Polygon2D first = polygonShapes.SelectMany(s => s.Polygons)
            .FirstOrDefault(p => p.PolyLine2D.Points.Count > 0);
        GeoPolygon2D firstFoundPoly = GeoPolygon2D.FromDegreePolygon(ref first);
        UtmZoneRelative CurrentUtmZone = new(firstFoundPoly[0]);

        // The shape map's corner coordinates are read as degrees and projected into the same zone
        // to measure the map's size in metres.
        Position2D topLeft = new Position2D(
            new ArcDegree(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Corners.Low.X),
            new ArcDegree(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Corners.Low.Y));

        Position2D bottomRight = new Position2D(
            new ArcDegree(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Corners.High.X),
            new ArcDegree(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Corners.High.Y));

        Point2D topLeftPoint2D = topLeft.ToUtm(CurrentUtmZone).ToMetrePoint();
        Point2D bottomRightPoint2D =
            bottomRight.ToUtm(CurrentUtmZone).ToMetrePoint();

        // primeiro achar o tamanho em metros do mapa
        Rectangle2D shapeRectangle = new Rectangle2D(
            ref topLeftPoint2D,
            ref bottomRightPoint2D);

        double widthMap = shapeRectangle.Width;
        double heightMap = shapeRectangle.Height;
        // One third of the larger side. For example, a map 1200 m wide and 900 m high gives a
        // minimum distance of 400.
        double distanciaMinima = Math.Max(heightMap, widthMap) / 3;

        MapConfiguration mapConfiguration = new(50, (float)distanciaMinima, 1, 1);

        await Bus.Send(new ConfigurarMapa(identidadeMapa, mapConfiguration)).NoSync();

        Debug.Assert(shapeMap.Columns.Count > 0, "Carregado shape sem colunas");
        // Creates one layer per numeric column. Each layer is made invisible right after creation,
        // so that later SelectMap can show exactly one of them.
        layersSensores = new IdentidadeMapaLayerImutavel[FindNumericColumns(shapeMap.Columns).Count];

        for (int i = 0; i < layersSensores.Length; i++)
        {
            layersSensores[i] = await Bus.Send
            (
                new CadastrarLayerImutavel(identidadeMapa,
                    LayerType.Shape)
            ).NoSync();
            Debug.Assert(layersSensores[i] != null, "Erro a criar layer");
            await Bus.Send(new AlterarVisibilidadeLayerImutavel(layersSensores[i],
                false)).NoSync();
        }

        // preencher os polígonos
        List<string> numericColumns = FindNumericColumns(shapeMap.Columns);
        // The first polygon shape seeds the minimum and maximum of each column, so the running
        // extremes start from a real attribute value.
        PolygonShape shapeFile = shapeMap.Shapes.OfType<PolygonShape>().First();
        // The rest of the import runs on the synchronization context. All per-column and
        // per-polygon state is reset first, and the tree is rebuilt, so a repeated import does not
        // append to old data.
        await ContextSwitcher.SwitchTo(SynchronizationContext);
        sensores.Clear();
        legendas.Clear();
        areasRanges.Clear();
        porcentagens.Clear();
        items.Clear();
        polygons.Clear();
        treeNode2D = new TreeNode2D<PolygonKdTreeElement>(maxInterval: 24);

        List<float> minVals = new List<float>();
        List<float> maxVals = new List<float>();
        for (int i = 0; i < numericColumns.Count; i++)
        {
            float val = shapeFile.Attributes[numericColumns[i]]
                .DoubleToFloat();
            minVals.Add(val);
            maxVals.Add(val);
            sensores.Add(new List<float>());
        }

        double maxY = 0, minY = 0, minX = 0, maxX = 0, areaHa = 0;
        // Every part of a multi-part shape becomes its own polygon and repeats that shape's
        // attribute values. This keeps each sensores list the same length and order as polygons.
        foreach (PolygonShape shape in shapeMap.Shapes.OfType<PolygonShape>())
        {
            foreach (Polygon2D polygon2D in shape.Polygons)
            {
                Polygon2D degreePolygon = polygon2D;
                GeoPolygon2D polygonRelative = GeoPolygon2D.FromDegreePolygon(ref degreePolygon);
                Polygon2D polygonUtm = polygonRelative.ToUtm(CurrentUtmZone).ToMetrePolygon();

                for (int i = 0; i < numericColumns.Count; i++)
                {
                    float valorSensor = shape.Attributes[numericColumns[i]].DoubleToFloat();
                    if (valorSensor < minVals[i])
                    {
                        minVals[i] = valorSensor;
                    }

                    if (valorSensor > maxVals[i])
                    {
                        maxVals[i] = valorSensor;
                    }

                    sensores[i].Add(valorSensor);

                    // The same projected polygon is sent once to every column's layer, each time
                    // carrying that column's value.
                    await Bus.Send
                    (
                        new CadastrarPoligonoImutavel(layersSensores[i], polygonUtm, valorSensor)
                    ).WithSync();
                }

                // The ID is the index the polygon is about to get in polygons. Later, a tree hit
                // maps straight back to the polygon and to its value in every sensores list.
                treeNode2D.AddPoint(new PolygonKdTreeElement(polygonUtm, (uint)polygons.Count));
                polygons.Add(polygonUtm);

                double polygonMinY = polygonUtm.PolyLine2D.Points.Min(p => p.Y);
                double polygonMaxY = polygonUtm.PolyLine2D.Points.Max(p => p.Y);
                double polygonMinX = polygonUtm.PolyLine2D.Points.Min(p => p.X);
                double polygonMaxX = polygonUtm.PolyLine2D.Points.Max(p => p.X);

                // Running extremes of all projected points. These produce bounds, which framing
                // and visibility distance use.
                maxY = polygonMaxY > maxY ? polygonMaxY : maxY;
                minY = polygonMinY < minY ? polygonMinY : minY;
                minX = polygonMinX < minX ? polygonMinX : minX;
                maxX = polygonMaxX > maxX ? polygonMaxX : maxX;

                // Square metres divided by 10000 gives hectares. For example, 25,000 m² adds 2.5
                // ha.
                areaHa += polygonUtm.Area() / 10000.0;
            }
        }

        for (int column = 0; column < numericColumns.Count; column++)
        {
            // Each column's legend spans its own minimum to maximum between two fixed colors, with
            // NumDivisoes ranges. When every value is equal, the upper limit becomes minimum plus
            // one so the span is not zero. For example, all values 80 give 80 to 81.
            legendas.Add(new LegendaAscendingCustomStrategyFertil(
                new Color(255, 0, 255, 0),
                new Color(255, 255, 0, 0),
                minVals[column],
                maxVals[column] > minVals[column] ? maxVals[column] : minVals[column] + 1,
                0,
                NumDivisoes,
                true));

            areasRanges.Add(new List<float>());
            for (int i = 0; i < NumDivisoes; i++)
            {
                areasRanges[column].Add(0);
            }

            int count = 0;
            // Each polygon's area goes to the first range where start <= value < end. The last
            // range also takes values at or above its start, so the column maximum lands in the
            // last slot. For example, with ranges ending at 100, a value of 100 falls into the
            // last range.
            ColorRange[] ranges = legendas[column].GetRanges().ToArray();
            foreach (Polygon2D polygon in polygons)
            {
                // count walks sensores[column] in the same order as polygons, which works because
                // both lists were filled in one loop.
                float currentValue = sensores[column][count++];
                for (int i = 0; i < ranges.Length; i++)
                {
                    if (currentValue >= ranges[i].StartRange && (currentValue < ranges[i].EndRange || i == ranges.Length - 1))
                    {
                        float areaHaCurrent = (float)polygon.Area() / 10000;
                        areasRanges[column][i] += areaHaCurrent;
                        break;
                    }
                }
            }

            Point2D boundsLow = new Point2D(minX, minY);
            Point2D boundsHigh = new Point2D(maxX, maxY);
            Rectangle2D shapeBounds = new Rectangle2D(
                ref boundsLow,
                ref boundsHigh);
            // Bounds do not depend on the column, so every pass stores the same rectangle.
            bounds = shapeBounds;

            porcentagens.Add(new List<float>());
            for (int i = 0; i < NumDivisoes; i++)
            {
                if (areaHa > 0)
                {
                    // Share of total area per range. For example, 3 ha of a 12 ha map gives 25.
                    // When the total area is zero, every percentage is 0.
                    porcentagens[column].Add((areasRanges[column][i] / (float)areaHa) * 100);
                }
                else
                {
                    porcentagens[column].Add(0);
                }
            }
        }

        for (int legenda = 0; legenda < legendas.Count; legenda++)
        {
            // Builds one legend item per range for this column. Each item carries its color,
            // hectares, percentage and range limits, and flags for the first and last entries.
            items.Add(new List<ItemLegenda>());
            ColorRange[] rangesLegenda = legendas[legenda].GetRanges().ToArray();
            for (int i = 0; i < rangesLegenda.Length; i++)
            {
                ItemLegenda newItem = new()
                {
                    Color = rangesLegenda[i].Color,
                    Value = areasRanges[legenda][i],
                    Percentage = porcentagens[legenda][i],
                    RangeStart = rangesLegenda[i].StartRange,
                    RangeEnd = rangesLegenda[i].EndRange,
                    IsFirstItem = i == 0,
                    IsLastItem = i == rangesLegenda.Length - 1
                };

                items[legenda].Add(newItem);
            }
        }

        // Legends are applied in the same column order, so layer i gets legend i.
        for (int i = 0; i < layersSensores.Length; i++)
        {
            await AlterarLegenda(layersSensores[i], legendas[i]).WithSync();
        }

        layerPins = await Bus.Send
        (
            new CadastrarLayerMutavel(identidadeMapa,
                LayerType.Point)
        ).NoSync();

        if (layerPins != null)
        {
            // The pin is created at float.MaxValue coordinates, the same as the initial
            // pinsPosition, and stays there until a click moves it.
            pin = await Bus.Send
            (
                new CadastrarImagemMutavel(
                    layerPins,
                    ImageType.PIN,
                    new Point2D(float.MaxValue, float.MaxValue),
                    0.6f)
            ).NoSync();
            // Order matters: visibility distances need bounds, SelectMap shows map 0 and fills the
            // legend without being awaited, and then the view is framed.
            await ConfiguraDistanciaDeVizualizacao().ConfigureAwait(false);
            SelectMap(0);
            await TaskEnquadrarView().ConfigureAwait(false);
        }
    }

    private async Task ConfiguraDistanciaDeVizualizacao()
    {
        // Runs only when all four edges are nonzero. The visibility distance is the larger side of
        // the bounds plus a 20% margin split between both sides. For example, bounds of 1000 m by
        // 500 m become 1200 by 600, which gives 1200. Every sensor layer gets the same value.
        if (bounds.Left != 0 && bounds.Right != 0 && bounds.Bottom != 0 && bounds.Top != 0)
        {
            for (int i = 0; i < layersSensores.Length; i++)
            {
                if (layersSensores[i] == null) continue;

                double marginPercent = 0.20;
                double heightWithMargin = (bounds.Top - bounds.Bottom) * marginPercent;
                double widthWithMargin = (bounds.Right - bounds.Left) * marginPercent;

                double minX = bounds.Left + (-widthWithMargin / 2);
                double maxX = bounds.Right + (widthWithMargin / 2);
                double minY = bounds.Bottom + (-heightWithMargin / 2);
                double maxY = bounds.Top + (heightWithMargin / 2);

                await Bus.Send(new AlterarDistanciaDeVizualizacaoLayerImutavel(
                        layersSensores[i],
                        Math.Max((float)(maxY - minY), (float)(maxX - minX))))
                    .WithSync();
            }
        }
    }

    /// <summary>
    ///		Comando para enquadrar view no shape.
    /// </summary>
    private async Task TaskEnquadrarView()
    {
        // começar na thread da view
        await ContextSwitcher.SwitchTo(SynchronizationContext);

        // Framing needs a registered map and bounds with nonzero width and height. Before the
        // import, bounds are zero-sized, so nothing happens.
        if (identidadeMapa == null)
            return;

        if (bounds.Right - bounds.Left != 0 && bounds.Top - bounds.Bottom != 0)
        {
            if (identidadeMapa != null)
            {
                // Calcular bounds com margem
                double marginPercent = 0.20;
                // Adds 20% of each dimension as margin, half on each side. For example, a height
                // of 500 m adds 50 m below and 50 m above.
                double heightWithMargin = (bounds.Top - bounds.Bottom) * marginPercent;
                double widthWithMargin = (bounds.Right - bounds.Left) * marginPercent;

                double minX = bounds.Left + (-widthWithMargin / 2);
                double maxX = bounds.Right + (widthWithMargin / 2);
                double minY = bounds.Bottom + (-heightWithMargin / 2);
                double maxY = bounds.Top + (heightWithMargin / 2);


                await Bus.Send(new LigarVistaAerea(identidadeMapa,
                    (float)minX,
                    (float)minY,
                    (float)maxX,
                    (float)maxY)).WithSync();
                // Zoom is counted from the framed view, so zooming out can never go past this
                // view.
                zoomLevel = 0;
            }
        }
    }

    /// <summary>
    ///		Aplica zoom in.
    /// </summary>
    private async Task TaskZoomIn()
    {
        if (identidadeMapa == null) return;
        await Bus.Send(new AlterarZoom(identidadeMapa, true)).NoSync();
        await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        // zoomLevel counts zoom-ins since the last framing. TaskZoomOut refuses to run while it is
        // zero or below.
        zoomLevel++;
    }

    /// <summary>
    ///		Aplica zoom out.
    /// </summary>
    private async Task TaskZoomOut()
    {
        if (identidadeMapa == null) return;
        if (zoomLevel <= 0) return;

        await Bus.Send(new AlterarZoom(identidadeMapa, false)).NoSync();
        await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
        zoomLevel--;
    }

    /// <summary>
    ///		Callback para cliques no mapa.
    /// </summary>
    private async void On3DMapClick(Vector2 onMapPosition)
    {
        Point2D pinPosition = new Point2D(onMapPosition.X, onMapPosition.Y);
        NearestNeighbour2D<PolygonKdTreeElement> tree = treeNode2D.NearestNeighbours(ref pinPosition, neighbourCount: 10);

        foreach (NeighbourResult<PolygonKdTreeElement> item in tree)
        {
            Polygon2D value = polygons[(int)item.Value.ID];
            if (!value.IsAt(pinPosition))
            {
                System.Diagnostics.Debug.WriteLine($"Outside shape: {onMapPosition.ToString()}");
                continue;
            }

            if (sensores[selected] == null)
                return;
            // The tree ID indexes the selected column's values, because polygons and each sensores
            // list share the same order.
            DoseTeorica = Produto + ": " + sensores[selected][(int)item.Value.ID] + " kg/ha";

            if (legendas[selected] != null)
                CorDoseTeorica = legendas[selected].GetColor(sensores[selected][(int)item.Value.ID]);

            // The click is stored in pinsPosition so that SelectMap can re-evaluate the same spot
            // for another column.
            pinsPosition = pinPosition;
            await Bus.Send
            (
                new AlterarImagemMutavel
                (
                    pin,
                    ImageType.PIN,
                    pinsPosition,
                    scaleFactor: 0.6f
                )
            ).NoSync();

            await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
            break;
        }
    }

    /// <summary>
    ///		Avança para o próximo mapa de taxa variada.
    /// </summary>
    private void NextMap()
    {
        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps == null)
            return;
        // Wraps around the number of numeric columns, capped at NumDivisoes. For example, with 3
        // columns and selected = 2, the next map is 0.
        int numMaps = Math.Min(FindNumericColumns(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Columns).Count, NumDivisoes);

        SelectMap((selected + 1) % numMaps);
    }

    /// <summary>
    ///		Volta para o mapa de taxa variada anterior.
    /// </summary>
    private void PreviousMap()
    {
        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps == null)
            return;

        int numMaps = Math.Min(FindNumericColumns(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Columns).Count, NumDivisoes);

        // Adding numMaps before the modulo keeps the result non-negative. For example, with 3 maps
        // and selected = 0, (0 - 1 + 3) % 3 = 2.
        SelectMap((selected - 1 + numMaps) % numMaps);
    }

    /// <summary>
    ///		Obtém o nome da coluna de sensor baseado no índice.
    /// </summary>
    private string GetSensorName(int index)
    {
        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps == null)
            return "Undefined";

        Debug.Assert(index >= 0 && index <= modeloApresentacaoConfiguracaoProduto.ShapeMaps.Columns.Count,
            "Maximo de 5 colunas por shape file");

        // Also stores the resolved name in colunaSelecionadaName, which TaskComandoVoltar returns
        // when the screen is popped.
        string columnName = FindNumericColumns(modeloApresentacaoConfiguracaoProduto.ShapeMaps.Columns)[index];
        if (columnName == null)
        {
            return "Undefined";
        }
        else
        {
            colunaSelecionadaName = columnName;
            return colunaSelecionadaName;
        }
    }

    /// <summary>
    ///		Seleciona o mapa de taxa variada pelo índice.
    /// </summary>
    private async void SelectMap(int mapIndex)
    {
        // Hides the layer at the old selected index and shows the new one, then redraws and
        // rebuilds Items. It moves the pin back to pinsPosition and re-reads the value under the
        // pin for the new column. selected is updated last, so the old index is still available
        // while the previous layer is hidden.
        if (modeloApresentacaoConfiguracaoProduto.ShapeMaps == null)
            return;

        if (layersSensores == null)
            return;

        Debug.Assert(mapIndex >= 0 && mapIndex <= modeloApresentacaoConfiguracaoProduto.ShapeMaps.Columns.Count,
            "Indice do mapa de taxa variada fora do range valido");

        // The rest runs on the synchronization context, because Produto, Items, DoseTeorica and
        // CorDoseTeorica are bound to the view.
        await ContextSwitcher.SwitchTo(SynchronizationContext);
        Produto = GetSensorName(mapIndex);

        if (layersSensores[selected] != null)
        {
            await Bus.Send
            (
                new AlterarVisibilidadeLayerImutavel(layersSensores[selected], false)
            ).WithSync();
        }

        if (layersSensores[mapIndex] != null)
        {
            await Bus.Send
            (
                new AlterarVisibilidadeLayerImutavel(layersSensores[mapIndex], true)
            ).WithSync();
        }


        await Bus.Send(new RedesenharMapa(identidadeMapa)).WithSync();

        // Fills Items from the precomputed items for the chosen column. The else branch adds
        // NumDivisoes gray placeholder entries with zero values.
        Items.Clear();
        if (items[mapIndex] != null)
            for (int i = 0; i < items[mapIndex].Count; i++)
            {
                Items.Add(items[mapIndex][i]);
            }
        else
            for (int i = 0; i < NumDivisoes; i++)
            {
                ItemLegenda newItem = new()
                {
                    RangeStart = 0,
                    RangeEnd = 0,
                    Percentage = 0,
                    Value = 0,
                    IsFirstItem = i == 0,
                    IsLastItem = i == NumDivisoes - 1,
                    Color = new Color(255, 209, 211, 212)
                };
                Items.Add(newItem);
            }


        // Re-sends the pin at its stored position so it stays in place after the layer switch.
        await Bus.Send
        (
            new AlterarImagemMutavel
            (
                pin,
                ImageType.PIN,
                pinsPosition,
                scaleFactor: 0.6f)
        ).WithSync();

        // Se não houver shape map
        if (treeNode2D == null)
        {
            DoseTeorica = Produto + ": --- kg/ha";
            CorDoseTeorica = new Color(255, 209, 211, 212); // Gray sem dados
        }
        else
        {
            // Atualizar dose teórica com a coluna do mapa selecionado
            NearestNeighbour2D<PolygonKdTreeElement> tree =
                treeNode2D.NearestNeighbours(ref pinsPosition, neighbourCount: 10);
            // Uses the same lookup as On3DMapClick but for the new column. If no polygon contains
            // the pin, the previous dose text and color stay as they are.
            foreach (NeighbourResult<PolygonKdTreeElement> item in tree)
            {
                Polygon2D value = polygons[(int)item.Value.ID];
                if (!value.IsAt(pinsPosition))
                {
                    System.Diagnostics.Debug.WriteLine($"Outside shape: {pinsPosition.ToString()}");
                    continue;
                }

                if (sensores[mapIndex] == null)
                    return;
                DoseTeorica = Produto + ": " +
                              sensores[mapIndex][(int)item.Value.ID] + " kg/ha";

                if (legendas[mapIndex] != null)
                    CorDoseTeorica = legendas[mapIndex].GetColor(sensores[mapIndex][(int)item.Value.ID]);

                // Mover o pin para a posição atual no novo mapa
                await Bus.Send
                (
                    new AlterarImagemMutavel
                    (
                        pin,
                        ImageType.PIN,
                        pinsPosition,
                        scaleFactor: 0.6f)
                ).NoSync();

                await Bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
                break;
            }
        }

        // Recording the index here lets the next call hide this layer before showing another one.
        selected = mapIndex;
    }


    #endregion

    #region Fields

    // Constants
    private static List<Type> numericType = new()
    {
        typeof(Byte), typeof(Int16), typeof(Int32), typeof(Int64),
        typeof(SByte), typeof(UInt16), typeof(UInt32), typeof(UInt64),
        typeof(Single), typeof(Double)
    };


    // Estado básico
    private bool _exibirCarregamento;

    // Mapa e layers
    private IdentidadeMapa? identidadeMapa = null;
    private IMapa3DLight? mapa3DInterface = null;

    // Layers de shape - um para cada coluna de sensor (máximo 5)
    private IdentidadeMapaLayerImutavel[]? layersSensores = null;

    private IdentidadeMapaLayerMutavel? layerPins = null;
    private IdentidadeMapaLayerMutavelGeometria? pin = null;
    /// <summary>
    /// Holds one element per projected polygon. Each element's ID indexes polygons and every inner
    /// list of sensores.
    /// </summary>
    private TreeNode2D<PolygonKdTreeElement> treeNode2D = new TreeNode2D<PolygonKdTreeElement>(maxInterval: 24);
    private List<Polygon2D> polygons = new List<Polygon2D>();
    /// <summary>
    /// sensores is indexed [column][polygon]. items, areasRanges and porcentagens are indexed
    /// [column][range], with NumDivisoes ranges each.
    /// </summary>
    private List<List<float>> sensores = new List<List<float>>();
    private List<List<ItemLegenda>> items = new List<List<ItemLegenda>>();
    private List<List<float>> areasRanges = new List<List<float>>();
    private List<List<float>> porcentagens = new List<List<float>>();
    /// <summary>
    /// The last clicked point in projected metres. It starts at float.MaxValue coordinates, the
    /// same as the pin's initial position.
    /// </summary>
    private Point2D pinsPosition = new Point2D(float.MaxValue, float.MaxValue);
    /// <summary>
    /// Zero-sized until the import sets it. While it is zero-sized, framing and visibility distance
    /// changes are skipped.
    /// </summary>
    private Rectangle2D bounds = new Rectangle2D(Point2D.Zero, 0, 0);

    private int selected = 0;
    private string _produto = string.Empty;
    private Color _corDoseTeorica;
    private string _doseTeorica = string.Empty;
    private bool bordeTravarShown = true;

    private ConfiguracaoProdutoDoses modeloApresentacaoConfiguracaoProduto;
    private List<LegendWithPaint> legendas = new();
    /// <summary>
    /// Zero right after framing. The zoom-in and zoom-out tasks move it up and down.
    /// </summary>
    private int zoomLevel = 0;

    private string colunaSelecionadaName = string.Empty;

    // Commands
    private ICommand _ComandoEnquadrarView;
    private ICommand _ComandoZoomOut;
    private ICommand _ComandoZoomIn;
    private ICommand _ComandoAnterior;
    private ICommand _ComandoProximo;

    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// Disposal is handed to the base presentation model.
    /// </summary>
    void IDisposable.Dispose() => base.Dispose();

    #endregion
}
