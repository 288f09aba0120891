/*
 * Shared System.Drawing colors for the digital meter look; DigitalMeterSet copies Back, Offset and
 * BorderLine into its skin as PColor values.
 */
using System.Drawing;

namespace MelviRix.Graph.Monitor
{
    public class DigitalColor
    {
        public static Color Back = Color.FromArgb(56, 56, 56);
        public static Color Offset = Color.FromArgb(21, 21, 21);
        public static Color BorderLine = Color.FromArgb(102, 102, 102);

        public static Color BoardBack = Color.FromArgb(34, 34, 34);
        public static Color ScrollbarBack = Color.FromArgb(34, 34, 34);
        public static Color ScrollbarFore = Color.FromArgb(44, 44, 44);
    }
}
