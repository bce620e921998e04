/*
 * Splits the span between the smallest and largest value into classes of equal width and colours
 * them along a blue, green and red gradient. The constructor fills the ranges list; the lookup
 * methods only read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;

public class SameRange : LegendWithPaint
{
   List<ColorRange> ranges = new List<ColorRange>();

    /// <summary>
    /// Needs at least one value, because Min and Max throw on an empty list. The order of the
    /// values does not matter.
    /// </summary>
    public SameRange(IEnumerable<float> values, int numberOfClasses)
    {
        List<float> data = values.ToList();
        float valueMin = data.Min();
        float valueMax = data.Max();
        float valueStart = valueMin;
        // With min 0, max 10 and 4 classes, the width is 2.5, giving 0–2.5, 2.5–5, 5–7.5 and
        // 7.5–10. The last end is set to valueMax directly, so float rounding in the running start
        // cannot leave the maximum outside. If all values are equal, every class is a single point
        // and the first one matches.
        float difference = (valueMax - valueMin) / numberOfClasses;
        List<Tuple<float, float>> classes = new List<Tuple<float, float>>();
        for (int i = 0; i < numberOfClasses; i++)
        {
            classes.Add(new Tuple<float, float>(valueStart, i == numberOfClasses - 1 ? valueMax : valueStart + difference));
            valueStart += difference;
        }

        Color cminor = Color.FromArgb(0, 0, 255);
        Color cmiddle= Color.FromArgb(0, 255, 0);
        Color cmajor = Color.FromArgb(255, 0, 0);

        List<Color> Ccolors =  new List<Color>(numberOfClasses);
        int Cred = 0;
        int Cgreen = 0;
        int Cblue = 0;
        // With 4 classes, the first leg steps green by 127 and blue by -127, giving (0,0,255),
        // (0,127,128) and (0,254,1). Because the count is even, the second leg divides by
        // ncols_middle - 1 and adds (255,0,0).
        int ncols_middle = numberOfClasses / 2;
        if (numberOfClasses > 1)
        {
            Cred = (cmiddle.Red - cminor.Red) / ncols_middle;
            Cgreen = (cmiddle.Green - cminor.Green) / ncols_middle;
            Cblue = (cmiddle.Blue - cminor.Blue) / ncols_middle;
        }

        for (var i = 0; i <= ncols_middle; i++)
            Ccolors.Add(Color.FromArgb(cminor.Red + i * Cred, cminor.Green + i * Cgreen, cminor.Blue + i * Cblue));

        if (numberOfClasses > 1)
        {
            if (numberOfClasses % 2 == 0 && ncols_middle > 1)
            {
                Cred = (cmajor.Red - cmiddle.Red) / (ncols_middle - 1);
                Cgreen = (cmajor.Green- cmiddle.Green) / (ncols_middle - 1);
                Cblue = (cmajor.Blue - cmiddle.Blue) / (ncols_middle - 1);
            }
            else
            {
                Cred = (cmajor.Red - cmiddle.Red)/ncols_middle;
                Cgreen = (cmajor.Green - cmiddle.Green)/ncols_middle;
                Cblue = (cmajor.Blue - cmiddle.Blue)/ncols_middle;
            }
        }

        for (var i = ncols_middle + 1; i < numberOfClasses; i++)
        {
            Ccolors.Add(Color.FromArgb(cmiddle.Red + (i - ncols_middle) * Cred, cmiddle.Green + (i - ncols_middle) * Cgreen, cmiddle.Blue + (i - ncols_middle) * Cblue));
        }

        for (int i = 0; i < numberOfClasses; i++)
        {
            var start = classes[i].Item1;
            var end = classes[i].Item2;
            ColorRange color = new ColorRange(Ccolors[i], new Paint(0, Ccolors[i], true), start, end);
            ranges.Add(color);

        }
    }

    /// <summary>
    /// The first matching range wins, so a shared boundary goes to the lower class. Values outside
    /// every range get (255, 0, 255).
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
