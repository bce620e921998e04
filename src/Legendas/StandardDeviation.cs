/*
 * Builds a seven-band color legend from a set of samples and maps any value to that band's color
 * or paint. The constructor copies the samples and builds a blue-green-red gradient. It then
 * computes the population mean and standard deviation and fills the ranges list once, with
 * contiguous bands in ascending order. After that, GetColor, GetPaint and GetRanges only read the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas
{
    public class StandardDeviation : Solribex.Mathematics.Model.Drawing.LegendWithPaint
    {
        private List<ColorRange> ranges = new List<ColorRange>();

        public StandardDeviation(IEnumerable<float> values)
        {
            var localValues = values.ToList();

            int n = localValues.Count;

            int totalDiv = 7; // Total de divisões no degradê

            // Cria o degradê
            Color startColor = Color.FromArgb(0, 0, 255); // Azul
            Color midColor = Color.FromArgb(0, 255, 0); // Verde
            Color endColor = Color.FromArgb(255, 0, 0);   // Vermelho

            List<Color> gradient = new List<Color>(totalDiv);
            // Transição de azul para verde
            int rStep = 0;
            int gStep = 0;
            int bStep = 0;

            // With seven divisions half is 3, so indices 0 to 3 run blue to green and 4 to 6 run
            // green to red. The steps here are 0, 85 and -85, giving (0,0,255), (0,85,170),
            // (0,170,85) and (0,255,0).
            int half = totalDiv / 2;

            if (totalDiv > 1)
            {
                rStep = (midColor.Red - startColor.Red) / half;
                gStep = (midColor.Green - startColor.Green) / half;
                bStep = (midColor.Blue - startColor.Blue) / half;
            }

            for (int i = 0; i <= half; i++)
            {
                gradient.Add(Color.FromArgb(
                    startColor.Red + i * rStep,
                    startColor.Green + i * gStep,
                    startColor.Blue + i * bStep));
            }

            // Transição de verde para vermelho
            if (totalDiv > 1)
            {

                // With an even count the second loop makes half - 1 steps, so dividing by that
                // makes the last color land on pure red. With seven, the odd branch gives
                // (85,170,0), (170,85,0) and (255,0,0).
                if (totalDiv % 2 == 0)
                {
                    rStep = (endColor.Red - midColor.Red) / (half - 1);
                    gStep = (endColor.Green - midColor.Green) / (half - 1);
                    bStep = (endColor.Blue - midColor.Blue) / (half - 1);
                }
                else
                {
                    rStep = (endColor.Red - midColor.Red) / half;
                    gStep = (endColor.Green - midColor.Green) / half;
                    bStep = (endColor.Blue - midColor.Blue) / half;
                }
            }
            for (int i = half + 1; i < totalDiv; i++)
            {
                gradient.Add(Color.FromArgb(
                    midColor.Red + (i - half) * rStep,
                    midColor.Green + (i - half) * gStep,
                    midColor.Blue + (i - half) * bStep));
            }

            // Cálculo da Média
            float sum = 0;

            for (int i = 0; i < n; i++)
            {
                sum += localValues[i];
            }

            // At least one value is needed: with none this is NaN, and Min below throws on the
            // empty list.
            float media = sum / n;

            // Cálculo do Desvio Padrão
            sum = 0;

            for (int i = 0; i < n; i++)
            {
                sum += System.MathF.Pow(localValues[i] - media, 2);
            }

            // Dividing by n makes this the population standard deviation.
            float desvioPadrao = System.MathF.Sqrt(sum / n);

            // Definição manual dos intervalos de desvio padrão
            float min = localValues.Min();
            float max = localValues.Max();
            // The outer bands stretch to the data minimum and maximum when those lie beyond four
            // deviations, so every sample falls in some band. The middle band spans two deviations
            // around the mean.
            ranges.Add(new ColorRange(gradient[0], new Paint(0, gradient[0], true), System.MathF.Min(min, media - 4 * desvioPadrao), media - 3 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[1], new Paint(0, gradient[1], true), media - 3 * desvioPadrao, media - 2 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[2], new Paint(0, gradient[2], true), media - 2 * desvioPadrao, media - 1 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[3], new Paint(0, gradient[3], true), media - 1 * desvioPadrao, media + 1 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[4], new Paint(0, gradient[4], true), media + 1 * desvioPadrao, media + 2 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[5], new Paint(0, gradient[5], true), media + 2 * desvioPadrao, media + 3 * desvioPadrao));
            ranges.Add(new ColorRange(gradient[6], new Paint(0, gradient[6], true), media + 3 * desvioPadrao, System.Math.Max(max, media + 4 * desvioPadrao)));

        }

        public Color GetColor(float value)
        {
            // The first match wins and the bounds are inclusive, so a value on a shared edge takes
            // the lower band. With mean 10 and deviation 2, the value 12 is green. If all values
            // are equal, every bound collapses to the mean and that value is blue.
            foreach (var range in ranges)
                if (value >= range.StartRange && value <= range.EndRange)
                    return range.Color;

            return new Color(255, 0, 255); // Valor fora da faixa: magenta.
        }

        public Paint GetPaint(float value)
        {
            // Same first-match search as GetColor, but it returns the band's Paint.
            foreach (var range in ranges)
                if (value >= range.StartRange && value <= range.EndRange)
                    return range.Paint;

            return new Paint(0, new Color(255, 0, 255), true); // Valor fora da faixa: magenta.
        }

        public IEnumerable<ColorRange> GetRanges() => ranges;
    }
}
