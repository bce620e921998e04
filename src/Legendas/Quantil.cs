/*
 * Sorts the values and cuts them into six ranges at fixed positions of the sorted list, coloured
 * in equal steps from green to red. The constructor builds the list; the lookup methods only read
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;

public class Quantil : LegendWithPaint
{
    List<ColorRange> ranges = new List<ColorRange>();

    /// <summary>
    /// Needs at least one value, since the first range starts at ordenado[0].
    /// </summary>
    public Quantil(IEnumerable<float> values)
    {
        int quantidadeCores = 6;
        List<float> ordenado = values.OrderBy(v => v).ToList();
        int total = ordenado.Count;

        Color minColor = Color.FromArgb(0, 255, 0);
        Color maxColor = Color.FromArgb(255, 0, 0);

        int Cred = 0;
        int Cgreen = 0;
        int Cblue = 0;

        if (quantidadeCores > 1)
        {
            // The step is a fifth of the distance, 51 per channel, giving (0,255,0), (51,204,0),
            // (102,153,0), (153,102,0), (204,51,0) and (255,0,0).
            Cred = (maxColor.Red - minColor.Red) / (quantidadeCores - 1);
            Cgreen = (maxColor.Green - minColor.Green) / (quantidadeCores - 1);
            Cblue = (maxColor.Blue - minColor.Blue) / (quantidadeCores - 1);
        }

        // Boundaries sit at 1, 5, 10, 15 and 19 times index, roughly the 5th, 25th, 50th, 75th and
        // 95th percentiles. With 200 values, index is 10 and the cuts fall at positions 10, 50,
        // 100, 150 and 190. With fewer than 20 values, index is 0 and the first five ranges
        // collapse onto the minimum.
        int index = (int)(total * 0.05);
        
        Color color = Color.FromArgb(minColor.Red, minColor.Green, minColor.Blue);
        ColorRange range = new ColorRange(color, new Paint(0, color, true), ordenado[0], ordenado[index]);
        ranges.Add(range);

        color = Color.FromArgb(minColor.Red + Cred, minColor.Green + Cgreen, minColor.Blue + Cblue);
        range = new ColorRange(color, new Paint(0, color, true), ordenado[index], ordenado[(index * 5)]);
        ranges.Add(range);

        color = Color.FromArgb(minColor.Red + 2 * Cred, minColor.Green + 2 * Cgreen, minColor.Blue + 2 * Cblue);
        range = new ColorRange(color, new Paint(0, color, true), ordenado[(index * 5)], ordenado[(index * 10)]);
        ranges.Add(range);

        color = Color.FromArgb(minColor.Red + 3 * Cred, minColor.Green + 3 * Cgreen, minColor.Blue + 3 * Cblue);
        range = new ColorRange(color, new Paint(0, color, true), ordenado[(index * 10)], ordenado[(index * 15)]);
        ranges.Add(range);

        color = Color.FromArgb(minColor.Red + 4 * Cred, minColor.Green + 4 * Cgreen, minColor.Blue + 4 * Cblue);
        range = new ColorRange(color, new Paint(0, color, true), ordenado[(index * 15)], ordenado[(index * 19)]);
        ranges.Add(range);

        color = Color.FromArgb(minColor.Red + 5 * Cred, minColor.Green + 5 * Cgreen, minColor.Blue + 5 * Cblue);
        range = new ColorRange(color, new Paint(0, color, true), ordenado[(index * 19)], ordenado[ordenado.Count-1]);
        ranges.Add(range);
    }

    /// <summary>
    /// The first range that contains the value wins, so a shared boundary belongs to the lower
    /// range. Values outside every range get (255, 0, 255).
    /// </summary>
    public Color GetColor(float value)
    {
        foreach (var color in ranges)
        {
            if (value >= color.StartRange && value <= color.EndRange)
            {
                return color.Color;
            }
        }
        return new Color(255, 0, 255);
    }

    public Paint GetPaint(float value)
    {
        foreach (var color in ranges)
        {
            if (value >= color.StartRange && value <= color.EndRange)
            {
                return color.Paint;
            }
        }
        return new Paint(0, new Color(255, 0, 255), true);
    }

    public IEnumerable<ColorRange> GetRanges()
    {
        return ranges;
    }
}
