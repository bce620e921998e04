/*
 * Drives a work map for a fertilizer application. Once a map view is assigned, a background
 * sequence registers the map over the bus, sets the camera, draws the contour, loads continuous
 * telemetry, builds ten hidden polygon layers with their legend data, and frames the view. After
 * that, the UI switches layers by product and sensor, reclassifies legends and zooms. On a map
 * click it finds the clicked polygon through a kd-tree and shows that polygon's readings in a
 * popup. The layer array, the legend array and the telemetry list are shared by index, so their
 * slot order must stay the same in every method that fills or reads them.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Numerics;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mapa.Mensagens.Veiculos.Dados;
using Solribex.Maquina.Cadastro.ModeloAplicacao.DominioControlador.Controladores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua;
using Solribex.Mathematics.Infraestrutura.KDTree;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Presentation.View;
using Solribex.Threading;
using Color = System.Drawing.Color;
using Point2D = Solribex.Mathematics.Model.Geometry.DoublePrecision.Point2D;
using Rectangle2D = Solribex.Mathematics.Model.Geometry.DoublePrecision.Rectangle2D;

// ReSharper disable InconsistentNaming

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public partial class ModeloApresentacaoMapaTrabalho : ModeloApresentacaoControladorFertilIdentidade, IDisposable
{
	/// <summary>
	/// Black at alpha 102 of 255, about 40% opaque.
	/// </summary>
	public Color BorderColor { get; } = Color.FromArgb(102, 0, 0, 0);

	private IMapa3DLight mapa3DInterface;

	private IdentidadeMapa identidadeMapa;

	private IdentidadeMapaLayerMutavel layerPins;

	private IdentidadeMapaLayerMutavelGeometria pin;

	private GeoPolygon2D? contornoTrabalho;

	/// <summary>
	/// Union of all telemetry polygon bounds, grown as each polygon is added; TaskEnquadrarView
	/// joins it with contourBounds to frame the view.
	/// </summary>
	private Rectangle2D telemetryBounds;

	private Rectangle2D contourBounds;

	/// <summary>
	/// Set once from the first geometry point found; every polygon is converted against this zone,
	/// so all coordinates share one metric frame.
	/// </summary>
	private UtmZoneRelative zone;

	/// <summary>
	/// Slot in identidadeLayers and dadosLegenda of the layer now shown; it starts at 0, the
	/// dose-error layer of the first product.
	/// </summary>
	private int currentLayer;

	/// <summary>
	/// Counts zoom steps since the last framing: TaskEnquadrarView resets it to 0, and each zoom in
	/// or out adds or subtracts one.
	/// </summary>
	private int zoomLevel;

	/// <summary>
	/// Ten slots laid out as sensor group times three plus product: 0–2 dose error for products
	/// 1–3, 3–5 real dose, 6–8 real RPM, and 9 speed for all products. A slot stays null if its
	/// layer could not be registered.
	/// </summary>
	private IdentidadeMapaLayerImutavel[] identidadeLayers = new IdentidadeMapaLayerImutavel[10];

	/// <summary>
	/// Polygons with their sensor readings. A polygon's position in this list is the ID stored for
	/// it in kdTree, so entries may only be appended.
	/// </summary>
	private List<DadosTelemetria> dadosTelemetrias = new ();

	/// <summary>
	/// Legend data per layer, indexed the same way as identidadeLayers.
	/// </summary>
	private DadosLegenda[] dadosLegenda = new DadosLegenda[10];

	/// <summary>
	/// Spatial index over the telemetry polygons; On3DMapClick queries it for candidates near a
	/// click.
	/// </summary>
	private TreeNode2D<PolygonKdTreeElement> kdTree = new (24);

	public ModeloApresentacaoMapaTrabalho(
		Bus bus,
		NavigationController navigationController,
		SynchronizationContext synchronizationContext,
		MessageDialog messageDialog) :
		base(
			bus,
			messageDialog,
			synchronizationContext,
			navigationController)
	{
		// Each command runs its task through SynchronizedCommand.
		this.ComandoEnquadrarView = new SynchronizedCommand(TaskEnquadrarView);
		this.ComandoZoomIn = new SynchronizedCommand(TaskZoomIn);
		this.ComandoZoomOut = new SynchronizedCommand(TaskZoomOut);
	}
	

	private ICommand comandoEnquadrarView;

	public ICommand ComandoEnquadrarView
	{
		get => this.comandoEnquadrarView;
		set
		{
			if (Equals(this.comandoEnquadrarView, value))
				return;

			this.comandoEnquadrarView = value;
			this.OnPropertyChanged(nameof(ComandoEnquadrarView));
		}
	}

	private ICommand comandoZoomIn;

	public ICommand ComandoZoomIn
	{
		get => this.comandoZoomIn;
		set
		{
			if (Equals(this.comandoZoomIn, value))
				return;

			this.comandoZoomIn = value;
			this.OnPropertyChanged(nameof(ComandoZoomIn));
		}
	}

	private ICommand comandoZoomOut;

	public ICommand ComandoZoomOut
	{
		get => this.comandoZoomOut;
		set
		{
			if (Equals(this.comandoZoomOut, value))
				return;

			this.comandoZoomOut = value;
			this.OnPropertyChanged(nameof(ComandoZoomOut));
		}
	}

	/// <summary>
	/// These four readings come from the clicked polygon and are set by On3DMapClick for the popup.
	/// </summary>
	private float velocidade;

	public float Velocidade
	{
		get => this.velocidade;
		set
		{
			if (this.velocidade == value)
				return;

			this.velocidade = value;
			this.OnPropertyChanged(nameof(Velocidade));
		}
	}

	private float doseReal;

	public float DoseReal
	{
		get => this.doseReal;
		set
		{
			if (this.doseReal == value)
				return;

			this.doseReal = value;
			this.OnPropertyChanged(nameof(DoseReal));
		}
	}

	private float erroDaDose;

	public float ErroDaDose
	{
		get => this.erroDaDose;
		set
		{
			if (this.erroDaDose == value)
				return;

			this.erroDaDose = value;
			this.OnPropertyChanged(nameof(ErroDaDose));
		}
	}

	private float rpm;

	public float RPM
	{
		get => this.rpm;
		set
		{
			if (this.rpm == value)
				return;

			this.rpm = value;
			this.OnPropertyChanged(nameof(RPM));
		}
	}

	/// <summary>
	/// Colour ranges of the current layer's legend; TaskAlterarLegenda replaces them.
	/// </summary>
	private ReadOnlyCollection<ColorRange> ranges =
		new List<ColorRange>().AsReadOnly();

	public ReadOnlyCollection<ColorRange> Ranges
	{
		get => this.ranges;
		set
		{
			if (Equals(this.ranges, value))
				return;

			this.ranges = value;
			this.OnPropertyChanged(nameof(Ranges));
		}
	}

	/// <summary>
	/// Classification methods offered for the legend; LegendaAtual starts at the first one.
	/// </summary>
	private ReadOnlyCollection<string> legendas =
		new List<string>
		{
			StringsFertil.LegendaQuebrasNaturais,
			StringsFertil.LegendaQuantis,
			StringsFertil.LegendaIntervalosIguais,
			StringsFertil.LegendaDesvioPadrao
		}.AsReadOnly();

	public ReadOnlyCollection<string> Legendas
	{
		get => this.legendas;
		set
		{
			if (Equals(this.legendas, value))
				return;

			this.legendas = value;
			this.OnPropertyChanged(nameof(Legendas));
		}
	}

	/// <summary>
	/// Each entry's position is the sensor index that TaskAlterarSensor switches on, so reordering
	/// this list changes which layer each choice shows.
	/// </summary>
	private ReadOnlyCollection<string> sensores =
		new List<string>
		{
			StringsFertil.ErroDaDoseNormal,
			StringsFertil.DoseRealNormal,
			StringsFertil.RPMReal,
			StringsFertil.VelocidadeNormal
		}.AsReadOnly();

	public ReadOnlyCollection<string> Sensores
	{
		get => this.sensores;
		set
		{
			if (Equals(this.sensores, value))
				return;

			this.sensores = value;
			this.OnPropertyChanged(nameof(Sensores));
		}
	}

	public ObservableCollection<string> Produtos { get; } = new ();

	private string legendaAtual = StringsFertil.LegendaQuebrasNaturais;

	public string LegendaAtual
	{
		get => this.legendaAtual;
		set
		{
			if (string.Equals(this.legendaAtual, value, StringComparison.Ordinal))
				return;

			this.legendaAtual = value;
			this.OnPropertyChanged(nameof(LegendaAtual));
		}
	}

	private string sensorAtual = StringsFertil.ErroDaDoseNormal;

	public string SensorAtual
	{
		get => this.sensorAtual;
		set
		{
			if (string.Equals(this.sensorAtual, value, StringComparison.Ordinal))
				return;

			this.sensorAtual = value;
			this.OnPropertyChanged(nameof(SensorAtual));
		}
	}

	/// <summary>
	/// OnRunStarting replaces this with the first available product; TaskAlterarSensor and
	/// On3DMapClick compare it against the product strings.
	/// </summary>
	private string produtoAtual = " ";

	public string ProdutoAtual
	{
		get => this.produtoAtual;
		set
		{
			if (string.Equals(this.produtoAtual, value, StringComparison.Ordinal))
				return;

			this.produtoAtual = value;
			this.OnPropertyChanged(nameof(ProdutoAtual));
		}
	}

	public IMapa3DLight Mapa3DInterface
	{
		get => this.mapa3DInterface;
		set
		{
			if (Equals(this.mapa3DInterface, value))
				return;

			this.mapa3DInterface = value;
			this.OnPropertyChanged(nameof(Mapa3DInterface));

			// Assigning a non-null view starts the whole load sequence on a background task, and
			// the setter returns without waiting for it.
			if (this.mapa3DInterface != null)
			{
				_ = Task.Run(
					async () =>
					{
						this.Carregando = true;
						// If the map cannot be registered, the loading flag is cleared and nothing
						// else runs.
						if (!await CadastrarMapa()
							.WithSync())
						{
							this.Carregando = false;
							return;
						}

						if (this.identidadeMapa != null)
						{
							_ = await this.Bus.Send(
									new AlterarVisibilidadeGrid(
										this.identidadeMapa,
										true,
										true))
								.NoSync();

							await this.ConfigurarCamara()
								.WithSync();

							await
								this.DesenharContorno()
									.WithSync();

							// Telemetry is loaded before framing, because TaskEnquadrarView reads
							// telemetryBounds and returns early while its width is zero.
							await
								this.PreencherTelemetriasContinuas()
									.WithSync();

							await this.TaskEnquadrarView()
								.WithSync();
						}

						// Returns to the synchronization context before bindable state is changed.
						await ContextSwitcher.SwitchTo(this.SynchronizationContext);
						this.Carregando = false;

						// With no work identity, an error popup is shown and the session query is
						// skipped.
						if (this.ModeloControlador.SessaoDoDispositivo.Comando
							    .IdentidadeTrabalho ==
						    null)
						{
							this.ShowPopupErro?.Invoke(
								this,
								(StringsFertil.Erro,
									StringsFertil
										.IdentidadeDoTrabalhoInvalida));

							return;
						}

						// Queries work sessions for this device's work under the fertilizer
						// application type, passing 0 and 100 as the last two arguments.
						ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao
							obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao =
								new (this.ModeloControlador
									     .SessaoDoDispositivo
									     .Identidade
									     .IdentidadeDispositivo,
									new
										IdentidadeTrabalhoPorAplicacao
										(this.ModeloControlador
											 .SessaoDoDispositivo
											 .Comando
											 .IdentidadeTrabalho,
											FabricaIdentidadeTipoAplicacao
												.Fertil),
									0,
									100);

						var consultaSessoes = await
							this.Bus.Send(
								obterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao).WithSync();

						// If the query yields no value, a warning popup is raised.
						if (!consultaSessoes.TryGetValue(out var todosSessoesDeTrabalho,
							    out var sessoesAviso))
						{
							this.ShowPopupErro?.Invoke(
								this,
								(StringsFertil.Warning,
									StringsFertil
										.SessoesDeTrabalhoNaoEncontradas));
						}
					});
			}
		}
	}

	/// <summary>
	/// ErroDoseDe and ErroDoseAte start at 5 and 10. Changing either one runs its change handler,
	/// which enables legend editing.
	/// </summary>
	private float erroDoseDe = 5.0f;

	public float ErroDoseDe
	{
		get => this.erroDoseDe;
		set
		{
			if (this.erroDoseDe == value) return;

			this.erroDoseDe = value;

			this.OnErroDoseDeChanged();

			this.OnPropertyChanged(nameof(ErroDoseDe));
		}
	}

	private float erroDoseAte = 10.0f;

	public float ErroDoseAte
	{
		get => this.erroDoseAte;
		set
		{
			if (this.erroDoseAte == value) return;

			this.erroDoseAte = value;

			this.OnErroDoseAteChanged();

			this.OnPropertyChanged(nameof(ErroDoseAte));
		}
	}

	private bool isAlterarLegendaEnabled;

	public bool IsAlterarLegendaEnabled
	{
		get => this.isAlterarLegendaEnabled;
		set
		{
			if (this.isAlterarLegendaEnabled == value)
				return;

			this.isAlterarLegendaEnabled = value;
			this.OnPropertyChanged(nameof(IsAlterarLegendaEnabled));
		}
	}

	private bool popupIsVisible;

	public bool PopupIsVisible
	{
		get => this.popupIsVisible;
		set
		{
			if (this.popupIsVisible == value)
				return;

			this.popupIsVisible = value;
			this.OnPropertyChanged(nameof(PopupIsVisible));
		}
	}
	
	/// <summary>
	/// Starts true, so the view shows loading until the map sequence finishes or fails.
	/// </summary>
	private bool carregando = true;

	public bool Carregando
	{
		get => this.carregando;
		set
		{
			if (this.carregando == value)
				return;

			this.carregando = value;
			this.OnPropertyChanged(nameof(Carregando));
		}
	}

	/// <summary>
	/// Rebuilds the shown ranges from the current layer's legend under the chosen classification,
	/// applies that classification to every registered layer, then redraws. Returns early while the
	/// current slot has no legend data, as before telemetry is loaded.
	/// </summary>
	public async Task TaskAlterarLegenda()
	{
		await ContextSwitcher.SwitchTo(this.SynchronizationContext);
		if (this.dadosLegenda[this.currentLayer] == null)
		{
			return;
		}

		this.Ranges = this.dadosLegenda[this.currentLayer].GetLegenda(this.LegendaAtual)
			.GetRanges()
			.ToList()
			.AsReadOnly();

		for (var i = 0; i < this.identidadeLayers.Length; i++)
		{
			if (this.identidadeLayers[i] == null)
			{
				continue;
			}

			// Slot i of dadosLegenda matches slot i of identidadeLayers, so each layer gets a
			// legend built from its own sensor values.
			_ = await this.Bus.Send(
				new AlterarLegendaImutavel(
					this.identidadeLayers[i],
					this.dadosLegenda[i]
						.GetLegenda(this.LegendaAtual))).WithSync();
		}

		_ = await this.Bus.Send(
			new RedesenharMapa(this.identidadeMapa)).WithSync();

	}

	/// <summary>
	/// Maps the selected product and sensor to a layer slot, hides the old layer, shows the new one
	/// and redraws.
	/// </summary>
	public async Task TaskAlterarSensor()
	{
		await ContextSwitcher.SwitchTo(this.SynchronizationContext);

		// Stays 0 if the product or sensor matches none of the listed ones. Example: Produto2 with
		// the second sensor (index 1) gives slot 4, real dose for product 2; the fourth sensor
		// gives slot 9 for any product.
		var layerIndex = 0;
		var sensorIndex = this.Sensores.IndexOf(this.SensorAtual);

		if (this.ProdutoAtual == StringsFertil.Produto1)
		{
			switch (sensorIndex)
			{
				case 0:
					layerIndex = 0;
					break;
				case 1:
					layerIndex = 3;
					break;
				case 2:
					layerIndex = 6;
					break;
				case 3:
					layerIndex = 9;
					break;
			}
		}

		if (this.ProdutoAtual == StringsFertil.Produto2)
		{
			switch (sensorIndex)
			{
				case 0:
					layerIndex = 1;
					break;
				case 1:
					layerIndex = 4;
					break;
				case 2:
					layerIndex = 7;
					break;
				case 3:
					layerIndex = 9;
					break;
			}
		}

		if (this.ProdutoAtual == StringsFertil.Produto3)
		{
			switch (sensorIndex)
			{
				case 0:
					layerIndex = 2;
					break;
				case 1:
					layerIndex = 5;
					break;
				case 2:
					layerIndex = 8;
					break;
				case 3:
					layerIndex = 9;
					break;
			}
		}

		// The two visibility sends are not awaited; the redraw below is.
		if (this.identidadeLayers[this.currentLayer] != null)
			_ = this.Bus.Send(
				new AlterarVisibilidadeLayerImutavel(
					this.identidadeLayers[this.currentLayer],
					false));

		if (this.identidadeLayers[layerIndex] != null)
			_ = this.Bus.Send(
				new AlterarVisibilidadeLayerImutavel(
					this.identidadeLayers[layerIndex],
					true));

		_ = await this.Bus.Send(
			new RedesenharMapa(this.identidadeMapa)).WithSync();

		// Updated last, so the hide above targets the layer that was shown before this call.
		this.currentLayer = layerIndex;
	}

	/// <summary>
	/// Disposes the base first, then the kd-tree.
	/// </summary>
	public void Dispose()
	{
		base.Dispose();
		this.kdTree.Dispose();
	}

	/// <summary>
	/// Registers the view as a map and returns false, after an error dialog, if no map identity
	/// comes back. On success it hooks On3DMapClick as the map's click callback.
	/// </summary>
	private async Task<bool> CadastrarMapa()
	{
		this.identidadeMapa = await this.Bus.Send(
			new CadastrarMapa(this.Mapa3DInterface)).NoSync();

		if (this.identidadeMapa == null)
		{
			// Switches to the synchronization context before showing the dialog.
			await ContextSwitcher.SwitchTo(this.SynchronizationContext);

			_ = await this.MessageDialog.ShowAsync(
				StringsFertil
					.NaoFoiPossivelCadastrarOMapa,
				StringsFertil.Erro,
				EventLevel.Error).NoSync();

			return false;
		}

		_ = await this.Bus.Send(
			new DefinirClickCallback(
				this.identidadeMapa,
				this.On3DMapClick)).NoSync();

		return true;
	}

	/// <summary>
	/// Turns perspective off and sends SelecionarVeiculo with the value 255; does nothing without a
	/// map identity.
	/// </summary>
	private async Task ConfigurarCamara()
	{
		if (this.identidadeMapa == null)
		{
			return;
		}

		_ = await this.Bus.Send(
			new LigarPerspectiva(
				this.identidadeMapa,
				false)).NoSync();

		_ = await this.Bus.Send(
			new SelecionarVeiculo(
				new (this.identidadeMapa, 255))).NoSync();
	}

	/// <summary>
	/// Registers one polygon layer, sends every telemetry polygon with the given sensor's value,
	/// then hides the layer and stores it in the given slot. The per-polygon sends are not awaited.
	/// If registration fails, the slot is left unchanged.
	/// </summary>
	private async Task CarregarLayer(
		IdentidadeSensor identidade,
		int layerIndex)
	{
		var identidadeMapaLayerImutavel = await this.Bus.Send(
			new CadastrarLayerImutavel(
				this.identidadeMapa,
				LayerType.Polygon)).NoSync();

		if (identidadeMapaLayerImutavel == null)
		{
			Debug.Assert(false, "Erro ao criar layer");
			return;
		}

		foreach (var dado in this.dadosTelemetrias)
		{
			_ = this.Bus.Send(
				new CadastrarPoligonoImutavel(
					identidadeMapaLayerImutavel,
					dado.Polygon,
					dado.GetSensor(identidade)));
		}

		_ = this.Bus.Send(new AlterarVisibilidadeLayerImutavel(identidadeMapaLayerImutavel, false));

		this.identidadeLayers[layerIndex] = identidadeMapaLayerImutavel;
	}

	/// <summary>
	/// Loads continuous telemetry for the work, converts it to metric polygons, indexes them, and
	/// builds the ten layers and legends. It stops if the work or map identity is missing, if the
	/// reply fails or carries a warning other than Nenhum, or if no section has geometry.
	/// </summary>
	private async Task PreencherTelemetriasContinuas()
	{
		var identidadeTrabalho = this.ModeloControlador?.SessaoDoDispositivo?.Comando?.IdentidadeTrabalho;
		if (identidadeTrabalho != null && this.identidadeMapa != null)
		{

			// Requests items from 0 up to int.MaxValue.
			var res = await
				this.Bus.Send(
					new ObterTodasTelemetriasContinuaGeometriaPorTrabalhoPorAplicacao(
						this.ModeloControlador.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
						new (this.ModeloControlador.SessaoDoDispositivo.Comando.IdentidadeTrabalho,
							Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Fertil), 0, int.MaxValue)).NoSync();

			if (!res.TryGetValue(out var resposta, out var aviso) ||
			    aviso != (int)AvisosTelemetriaContinua.Nenhum)
			{
				Debug.Assert(false, "Falha ao obter telemetrias");
				return;
			}

			if (resposta == null)
			{
				Debug.Assert(false, "Falha ao obter telemetrias");
				return;
			}

			var valores = resposta.Itens.Where(x => x != null)
				.ToArray();

			// The first section with at least one geometry point supplies the point that sets the
			// UTM zone.
			var secao = valores.SelectMany(t => t.Secoes).FirstOrDefault(s => s.Geometria.Length > 0);

			if (secao is null)
			{
				return;
			}

			// The zone is set only while null, so later calls reuse the same frame.
			if (this.zone == null)
			{
				var position2D = secao.Geometria[0];
				this.zone = new (ref position2D);
			}

			foreach (var valor in valores)
			{
				foreach (var item in valor.Secoes)
				{
					var geometria = item.Geometria;
					var valoresGeometria = UtmConversions.ToUtm(ref geometria, this.zone).ToMetrePolygon();

					var newElement = new DadosTelemetria(valoresGeometria, item.ColecaoValorSensor);

					// The ID is the list count before Add, which is this element's index in
					// dadosTelemetrias; On3DMapClick relies on that.
					this.kdTree.AddPoint(new PolygonKdTreeElement(newElement.Polygon, (uint)this.dadosTelemetrias.Count));
					this.dadosTelemetrias.Add(newElement);
					var bounds = newElement.Bounds;
					this.telemetryBounds = this.telemetryBounds.ExtendToInclude(ref bounds);
				}
			}

			// These slot numbers must match the mapping in TaskAlterarSensor.
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.ErroDaDoseP1, 0).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.ErroDaDoseP2, 1).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.ErroDaDoseP3, 2).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.DoseRealP1, 3).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.DoseRealP2, 4).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.DoseRealP3, 5).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.RpmRealP1, 6).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.RpmRealP2, 7).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.RpmRealP3, 8).NoSync();
			await this.CarregarLayer(FabricaIdentidadeSensorFertil.Velocidade, 9).NoSync();

			// Each legend slot uses the same sensor as the layer loaded into that slot just above.
			this.dadosLegenda[0] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.ErroDaDoseP1);
			this.dadosLegenda[1] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.ErroDaDoseP2);
			this.dadosLegenda[2] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.ErroDaDoseP3);
			this.dadosLegenda[3] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.DoseRealP1);
			this.dadosLegenda[4] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.DoseRealP2);
			this.dadosLegenda[5] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.DoseRealP3);
			this.dadosLegenda[6] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.RpmRealP1);
			this.dadosLegenda[7] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.RpmRealP2);
			this.dadosLegenda[8] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.RpmRealP3);
			this.dadosLegenda[9] = new (this.dadosTelemetrias, FabricaIdentidadeSensorFertil.Velocidade);

			// Applies the current classification to all new layers, then shows the current layer,
			// which CarregarLayer left hidden.
			await this.TaskAlterarLegenda().NoSync();

			_ = await this.Bus.Send(
				new AlterarVisibilidadeLayerImutavel(
					this.identidadeLayers[this.currentLayer], true)).NoSync();

			// A separate image layer holds one pin. The pin is created at float.MaxValue
			// coordinates, and On3DMapClick moves it.
			this.layerPins = await this.Bus.Send(
				new CadastrarLayerMutavel(this.identidadeMapa,
					LayerType.Image)).NoSync();

			if (this.layerPins != null)
			{
				this.pin =
					await this.Bus.Send(
						new CadastrarImagemMutavel(
							this.layerPins,
							ImageType.Drawable,
							new Point2D(float.MaxValue, float.MaxValue),
							0.6f)).NoSync();
			}
		}
	}

	/// <summary>
	/// A change to either bound enables legend editing; OnRunStarting disables it again.
	/// </summary>
	private void OnErroDoseDeChanged()
	{
		this.IsAlterarLegendaEnabled = true;
	}

	private void OnErroDoseAteChanged()
	{
		this.IsAlterarLegendaEnabled = true;
	}

	/// <summary>
	/// Takes the ten kd-tree elements nearest the click and uses the first whose polygon contains
	/// the click point. That polygon's readings for the selected product, plus speed, fill the
	/// popup, and the pin moves to the click point. If no polygon contains the click, the popup
	/// stays hidden and the position goes to debug output.
	/// </summary>
	private async void On3DMapClick(Vector2 onMapPosition)
	{
		if (this.kdTree == null)
			return;

		var center = new Point2D(onMapPosition.X, onMapPosition.Y);

		// Hidden first, so a click outside every polygon leaves no stale popup.
		this.PopupIsVisible = false;

		var neighbourEnumerator = this.kdTree.NearestNeighbours(
			ref center,
			10);

		foreach (var nearestNeighbor in neighbourEnumerator)
		{
			// The kd-tree ID is the index into dadosTelemetrias.
			var dado = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID];
			var polygon = dado.Polygon;

			if (!polygon.IsAt(center))
			{
				continue;
			}

			_ = await this.Bus.Send(
				new AlterarImagemMutavel(
					this.pin,
					ImageType.Drawable,
					center,
					0.6f)).NoSync();

			_ = await this.Bus.Send(
				new RedesenharMapa(this.identidadeMapa)).NoSync();

			// Only the selected product's dose, dose error and RPM are copied; speed is set
			// whatever the product.
			if (this.ProdutoAtual == StringsFertil.Produto1)
			{
				this.DoseReal = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].DoseReal1;
				this.ErroDaDose = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].ErroDaDose1;
				this.RPM = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].RPMReal1;
			}

			if (this.ProdutoAtual == StringsFertil.Produto2)
			{
				this.DoseReal = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].DoseReal2;
				this.ErroDaDose = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].ErroDaDose2;
				this.RPM = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].RPMReal2;
			}

			if (this.ProdutoAtual == StringsFertil.Produto3)
			{
				this.DoseReal = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].DoseReal3;
				this.ErroDaDose = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].ErroDaDose3;
				this.RPM = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].RPMReal3;
			}

			this.Velocidade = this.dadosTelemetrias[(int)nearestNeighbor.Value.ID].Velocidade;

			this.PopupIsVisible = true;
			return;
		}

		Debug.WriteLine(@"Outside shape: " + onMapPosition);
	}
	
	/// <summary>
	/// Frames the aerial view on the union of telemetry and contour bounds, with a 10% margin on
	/// each side. Example: bounds from x 0 to 100 give a margin width of 20, so the view spans -10
	/// to 110; y is handled the same way.
	/// </summary>
	private async Task TaskEnquadrarView()
	{
		var bounds = this.telemetryBounds.ExtendToInclude(ref this.contourBounds);

		// Returns while there is nothing to frame, as before any bounds have been set.
		if (bounds.Width == 0 || bounds.Right == 0) return;

		if (this.identidadeMapa == null) return;

		const double percentReduce = 0.2;

		var width = bounds.Width * percentReduce;
		var height = bounds.Height * percentReduce;

		var x = bounds.Left + (-width / 2);
		var x1 = bounds.Right + (width / 2);
		var y = bounds.Bottom + (-height / 2);
		var y1 = bounds.Top + (height / 2);

		_ = await this.Bus.Send(
			new LigarVistaAerea(this.identidadeMapa,
				(float)x,
				(float)y,
				(float)x1,
				(float)y1)).WithSync();

		// Sets the first layer's viewing distance to the larger span of the framed area and resets
		// the zoom counter.
		if (this.identidadeLayers[0] != null)
		{
			_ = await
				this.Bus.Send(
					new AlterarDistanciaDeVizualizacaoLayerImutavel(
						this.identidadeLayers[0], MathF.Max((float)(x1 - x), (float)(y1 - y)))).NoSync();

			this.zoomLevel = 0;
		}
	}

	/// <summary>
	/// Fills the product list by controller type: one product for the four Aplicador/compatibilizer
	/// cases, two for the two Misturador cases, and three for the tactical mixers and
	/// Fertilizacao8. It then selects the first product and disables legend editing.
	/// </summary>
	protected override async Task OnRunStarting(IdentidadeTipoControladorFertil input)
	{
		await base.OnRunStarting(input);

		Debug.Assert(this.ModeloControlador != null, "Não foi possivel obter a identidade do trabalho");

		switch (input)
		{
			case IdentidadeTipoControladorFertil.Aplicador_Fertil:
			case IdentidadeTipoControladorFertil.Compatibilizador_Aplicador_Fertil:
			case IdentidadeTipoControladorFertil.Compatibilizador_Aplicador_Tatico_Fertil:
			case IdentidadeTipoControladorFertil.Controlador_MTX_Compatibilizador_Fertil:
				this.Produtos.Clear();
				this.Produtos.Add(StringsFertil.Produto1);
				break;
			case IdentidadeTipoControladorFertil.Misturador_Fertil:
			case IdentidadeTipoControladorFertil.Misturador_Com_Read_Map_Fertil:
				this.Produtos.Clear();
				this.Produtos.Add(StringsFertil.Produto1);
				this.Produtos.Add(StringsFertil.Produto2);
				break;
			case IdentidadeTipoControladorFertil.Misturador_Tatico_Fertil:
			case IdentidadeTipoControladorFertil.Misturador_Tatico_Com_Read_Map_Fertil:
			case IdentidadeTipoControladorFertil.Fertilizacao8:
				this.Produtos.Clear();
				this.Produtos.Add(StringsFertil.Produto1);
				this.Produtos.Add(StringsFertil.Produto2);
				this.Produtos.Add(StringsFertil.Produto3);
				break;
		}

		this.IsAlterarLegendaEnabled = false;

		this.ProdutoAtual = this.Produtos[0];
	}

	/// <inheritdoc />
	protected override async Task TaskComandoVoltar()
	{
		// Unregisters the map before navigating back. A warning other than Nenhum is appended to
		// the error text and shown, and navigation still proceeds.
		if (this.identidadeMapa != null)
		{
			var aviso = await this.Bus.Send(
				new DescadastrarMapa(this.identidadeMapa)).WithSync();

			if (aviso != AvisosMapa.Nenhum)
			{
				_ = await this.MessageDialog.ShowAsync(
					StringsFertil.NaoFoiPossivelDescadastratOMapa + aviso,
					StringsFertil.Erro,
					EventLevel.Error).WithSync();
			}
		}

		await base.TaskComandoVoltar();
	}

	/// <summary>
	/// Zooms in one step and redraws; zoomLevel changes only after both sends complete.
	/// </summary>
	private async Task TaskZoomIn()
	{
		if (this.identidadeMapa == null) return;

		_ = await this.Bus.Send(
			new AlterarZoom(this.identidadeMapa, true)).NoSync();

		_ = await this.Bus.Send(
			new RedesenharMapa(this.identidadeMapa)).NoSync();

		this.zoomLevel++;
	}

	/// <summary>
	/// Same as TaskZoomIn, but zooms out and decrements the counter.
	/// </summary>
	private async Task TaskZoomOut()
	{
		if (this.identidadeMapa == null) return;

		_ = await this.Bus.Send(
			new AlterarZoom(this.identidadeMapa, false)).NoSync();

		_ = await this.Bus.Send(
			new RedesenharMapa(this.identidadeMapa)).NoSync();

		this.zoomLevel--;
	}
}
