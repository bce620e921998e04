/*
 * Describes one legend entry, a color with its value range and share, and renders both range and
 * color as text for display.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.AplicativoFertil.ModeloApresentacao
{
    public class ItemLegenda
    {
        public Color Color { get; set; }
        public float RangeStart { get; set; }
        public float RangeEnd { get; set; }
        public float Value { get; set; }
        public float Percentage { get; set; }
        public bool IsFirstItem { get; set; }
        public bool IsLastItem { get; set; }

        /// <summary>
        /// F0 rounds to whole numbers: a middle item with RangeStart 10 and RangeEnd 20 shows "11 -
        /// 20", a first item with RangeEnd 20 shows "&lt;20"; IsFirstItem wins if both flags are
        /// set.
        /// </summary>
        public string RangeFormatted
        {
            get
            {
                if (IsFirstItem)
                    return $"<{RangeEnd:F0}";
                if (IsLastItem)
                    return $">{RangeStart:F0}";
                return $"{(RangeStart + 1):F0} - {RangeEnd:F0}";
            }
        }

        public string ColorString
        {
            get
            {
                return $"#{Color.Alpha:X2}{Color.Red:X2}{Color.Green:X2}{Color.Blue:X2}";
            }
        }
    }
}
