/*
 * Takes one reading per telemetry record for a chosen sensor and builds four alternative color
 * legends from that series up front, so a later GetLegenda call only picks one of them by a
 * display name. The sensor-to-property mapping repeats the one in DadosTelemetria.GetSensor, so a
 * new sensor needs a branch in both places.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;
using Solribex.Maquina.Controladores.ControladorFertil.ModeloApresentacao;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;
using static Solribex.Maquina.Cadastro.ServicoAplicacao.DominioControlador.ModuloFertil.Sensores.FabricaIdentidadeSensorFertil;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao
{
    internal sealed class DadosLegenda
    {
        /// <summary>
        /// All four legends are built once in the constructor and never reassigned, so they reflect
        /// the telemetry list as it was at construction time.
        /// </summary>
        private Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaNaturalJenkBreaks;
        private Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaQuantil;
        private Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaSameRange;
        private Solribex.Mathematics.Model.Drawing.LegendWithPaint legendaStandardDeviation;

        public DadosLegenda(List<DadosTelemetria> dadosTelemetrias,
                            IdentidadeSensor identidade)
        {
            // Starts empty so that an identity matching none of the branches below still reaches
            // the legend constructors with an empty series rather than null.
            List<float> data = new List<float>();
            if (identidade == ErroDaDoseP1)
            {
                data = dadosTelemetrias.Select(d => d.ErroDaDose1).ToList();
            }
            else if (identidade == ErroDaDoseP2)
            {
                data = dadosTelemetrias.Select(d => d.ErroDaDose2).ToList();
            }
            else if (identidade == ErroDaDoseP3)
            {
                data = dadosTelemetrias.Select(d => d.ErroDaDose3).ToList();
            }
            else if (identidade == DoseRealP1)
            {
                data = dadosTelemetrias.Select(d => d.DoseReal1).ToList();
            }
            else if (identidade == DoseRealP2)
            {
                data = dadosTelemetrias.Select(d => d.DoseReal2).ToList();
            }
            else if (identidade == DoseRealP3)
            {
                data = dadosTelemetrias.Select(d => d.DoseReal3).ToList();
            }
            else if (identidade == RpmRealP1)
            {
                data = dadosTelemetrias.Select(d => d.RPMReal1).ToList();
            }
            else if (identidade == RpmRealP2)
            {
                data = dadosTelemetrias.Select(d => d.RPMReal2).ToList();
            }
            else if (identidade == RpmRealP3)
            {
                data = dadosTelemetrias.Select(d => d.RPMReal3).ToList();
            }
            else if (identidade == Velocidade)
            {
                // Velocidade resolves here to the statically imported identity, since this class
                // declares no member of that name.
                data = dadosTelemetrias.Select(d => d.Velocidade).ToList();
            }

            // The same list instance is passed to all four legend constructors; only
            // NaturalJenkBreaks and SameRange receive the extra argument 3.
            this.legendaNaturalJenkBreaks = new Legendas.NaturalJenkBreaks(data, 3);
            this.legendaQuantil = new Legendas.Quantil(data);
            this.legendaSameRange = new Legendas.SameRange(data, 3);
            this.legendaStandardDeviation = new Legendas.StandardDeviation(data);
        }

        /// <summary>
        /// Matches tipoLegenda by ordinal, case-sensitive string equality; any other value,
        /// including null, falls back to the natural breaks legend, exactly as an explicit
        /// LegendaQuebrasNaturais would.
        /// </summary>
        public LegendWithPaint GetLegenda(string tipoLegenda)
        {
            if (tipoLegenda == StringsFertil.LegendaQuebrasNaturais)
                return this.legendaNaturalJenkBreaks;
            else if (tipoLegenda == StringsFertil.LegendaQuantis)
                return this.legendaQuantil;
            else if (tipoLegenda == StringsFertil.LegendaIntervalosIguais)
                return this.legendaSameRange;
            else if (tipoLegenda == StringsFertil.LegendaDesvioPadrao)
                return this.legendaStandardDeviation;
            else
                return this.legendaNaturalJenkBreaks;
        }
    }
}
