// Substituto do mapa 3D do terminal Solribex (Solribex.Mapa, um renderizador): responde às mensagens de mapa
// guardando em memória o que o renderizador desenharia (mapas, layers, polígonos com valores, legendas,
// visibilidade, imagens, câmera, configuração) e repassa o clique do controle ao callback do mapa.
using System.Numerics;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa;

public sealed class ServicoMapa3D
{
    private readonly object trava = new();
    private readonly Dictionary<IdentidadeMapa, MapaRegistrado> mapas = new();
    private int ultimaIdentidade;

    public ServicoMapa3D(Bus bus)
    {
        Tratar<CadastrarMapa, IdentidadeMapa>(bus, Cadastrar);
        Tratar<DescadastrarMapa, AvisosMapa>(bus, Descadastrar);
        Tratar<DefinirClickCallback, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Callback = m.Callback));
        Tratar<AlterarVisibilidadeGrid, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa =>
        {
            mapa.GradeVisivel = m.Visivel;
            mapa.GradeAuxiliarVisivel = m.AuxiliarVisivel;
        }));
        Tratar<LigarPerspectiva, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Camera = mapa.Camera with { Perspectiva = m.Ligada }));
        Tratar<ConfigurarMapa, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Configuracao = m.Configuracao));
        Tratar<RedesenharMapa, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Redesenhos++));
        Tratar<LigarVistaAerea, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Camera = mapa.Camera with
        {
            VistaAerea = true, MinX = m.MinX, MinY = m.MinY, MaxX = m.MaxX, MaxY = m.MaxY, NivelZoom = 0
        }));
        Tratar<AlterarZoom, AvisosMapa>(bus, m => NoMapa(m.Mapa, mapa => mapa.Camera = mapa.Camera.Zoom(m.Aproximar)));
        Tratar<SelecionarVeiculo, AvisosMapa>(bus, m => NoMapa(m.Veiculo?.Mapa, mapa => mapa.VeiculoSelecionado = m.Veiculo.Id));

        Tratar<CadastrarLayerImutavel, IdentidadeMapaLayerImutavel>(bus, m =>
        {
            if (Mapa(m.Mapa) is not { } mapa) return null;
            var layer = new LayerImutavel(new IdentidadeMapaLayerImutavel(m.Mapa, ++ultimaIdentidade), m.Tipo, trava);
            mapa.layersImutaveis.Add(layer);
            return layer.Identidade;
        });
        Tratar<CadastrarPoligonoImutavel, AvisosMapa>(bus, m => NoLayer(m.Layer, layer => layer.poligonos.Add(new PoligonoComValor(m.Poligono, m.Valor))));
        Tratar<AlterarLegendaImutavel, AvisosMapa>(bus, m => NoLayer(m.Layer, layer => layer.Legenda = m.Legenda));
        Tratar<AlterarVisibilidadeLayerImutavel, AvisosMapa>(bus, m => NoLayer(m.Layer, layer => layer.Visivel = m.Visivel));
        Tratar<AlterarDistanciaDeVizualizacaoLayerImutavel, AvisosMapa>(bus, m => NoLayer(m.Layer, layer => layer.DistanciaVisualizacao = m.Distancia));

        Tratar<CadastrarLayerMutavel, IdentidadeMapaLayerMutavel>(bus, m =>
        {
            if (Mapa(m.Mapa) is not { } mapa) return null;
            var layer = new LayerMutavel(new IdentidadeMapaLayerMutavel(m.Mapa, ++ultimaIdentidade), m.Tipo, trava);
            mapa.layersMutaveis.Add(layer);
            return layer.Identidade;
        });
        Tratar<CadastrarImagemMutavel, IdentidadeMapaLayerMutavelGeometria>(bus, m =>
        {
            if (LayerMutavel(m.Layer) is not { } layer) return null;
            var imagem = new ImagemMapa(new IdentidadeMapaLayerMutavelGeometria(m.Layer, ++ultimaIdentidade), m.Tipo, m.Posicao, m.Escala);
            layer.imagens.Add(imagem);
            return imagem.Identidade;
        });
        Tratar<AlterarImagemMutavel, AvisosMapa>(bus, m =>
        {
            var layer = LayerMutavel(m.Imagem?.Layer);
            var indice = layer?.imagens.FindIndex(i => i.Identidade == m.Imagem) ?? -1;
            if (indice < 0) return AvisosMapa.ImagemNaoEncontrada;
            layer!.imagens[indice] = new ImagemMapa(m.Imagem!, m.Tipo, m.Posicao, m.Escala);
            return AvisosMapa.Nenhum;
        });
    }

    /// <summary>Os mapas cadastrados agora, na ordem do cadastro.</summary>
    public IReadOnlyList<MapaRegistrado> Mapas
    {
        get { lock (trava) return mapas.Values.OrderBy(m => m.Identidade.Id).ToArray(); }
    }

    private void Tratar<TMensagem, TResultado>(Bus bus, Func<TMensagem, TResultado> tratador)
        where TMensagem : IMensagem<TResultado>
        => bus.RegistrarTratador<TMensagem, TResultado>(mensagem =>
        {
            lock (trava) return Task.FromResult(tratador(mensagem));
        });

    private IdentidadeMapa Cadastrar(CadastrarMapa mensagem)
    {
        if (mensagem.Controle is null || mapas.Values.Any(m => m.Controle == mensagem.Controle)) return null;
        var mapa = new MapaRegistrado(new IdentidadeMapa(++ultimaIdentidade), mensagem.Controle, trava);
        mapas.Add(mapa.Identidade, mapa);
        mensagem.Controle.Clicado += mapa.ReceberClique;
        return mapa.Identidade;
    }

    private AvisosMapa Descadastrar(DescadastrarMapa mensagem)
    {
        if (Mapa(mensagem.Mapa) is not { } mapa) return AvisosMapa.MapaNaoEncontrado;
        mapas.Remove(mapa.Identidade);
        mapa.Controle.Clicado -= mapa.ReceberClique;
        return AvisosMapa.Nenhum;
    }

    private MapaRegistrado? Mapa(IdentidadeMapa? identidade)
        => identidade is not null && mapas.TryGetValue(identidade, out var mapa) ? mapa : null;

    private LayerMutavel? LayerMutavel(IdentidadeMapaLayerMutavel? identidade)
        => Mapa(identidade?.Mapa)?.layersMutaveis.Find(l => l.Identidade == identidade);

    private AvisosMapa NoMapa(IdentidadeMapa? identidade, Action<MapaRegistrado> alterar)
    {
        if (Mapa(identidade) is not { } mapa) return AvisosMapa.MapaNaoEncontrado;
        alterar(mapa);
        return AvisosMapa.Nenhum;
    }

    private AvisosMapa NoLayer(IdentidadeMapaLayerImutavel? identidade, Action<LayerImutavel> alterar)
    {
        if (Mapa(identidade?.Mapa)?.layersImutaveis.Find(l => l.Identidade == identidade) is not { } layer)
            return AvisosMapa.LayerNaoEncontrado;
        alterar(layer);
        return AvisosMapa.Nenhum;
    }
}

