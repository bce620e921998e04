// Substituto da leitura de shapefiles do terminal Solribex: OpenShapeFileDialog faz as vezes do diálogo de pasta do host
// (devolve a pasta que o host definiu; null = cancelado) e ServicoArquivoShapeFile lê o .shp/.dbf dessa pasta
// (NetTopologySuite.IO.Esri.Shapefile).
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Solribex.Mathematics.Model.Data;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using ShapeType = Solribex.Mathematics.Model.GeoMapping.ShapeType;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao;

public class OpenShapeFileDialog
{
    /// <summary>A pasta que o diálogo devolve (a que o operador escolheria); null quando ele cancela.</summary>
    public string? PastaSelecionada { get; set; }
}

public static class ServicoArquivoShapeFile
{
    /// <summary>Lê o shapefile da pasta escolhida no diálogo: os shapes do tipo pedido, as colunas e os atributos.
    /// Devolve null se o diálogo foi cancelado.</summary>
    public static Task<ShapeMap?> Ler(OpenShapeFileDialog dialogo, ShapeType tipo)
    {
        if (tipo != ShapeType.Polygon)
        {
            throw new NotSupportedException($"Leitura de shapes do tipo {tipo} não suportada");
        }
        var pasta = dialogo.PastaSelecionada;
        return pasta is null ? Task.FromResult<ShapeMap?>(null) : Task.Run<ShapeMap?>(() => LerPasta(pasta));
    }

    private static ShapeMap LerPasta(string pasta)
    {
        var arquivo = Directory.EnumerateFiles(pasta, "*.shp").Order().FirstOrDefault()
            ?? throw new FileNotFoundException($"Nenhum arquivo .shp na pasta {pasta}");

        using var leitor = Shapefile.OpenRead(arquivo);
        var colunas = new ColumnCollection(leitor.Fields.Select(c => new Column(c.Name, TipoDaColuna(c))).ToList());
        var shapes = new List<Mathematics.Model.GeoMapping.Shape>();
        foreach (var feature in leitor)
        {
            var poligonos = PoligonosDe(feature.Geometry);
            var atributos = new AtributosShape(feature.Attributes.GetNames().ToDictionary(nome => nome, nome => feature.Attributes[nome]));
            // Registro sem geometria (shape nulo): fica no mapa só com os atributos.
            shapes.Add(poligonos.Count == 0 ? new ShapeSemGeometria(atributos) : new PolygonShape(poligonos, atributos));
        }

        var caixa = leitor.BoundingBox;
        return new ShapeMap(
            Path.GetFileNameWithoutExtension(arquivo),
            TipoDoArquivo(leitor.ShapeType),
            shapes,
            colunas,
            new Rectangle2D(new Point2D(caixa.MinX, caixa.MinY), new Point2D(caixa.MaxX, caixa.MaxY)));
    }

    /// <summary>O contorno externo de cada polígono da geometria.</summary>
    private static List<Polygon2D> PoligonosDe(Geometry? geometria) =>
        geometria is null
            ? []
            : Enumerable.Range(0, geometria.NumGeometries)
                .Select(geometria.GetGeometryN)
                .OfType<Polygon>()
                .Select(p => new Polygon2D(p.ExteriorRing.Coordinates.Select(c => new Point2D(c.X, c.Y))))
                .ToList();

    private static Type? TipoDaColuna(DbfField campo) => campo switch
    {
        DbfNumericInt32Field => typeof(int),
        DbfNumericInt64Field => typeof(long),
        DbfNumericDoubleField or DbfFloatField => typeof(double),
        DbfNumericDecimalField => typeof(decimal),
        DbfCharacterField => typeof(string),
        DbfDateField => typeof(DateTime),
        DbfLogicalField => typeof(bool),
        _ => null,
    };

    private static ShapeType TipoDoArquivo(NetTopologySuite.IO.Esri.ShapeType tipo) =>
        tipo.IsPolygon() ? ShapeType.Polygon
        : tipo.IsPolyLine() ? ShapeType.PolyLine
        : tipo.IsMultiPoint() ? ShapeType.MultiPoint
        : tipo.IsPoint() ? ShapeType.Point
        : throw new NotSupportedException($"Tipo de shapefile {tipo} não suportado");
}
