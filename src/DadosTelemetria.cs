/*
 * Holds one telemetry sample: a polygon for its area and ten sensor readings copied out of a
 * ColecaoValorSensor when the object is built. Each reading is looked up once by its sensor
 * identity and kept in its own property, so later reads need no search. GetSensor maps an identity
 * back to the matching property, following the same identity-to-property mapping that DadosLegenda
 * uses to build its series.
 */
using System.Diagnostics;
using System.Linq;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores.FabricaIdentidadeSensorFertil;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao
{
    internal sealed class DadosTelemetria
    {
        public Polygon2D Polygon { get; private set; }

        /// <summary>
        /// Recomputed on every read: it scans the polygon's points twice for the least and greatest
        /// point, using the point type's own ordering, and spans the rectangle between those two.
        /// </summary>
        public Rectangle2D Bounds
        {
            get
            {
                var min = Polygon.PolyLine2D.Points.Min();
                var max = Polygon.PolyLine2D.Points.Max();
                return new Rectangle2D(ref min, ref max);
            }
        }

        /// <summary>
        /// Each reading keeps the float default of 0 when the collection has no entry for its
        /// sensor, so a missing sensor and a real zero reading look the same to callers.
        /// </summary>
        public float ErroDaDose1 { get; private set; }
        public float ErroDaDose2 { get; private set; }
        public float ErroDaDose3 { get; private set; }
        public float DoseReal1 { get; private set; }
        public float DoseReal2 { get; private set; }
        public float DoseReal3 { get; private set; }
        public float RPMReal1 { get; private set; }
        public float RPMReal2 { get; private set; }
        public float RPMReal3 { get; private set; }
        public float Velocidade { get; private set; }

        public DadosTelemetria(Polygon2D polygon,
                               ColecaoValorSensor colecaoValorSensor)
        {
            // FirstOrDefault takes the first entry with a matching identity, so any duplicates
            // after it are ignored; each of the ten lookups is a separate linear scan of
            // ListaSensores.
            var erroDaDose1 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == ErroDaDoseP1);
            if (erroDaDose1 != null)
            {
                this.ErroDaDose1 = erroDaDose1.Valor;
            }
            
            var erroDaDose2 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == ErroDaDoseP2);
            if (erroDaDose2 != null)
            {
                this.ErroDaDose2 = erroDaDose2.Valor;
            }

            var erroDaDose3 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == ErroDaDoseP3);
            if (erroDaDose3 != null)
            {
                this.ErroDaDose3 = erroDaDose3.Valor;
            }

            var doseReal1 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == DoseRealP1);
            if (doseReal1 != null)
            {
                this.DoseReal1 = doseReal1.Valor;
            }

            var doseReal2 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == DoseRealP2);
            if (doseReal2 != null)
            {
                this.DoseReal2 = doseReal2.Valor;
            }

            var doseReal3 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == DoseRealP3);
            if (doseReal3 != null)
            {
                this.DoseReal3 = doseReal3.Valor;
            }

            var rpmReal1 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == RpmRealP1);
            if (rpmReal1 != null)
            {
                this.RPMReal1 = rpmReal1.Valor;
            }

            var rpmReal2 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == RpmRealP2);
            if (rpmReal2 != null)
            {
                this.RPMReal2 = rpmReal2.Valor;
            }

            var rpmReal3 = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == RpmRealP3);
            if (rpmReal3 != null)
            {
                this.RPMReal3 = rpmReal3.Valor;
            }

            // Qualified because inside this class the simple name Velocidade binds to the
            // property, not to the statically imported sensor identity.
            var velocidade = colecaoValorSensor.ListaSensores.FirstOrDefault(x => x.IdentidadeSensor == FabricaIdentidadeSensorFertil.Velocidade);
            if (velocidade != null)
            {
                this.Velocidade = velocidade.Valor;
            }

            // Stored last and without a check, so a null polygon is accepted here and only fails
            // once Bounds is read.
            this.Polygon = polygon;
        }

        /// <summary>
        /// Returns the stored reading for one of the ten supported identities; this chain must list
        /// the same identities as the constructor does.
        /// </summary>
        public float GetSensor(IdentidadeSensor identidade)
        {
            if (identidade == ErroDaDoseP1)
            {
                return ErroDaDose1;
            }
            else if (identidade == ErroDaDoseP2)
            {
                return ErroDaDose2;
            }
            else if (identidade == ErroDaDoseP3)
            {
                return ErroDaDose3;
            }
            else if (identidade == DoseRealP1)
            {
                return DoseReal1;
            }
            else if (identidade == DoseRealP2)
            {
                return DoseReal2;
            }
            else if (identidade == DoseRealP3)
            {
                return DoseReal3;
            }
            else if (identidade == RpmRealP1)
            {
                return RPMReal1;
            }
            else if (identidade == RpmRealP2)
            {
                return RPMReal2;
            }
            else if (identidade == RpmRealP3)
            {
                return RPMReal3;
            }
            else if (identidade == FabricaIdentidadeSensorFertil.Velocidade)
            {
                return Velocidade;
            }
            else
            {
                // Debug.Assert only acts in builds that define DEBUG; in release builds an
                // unsupported identity silently yields 0, indistinguishable from a zero reading.
                Debug.Assert(false, "Sensor invalido");
                return 0;
            }
        }
    }
}
