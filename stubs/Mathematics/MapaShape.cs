// Substituto do mapa de shapes (GeoMapping) e das colunas de dados da biblioteca Solribex.Mathematics: o conteúdo de um
// shapefile lido (polígonos em graus, atributos por coluna, colunas com o seu tipo).
using System.Collections.ObjectModel;
using System.Globalization;
using Solribex.Mathematics.Model.Data;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Data
{
    public sealed record Column(string Name, Type? DataType);

    public sealed class ColumnCollection(IList<Column> colunas) : ReadOnlyCollection<Column>(colunas);
}

namespace Solribex.Mathematics.Model.GeoMapping
{
    public enum ShapeType
    {
        Point,
        PolyLine,
        Polygon,
        MultiPoint,
    }

    /// <summary>Valores dos atributos de um shape, por nome de coluna.</summary>
    public sealed class AtributosShape(IReadOnlyDictionary<string, object?> valores)
    {
        /// <summary>O valor numérico da coluna (0 quando vazio).</summary>
        public double this[string coluna] => valores[coluna] is { } valor ? Convert.ToDouble(valor, CultureInfo.InvariantCulture) : 0;
    }

    public abstract class Shape(AtributosShape atributos)
    {
        public AtributosShape Attributes { get; } = atributos;
    }

    /// <summary>Shape de polígonos em graus (X = longitude, Y = latitude).</summary>
    public sealed class PolygonShape(IReadOnlyList<Polygon2D> polygons, AtributosShape atributos) : Shape(atributos)
    {
        public IReadOnlyList<Polygon2D> Polygons { get; } = polygons;
    }

    /// <summary>Registro do shapefile sem geometria (shape nulo), só com os atributos.</summary>
    public sealed class ShapeSemGeometria(AtributosShape atributos) : Shape(atributos);

    public sealed class ShapeMap(string name, ShapeType shapeType, IReadOnlyList<Shape> shapes, ColumnCollection columns, Rectangle2D corners)
    {
        public string Name { get; } = name;

        public ShapeType ShapeType { get; } = shapeType;

        public IReadOnlyList<Shape> Shapes { get; } = shapes;

        public ColumnCollection Columns { get; } = columns;

        /// <summary>Retângulo (em graus) que envolve todos os shapes.</summary>
        public Rectangle2D Corners { get; } = corners;
    }
}
