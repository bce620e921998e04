/*
 * Builds the ascending colour legend. Each of `levels` bands gets a linearly interpolated ARGB
 * colour and a data range. The same colour and upper bound go into `legendas`, while the colour, a
 * paint and both bounds go into `ranges`.
 */
using System;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public partial class LegendaAscendingCustomStrategyFertil
{
    /// <summary>
    /// Divide [iniData, endData] em <see cref="levels"/> faixas contíguas de mesma largura, com as cores
    /// indo de iniColor (primeira faixa) a endColor (última).
    /// </summary>
    private void CreateDataAscendingColorLegend()
    {
        var largura = (endData - iniData) / levels;
        for (var i = 0; i < levels; i++)
        {
            // With a single level the fraction is fixed at 0, which avoids dividing by zero and
            // gives that band iniColor. With 5 levels the fractions are 0, 0.25, 0.5, 0.75 and 1.
            var fracao = levels > 1 ? (float)i / (levels - 1) : 0f;
            var cor = new Color(
                Interpolar(iniColor.Alpha, endColor.Alpha, fracao),
                Interpolar(iniColor.Red, endColor.Red, fracao),
                Interpolar(iniColor.Green, endColor.Green, fracao),
                Interpolar(iniColor.Blue, endColor.Blue, fracao));
            var inicio = iniData + i * largura;
            // The last band ends exactly at endData, so the float steps cannot leave a gap at the
            // top. For 0..10 in 3 levels, the bands are 0–3.33, 3.33–6.67 and 6.67–10.
            var fim = i == levels - 1 ? endData : inicio + largura;

            legendas.Add(new Legenda(cor, fim));
            ranges.Add(new ColorRange(cor, new Paint(paintSize, cor, fill), inicio, fim));
        }
    }

    /// <summary>
    /// MathF.Round rounds halves to even, so going from 0 to 255 at fraction 0.5 gives 127.5, which
    /// becomes 128.
    /// </summary>
    private static byte Interpolar(byte inicio, byte fim, float fracao) =>
        (byte)MathF.Round(inicio + (fim - inicio) * fracao);
}
