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

    /// <summary>Árvore KD em 2D; cada folha guarda até maxInterval elementos antes de se dividir pela mediana.</summary>
    public sealed class TreeNode2D<T>(int maxInterval) : IDisposable where T : Point2DIndexable
    {
        private readonly int capacidade = Math.Max(1, maxInterval);
        private No raiz = new();

        public void AddPoint(T elemento)
        {
            var no = raiz;
            while (no.Elementos is null)
            {
                no = Coordenada(elemento.Position, no.Eixo) < no.Corte ? no.Menor! : no.Maior!;
            }
            no.Elementos.Add(elemento);
            if (no.Elementos.Count > capacidade)
            {
                Dividir(no);
            }
        }

        public NearestNeighbour2D<T> NearestNeighbours(Point2D position, int neighbourCount, double maxDistance = -1) =>
            NearestNeighbours(in position, neighbourCount, maxDistance);

        /// <summary>Os neighbourCount elementos mais próximos de position (só até maxDistance, se não for negativa).</summary>
        public NearestNeighbour2D<T> NearestNeighbours(ref readonly Point2D position, int neighbourCount, double maxDistance = -1)
        {
            var melhores = new PriorityQueue<T, double>(Comparer<double>.Create((a, b) => b.CompareTo(a)));
            if (neighbourCount > 0)
            {
                var limite = maxDistance < 0 ? double.PositiveInfinity : maxDistance * maxDistance;
                Buscar(raiz, position, neighbourCount, limite, melhores);
            }
            var resultado = new List<NeighbourResult<T>>(melhores.Count);
            while (melhores.TryDequeue(out var elemento, out var distancia2))
            {
                resultado.Add(new NeighbourResult<T>(elemento, Math.Sqrt(distancia2)));
            }
            resultado.Reverse();
            return new NearestNeighbour2D<T>(resultado);
        }

        /// <summary>Esvazia a árvore.</summary>
        public void Dispose() => raiz = new No();

        private static void Buscar(No no, Point2D alvo, int quantidade, double limite, PriorityQueue<T, double> melhores)
        {
            if (no.Elementos is not null)
            {
                foreach (var elemento in no.Elementos)
                {
                    var dx = elemento.Position.X - alvo.X;
                    var dy = elemento.Position.Y - alvo.Y;
                    var distancia2 = dx * dx + dy * dy;
                    if (distancia2 > limite)
                    {
                        continue;
                    }
                    if (melhores.Count < quantidade)
                    {
                        melhores.Enqueue(elemento, distancia2);
                    }
                    else if (melhores.TryPeek(out _, out var pior) && distancia2 < pior)
                    {
                        melhores.EnqueueDequeue(elemento, distancia2);
                    }
                }
                return;
            }
            var diferenca = Coordenada(alvo, no.Eixo) - no.Corte;
            var (perto, longe) = diferenca < 0 ? (no.Menor!, no.Maior!) : (no.Maior!, no.Menor!);
            Buscar(perto, alvo, quantidade, limite, melhores);
            var distanciaAoCorte2 = diferenca * diferenca;
            if (distanciaAoCorte2 <= limite &&
                (melhores.Count < quantidade || (melhores.TryPeek(out _, out var piorAtual) && distanciaAoCorte2 < piorAtual)))
            {
                Buscar(longe, alvo, quantidade, limite, melhores);
            }
        }

        private static void Dividir(No no)
        {
            var elementos = no.Elementos!;
            var amplitudeX = elementos.Max(e => e.Position.X) - elementos.Min(e => e.Position.X);
            var amplitudeY = elementos.Max(e => e.Position.Y) - elementos.Min(e => e.Position.Y);
            var eixo = amplitudeX >= amplitudeY ? 0 : 1;
            if (Math.Max(amplitudeX, amplitudeY) == 0)
            {
                return; // todos no mesmo ponto: a folha só cresce
            }
            var valores = elementos.Select(e => Coordenada(e.Position, eixo)).Order().ToList();
            var corte = valores[valores.Count / 2];
            if (corte == valores[0])
            {
                corte = (valores[0] + valores[^1]) / 2;
            }
            no.Eixo = eixo;
            no.Corte = corte;
            no.Menor = new No { Elementos = elementos.Where(e => Coordenada(e.Position, eixo) < corte).ToList() };
            no.Maior = new No { Elementos = elementos.Where(e => Coordenada(e.Position, eixo) >= corte).ToList() };
            no.Elementos = null;
        }

        private static double Coordenada(Point2D ponto, int eixo) => eixo == 0 ? ponto.X : ponto.Y;

        private sealed class No
        {
            public List<T>? Elementos = [];
            public int Eixo;
            public double Corte;
            public No? Menor;
            public No? Maior;
        }
    }
}
