// Substituto do desenho da biblioteca Solribex.Mathematics: cores, pincéis, faixas de cor e legendas que o mapa 3D usa
// para colorir os polígonos pelo seu valor.
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Mathematics.Model.Drawing
{
    public readonly record struct Color
    {
        public Color(byte red, byte green, byte blue) : this(255, red, green, blue)
        {
        }

        public Color(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Alpha { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        /// <summary>Cor opaca das três componentes, cada uma de 0 a 255.</summary>
        public static Color FromArgb(int red, int green, int blue) => new((byte)red, (byte)green, (byte)blue);
    }

    public static class Colors
    {
        public static Color Transparent => new(0, 0, 0, 0);
    }

    public sealed record Paint(float Espessura, Color Cor, bool Preencher);

    /// <summary>Faixa de valores [StartRange, EndRange] pintada com uma cor.</summary>
    public sealed record ColorRange(Color Color, Paint Paint, float StartRange, float EndRange);

    /// <summary>Legenda que dá a cor e o pincel de um valor.</summary>
    public interface LegendWithPaint
    {
        Color GetColor(float value);

        Paint GetPaint(float value);

        IEnumerable<ColorRange> GetRanges();
    }
}

namespace Solribex.Mathematics.Model.Legends
{
    /// <summary>Nível de uma legenda: os valores abaixo de MaxValue (e acima do nível anterior) levam Color.</summary>
    public sealed record Legenda(Color Color, float MaxValue);
}
