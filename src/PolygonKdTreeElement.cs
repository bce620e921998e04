/*
 * Turns a polygon into a k-d tree point, placed at its centroid and carrying a numeric id.
 */
namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

using Mathematics.Model.Geometry.DoublePrecision;

internal sealed class PolygonKdTreeElement : Point2DIndexable
{
    private Point2D position;
    private uint id;
    public PolygonKdTreeElement(Polygon2D polygon, uint id)
    {
        // This check only runs in debug builds.
        System.Diagnostics.Debug.Assert(polygon.PolyLine2D.Points.Count > 0, "Poligono vazio");
        position = polygon.Centroid();
        this.id = id;
    }
    public uint ID => id;
    public Point2D Position => position;
}
