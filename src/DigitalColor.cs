using System.Drawing;

namespace MelviRix.Graph.Monitor
{
    /// <summary>
    /// Shared grey shades for the digital meter backgrounds, borders and scroll bars.
    /// </summary>
    public class DigitalColor
    {
        public static Color Back = Color.FromArgb((byte)56, (byte)56, (byte)56);
        public static Color Offset = Color.FromArgb((byte)21, (byte)21, (byte)21);
        public static Color BorderLine = Color.FromArgb((byte)102, (byte)102, (byte)102);

        public static Color BoardBack = Color.FromArgb((byte)34, (byte)34, (byte)34);
        public static Color ScrollbarBack = Color.FromArgb((byte)34, (byte)34, (byte)34);
        public static Color ScrollbarFore = Color.FromArgb((byte)44, (byte)44, (byte)44);
    }
}
