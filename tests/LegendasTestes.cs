/*
 * Checks four legend classifications: natural breaks, quantiles, equal intervals and standard
 * deviation. Each is checked on the start and end of each range, the color each range gets, and
 * the color GetColor returns for single values, including magenta for values outside the ranges in
 * the cases tested.
 */
using Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Legendas;
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao.Tests;

public class LegendasTestes
{
    /// <summary>
    /// The color GetColor returned in these tests for values above or below all ranges.
    /// </summary>
    private static readonly Color Magenta = Color.FromArgb(255, 0, 255);

    private static (float, float)[] Quebras(LegendWithPaint legenda) =>
        legenda.GetRanges().Select(r => (r.StartRange, r.EndRange)).ToArray();

    private static Color[] Cores(LegendWithPaint legenda) => legenda.GetRanges().Select(r => r.Color).ToArray();

    [Fact]
    public void Quebras_naturais_separam_os_grupos_da_serie_de_verde_a_vermelho()
    {
        // Unsorted input with three clusters: 1 to 3, 10 to 12 and 20 to 22. The breaks land on
        // cluster ends, and adjacent ranges share an endpoint. GetColor(3) returns the first
        // range's green, so that shared endpoint goes to the lower range; 30, above 22, gets
        // magenta.
        var legenda = new NaturalJenkBreaks([12, 1, 21, 3, 10, 22, 2, 11, 20], 3);

        Assert.Equal([(1f, 3f), (3f, 12f), (12f, 22f)], Quebras(legenda));
        Assert.Equal([Color.FromArgb(20, 250, 35), Color.FromArgb(255, 255, 0), Color.FromArgb(255, 0, 0)], Cores(legenda));
        Assert.Equal(Color.FromArgb(255, 255, 0), legenda.GetColor(11));
        Assert.Equal(Color.FromArgb(20, 250, 35), legenda.GetColor(3));
        Assert.Equal(Magenta, legenda.GetColor(30));
    }

    [Fact]
    public void Quantis_cortam_a_serie_ordenada_em_5_25_50_75_e_95_por_cento()
    {
        // Values from 20 down to 1; the reversed order still gives ascending breaks. Cuts at 2, 6,
        // 11, 16 and 20 give six ranges, the last of them the zero-width (20, 20). From one color
        // to the next, red rises by 51 and green falls by 51.
        var legenda = new Quantil(Enumerable.Range(1, 20).Reverse().Select(v => (float)v));

        Assert.Equal([(1f, 2f), (2f, 6f), (6f, 11f), (11f, 16f), (16f, 20f), (20f, 20f)], Quebras(legenda));
        Assert.Equal([Color.FromArgb(0, 255, 0), Color.FromArgb(51, 204, 0), Color.FromArgb(102, 153, 0),
            Color.FromArgb(153, 102, 0), Color.FromArgb(204, 51, 0), Color.FromArgb(255, 0, 0)], Cores(legenda));
        Assert.Equal(Color.FromArgb(102, 153, 0), legenda.GetColor(7));
        // 20 ends the fifth range and gets its color, not the red of the zero-width sixth.
        Assert.Equal(Color.FromArgb(204, 51, 0), legenda.GetColor(20));
    }

    [Fact]
    public void Intervalos_iguais_dividem_do_minimo_ao_maximo_de_azul_a_vermelho()
    {
        // Minimum 0 and maximum 12, split into 3 equal steps of 4.
        var legenda = new SameRange([12, 0, 9, 3], 3);

        Assert.Equal([(0f, 4f), (4f, 8f), (8f, 12f)], Quebras(legenda));
        Assert.Equal([Color.FromArgb(0, 0, 255), Color.FromArgb(0, 255, 0), Color.FromArgb(255, 0, 0)], Cores(legenda));
        Assert.Equal(Color.FromArgb(0, 255, 0), legenda.GetColor(5));
        // -1 lies below the minimum and gets magenta.
        Assert.Equal(Magenta, legenda.GetColor(-1));

        // somando os passos em float, o fim da última faixa ficaria abaixo do máximo (0.9999999)
        Assert.Equal(Color.FromArgb(255, 0, 0), new SameRange([0.1f, 0.5f, 1f], 3).GetColor(1f));
    }

    [Fact]
    public void Desvio_padrao_faz_faixas_de_um_desvio_em_torno_da_media_ate_quatro_desvios_de_azul_a_vermelho()
    {
        // média 5, desvio padrão (populacional) 2
        var legenda = new StandardDeviation([2, 4, 4, 4, 5, 5, 7, 9]);

        // With mean 5 and deviation 2, the central range (3, 7) spans one deviation on each side
        // of the mean. Further ranges of one deviation each reach 5 − 8 = −3 and 5 + 8 = 13. The
        // seven colors run from blue through green to red in steps of 85.
        Assert.Equal([(-3f, -1f), (-1f, 1f), (1f, 3f), (3f, 7f), (7f, 9f), (9f, 11f), (11f, 13f)], Quebras(legenda));
        Assert.Equal([Color.FromArgb(0, 0, 255), Color.FromArgb(0, 85, 170), Color.FromArgb(0, 170, 85), Color.FromArgb(0, 255, 0),
            Color.FromArgb(85, 170, 0), Color.FromArgb(170, 85, 0), Color.FromArgb(255, 0, 0)], Cores(legenda));
        Assert.Equal(Color.FromArgb(0, 255, 0), legenda.GetColor(5));
        // 9 sits on the border of (7, 9) and (9, 11) and gets the color of the lower range.
        Assert.Equal(Color.FromArgb(85, 170, 0), legenda.GetColor(9));
    }
}
