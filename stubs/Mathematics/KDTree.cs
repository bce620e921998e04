// Substituto da árvore KD da biblioteca Solribex.Mathematics: guarda elementos pela posição e acha os mais próximos
// de um ponto (usada pelos mapas para saber em que polígono o operador tocou).
using System.Collections;
using Solribex.Mathematics.Infraestrutura.KDTree;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mathematics.Infraestrutura.KDTree
{
    public readonly record struct NeighbourResult<T>(T Value, double Distancia);
}

namespace Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision
{
    /// <summary>Vizinhos achados, do mais próximo ao mais distante.</summary>
    public sealed class NearestNeighbour2D<T>(IReadOnlyList<NeighbourResult<T>> vizinhos) : IEnumerable<NeighbourResult<T>>
    {
        public IEnumerator<NeighbourResult<T>> GetEnumerator() => vizinhos.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Os elementos guardados pela posição; maxInterval é o tamanho de folha da árvore real, sem efeito aqui.</summary>
    public sealed class TreeNode2D<T>(int maxInterval) : IDisposable where T : Point2DIndexable
    {
        private readonly List<T> elementos = new(maxInterval);

        public void AddPoint(T elemento) => elementos.Add(elemento);

        public NearestNeighbour2D<T> NearestNeighbours(Point2D position, int neighbourCount, double maxDistance = -1) =>
            NearestNeighbours(in position, neighbourCount, maxDistance);

        /// <summary>Os neighbourCount elementos mais próximos de position (só até maxDistance, se não for negativa).</summary>
        public NearestNeighbour2D<T> NearestNeighbours(ref readonly Point2D position, int neighbourCount, double maxDistance = -1)
        {
            var alvo = position;
            return new NearestNeighbour2D<T>(elementos
                .Select(e => new NeighbourResult<T>(e, Math.Sqrt(Math.Pow(e.Position.X - alvo.X, 2) + Math.Pow(e.Position.Y - alvo.Y, 2))))
                .Where(v => maxDistance < 0 || v.Distancia <= maxDistance)
                .OrderBy(v => v.Distancia)
                .Take(neighbourCount)
                .ToList());
        }

        /// <summary>Esvazia a árvore.</summary>
        public void Dispose() => elementos.Clear();
    }
}
