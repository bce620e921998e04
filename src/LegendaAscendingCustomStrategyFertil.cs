/*
 * Maps a float value to a color band of an ascending legend running from a start color and value
 * to an end color and value over a number of levels. The constructor checks and stores these
 * settings, then builds the bands in the legend collection. GetColor walks the bands in stored
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao;

public partial class LegendaAscendingCustomStrategyFertil : LegendWithPaint
{
    private readonly Color endColor;
    private readonly float endData;
    private readonly float paintSize;
    private readonly bool fill;

    private int levels;
    private Color iniColor;
    private float iniData;

    private readonly Collection<Legenda> legendas = new();

    private readonly List<ColorRange> ranges = new();

    public LegendaAscendingCustomStrategyFertil(Color iniColor, Color endColor, float iniData, float endData, float paintSize, int levels, bool fill = true)
    {
        // Requires iniData strictly below endData, so equal bounds fail too.
        Verify.Operation(iniData < endData, "Initial value should be greater than the end value");
        this.iniColor = iniColor;
        this.endColor = endColor;
        this.iniData = iniData;
        this.endData = endData;
        this.paintSize = paintSize;
        this.levels = levels;
        this.fill = fill;
        CreateDataAscendingColorLegend();
    }

    public Color GetColor(float value)
    {
        foreach (var item in legendas)
        {
            // The first band whose MaxValue exceeds the value wins, so bands must be stored in
            // ascending MaxValue order.
            if (value < item.MaxValue)
                return item.Color;
        }

        // Values at or above every MaxValue fall into the last band; an empty collection makes
        // Last throw.
        return legendas.Last().Color;
    }

    public Paint GetPaint(float value)
    {
        // Negative values are measured by magnitude, but every path returns the same transparent
        // paint of paintSize and fill.
        value = Math.Abs(value);
        foreach (var item in legendas)
        {
            if (value < item.MaxValue)
                return new Paint(paintSize, Colors.Transparent, fill);
        }

        return new Paint(paintSize, Colors.Transparent, fill);
    }

    /// <summary>
    /// Hands out the live collection, so changes by the caller alter what GetColor finds.
    /// </summary>
    public Collection<Legenda> GetLegendas() => legendas;

    public IEnumerable<ColorRange> GetRanges() => ranges.ToEnumerable();
}
