/*
 * Splits a set of values into a requested number of classes with the Jenks natural-breaks dynamic
 * programme, which chooses boundaries that minimise the total squared deviation inside the
 * classes. It then pairs each class with a colour from a green, yellow and red gradient. The
 * constructor does all the work; GetColor, GetPaint and GetRanges only read the resulting list.
 */
using System.Collections.Generic;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;

public class NaturalJenkBreaks : LegendWithPaint
{
    List<ColorRange> ranges = new List<ColorRange>();

    /// <summary>
    /// Expects at least one value and at least one class. Values are sorted first, so every class
    /// is a contiguous run of the sorted list.
    /// </summary>
    public NaturalJenkBreaks(IEnumerable<float> values, int numberOfClasses)
    {
        List<float> data = values.OrderBy(v => v).ToList();
        int n = data.Count;
        // Both tables are 1-based. Row l, column j describes the best split of the first l sorted
        // values into j classes: lowerClassLimits holds the 1-based start of the last class, and
        // varianceCombinations holds the total squared deviation.
        double[][] lowerClassLimits = new double[n + 1][];
        for (var i = 0; i <= n; i++)
        {
            lowerClassLimits[i] = new double[numberOfClasses + 1];
        }

        double[][] varianceCombinations = new double[n + 1][];
        for (var i = 0; i <= n; i++)
        {
            varianceCombinations[i] = new double[numberOfClasses + 1];
        }

        for (var i = 1; i <= numberOfClasses; i++)
        {
            lowerClassLimits[1][i] = 1;
            varianceCombinations[1][i] = 0;
            for (var j = 2; j <= n; j++)
            {
                // MaxValue lets the first candidate tried for a cell always replace it.
                varianceCombinations[j][i] = double.MaxValue;
            }
        }

        double v = 0;
        for (var l = 2; l <= n; l++)
        {
            double sum = 0;
            double sumX2 = 0;
            double w = 0;
            for (var m = 1; m <= l; m++)
            {
                int lowerClassLimit = l - m + 1;
                double val = data[lowerClassLimit - 1];
                sumX2 += val * val;
                sum += val;
                
                w++;
                // Sum of squared deviations from the mean. For example, values 1, 2 and 3 give 14
                // - 36/3 = 2.
                v = sumX2 - sum * sum / w;

                int previousIndex = lowerClassLimit - 1;
                if (previousIndex != 0)
                {
                    for (var j = 2; j <= numberOfClasses; j++)
                    {
                        // The cost of ending with this class is its own deviation plus the best
                        // split of the earlier values into j - 1 classes. Because of >=, a tie
                        // goes to the later candidate, which has the longer last class.
                        if (varianceCombinations[l][j] >= (v + varianceCombinations[previousIndex][j - 1]))
                        {
                            lowerClassLimits[l][j] = lowerClassLimit;
                            varianceCombinations[l][j] = v + varianceCombinations[previousIndex][j - 1];
                        }
                    }
                }
            }
            // When the inner loop ends, m equals l, so v is the deviation of all l values taken as
            // one class.
            lowerClassLimits[l][1] = 1;
            varianceCombinations[l][1] = v;
        }

        int k = data.Count;

        int[] kclass = new int[numberOfClasses];
        kclass[numberOfClasses - 1] = data.Count - 1;

        // Walks back from the full list. The start of class j minus 2 is the 0-based index of the
        // last value of class j - 1, and the start minus 1 is how many values come before class j.
        // Negative results are clamped to 0.
        for (var j = numberOfClasses; j >= 2; j--)
        {
            int id = (int)(lowerClassLimits[k][j]) - 2;
            if (id < 0)
                id = 0;
            kclass[j - 2] = id;
            k = (int)lowerClassLimits[k][j] - 1;
            if (k < 0)
                k = 0;
        }

        Color cminor = Color.FromArgb(20, 250, 35);
        Color cmiddle= Color.FromArgb(255, 255, 0);
        Color cmajor = Color.FromArgb(255, 0, 0);

        List<Color> Ccolors =  new List<Color>(numberOfClasses);
        int Cred = 0;
        int Cgreen = 0;
        int Cblue = 0;
        // With 5 classes, ncols_middle is 2. The first leg steps the channels by 117, 2 and -17
        // (integer division) up to (254, 254, 1). The second leg adds (255, 128, 0) and (255, 1,
        // 0).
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
            // With an even count the second leg has only ncols_middle - 1 colours, so the step
            // divides by that. With 4 classes the last colour is (255, 0, 0).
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

        // Each class runs from the previous class's last value, or from the minimum for the first
        // class, up to its own last sorted value.
        float valueMin = data.Min();
        for (int i = 0; i < numberOfClasses; i++)
        {
            var start = valueMin;
            var end = data[kclass[i]];
            ColorRange color = new ColorRange(Ccolors[i], new Paint(0, Ccolors[i], true), start, end);
            ranges.Add(color);
            valueMin = end;
        }
    }

    /// <summary>
    /// Returns the first range that contains the value, so a shared boundary goes to the lower
    /// class. Values outside every range get the fixed colour (255, 0, 255).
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

    /// <summary>
    /// Returns the stored list itself, not a copy.
    /// </summary>
    public IEnumerable<ColorRange> GetRanges()
    {
        return ranges;
    }
}
