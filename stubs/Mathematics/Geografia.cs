// Substituto da geografia da biblioteca Solribex.Mathematics: posições e polígonos em graus (WGS84) e a sua projeção UTM
// (ProjNET), com coordenadas em metros relativas à posição de referência da zona.
using System.Text.Json.Serialization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Model.Dimensions.PlaneAngle
{
    public readonly record struct ArcDegree(double Valor);
}

namespace Solribex.Mathematics.Model.Geographic
{
    public readonly record struct Position2D(ArcDegree Longitude, ArcDegree Latitude)
    {
        public PontoUtm ToUtm(UtmZone zona) => new(zona.Projetar(in this));
    }

    /// <summary>Polígono em graus (X = longitude, Y = latitude).</summary>
    public readonly struct GeoPolygon2D
    {
        [JsonConstructor]
        public GeoPolygon2D(IReadOnlyList<Position2D> vertices) => Vertices = vertices;

        public IReadOnlyList<Position2D> Vertices => field ?? [];

        public Position2D this[int indice] => Vertices[indice];

        [JsonIgnore]
        public int Length => Vertices.Count;

        public static GeoPolygon2D FromDegreePolygon(ref readonly Polygon2D poligono) =>
            new(poligono.PolyLine2D.Points.Select(p => new Position2D(new ArcDegree(p.X), new ArcDegree(p.Y))).ToArray());

        public PoligonoUtm ToUtm(UtmZone zona) => UtmConversions.ToUtm(in this, zona);
    }

    /// <summary>Zona UTM (WGS84); as coordenadas projetadas são medidas a partir de <see cref="Origem"/>.</summary>
    public class UtmZone
    {
        private readonly MathTransform transformacao;

        protected UtmZone(int numero, bool hemisferioSul)
        {
            Numero = numero;
            HemisferioSul = hemisferioSul;
            transformacao = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                GeographicCoordinateSystem.WGS84, ProjectedCoordinateSystem.WGS84_UTM(numero, !hemisferioSul)).MathTransform;
        }

        public int Numero { get; }

        public bool HemisferioSul { get; }

        protected Point2D Origem { get; set; }

        internal Point2D Projetar(in Position2D posicao)
        {
            var (x, y) = transformacao.Transform(posicao.Longitude.Valor, posicao.Latitude.Valor);
            return new Point2D(x - Origem.X, y - Origem.Y);
        }
    }

    /// <summary>Zona UTM da posição de referência, com a origem das coordenadas nessa posição.</summary>
    public sealed class UtmZoneRelative : UtmZone
    {
        public UtmZoneRelative(Position2D referencia) : this(in referencia)
        {
        }

        public UtmZoneRelative(ref readonly Position2D referencia)
            : base((int)Math.Floor((referencia.Longitude.Valor + 180) / 6) % 60 + 1, referencia.Latitude.Valor < 0)
        {
            Origem = Projetar(in referencia);
        }
    }

    public static class UtmConversions
    {
        public static PoligonoUtm ToUtm(ref readonly GeoPolygon2D poligono, UtmZone zona) =>
            new(poligono.Vertices.Select(v => zona.Projetar(in v)).ToArray());
    }

    public readonly record struct PontoUtm(Point2D Metros)
    {
        public Point2D ToMetrePoint() => Metros;
    }

    public sealed class PoligonoUtm(IReadOnlyList<Point2D> metros)
    {
        public Polygon2D ToMetrePolygon() => new(metros);

        public MetroQuadrado Area() => new(ToMetrePolygon().Area());
    }

    public readonly record struct MetroQuadrado(double Value);
}