/// <summary>Um mapa cadastrado num controle, com o que o renderizador guarda dele.</summary>
public sealed class MapaRegistrado(IdentidadeMapa identidade, IMapa3DLight controle, object trava)
{
    internal readonly List<LayerImutavel> layersImutaveis = new();
    internal readonly List<LayerMutavel> layersMutaveis = new();

    public IdentidadeMapa Identidade { get; } = identidade;
    public IMapa3DLight Controle { get; } = controle;
    public MapConfiguration? Configuracao { get; internal set; }
    public CameraMapa Camera { get; internal set; } = new(true, false, 0, 0, 0, 0, 0);
    public bool GradeVisivel { get; internal set; }
    public bool GradeAuxiliarVisivel { get; internal set; }
    public byte? VeiculoSelecionado { get; internal set; }
    public int Redesenhos { get; internal set; }
    internal Action<Vector2>? Callback { get; set; }

    public IReadOnlyList<LayerImutavel> LayersImutaveis
    {
        get { lock (trava) return layersImutaveis.ToArray(); }
    }

    public IReadOnlyList<LayerImutavel> LayersVisiveis
    {
        get { lock (trava) return layersImutaveis.Where(l => l.Visivel).ToArray(); }
    }

    public IReadOnlyList<LayerMutavel> LayersMutaveis
    {
        get { lock (trava) return layersMutaveis.ToArray(); }
    }

    /// <summary>O clique do controle vai ao callback dado por DefinirClickCallback (fora da trava: ele manda mensagens).</summary>
    internal void ReceberClique(Vector2 posicao)
    {
        Action<Vector2>? callback;
        lock (trava) callback = Callback;
        callback?.Invoke(posicao);
    }
}

/// <summary>Câmera do mapa: perspectiva, vista aérea sobre o retângulo (MinX,MinY)-(MaxX,MaxY) e o nível de zoom.</summary>
public sealed record CameraMapa(bool Perspectiva, bool VistaAerea, float MinX, float MinY, float MaxX, float MaxY, int NivelZoom)
{
    /// <summary>Cada passo de zoom divide (aproximar) ou multiplica por dois a área vista, em torno do centro.</summary>
    internal CameraMapa Zoom(bool aproximar)
    {
        float fator = aproximar ? 0.25f : 1f;
        float centroX = (MinX + MaxX) / 2, centroY = (MinY + MaxY) / 2;
        float metadeX = (MaxX - MinX) * fator, metadeY = (MaxY - MinY) * fator;
        return this with
        {
            MinX = centroX - metadeX, MaxX = centroX + metadeX,
            MinY = centroY - metadeY, MaxY = centroY + metadeY,
            NivelZoom = NivelZoom + (aproximar ? 1 : -1)
        };
    }
}

public sealed class LayerImutavel(IdentidadeMapaLayerImutavel identidade, LayerType tipo, object trava)
{
    internal readonly List<PoligonoComValor> poligonos = new();

    public IdentidadeMapaLayerImutavel Identidade { get; } = identidade;
    public LayerType Tipo { get; } = tipo;
    public LegendWithPaint? Legenda { get; internal set; }
    public bool Visivel { get; internal set; } = true;
    public float? DistanciaVisualizacao { get; internal set; }

    public IReadOnlyList<PoligonoComValor> Poligonos
    {
        get { lock (trava) return poligonos.ToArray(); }
    }
}

public sealed record PoligonoComValor(Polygon2D Poligono, float Valor);

public sealed class LayerMutavel(IdentidadeMapaLayerMutavel identidade, LayerType tipo, object trava)
{
    internal readonly List<ImagemMapa> imagens = new();

    public IdentidadeMapaLayerMutavel Identidade { get; } = identidade;
    public LayerType Tipo { get; } = tipo;

    public IReadOnlyList<ImagemMapa> Imagens
    {
        get { lock (trava) return imagens.ToArray(); }
    }
}

public sealed record ImagemMapa(IdentidadeMapaLayerMutavelGeometria Identidade, ImageType Tipo, Point2D Posicao, float Escala);
