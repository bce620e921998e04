// Substituto da geometria plana da biblioteca Solribex.Mathematics (precisão dupla): pontos, polígonos (área, centróide e
// ponto dentro calculados pelo NetTopologySuite) e retângulos.
using System.Collections.ObjectModel;
using NetTopologySuite.Geometries;

namespace Solribex.Mathematics.Model.Geometry.DoublePrecision;

public readonly record struct Point2D(double X, double Y)
{
    public static Point2D Zero => default;
}

/// <summary>Elemento que se guarda numa árvore KD pela sua posição.</summary>
public interface Point2DIndexable
{
    Point2D Position { get; }
}

/// <summary>Pontos de uma linha; Min/Max dão os cantos do retângulo que os envolve.</summary>
public sealed class ColecaoPontos2D(IList<Point2D> pontos) : ReadOnlyCollection<Point2D>(pontos)
{
    public Point2D Min() => new(this.Min(p => p.X), this.Min(p => p.Y));

    public Point2D Max() => new(this.Max(p => p.X), this.Max(p => p.Y));
}

public sealed class PolyLine2D(IEnumerable<Point2D> pontos)
{
    public ColecaoPontos2D Points { get; } = new(pontos.ToList());
}

/// <summary>Polígono pelo seu contorno (sem repetir o primeiro ponto no fim).</summary>
public sealed class Polygon2D
{
    private static readonly GeometryFactory Fabrica = new();

    public Polygon2D(IEnumerable<Point2D> contorno)
    {
        var pontos = contorno.ToList();
        if (pontos.Count > 1 && pontos[0] == pontos[^1])
        {
            pontos.RemoveAt(pontos.Count - 1);
        }
        PolyLine2D = new PolyLine2D(pontos);
    }

    public PolyLine2D PolyLine2D { get; }

    private Polygon? Geometria => field ??= CriarGeometria();

    public double Area() => Geometria?.Area ?? 0;

    public Point2D Centroid()
    {
        if (Geometria is { Area: > 0 } geometria)
        {
            return new Point2D(geometria.Centroid.X, geometria.Centroid.Y);
        }
        var pontos = PolyLine2D.Points;
        return new Point2D(pontos.Average(p => p.X), pontos.Average(p => p.Y));
    }

    /// <summary>Se o ponto está dentro do polígono ou na sua borda.</summary>
    public bool IsAt(Point2D ponto) => Geometria?.Covers(Fabrica.CreatePoint(new Coordinate(ponto.X, ponto.Y))) ?? false;

    private Polygon? CriarGeometria()
    {
        var pontos = PolyLine2D.Points;
        if (pontos.Count < 3)
        {
            return null;
        }
        var anel = pontos.Select(p => new Coordinate(p.X, p.Y)).Append(new Coordinate(pontos[0].X, pontos[0].Y)).ToArray();
        return Fabrica.CreatePolygon(anel);
    }
}

public readonly struct Rectangle2D
{
    public Rectangle2D(Point2D canto1, Point2D canto2) : this(in canto1, in canto2)
    {
    }

    public Rectangle2D(ref readonly Point2D canto1, ref readonly Point2D canto2)
    {
        Low = new Point2D(Math.Min(canto1.X, canto2.X), Math.Min(canto1.Y, canto2.Y));
        High = new Point2D(Math.Max(canto1.X, canto2.X), Math.Max(canto1.Y, canto2.Y));
    }

    public Rectangle2D(Point2D origem, double largura, double altura) : this(origem, new Point2D(origem.X + largura, origem.Y + altura))
    {
    }

    public static Rectangle2D Zero => default;

    public Point2D Low { get; }
    public Point2D High { get; }

    public double Left => Low.X;
    public double Right => High.X;
    public double Bottom => Low.Y;
    public double Top => High.Y;
    public double Width => High.X - Low.X;
    public double Height => High.Y - Low.Y;

    public Rectangle2D ExtendToInclude(ref readonly Rectangle2D outro) =>
        new(new Point2D(Math.Min(Left, outro.Left), Math.Min(Bottom, outro.Bottom)),
            new Point2D(Math.Max(Right, outro.Right), Math.Max(Top, outro.Top)));
}
